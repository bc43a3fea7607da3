// Stand-in for Lidgren.Network's NetClient, written from the library's calls.
using System.Net;
using System.Net.Sockets;

namespace Lidgren.Network
{
	/// <summary>A peer with one connection, to the server.</summary>
	public class NetClient : NetPeer
	{
		public NetConnection ServerConnection { get; private set; }

		public NetClient(NetPeerConfiguration config) : base(config)
		{
		}

		/// <summary>Throws while a connection is still open or being made.</summary>
		public NetConnection Connect(string host, int port)
		{
			IPAddress address;
			if (!IPAddress.TryParse(host, out address))
				address = System.Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork);
			lock (m_Lock)
			{
				if (ServerConnection != null && ServerConnection.Status != NetConnectionStatus.Disconnected)
					throw new NetException("Connect attempt failed; Already connected");
				ServerConnection = BeginConnect(new IPEndPoint(address, port));
				return ServerConnection;
			}
		}

		public void Disconnect(string byeMessage)
		{
			if (ServerConnection != null)
				ServerConnection.Disconnect(byeMessage);
		}

		public void SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method, int sequenceChannel)
		{
			SendMessage(msg, ServerConnection, method, sequenceChannel);
		}
	}
}
