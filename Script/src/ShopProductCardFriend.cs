/*
 * Shows one friend-shop item card and buys it with friend points. SetData reads the product table
 * entry for the server's item and fills the title, description, remaining count, icon and a price
 * in FriendPoint. A tap on the card or its buy button opens a confirmation box, and OK calls
 * BuyProduct for the FriendShop store with the item's product id and index.
 */
using UnityEngine;
using Dalsanex.Net.Constants;
using Facebook.Unity;

public class ShopProductCardFriend : ShopProductCard
{
    public UILabel m_lblRemainCount;
    public GameObject m_iconDummy;

    public override void OnClickCard()
    {
        this.OnClickBuy();
    }

    public override void OnClickBuy()
    {
        // Ignores the tap while current holds a card; claiming current before the popup opens
        // keeps repeated taps from opening a second confirmation.
        if (current != null) return;
        current = this;

        A2X.Log("ShopProductCardFriend OnClickBuy");
        // Fallback text, used only when there is no KEY_ProductBuyMsg entry.
        string msg = "この商品を購入しますか？";
        if (LM.GetTrInfo("KEY_ProductBuyMsg") != null)
        {
            msg = LM.Tr("KEY_ProductBuyMsg");
        }
        PopTitleMsgBox.Pop(string.Empty, msg, PopTitleMsgBox.MT_OK_CANCEL, (o) =>
        {
            var iInfo = (ShopItemInfo)m_Info;
            BuyProduct("FriendShop", iInfo.product_id, iInfo.product_idx, () =>
            {
            });
        });
    }

    void Start()
    {
        if (m_lblRemainCount != null)
        {
            m_lblRemainCount.gameObject.SetActive(false);
        }
    }

    public override void SetData(ShopItemInfo info)
    {
        var j = GameData_EX<ProductData, ProductInfo>.GetData(info.product_id);
        this.m_Info = info;

        ItemQualitys quality = default(ItemQualitys);
        if (!string.IsNullOrEmpty(info.quality))
        {
            // The server sends quality as an enum member name. An empty value keeps
            // default(ItemQualitys), which is also used for the icon frame and the price.
            quality = (ItemQualitys)(byte)System.Enum.Parse(typeof(ItemQualitys), info.quality);
        }

        base.SetLimit(j.LimitedSale);
        m_btnBUY.gameObject.SetActive(true);
        m_lblCantBuy.gameObject.SetActive(false);

        m_lblTitle.text = j.Name;
        m_lblDesc.text = j.Desc;

        if (m_lblRemainCount != null)
        {
            m_lblRemainCount.text = "×" + info.quantity;
        }

        UI_Utill.DestroyAllChild(this.m_iconDummy);
        // Only the product's first item gets an icon. A SubType outside the equipment and Material
        // cases falls back to checking Type, and any other item leaves the dummy with no icon.
        ProductItemInfo it = j.Items[0];

        BaseIcon sIcon = null;
        if (it.SubType == "Weapon" || it.SubType == "Armor" || it.SubType == "Accessory")
        {
            EquipIcon icon = EquipIcon.Create(m_iconDummy.transform);
            icon.SetData(it.Id, it.SubType);
            icon.SetFrameSprite(quality);
            sIcon = icon;
        }
        else if (it.SubType == "Material")
        {
            MaterialIcon icon = MaterialIcon.CreateById(it.Id, m_iconDummy.transform);
            icon.SetData(it.Id, it.Amount);
            sIcon = icon;
        }
        else if (it.Type == "Gold" || it.Type == "Crystal")
        {
            MaterialIcon icon = MaterialIcon.Create(null, m_iconDummy.transform);
            icon.SetData(it.Type, it.Amount);
            sIcon = icon;
        }
        if (sIcon != null)
        {
            // Turns off the icon's collider so the icon does not take the touch meant for the
            // card.
            sIcon.GetComponent<BoxCollider>().enabled = false;
        }

        SetPrice(j, (ShopItemInfo)this.m_Info, quality, "FriendPoint");
    }
}
