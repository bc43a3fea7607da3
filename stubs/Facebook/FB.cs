// Stand-in for the Facebook SDK's FB (Facebook.Unity): sign-in succeeds with the account of FacebookSettings.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result);

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { }

		/// <summary>
		/// No dialog appears and the requested permissions are granted as asked, whereas the real
		/// SDK asks the user and can report an error or a cancel.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			AccessToken.CurrentAccessToken = new AccessToken(FacebookSettings.TokenString, FacebookSettings.UserId,
				permissions ?? new List<string>());
			if (callback != null) callback(new LoginResult(AccessToken.CurrentAccessToken, null, false));
		}

		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		// Sharing has no effect here.
		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "",
			string linkDescription = "", Uri picture = null, string mediaSource = "")
		{
		}
	}
}
