// Stand-in for the game server's real-time session: one connected client.
using System.Collections.Generic;
using Dalsanex.Net.Constants;
using Lidgren.Network;

namespace GameServer
{
	public class RealtimeSession
	{
		public NetConnection Connection { get; private set; }
		public string USN { get; set; }
		public string Token { get; set; }
		public string Name { get; set; }
		public string DeviceType { get; set; }
		public bool IsLoggedIn { get; set; }
		public HashSet<ServiceTypes> Services { get; private set; }

		public RealtimeSession(NetConnection connection)
		{
			Connection = connection;
			Services = new HashSet<ServiceTypes>();
		}
	}
}
