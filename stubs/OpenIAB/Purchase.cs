// Stand-in for the OpenIAB billing plugin's Purchase (OnePF: a store receipt), written from the scripts' calls.
namespace OnePF
{
	public class Purchase
	{
		public string Sku { get; private set; }
		public string DeveloperPayload { get; private set; }
		public string OriginalJson { get; private set; }
		public string Signature { get; private set; }
	}
}
