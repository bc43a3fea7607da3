/*
 * Keeps one DontDestroyOnLoad component that carries one purchase at a time. RequestPayment stores
 * the product and callback, asks the server for a payment code and hands it to the store. The
 * store's success or failure then arrives through OpenIABEventManager. Init must run before any
 * purchase, or those events are never heard. Finish clears the stored purchase before calling
 * back, so each stored callback runs at most once.
 */
using System;
using UnityEngine;
using fastJSON;
using OnePF;

/// <summary>
/// Billing through the OpenIAB plugin: the server issues a payment code, the store takes the
/// payment, the server checks the receipt and grants the goods. Only a purchase the store reports
/// as succeeded and the server accepts answers PurchaseOK.
/// </summary>
public class IAP_OpenIAB : MonoBehaviour, IAPInterface
{
    /// <summary>
    /// Made on the first InitInstance call; later calls return the same component.
    /// </summary>
    private static IAP_OpenIAB _instance = null;

    private CashProductInfo m_Product;
    private Action<PurchaseResult> m_OnResult;

    public static IAPInterface InitInstance()
    {
        if (_instance == null)
        {
            GameObject obj = new GameObject("IAP_OpenIAB");
            GameObject.DontDestroyOnLoad(obj);
            _instance = obj.AddComponent<IAP_OpenIAB>();
        }
        return _instance;
    }

    public void Init()
    {
        OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceeded;
        OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;
        OpenIAB.init(new Options());
    }

    void OnDestroy()
    {
        OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
        OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailed;
    }

    public void RequestPayment(CashProductInfo info, Action<PurchaseResult> onResult)
    {
        m_Product = info;
        m_OnResult = onResult;
        // A second request before the first finishes replaces the stored product and callback, so
        // the first caller never hears back.
        ClientNet.webServer.REQ_BillingPayload((rcode, data) =>
        {
            if (rcode != 0 || data == null)
            {
                Finish(PurchaseResult.PurchaseFail);
                return;
            }
            // The payment code is sent as the store's developer payload, which comes back in the
            // success event and goes to REQ_Billing.
            OpenIAB.purchaseProduct(info.StoreCode, data.GetString("payment_code"));
        });
    }

    void OnPurchaseSucceeded(Purchase purchase)
    {
        // A success event that arrives when no purchase is pending, for example after Finish, is
        // ignored.
        if (m_Product == null)
            return;
        ClientNet.webServer.REQ_Billing(m_Product.Id, purchase.DeveloperPayload, purchase.OriginalJson, purchase.Signature, (rcode, json) =>
        {
            if (rcode != 0)
            {
                Finish(PurchaseResult.PurchaseFail);
                return;
            }
            // Granted: the store may now forget the purchase.
            OpenIAB.consumeProduct(purchase);
            PopItemGetList p = PopItemGetList.pop(LM.Tr("KEY_BuyedGoods"), NGUIScene.guiRoot, true);
            p.SetDataAndRecv(json, null);
            JsonData act = json.GetObject("account");
            if (act != null)
                PlayerHeros.Account.SetData(act, true);
            Finish(PurchaseResult.PurchaseOK);
        });
    }

    void OnPurchaseFailed(int errorCode, string error)
    {
        A2X.LogWarning("IAP_OpenIAB purchase failed : " + errorCode + " " + error);
        Finish(PurchaseResult.PurchaseFail);
    }

    void Finish(PurchaseResult result)
    {
        // The callback is taken and cleared before it runs, so a callback that starts a new
        // RequestPayment keeps its new state.
        Action<PurchaseResult> cb = m_OnResult;
        m_OnResult = null;
        m_Product = null;
        if (cb != null)
            cb(result);
    }
}
