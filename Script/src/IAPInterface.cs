using System;

/// <summary>
/// In-app billing: buys a cash product and reports the result.
/// </summary>
public interface IAPInterface
{
    void Init();
    void RequestPayment(CashProductInfo info, Action<PurchaseResult> onResult);
}
