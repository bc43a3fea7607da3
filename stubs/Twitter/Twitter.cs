// Stand-in for the Twitter Kit SDK's Twitter (TwitterKit.Unity): sign-in succeeds with the account of TwitterSettings.
using System;

namespace TwitterKit.Unity
{
	public static class Twitter
	{
		public static TwitterSession Session { get; private set; }

		public static void Init() { }

		public static void LogIn(Action<TwitterSession> success, Action<string> failure)
		{
			Session = new TwitterSession(TwitterSettings.UserId, TwitterSettings.UserName);
			if (success != null) success(Session);
		}

		public static void LogOut() { Session = null; }
	}
}
