// Stand-in for the Facebook SDK's settings: the account its sign-in answers with (the host or a test may set them).
namespace Facebook.Unity
{
	public static class FacebookSettings
	{
		public static string UserId = "100000000000001";
		public static string TokenString = "stand-in-facebook-token";
	}
}
