/*
 * Shows a bag-selection popup before entering an open field. Pop creates it and places it one
 * panel depth above the caller, or above the GUI root when no caller is given. SetData fills each
 * bag toggle's label and attaches that bag's info to the toggle. OnClickToggle reads the info
 * back, works out the rune cost with any "RunDiscount" event applied, and enables the start button
 * only when the owned count covers that cost. OnClickStart sends the start request with the bag
 * stored by OnClickToggle; on success it keeps the field and bag in static fields, clears the
 * open-field inventory and moves to the field's map.
 */
using UnityEngine;
using fastJSON;

public class PopOpenFieldCharge : A2X_PopupBase
{
    public UITexture m_txtrNPC;
    public UILabel m_lblDesc;
    public UIToggle[] m_btnBags;
    public UIButton m_btnStart;
    public UILabel m_lblCurMaterial;
    public UILabel m_lblNeedMaterial;
    public UILabel m_lblDiscountMaterial;
    public UISprite m_sprNeedMaterial;
    public UISprite m_sprLine;
    public RecvFreeFieldinfo m_recvInfo;
    public InvenBagInfo m_selectBag;

    public FreeFieldEventIcon m_runeEventIcon;

    /// <summary>
    /// Set only after a successful start request; being static, they stay readable after this popup
    /// is gone and the scene has moved to the dungeon.
    /// </summary>
    public static RecvFreeFieldinfo recvOpenFieldInfo;
    public static InvenBagInfo selectBag = null;

    public static PopOpenFieldCharge Pop(MonoBehaviour under, RecvFreeFieldinfo recvInfo)
    {
        PopOpenFieldCharge ui = A2X_UI_Base.AddUI<PopOpenFieldCharge>("Prefabs/In_Asset/NGUI/OpenField/PopOpenFieldCharge");
        ui.SetData(recvInfo);

        if (under != null)
        {
            UI_Utill.SetPanelDepthUp(under.gameObject, ui.gameObject, 1);
        }
        else
        {
            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, ui.gameObject, 1);
        }

        return ui;
    }

    void Awake()
    {
        // Stays null until a toggle is switched on in OnClickToggle.
        m_selectBag = null;
    }

    void Start()
    {
        Texture texture = ResourceDB.GetResource<Texture>("npc_el_talk_tx", "textures", true);
        if (texture != null)
        {
            m_txtrNPC.mainTexture = texture;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void SetData(RecvFreeFieldinfo recvInfo)
    {
        m_recvInfo = recvInfo;

        m_lblDesc.text = LM.Tr("KEY_OpenFieldBagDesc");

        // The icon is hidden when there is no "RunDiscount" event.
        RecvFreeFieldEvent runeEvent = m_recvInfo.GetEvent("RunDiscount");
        if (runeEvent != null)
        {
            m_runeEventIcon.SetData(runeEvent);
        }
        else
        {
            m_runeEventIcon.gameObject.SetActive(false);
        }

        FreeFieldInfo ffInfo = FreeFieldData.GetData(m_recvInfo.free_field_id);
        // Toggles are matched to bag entries by index, so m_btnBags needs at least as many entries
        // as InvenBagData.InfoList. The label shows the undiscounted cost: entry amount 10 and
        // RuneValue 3 give "Rune : 30".
        for (int i = 0; i < InvenBagData.InfoList.Count; i++)
        {
            InvenBagInfo info = InvenBagData.InfoList[i];
            UILabel lblDesc = m_btnBags[i].transform.FindChild("LabelDesc").GetComponent<UILabel>();
            lblDesc.text = LM.Tr("KEY_SlotCount") + " : " + info.SlotCount;
            lblDesc.text += "\n";
            lblDesc.text += "Rune : " + (ffInfo.EntryItem.Amount * info.RuneValue);

            // OnClickToggle reads this "info" entry back from the clicked toggle.
            MetaBase meta = m_btnBags[i].gameObject.AddComponent<MetaBase>();
            meta.meta.Add("info", info);
        }
    }

    public void OnClickToggle()
    {
        // NGUI calls this for the toggle being switched off as well as the one switched on; only
        // the one switching on is handled.
        if (!UIToggle.current.value)
        {
            return;
        }

        A2X.Log("OnClickToggle");

        InvenBagInfo info = UIToggle.current.gameObject.GetComponent<MetaBase>().meta["info"] as InvenBagInfo;

        m_selectBag = info.Clone();

        FreeFieldInfo ffInfo = FreeFieldData.GetData(m_recvInfo.free_field_id);

        MaterialInfo mInfo = MaterialData.GetData(ffInfo.EntryItem.Id);
        MaterialItem mItem = (MaterialItem)PlayerInventory.GetItemByID(ffInfo.EntryItem.Id);

        m_lblNeedMaterial.gameObject.SetActive(true);
        m_lblCurMaterial.gameObject.SetActive(true);
        m_sprNeedMaterial.spriteName = mInfo.Icon;

        int needMaterial = ffInfo.EntryItem.Amount * m_selectBag.RuneValue;

        int discountMaterial = needMaterial;


        //이벤트로 할인
        RecvFreeFieldEvent runeEvent = m_recvInfo.GetEvent("RunDiscount");
        // percent is the share of the cost kept, not the share removed: need 30 and percent 80
        // give (int)(30 * 0.8) = 24, and the cast truncates, so 25 percent of 10 gives 2.
        if (runeEvent != null)
        {
            discountMaterial = (int)(needMaterial * (runeEvent.percent / 100.0f));

        }

        // If the item is not in the inventory, the owned count is 0.
        int currMaterial = 0;
        if (mItem != null)
        {
            currMaterial = mItem.Count;
        }

        if (currMaterial < discountMaterial)
        {
            m_lblCurMaterial.color = Color.red;
            UI_Utill.ButtonEnable(m_btnStart, false);
        }
        else
        {
            m_lblCurMaterial.color = Color.white;
            UI_Utill.ButtonEnable(m_btnStart, true);
        }

        m_lblCurMaterial.text = currMaterial.ToString();

        // With a discount, the full cost is shown with the line sprite beside the reduced cost. A
        // percent of 100 leaves both values equal, so only one value is shown.
        if (discountMaterial != needMaterial)
        {
            m_lblNeedMaterial.text = needMaterial.ToString();
            m_lblDiscountMaterial.text = discountMaterial.ToString();
            m_sprLine.gameObject.SetActive(true);

        }
        else
        {
            m_lblNeedMaterial.text = discountMaterial.ToString();
            m_lblDiscountMaterial.text = string.Empty;
            m_sprLine.gameObject.SetActive(false);
        }
    }

    public void OnClickStart()
    {
        A2X.Log("OnClickStart");

        // These quest references are cleared before the request is sent, so they stay cleared even
        // if the server rejects it.
        QuestManager.m_curQuestInfo = null;
        QuestManager.m_progressQuestInfo = null;
        QuestManager.m_progressQuestInfoFromG = null;

        ClientNet.webServer.REQ_FreeFieldStart(m_recvInfo.free_field_id, m_selectBag.Id,
            (int rcode, JsonData data) =>
            {
                if (rcode != 0)
                {
                    return;
                }

                QuestManager.SaveStat();

                recvOpenFieldInfo = m_recvInfo;
                selectBag = m_selectBag.Clone();
                PlayerOpenFieldInventory.Clear();

                UI_Utill.MakeDeleteItemList(data, true);

                FreeFieldInfo info = FreeFieldData.GetData(m_recvInfo.free_field_id);

                LobbyScene.GoToDungeon(info.MapId, false);

                UI_Utill.SaveLobbyPlayerPlace(false);
            });
    }
}
