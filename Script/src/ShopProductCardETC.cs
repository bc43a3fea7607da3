/*
 * An item-shop card priced in crystals that shows a product's first item as an icon and buys it
 * through the base BuyProduct under the "ItemShop" category. SetData parses the item quality,
 * rebuilds the icon and prices the card with the "Crystal" pay type. Before asking for
 * confirmation, OnClickBuy checks for stock and for a full material stack.
 */
using UnityEngine;
using Dalsanex.Net.Constants;
public class ShopProductCardETC : ShopProductCard {
    public UILabel m_lblRemainCount;
    public GameObject m_iconDummy;
    void Start() {
        if (m_lblRemainCount != null) {
            // The remaining-count label is filled by SetData but hidden at start.
            m_lblRemainCount.gameObject.SetActive(false);
        }
    }

    public override void OnClickCard()
    {
        OnClickBuy();
    }
    public override void OnClickBuy()
    {
        if (current != null) return;
        // The lock is taken before the checks below, so a refused click still blocks other buys
        // for one second.
        current = this;
        A2X.Log("ShopProductCardETC OnClickBuy");
        ShopItemInfo sInfo = (ShopItemInfo)this.m_Info;
        ProductInfo info = ProductData.GetData(sInfo.product_id);
        if (sInfo.quantity <= 0) {
            PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_SoldOutDesc"), "MT_OK");
            return;
        }

        // Only the product's first item is checked for stack capacity.
        ProductItemInfo pii = info.Items[0];
        if (pii.SubType == "Material") {
            var item = PlayerInventory.GetItemByID(pii.Id);
            if (item != null) {
                var t = item.GetStaticInfo() as MaterialInfo;
                // Refuses when the buy would overflow a stackable material: with Count 95, Amount
                // 10 and StackCount 99, 105 exceeds 99, so a full-inventory message shows and
                // nothing is sent.
                if (t.IsStackable && item.Count + pii.Amount > t.StackCount()) {
                    if (t.Id == "event_rune")
                        PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_RuneInvenFullMsg", t.StackCount()), "MT_OK");
                    else
                        PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_InvenFullMsg"), "MT_OK");
                    return;
                }
            }
        }

        string msgTr = LM.Tr("KEY_ProductBuyMsg");
        PopTitleMsgBox.Pop(string.Empty, msgTr, PopTitleMsgBox.MT_OK_CANCEL,
            (object o) => {
                BuyProduct("ItemShop", sInfo.product_id, sInfo.product_idx, () => {
                    // Reports the first non-FriendPoint price of the product as the spent amount
                    // once the purchase succeeds.
                    var p = GetPrice(info, false);
                    AnalyticsTJ.TrackEvent("CyrtalUse", "BuyProduct", null, p.Price);
                });
            });
    }
    public override void SetData(ShopItemInfo info)
    {
        ProductInfo pInfo = ProductData.GetData(info.product_id);
        m_Info = info;
        ItemQualitys q = default(ItemQualitys);
        if (!info.quality.IsNullOrEmpty()) {
            // Enum.Parse throws on a name that is not an ItemQualitys member; a null or empty
            // quality keeps the default.
            q = (ItemQualitys)System.Enum.Parse(typeof(ItemQualitys), info.quality);
        }
        SetLimit(pInfo.LimitedSale);
        m_btnBUY.gameObject.SetActive(true);
        m_lblCantBuy.gameObject.SetActive(false);
        m_lblTitle.text = pInfo.Name;
        m_lblDesc.text = pInfo.Desc;
        if (m_lblRemainCount != null) {
            m_lblRemainCount.text = "×" + info.quantity;
        }
        // Clears the previous icon so a reused card does not stack icons.
        UI_Utill.DestroyAllChild(this.m_iconDummy);
        ProductItemInfo ii = pInfo.Items[0];
        BaseIcon icon = null;

        // Equipment gets a frame for the parsed quality, materials show their amount, and Gold or
        // Crystal currency uses a material icon. Any other type gets no icon.
        if (ii.SubType == "Weapon" || ii.SubType == "Armor" || ii.SubType == "Accessory") {
            var temp = EquipIcon.Create(m_iconDummy.transform);
            temp.SetData(ii.Id, ii.SubType, "Normal");
            temp.SetFrameSprite(q);
            icon = temp;
        } else if (ii.SubType == "Material") {
            var temp = MaterialIcon.CreateById(ii.Id, m_iconDummy.transform);
            temp.SetData(ii.Id, ii.Amount);
            icon = temp;
        } else if (ii.Type == "Gold" || ii.Type == "Crystal") {
            var temp = MaterialIcon.Create(null, m_iconDummy.transform);
            temp.SetData(ii.Type, ii.Amount);
            icon = temp;
        }
        if (icon != null) {
            // Turns off the icon's collider so the icon does not take clicks.
            icon.GetComponent<BoxCollider>().enabled = false;
        }
        // m_Info is the same ShopItemInfo passed in, and the card is priced in crystals.
        SetPrice(pInfo, (ShopItemInfo)m_Info, q, "Crystal");
    }
}
