/*
 * Shows a single recommended cash product and drives its purchase. Pop stores the shop entry,
 * looks up the matching cash product by product_id, and stacks the popup above the caller or the
 * GUI root. Pressing OK opens a price confirmation. Confirming starts the guest-aware buy check,
 * whose result arrives in OnBillResult.
 */
using UnityEngine;

public class PopRecommendUnique : A2X_UI_Base
{
    public UITexture            m_SceneBG;

    public UIButton m_btnOK;

    ShopPropertyInfo    m_recvInfo;     // RC CASH 상품 정보
    CashProductInfo     m_cInfo;        // CASH 혹은 INK 상품 정보

    public static PopRecommendUnique Pop(MonoBehaviour under, ShopPropertyInfo sInfo)
    {
        // Unlike the other shop popups, this prefab is added with false as the second argument.
        PopRecommendUnique popup = A2X_UI_Base.AddUI<PopRecommendUnique>("Prefabs/In_Asset/NGUI/_BaseObj/PopRecommendUnique", false);

        popup.SetData(sInfo);

        if(under != null)
        {
            UI_Utill.SetPanelDepthUp(under.gameObject, popup.gameObject);
        }
        else
        {
            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot , popup.gameObject);
        }

        return popup;
    }

    void Awake()
    {
        // The texture is assigned without a null check, so a missing resource leaves the
        // background without a texture.
        this.m_SceneBG.mainTexture = ResourceDB.GetResource<Texture>("recommend_banner");
    }

    protected override void OnDestroy()
    {
       
        base.OnDestroy();

        EventManager.dispatchEvent("PopRecommendUnique destroy", null);

    }

    public void Close()
    {
        NGUITools.Destroy(gameObject);
    }

    // 상품 정보를 받아 저장하고, 캐시 상품 정보를 조회함.
    public void SetData(ShopPropertyInfo sInfo)
    {
        m_recvInfo  = sInfo;
        // sInfo must not be null, because its product_id is read at once. The m_cInfo found here
        // is what the purchase later uses.
        m_cInfo     = GameData_EX<CashProductData, CashProductInfo>.GetData(m_recvInfo.product_id);
    }

    public void OnOK()
    {
        A2X.Log("ShopProductCardPackage OnClickBuy");

        // The confirmation is parented to the nearest A2X_UI_Base above this object. The purchase
        // starts only from its confirm callback.
        PopPriceConfirmPackage.Pop(UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject), true, m_recvInfo, () =>
            {
                ShopProductCard.CheckGuestBuy(m_cInfo, OnBillResult);
            }
        );
    }

    void OnBillResult(PurchaseResult r)
    {
        // The OK button is disabled for every result, success or failure. Analytics fire only on
        // PurchaseOK, and only when the shop entry is non-null.
        UI_Utill.ButtonEnable(m_btnOK, false);

        if (r == PurchaseResult.PurchaseOK)
        {
            if (m_recvInfo != null)
            {
                AnalyticsTJ.TrackEvent("CashBuy", m_recvInfo.product_id, m_recvInfo.product_id, 1);
            }
        }
        else
        {
        }
    }
}
