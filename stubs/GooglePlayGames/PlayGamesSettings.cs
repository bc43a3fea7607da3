// Stand-in for Google Play Games' settings: the account its sign-in answers with (the host or a test may set them).
namespace GooglePlayGames
{
	public static class PlayGamesSettings
	{
		public static string UserId = "g00000000000000000001";
		public static string UserName = "PlayGamesUser";
		public static string IdToken = "stand-in-play-games-token";
	}
}
