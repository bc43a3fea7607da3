/*
 * Runs a material exchange popup. Picking a trade recipe calls SetSelected, which rebuilds the
 * output icon and one icon per required material, then hands off to SetCount. SetCount is the one
 * place that checks and stores m_nCount, rewrites the need/have labels and gold price, and enables
 * or disables the exchange button; the plus, minus and hold-to-repeat paths all go through it.
 * OnClickExchange sends the chosen trade and count to the server and, once the reward popup
 * reports back, reselects the same recipe so every label reflects the new inventory.
 * m_matInfoSelected must be set before any count handler runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fastJSON;

public class PopExchangeShop : A2X_Full_Popup
{
    public UITexture m_txtrIllust;
    public UITexture m_SceneBG;
    public UILabel m_LabelNpcDesc;
    public ExchangeList m_exchangeList;
    public GameObject m_fromToRoot;
    public MaterialIcon m_toIcon;
    public UIGrid m_gridFrom;
    public UILabel m_lblTo;
    public UILabel m_lblPrice;
    public UILabel m_lblCount;
    public GameObject m_resultRoot;
    public MaterialIcon m_resultIcon;
    public UILabel m_lblResult;
    public MaterialIcon m_fromIconTemplate;
    public UIButton m_btnPlus;
    public UIButton m_btnMinus;
    public UIButton m_btnExchange;

    /// <summary>
    /// Trade recipe currently shown; it stays null until the first SetSelected, and the count and
    /// exchange handlers dereference it.
    /// </summary>
    TradeInfo m_matInfoSelected;
    /// <summary>
    /// Number of trades to request; 0 means the player lacks a full batch and OnClickExchange sends
    /// nothing.
    /// </summary>
    int m_nCount;
    /// <summary>
    /// Handle of the hold-to-repeat coroutine, kept so a new hold or a release can stop it.
    /// </summary>
    Coroutine m_UpdateCountCoroutine;
    /// <summary>
    /// Owned inventory entry for the recipe's output, or null if none is owned; its Count drives
    /// the 999 cap in SetCount and in the repeat loop.
    /// </summary>
    MaterialItem m_toInvenItem = null;

    /// <summary>
    /// With fade, AddFullUI creates the popup and its panel depth is raised in the callback;
    /// without fade, AddUI returns it at once. Either way it is layered above under, or above the
    /// GUI root when under is null.
    /// </summary>
    public static void Pop(MonoBehaviour under = null, bool fade = true)
    {
        if (fade)
        {
            AddFullUI<PopExchangeShop>("Prefabs/In_Asset/NGUI/Lobby/PopExchangeShop", (pop) =>
            {
                if (under != null)
                {
                    UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject);
                }
                else
                {
                    UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject);
                }
            });
        }
        else
        {
            PopExchangeShop pop = AddUI<PopExchangeShop>("Prefabs/In_Asset/NGUI/Lobby/PopExchangeShop");
            if (under != null)
            {
                UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject);
            }
            else
            {
                UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject);
            }
        }
    }

    void Awake()
    {
        // The template stays hidden; SetSelected clones it once per required material and
        // activates only the clones.
        m_fromIconTemplate.gameObject.SetActive(false);
    }

    void Start()
    {
        // The lobby panel, main camera and nickname are hidden while the shop is open, and
        // OnDestroy restores them. The event name given to AdjustGoodsDepthOver is the same one
        // OnDestroy dispatches.
        LobbyUIPanel.SetVisible(false);
        UserGoodsInfo.AdjustGoodsDepthOver(this.gameObject, "PopExchangeShop destroy");
        LobbyUIPanel.ShowUserGoods("normal");
        PlayerControlManager.SetMainCameraEnable(false);
        Label_Nickname.Show(false);

        m_txtrIllust.mainTexture = ResourceDB.GetResource<Texture>("npc_leata_tx", "textures");
        m_SceneBG.mainTexture = ResourceDB.GetResource<Texture>("Lobby_08", "textures");

        OnClickNPC();
    }

    protected override void OnDestroy()
    {
        AutoMoveManager.StopAll();
        EventManager.dispatchEvent("PopExchangeShop destroy", null);

        // Lobby state is restored only when neither PopMyDetailInfo nor PopSkillUpgrade is still
        // open.
        if (PopMyDetailInfo.m_Instance == null && UI_Utill.GetA2XComponent<PopSkillUpgrade>() == null)
        {
            PlayerControlManager.SetMainCameraEnable(true);
            Label_Nickname.Show(PopGameOptionLobby.showNickName);
            LobbyUIPanel.SetVisible(true);
        }

        base.OnDestroy();
    }

    public override void OnClosePopup()
    {
        FadeClose();
    }

    public void OnClickHome()
    {
        MyInfo.ToLobby(true);
        UI_Utill.Destroy<PopInvenItemList>();
    }

    public void OnClickNPC()
    {
        const string strNPCNAME = "npc_leata";

        string str = NPC_Data.GetRandomStr(strNPCNAME);

        // With no line available, the speech label is hidden rather than left showing old text.
        if (str.IsNullOrEmpty())
        {
            m_LabelNpcDesc.gameObject.SetActive(false);

        }
        else
        {
            m_LabelNpcDesc.gameObject.SetActive(true);

            m_LabelNpcDesc.text = str;

        }
              

    }

    public void OnClickSlot()
    {
        // The clicked button must carry an ExchangeSlot; its recipe becomes the selection.
        ExchangeSlot slot = UIButton.current.GetComponent<ExchangeSlot>();

        SetSelected(slot);

    }


    public void SetSelected(ExchangeSlot slot)
    {
        SetSelected(slot.m_matInfo);
    }

    void SetSelected(TradeInfo matInfoSelected)
    {
        m_matInfoSelected = matInfoSelected;

        m_fromToRoot.SetActive(true);
        m_resultRoot.SetActive(false);

        // The count starts at 1 only if the player holds at least one full batch of every
        // material; otherwise it is 0.
        if (!checkMaterialHave(m_matInfoSelected))
        {
            m_nCount = 0;
        }
        else
        {
            m_nCount = 1;
        }


        // The output icon uses the owned inventory entry with its count label blanked, or static
        // material data when nothing is owned.
        m_toInvenItem = PlayerInventory.GetItemByID(m_matInfoSelected.TakeItemId) as MaterialItem;

        m_exchangeList.SetSelected(m_matInfoSelected);

        if (m_toInvenItem != null)
        {
            m_toIcon.SetData(m_toInvenItem);

            m_toIcon.m_lblCount.text = string.Empty;
        }
        else
        {
            MaterialInfo info = GameData_EX<MaterialData, MaterialInfo>.GetData(m_matInfoSelected.TakeItemId);
            m_toIcon.SetData(info);
        }

        // Old material icons are destroyed before new ones are cloned, so SetCount can address
        // material i as grid child i.
        NGUITools.DestroyChildren(m_gridFrom.transform);

        for (int i = 0; i < m_matInfoSelected.GiveMaterials.Count; i++)
        {
            GameObject icon = NGUITools.AddChild(m_gridFrom.gameObject, m_fromIconTemplate.gameObject);
            icon.transform.localScale = new Vector3(1.3f, 1.3f, 1);
            icon.SetActive(true);
            // Each clone is named by its two-digit index, so material 3 gets "03".
            icon.name = i.ToString("00");

            MaterialIcon matIcon = icon.GetComponent<MaterialIcon>();
            matIcon.m_useDefaultClickHandler = true;

            MaterialItem fromInvenItem = PlayerInventory.GetItemByID(m_matInfoSelected.GiveMaterials[i].Id) as MaterialItem;
            // An unowned material shows static data with the required amount; an owned one shows
            // the inventory item.
            if (fromInvenItem == null)
            {
                MaterialInfo info = GameData_EX<MaterialData, MaterialInfo>.GetData(m_matInfoSelected.GiveMaterials[i].Id);
                matIcon.SetData(info,m_matInfoSelected.GiveMaterials[i].Amount);
            }
            else
            {
                matIcon.SetData(fromInvenItem);

            }
        }

        m_gridFrom.Reposition();

        // SetCount checks the starting count and fills in the labels and button states for the new
        // selection.
        SetCount(m_nCount);
    }

    public void OnClickExchange()
    {
        if (m_nCount == 0) return;

        ClientNet.webServer.REQ_ItemTrade(m_matInfoSelected.Id,m_nCount, (int rcode, JsonData data) =>
        {
            // Any nonzero result code leaves the popup unchanged.
            if (rcode != 0) return;

            UI_Utill.MakeDeleteItemList(data);

            var popup = PopItemGetList.pop(LM.Tr("KEY_ExcahngeSuccess"),this.gameObject);
            popup.SetSingleDataAndRecv(data, "new_material", (int nCount) =>
            {
                // The reselection below sets m_nCount again from the updated inventory, so after a
                // trade the count returns to 1, or to 0 if the materials are used up.
                m_nCount = 1;

                // refresh info
                SetSelected(m_matInfoSelected);

                // refresh main list
                if (PopInvenItemList.Instance != null)
                {
                    PopInvenItemList.Instance.SetData();
                }

                // update achievement
                AchievementManager.ReqData(true, () =>
                {
                    RedDotMgr.UpdateAllList();
                });
            });
      
            // The reward popup's alpha is tweened in.
            UI_Tweener.TweenAlpha(popup.gameObject, 0.8f, 0, 1, null);

        });
    }

    /// <summary>
    /// Returns false when some owned material falls short of Amount × nCount. For example, Amount 3
    /// with 10 owned passes nCount 3 (needs 9) and fails nCount 4 (needs 12). Materials the player
    /// does not own are skipped here, and nCount 0 always passes.
    /// </summary>
    public bool checkMaterialCountLimit(int nCount)
    {
        for (int i = 0; i < m_matInfoSelected.GiveMaterials.Count; i++)
        {
            MaterialItem fromInvenItem = PlayerInventory.GetItemByID(m_matInfoSelected.GiveMaterials[i].Id) as MaterialItem;

            if (fromInvenItem == null) continue;

            if (fromInvenItem.Count < m_matInfoSelected.GiveMaterials[i].Amount * nCount)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Static check that the player owns at least one batch of every material in the recipe. Any
    /// missing or short material returns false, and a recipe with no materials returns true.
    /// </summary>
    public static bool checkMaterialHave(TradeInfo matInfoSelected)
    {
        for (int i = 0; i < matInfoSelected.GiveMaterials.Count; i++)
        {
            MaterialItem fromInvenItem = PlayerInventory.GetItemByID(matInfoSelected.GiveMaterials[i].Id) as MaterialItem;

            if (fromInvenItem == null)
            {
                return false;
            }
            else
            {
                if (fromInvenItem.Count < matInfoSelected.GiveMaterials[i].Amount)
                {
                    return false;
                }
            }
        }

        return true;
    }

    public void OnClickMinus()
    {
        // A manual decrement never takes the count below 1.
        if (m_nCount <= 1) return;

        SetCount(m_nCount - 1);
    }

    public void OnClickMinusLong()
    {
        // Holding minus starts the repeating decrement only when the count is above 1;
        // OnUnClickMinus stops it on release.
        if (m_nCount <= 1) return;

        A2X.Log("PopSellMaterialItem : OnClickMinus");
        StartUpdateCountCoroutine(false);
    }

    public void OnUnClickMinus()
    {
        A2X.Log("PopSellMaterialItem : OnClickMinus");
        StopUpdateCountCoroutine();
    }

    public void OnClickPlus()
    {
        // Plus is ignored without one full batch of every material; SetCount then rejects counts
        // beyond the owned amounts.
        if (!checkMaterialHave(m_matInfoSelected)) return;

        SetCount(m_nCount + 1);
    }

    public void OnClickPlusLong()
    {
        if (!checkMaterialHave(m_matInfoSelected)) return;

        A2X.Log("PopSellMaterialItem : OnClickPlus");
        StartUpdateCountCoroutine(true);

    }

    public void OnUnClickPlus()
    {
        A2X.Log("PopSellMaterialItem : OnClickPlus");
        StopUpdateCountCoroutine();

    }

    void SetCount(int count)
    {
        // A count the owned materials cannot cover is rejected outright, leaving m_nCount and all
        // labels unchanged, and any running hold repeat is stopped.
        if (!checkMaterialCountLimit(count))
        {
            StopUpdateCountCoroutine();
            return;
        }

        bool bIsOver = false;

        // The output stack is capped at 999. At or over the cap, plus and minus are disabled and
        // the exchange is blocked; otherwise count is lowered to fit, so 995 owned with count 7
        // becomes 4.
        if (m_toInvenItem != null)
        {
            if (m_toInvenItem.Count >= 999)
            {
                popSmallNotice.Pop(LM.Tr("KEY_InvenShortageDesc"), 2f, false, false);
                UI_Utill.ButtonEnable(m_btnPlus, false);
                UI_Utill.ButtonEnable(m_btnMinus, false);

                bIsOver = true;
            }
            else if (m_toInvenItem.Count + count > 999)
            {
                popSmallNotice.Pop(LM.Tr("KEY_InvenShortageDesc"), 2f, false, false);

                count = 999 - m_toInvenItem.Count;

                UI_Utill.ButtonEnable(m_btnPlus, true);
                UI_Utill.ButtonEnable(m_btnMinus, true);
            }
            else
            {
                UI_Utill.ButtonEnable(m_btnPlus, true);
                UI_Utill.ButtonEnable(m_btnMinus, true);

            }
        }
        else
        {
            UI_Utill.ButtonEnable(m_btnPlus, true);
            UI_Utill.ButtonEnable(m_btnMinus, true);
        }

        // Negative requests are floored at 0.
        if (count < 0)
        {
            count = 0;
        }

        // m_nCount is stored here; the per-material clamp below lowers only the local count used
        // for later labels.
        m_nCount = count;

        m_lblTo.text = m_nCount.ToString();

        for (int i = 0; i < m_matInfoSelected.GiveMaterials.Count; i++)
        {
            // Icon i is the clone SetSelected made for material i, and its lblNeedCount child
            // shows need against owned.
            MaterialIcon matIcon = m_gridFrom.GetChild(i).GetComponent<MaterialIcon>();

            matIcon.m_lblCount.text = string.Empty;


            UILabel lblNeedCount = matIcon.transform.Find("lblNeedCount").GetComponent<UILabel>();

            MaterialItem fromInvenItem = PlayerInventory.GetItemByID(m_matInfoSelected.GiveMaterials[i].Id) as MaterialItem;
            if (fromInvenItem == null)
            {
                lblNeedCount.text = m_matInfoSelected.GiveMaterials[i].Amount + "/0";
                lblNeedCount.color = Color.red;
                bIsOver = true;
            }
            else
            {
                // nTemp is how many whole batches the owned amount covers: Amount 3 with 10 owned
                // gives 3.
                int nTemp = fromInvenItem.Count / m_matInfoSelected.GiveMaterials[i].Amount;
                // With no full batch, the label shows the one-batch need against the owned amount
                // in red and blocks the exchange.
                if (nTemp == 0)
                {
                    lblNeedCount.text = m_matInfoSelected.GiveMaterials[i].Amount + "/" + fromInvenItem.Count;
                    lblNeedCount.color = Color.red;
                    bIsOver = true;
                }
                else if (count > nTemp)
                {
                    // A count above the affordable batches is cut to nTemp, and the label then
                    // shows batches against the owned amount.
                    count = nTemp;
                    lblNeedCount.text = count.ToString() + "/" + fromInvenItem.Count.ToString();
                    lblNeedCount.color = UI_Utill.HexToColor("57e9f6");
                }
                else
                {
                    // Otherwise the need is Amount × count, so 3 × 2 with 10 owned shows "6/10"; a
                    // count of 0 still shows one batch.
                    int value = m_matInfoSelected.GiveMaterials[i].Amount * count;
                    if (count == 0)
                    {
                        value = m_matInfoSelected.GiveMaterials[i].Amount;
                    }
                    lblNeedCount.text = value.ToString() + "/" + fromInvenItem.Count.ToString();
                    lblNeedCount.color = UI_Utill.HexToColor("57e9f6");
                }
            }
        }


        // A count of 0 still shows ×1 and a one-trade price, so the player sees what a single
        // exchange would cost.
        if (m_nCount == 0)
        {
            m_lblTo.text = "×1";
            m_lblCount.text = "×1";
        }
        else
        {
            m_lblTo.text = "×" + m_nCount.ToString();
            m_lblCount.text = "×" + m_nCount.ToString();
        }


        if (m_nCount < 1)
        {
            m_lblPrice.text = m_matInfoSelected.GiveGold.ToString();
        }
        else
        {
            m_lblPrice.text = (m_matInfoSelected.GiveGold * m_nCount).ToString();
        }

        // The exchange is blocked when gold is short for one trade or for the chosen count; at 100
        // gold each, count 3 needs 300.
        if (m_matInfoSelected.GiveGold > PlayerHeros.Gold || m_matInfoSelected.GiveGold * m_nCount > PlayerHeros.Gold)
        {
            bIsOver = true;
            m_lblPrice.color = Color.red;
        }
        else
        {
            m_lblPrice.color = Color.white;
        }

        // bIsOver collects every blocking case above: the output at its cap, a missing or short
        // material, or too little gold.
        if (bIsOver)
        {
            UI_Utill.ButtonEnable(m_btnExchange, false, Color.gray);
        }
        else
        {
            UI_Utill.ButtonEnable(m_btnExchange, true, Color.white);
        }
    }


    #region LongClick Button

    void StartUpdateCountCoroutine(bool isInc)
    {
        // Any previous repeat is stopped first, so at most one hold coroutine runs at a time.
        StopUpdateCountCoroutine();
        m_UpdateCountCoroutine = StartCoroutine(onUpdateCount(isInc));
    }

    void StopUpdateCountCoroutine()
    {
        if (m_UpdateCountCoroutine != null)
        {
            StopCoroutine(m_UpdateCountCoroutine);
            m_UpdateCountCoroutine = null;
        }
    }

    IEnumerator onUpdateCount(bool isInc)
    {
        // The time elapsed since the press drives both the step size and the wait between steps.
        float time = Time.time;

        while (true)
        {
            float diffTime = Time.time - time;
            int incCount = GetIncCount(diffTime);
            // Decrement steps are capped at m_nCount − 1 so the count cannot drop below 1; at
            // count 3, a step of 8 becomes −2.
            if (!isInc) incCount = -Mathf.Min(incCount, m_nCount - 1);

            SetCount(m_nCount + incCount);

            // The repeat stops once the output stack plus the count reaches 999.
            if (m_toInvenItem != null && m_toInvenItem.Count + m_nCount >= 999) break;
            for (int i = 0; i < m_matInfoSelected.GiveMaterials.Count; i++)
            {
                MaterialItem fromInvenItem = PlayerInventory.GetItemByID(m_matInfoSelected.GiveMaterials[i].Id) as MaterialItem;

                // A missing item only leaves the inner for loop; reaching a material's limit or the
                // floor of 1 ends the coroutine.
                if (fromInvenItem == null) break;

                // Amount 3 with 10 owned gives maxCount 3, so holding plus ends once the count
                // reaches 3.
                int maxCount = fromInvenItem.Count / m_matInfoSelected.GiveMaterials[i].Amount;

                if (m_nCount >= maxCount || m_nCount <= 1)
                {
                    yield break;
                }
            }

            // The wait is chosen from the hold time measured before this step.
            yield return StartCoroutine( onClickWaitTime(diffTime) );
        }
    }

    IEnumerator onClickWaitTime( float clickTime )
    {
        // The wait between repeat steps halves with each full second held: 0.08 s under 1 s, 0.04
        // s under 2 s, 0.02 s under 3 s, then 0.01 s.
        float defaultTime = 0.08f;
        float waitTime = 0f;

        if (clickTime < 1)
        {
            yield return new WaitForSeconds(defaultTime);
        }
        else if (clickTime < 2)
        {
            waitTime = defaultTime / 2f;
            yield return new WaitForSeconds(waitTime);
        }
        else if (clickTime < 3)
        {
            waitTime = defaultTime / 4f;
            yield return new WaitForSeconds(waitTime);
        }
        else
        {
            waitTime = defaultTime / 8f;
            yield return new WaitForSeconds(waitTime);
        }
    }

    int GetIncCount( float clickTime )
    {

        // The step size grows with hold time: 1 under 4 s, 2 under 5 s, 4 under 6 s, then 8. Held
        // for 4.5 s, each step adds 2 and repeats every 0.01 s.
        if (clickTime < 4) return 1;
        else if (clickTime < 5) return 2;
        else if (clickTime < 6) return 4;
        else return 8;
    }


    #endregion
}
