using UnityEngine;

public class ShopProductCardCrystal : ShopProductCard
{
    public override void OnClickCard()
    {
        OnClickBuy();
    }
    public override void OnClickBuy()
    {
        if (current != null) return;
        current = this;
        A2X.Log("ShopProductCardCrystal OnClickBuy");
        CashProductInfo info = this.m_Info as CashProductInfo;
        #if UNITY_EDITOR || UNITY_STANDALONE_OSX
        CheckGuestBuy(info, OnBillResult);
        #else
        CheckGuestBuy(info, OnBillResult);
        #endif
    }

    void OnBillResult(PurchaseResult r)
    {
        if (r == PurchaseResult.PurchaseOK)
        {
            CashProductInfo info = this.m_Info as CashProductInfo;
            if (info != null)
            {
                AnalyticsTJ.TrackEvent("CashBuy",info.Id,info.Id, 1);
            }
        }
        else
        {
        }
    }
    public override void SetData(ShopPropertyInfo sInfo)
    {
        CashProductInfo info = CashProductData.GetData(sInfo.product_id);
        m_Info = info;
        SetLimit(info.LimitedSale);
        m_lblTitle.text = info.Name;
        if (A2X.isLog()) {
            m_lblTitle.text = m_lblTitle.text + "\n" + info.Id;
        }

        m_lblDesc.text = info.Desc;
        m_btnBUY.gameObject.SetActive(true);
        m_lblCantBuy.gameObject.SetActive(false);
        m_sprIcon.spriteName = info.Icon;
        SetPrice(info.Prices[0], sInfo);
    }
}
