/*
 * Recommend-shop package card that reuses the package card's display and purchase flow. After a
 * successful purchase it reloads PopRecommendShop's crystal list and skips the monthly and newbie
 * account updates.
 */
using UnityEngine;
using Facebook.Unity;
using fastJSON;

public class ShopProductCardRecommend : ShopProductCardPackage
{
    public override void OnClickCard()
    {
        OnClickBuy();
    }

    protected override void OnBillResult(PurchaseResult r)
    {
        if (r == PurchaseResult.PurchaseOK)
        {
            var wInfo = m_Info as ShopPropertyInfo;
            if (wInfo != null)
            {
                this.SetData(wInfo);

                PopRecommendShop popme = UI_Utill.GetA2XComponent<PopRecommendShop>();
                popme.m_ShopProductListCrystal.ReqData("Package", false, (JsonData data) => { });

                AnalyticsTJ.TrackEvent("CashBuy", wInfo.product_id, wInfo.product_id, 1);
            }
        }
    }
}
