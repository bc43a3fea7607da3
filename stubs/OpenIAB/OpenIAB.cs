// Stand-in for the OpenIAB billing plugin's OpenIAB (OnePF): nothing is paid; every purchase answers failed.
using System.Collections.Generic;

namespace OnePF
{
	public static class OpenIAB
	{
		public const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3;

		public static readonly List<Purchase> Consumed = new List<Purchase>();

		public static void init(Options options) { }

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			OpenIABEventManager.PurchaseFailed(BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE, "Billing is not available");
		}

		public static void consumeProduct(Purchase purchase)
		{
			if (purchase != null) Consumed.Add(purchase);
		}
	}
}
