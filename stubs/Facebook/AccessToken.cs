// Stand-in for the Facebook SDK's AccessToken (Facebook.Unity), written from the scripts' calls.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			Permissions = permissions;
		}

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
	}
}
