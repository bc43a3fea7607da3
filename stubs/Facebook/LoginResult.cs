// Stand-in for the Facebook SDK's LoginResult (Facebook.Unity), written from the scripts' calls.
namespace Facebook.Unity
{
	public class LoginResult : ILoginResult
	{
		public LoginResult(AccessToken accessToken, string error, bool cancelled)
		{
			AccessToken = accessToken;
			Error = error;
			Cancelled = cancelled;
		}

		public AccessToken AccessToken { get; private set; }
		public string Error { get; private set; }
		public bool Cancelled { get; private set; }
	}
}
