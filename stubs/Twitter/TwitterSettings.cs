// Stand-in for the Twitter Kit SDK's settings: the account its sign-in answers with (the host or a test may set them).
namespace TwitterKit.Unity
{
	public static class TwitterSettings
	{
		public static string UserId = "1000000000000000001";
		public static string UserName = "TwitterUser";
	}
}
