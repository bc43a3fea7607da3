// Stand-in for Google Play Games' PlayGamesLocalUser (the signed-in player): sign-in succeeds with the account of PlayGamesSettings.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		public bool authenticated { get; private set; }
		public string id { get { return authenticated ? PlayGamesSettings.UserId : string.Empty; } }
		public string userName { get { return authenticated ? PlayGamesSettings.UserName : string.Empty; } }
		public string idToken { get { return authenticated ? PlayGamesSettings.IdToken : string.Empty; } }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			if (callback != null) callback(true);
		}

		internal void SignOut() { authenticated = false; }
	}
}
