/*
 * An elite-shop card that follows the item-shop card layout but buys under the "EliteShop"
 * category and is priced with the "ElitePoint" pay type. OnClickBuy asks for confirmation and then
 * calls BuyProduct, with no stock or stack checks beforehand. A sold-out card relies on SetPrice
 * having hidden the buy button.
 */
using UnityEngine;
using Dalsanex.Net.Constants;
public class ShopProductCardElitePoint : ShopProductCard
{
    public UILabel m_lblRemainCount;
    public GameObject m_iconDummy;
    void Start()
    {
        if (m_lblRemainCount != null)
        {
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
        current = this;
        A2X.Log("ShopProductCardElitePoint OnClickBuy");
        // A built-in message is used when the localization key has no entry.
        string msgTr = "この商品を購入しますか？";
        if (LM.GetTrInfo("KEY_ProductBuyMsg") != null)
        {
            msgTr = LM.Tr("KEY_ProductBuyMsg");
        }

        PopTitleMsgBox.Pop(string.Empty, msgTr, PopTitleMsgBox.MT_OK_CANCEL,
            (object o) =>
            {
                // m_Info is read when the player confirms, not when the button is clicked.
                ShopItemInfo sInfo = (ShopItemInfo)this.m_Info;
                // Passes an empty callback, so nothing extra runs after a successful purchase.
                BuyProduct("EliteShop", sInfo.product_id, sInfo.product_idx, () => {
                });
            });
    }
    public override void SetData(ShopItemInfo info)
    {
        ProductInfo pInfo = ProductData.GetData(info.product_id);
        m_Info = info;
        ItemQualitys q = default(ItemQualitys);
        if (!info.quality.IsNullOrEmpty())
        {
            // Enum.Parse throws on an unknown quality name; a null or empty quality keeps the
            // default.
            q = (ItemQualitys)System.Enum.Parse(typeof(ItemQualitys), info.quality);
        }
        SetLimit(pInfo.LimitedSale);
        m_btnBUY.gameObject.SetActive(true);
        m_lblCantBuy.gameObject.SetActive(false);
        m_lblTitle.text = pInfo.Name;
        m_lblDesc.text = pInfo.Desc;
        if (m_lblRemainCount != null)
        {
            m_lblRemainCount.text = "×" + info.quantity;
        }
        // Removes the old icon before building the new one, as the card may be filled more than
        // once.
        UI_Utill.DestroyAllChild(this.m_iconDummy);
        ProductItemInfo ii = pInfo.Items[0];
        BaseIcon icon = null;

        if (ii.SubType == "Weapon" || ii.SubType == "Armor" || ii.SubType == "Accessory")
        {
            EquipIcon temp = EquipIcon.Create(m_iconDummy.transform);
            temp.SetData(ii.Id, ii.SubType, "Normal");
            temp.SetFrameSprite(q);
            icon = temp;
        }
        else if (ii.SubType == "Material")
        {
            MaterialIcon temp = MaterialIcon.CreateById(ii.Id, m_iconDummy.transform);
            temp.SetData(ii.Id, ii.Amount);
            icon = temp;
        }
        else if (ii.Type == "Gold" || ii.Type == "Crystal")
        {
            MaterialIcon temp = MaterialIcon.Create(null, m_iconDummy.transform);
            temp.SetData(ii.Type, ii.Amount);
            icon = temp;
        }
        if (icon != null)
        {
            // The icon's collider is disabled so the icon does not take clicks.
            icon.GetComponent<BoxCollider>().enabled = false;
        }
        // The price is looked up for the ElitePoint pay type; when the product has none, the price
        // label keeps its earlier text.
        SetPrice(pInfo, (ShopItemInfo)m_Info, q, "ElitePoint");
    }
}
