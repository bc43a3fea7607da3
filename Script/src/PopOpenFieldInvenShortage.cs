/*
 * Lists the open-field overflow items and offers three ways out. Expanding the bag closes the
 * popup. Continuing discards the overflow after a server call. Closing discards the overflow and
 * opens the exit result. Start ends auto mode and hides the auto button panel; expand and continue
 * show it again, while the close path leaves it hidden. Each destruction broadcasts an event.
 */
using Dalsanex.Net.Constants;
using UnityEngine;
using fastJSON;

public class PopOpenFieldInvenShortage : A2X_PopupBase
{
    public static PopOpenFieldInvenShortage Instance;

    public InvenItemList m_itemList;

    public static PopOpenFieldInvenShortage Pop(MonoBehaviour under = null)
    {
		Instance = A2X_UI_Base.AddUI<PopOpenFieldInvenShortage>("Prefabs/In_Asset/NGUI/OpenField/PopOpenFieldInvenShortage");
        if (under != null)
            UI_Utill.SetPanelDepthUp(under.gameObject, Instance.gameObject, 1);
        else
            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, Instance.gameObject, 1);

        return Instance;
    }

    private void Start()
    {
        SetData();
        if (AutoBtnPanel.instance != null)
        {
            // Auto mode is turned off before the panel is hidden.
            AutoBtnPanel.instance.OnBtnAutoClose();
            AutoBtnPanel.instance.gameObject.SetActive(false);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
        // Fires the destroy event with no payload on every destruction, whichever button closed
        // the popup.
        EventManager.dispatchEvent("PopOpenFieldInvenShortage destroy", null);
    }

    public void SetData()
    {
        m_itemList.SetData("fieldOverInven", true);
        m_itemList.SetType("info");
    }

    public override void OnClosePopup()
    {
        A2X.Log("OnClosePopup");
        var msg = LM.Tr("KEY_OpenFieldBagShortageCornfirmMsg");
        // The callback does not inspect o. It clears the overflow, refreshes the bag display on
        // whichever panels exist, destroys this popup and opens the exit result.
        PopTitleMsgBox.Pop(string.Empty, msg, PopTitleMsgBox.MT_OK_CANCEL, (o) =>
        {
            PlayerOpenFieldInventory.OverflowList.Clear();
            if(DungeonPanel.Instance != null)
                DungeonPanel.Instance.UpdateOpenFieldBag();
            if (BattlePanel.Instance != null)
                BattlePanel.Instance.UpdateOpenFieldBag();
            AudioLive.PlayFxMusic("C_Drop_Book", false);
            Destroy(gameObject);
            PopOpenFieldExit.Pop(null);
        });
    }
    public void OnClickExpand()
    {
        A2X.Log("OnClickExpand");
        // Once ExpandBag calls back, the popup closes and the auto button panel is shown again.
        PlayerOpenFieldInventory.ExpandBag(true, () =>
        {
            Destroy(gameObject);
            if (AutoBtnPanel.instance != null)
                AutoBtnPanel.instance.gameObject.SetActive(true);
        });
    }
    public void OnClickContinue()
    {
        A2X.Log("OnClickContinue");
        var msg = LM.Tr("KEY_OpenFieldBagShortageCornfirmMsg");
        PopTitleMsgBox.Pop(string.Empty, msg, PopTitleMsgBox.MT_OK_CANCEL, (o) =>
        {
            // Unlike closing, continuing first calls REQ_FreeFieldInvenExtend with false. On a
            // non-zero code nothing is cleared and the popup stays open.
            ClientNet.webServer.REQ_FreeFieldInvenExtend(false, (rcode, data) =>
            {
                if (rcode != 0)
                    return;
                PlayerOpenFieldInventory.OverflowList.Clear();
                if (DungeonPanel.Instance != null)
                    DungeonPanel.Instance.UpdateOpenFieldBag();
                if (BattlePanel.Instance != null)
                    BattlePanel.Instance.UpdateOpenFieldBag();
                AudioLive.PlayFxMusic("C_Drop_Book", false);
                Destroy(gameObject);
                if (AutoBtnPanel.instance != null)
                    AutoBtnPanel.instance.gameObject.SetActive(true);
            });
        });
    }
}
