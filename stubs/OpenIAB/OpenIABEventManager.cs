// Stand-in for the OpenIAB billing plugin's OpenIABEventManager (OnePF: the store's answers), written from the scripts' calls.
using System;

namespace OnePF
{
	public static class OpenIABEventManager
	{
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;

		internal static void PurchaseFailed(int errorCode, string error)
		{
			if (purchaseFailedEvent != null) purchaseFailedEvent(errorCode, error);
		}
	}
}
