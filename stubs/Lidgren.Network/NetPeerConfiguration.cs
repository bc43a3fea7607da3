// Stand-in for Lidgren.Network's NetPeerConfiguration, written from the library's calls.
using System.Net;

namespace Lidgren.Network
{
	/// <summary>
	/// Peers connect only when their AppIdentifier matches. Times are in seconds. The buffer,
	/// recycling and capacity settings are kept but change nothing here.
	/// </summary>
	public class NetPeerConfiguration
	{
		private NetIncomingMessageType m_Enabled = NetIncomingMessageType.Data | NetIncomingMessageType.StatusChanged | NetIncomingMessageType.ErrorMessage | NetIncomingMessageType.WarningMessage;

		public string AppIdentifier { get; private set; }
		public IPAddress LocalAddress { get; set; }
		/// <summary>0 picks a free port.</summary>
		public int Port { get; set; }
		public bool AcceptIncomingConnections { get; set; }
		public bool AutoFlushSendQueue { get; set; }
		public float ConnectionTimeout { get; set; }
		public float PingInterval { get; set; }
		public int ReceiveBufferSize { get; set; }
		public int SendBufferSize { get; set; }
		public bool UseMessageRecycling { get; set; }
		public int RecycledCacheMaxCount { get; set; }
		public int DefaultOutgoingMessageCapacity { get; set; }

		public NetPeerConfiguration(string appIdentifier)
		{
			AppIdentifier = appIdentifier;
			LocalAddress = IPAddress.Loopback;
			ConnectionTimeout = 25f;
			PingInterval = 4f;
			ReceiveBufferSize = 131071;
			SendBufferSize = 131071;
		}

		public void EnableMessageType(NetIncomingMessageType type)
		{
			m_Enabled |= type;
		}

		public bool IsMessageTypeEnabled(NetIncomingMessageType type)
		{
			return (m_Enabled & type) == type;
		}
	}
}
