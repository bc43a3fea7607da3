/*
 * Fills a gold-shop card's title, description and icon from the product data, and starts a
 * purchase without confirmation on any tap.
 */
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// Gold shop card; buys immediately with no confirmation popup, passing index 0.
/// </summary>
public class ShopProductCardGold : ShopProductCard
{

    public override void OnClickCard()
    {
        this.OnClickBuy();
    }

    public override void OnClickBuy()
    {
        if (current != null) return;
        current = this;

        A2X.Log("ShopProductCardGold OnClickBuy");
        var gInfo = (ShopPropertyInfo)m_Info;
        BuyProduct("Gold", gInfo.product_id, 0, () =>
        {
        });
    }

    public override void SetData(ShopPropertyInfo sInfo)
    {
        var pInfo = GameData_EX<ProductData, ProductInfo>.GetData(sInfo.product_id);
        // OnClickBuy later casts this stored value to ShopPropertyInfo, so SetData must run before
        // the card can be clicked.
        this.m_Info = sInfo;

        m_lblTitle.text = pInfo.Name;
        m_lblDesc.text = pInfo.Desc;

        // The buy button is always shown and the can't-buy label hidden, because gold products
        // have no limit state.
        this.m_btnBUY.gameObject.SetActive(true);
        this.m_lblCantBuy.gameObject.SetActive(false);

        m_sprIcon.spriteName = pInfo.Icon;
    }
}
