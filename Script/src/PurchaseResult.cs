/// <summary>
/// Outcome of a purchase.
/// </summary>
public enum PurchaseResult
{
    PurchaseOK = 0,
    PurchaseFail = 1,
}
