// Stand-in for the OpenIAB billing plugin's OpenIAB (OnePF): nothing is paid; a purchase answers failed unless a test has set one.
using System.Collections.Generic;

namespace OnePF
{
	public static class OpenIAB
	{
		public const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3;

		// Receipts (original json, signature) set by tests, by sku.
		static readonly Dictionary<string, string[]> s_testPurchases = new Dictionary<string, string[]>();

		public static bool IsInitialized { get; private set; }
		public static readonly List<Purchase> Consumed = new List<Purchase>();

		public static void init(Options options) { IsInitialized = true; }

		// For tests only: the next purchase of the sku succeeds with this receipt.
		public static void SetTestPurchase(string sku, string originalJson, string signature)
		{
			s_testPurchases[sku] = new[] { originalJson, signature };
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			string[] receipt;
			if (sku != null && s_testPurchases.TryGetValue(sku, out receipt))
			{
				s_testPurchases.Remove(sku);
				OpenIABEventManager.PurchaseSucceeded(new Purchase(sku, developerPayload, receipt[0], receipt[1]));
				return;
			}
			OpenIABEventManager.PurchaseFailed(BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE, "Billing is not available");
		}

		public static void consumeProduct(Purchase purchase)
		{
			if (purchase != null) Consumed.Add(purchase);
		}
	}
}
