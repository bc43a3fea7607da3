// Stand-in for Lidgren.Network's NetConnection, written from the library's calls.
using System.Net;

namespace Lidgren.Network
{
	public class NetConnection
	{
		public NetPeer Peer { get; private set; }
		public IPEndPoint RemoteEndPoint { get; private set; }
		public NetConnectionStatus Status { get; internal set; }

		internal double m_LastHeard;
		internal double m_LastSent;
		internal int m_HandshakeAttempts;

		internal NetConnection(NetPeer peer, IPEndPoint remote)
		{
			Peer = peer;
			RemoteEndPoint = remote;
			m_LastHeard = NetTime.Now;
		}

		/// <summary>The reason reaches the other side in its Disconnected status message.</summary>
		public void Disconnect(string byeMessage)
		{
			Peer.Disconnect(this, byeMessage);
		}
	}
}
