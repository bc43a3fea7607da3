// Stand-in for Lidgren.Network's NetServer, written for the game server stand-in.
namespace Lidgren.Network
{
	/// <summary>A peer that accepts connections on Configuration.Port.</summary>
	public class NetServer : NetPeer
	{
		public NetServer(NetPeerConfiguration config) : base(config)
		{
			config.AcceptIncomingConnections = true;
		}
	}
}
