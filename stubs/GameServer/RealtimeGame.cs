// Stand-in for the game's server: the real-time service's game packets (lobby, channels, fields, dungeons, battles, parties).
namespace GameServer
{
	public class RealtimeGame
	{
		private readonly RealtimeServer m_Server;
		private readonly WebApiServer m_Web;

		public RealtimeGame(RealtimeServer server, WebApiServer web)
		{
			m_Server = server;
			m_Web = web;
		}

		public void Register()
		{
		}
	}
}
