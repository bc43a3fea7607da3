/*
 * Lists the open-field bag. Pop creates the popup, raises its panel depth above under (or the GUI
 * root), and stores it in the static Instance, which is cleared on destroy. Start fills the item
 * list, gold and slot count. Expanding the bag refreshes the count once ExpandBag calls back.
 */
using Dalsanex.Net.Constants;
using UnityEngine;
using fastJSON;

public class PopOpenFieldInven : A2X_PopupBase
{
    public static PopOpenFieldInven Instance;

    public BattleGainItemUnit_Gold m_gainGold;
    public UILabel m_lblBagSize;
    public OpenFieldInvenItemList m_itemList;

    public static PopOpenFieldInven Pop(MonoBehaviour under)
    {
        Instance = A2X_UI_Base.AddUI<PopOpenFieldInven>("Prefabs/In_Asset/NGUI/OpenField/PopOpenFieldInven");
        if (under != null)
            UI_Utill.SetPanelDepthUp(under.gameObject, Instance.gameObject, 1);
        else
            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, Instance.gameObject, 1);

        return Instance;
    }

    private void Start()
    {
        SetData();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    public void SetData()
    {
        m_itemList.SetData();
        if (m_gainGold != null)
            m_gainGold.SetValue(PlayerOpenFieldInventory.Gold);
        // The placeholder stays when no bag is selected, since UpdateSize needs selectBag.
        m_lblBagSize.text = "????";
        if (PopOpenFieldCharge.selectBag == null)
            return;
        UpdateSize();
    }

    public void UpdateSize()
    {
        // Overflow items are counted too, so the label can exceed capacity. With 28 items and 4
        // overflow in 30 slots it shows 32/30 in red.
        var curCount = PlayerOpenFieldInventory.ItemList.Count + PlayerOpenFieldInventory.OverflowList.Count;
        m_lblBagSize.text = curCount.ToString() + "/";
        m_lblBagSize.text += PopOpenFieldCharge.selectBag.SlotCount;
        if (curCount >= PopOpenFieldCharge.selectBag.SlotCount)
        {
            m_lblBagSize.color = Color.red;
        }
        else
        {
            m_lblBagSize.color = Color.white;
        }
    }

    public void OnClickExpand()
    {
        A2X.Log("OnClickExpand");
        PlayerOpenFieldInventory.ExpandBag(true, () =>
        {
            UpdateSize();
        });
    }
}
