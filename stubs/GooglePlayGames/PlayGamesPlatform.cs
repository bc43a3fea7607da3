// Stand-in for Google Play Games' PlayGamesPlatform (GooglePlayGames): Activate makes it Social's platform, whose sign-in succeeds with PlayGamesSettings.
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform s_instance;

		readonly PlayGamesLocalUser m_localUser = new PlayGamesLocalUser();

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (s_instance == null) s_instance = new PlayGamesPlatform();
				return s_instance;
			}
		}


		// Social's calls (Social.localUser) go to this platform from now on.
		public static PlayGamesPlatform Activate()
		{
			Social.localUser = Instance.m_localUser;
			return Instance;
		}

		public bool IsAuthenticated() { return m_localUser.authenticated; }

		public void SignOut() { m_localUser.SignOut(); }
	}
}
