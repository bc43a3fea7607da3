// Stand-in for Lidgren.Network's NetPeer, written from the library's calls: real UDP with a small connect handshake.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Lidgren.Network
{
	/// <summary>
	/// One UDP socket and a network thread. Each datagram starts with a kind byte. Status changes
	/// are queued as StatusChanged messages (status byte, reason string). A connection silent for
	/// ConnectionTimeout seconds is dropped; heartbeats go out every PingInterval. Datagrams are sent
	/// at once and not resent (loopback), so FlushSendQueue has nothing to do.
	/// </summary>
	public class NetPeer
	{
		internal const byte KIND_DATA = 0, KIND_CONNECT = 1, KIND_CONNECT_ACK = 2, KIND_DISCONNECT = 3, KIND_HEARTBEAT = 4;
		/// <summary>
		/// Fixed here: a handshake is resent after 1 second, up to 5 sends in all, whereas the
		/// library takes the interval and the count from the configuration's
		/// ResendHandshakeInterval and MaximumHandshakeAttempts.
		/// </summary>
		private const double HANDSHAKE_RESEND = 1.0;
		private const int HANDSHAKE_ATTEMPTS = 5;

		private static long s_NextId = DateTime.UtcNow.Ticks;

		/// <summary>A process-wide switch kept for callers; no effect on loopback.</summary>
		public static bool IsInterNetworkFixed { get; set; }

		protected readonly object m_Lock = new object();
		private readonly Dictionary<IPEndPoint, NetConnection> m_Connections = new Dictionary<IPEndPoint, NetConnection>();
		private readonly ConcurrentQueue<NetIncomingMessage> m_Received = new ConcurrentQueue<NetIncomingMessage>();
		private Socket m_Socket;
		private Thread m_Thread;
		private volatile bool m_Running;

		public NetPeerConfiguration Configuration { get; private set; }
		public long UniqueIdentifier { get; private set; }
		public NetPeerStatistics Statistics { get; private set; }

		public Socket Socket
		{
			get { return m_Socket; }
		}

		/// <summary>The bound local port once started.</summary>
		public int Port
		{
			get { return m_Socket == null ? 0 : ((IPEndPoint)m_Socket.LocalEndPoint).Port; }
		}

		public List<NetConnection> Connections
		{
			get { lock (m_Lock) return new List<NetConnection>(m_Connections.Values); }
		}

		public NetPeer(NetPeerConfiguration config)
		{
			Configuration = config;
			// This comes from a process-wide counter seeded with the current ticks, so peers made
			// in one process get consecutive values. The library instead sets it when the peer
			// starts, from a hash of the machine's network address and the local endpoint.
			UniqueIdentifier = Interlocked.Increment(ref s_NextId);
			Statistics = new NetPeerStatistics();
		}

		/// <summary>Binds the socket and starts the network thread; does nothing if running.</summary>
		public void Start()
		{
			if (m_Running)
				return;
			m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			// The configured buffer sizes are raised to at least 8192 here, while the library
			// gives them to the socket as they are.
			m_Socket.ReceiveBufferSize = Math.Max(8192, Configuration.ReceiveBufferSize);
			m_Socket.SendBufferSize = Math.Max(8192, Configuration.SendBufferSize);
			m_Socket.Bind(new IPEndPoint(Configuration.LocalAddress, Configuration.Port));
			m_Running = true;
			m_Thread = new Thread(NetworkLoop) { IsBackground = true, Name = "Lidgren stand-in " + Configuration.AppIdentifier };
			m_Thread.Start();
		}

		/// <summary>Disconnects every connection with the reason, stops the thread, closes the socket.</summary>
		public void Shutdown(string bye)
		{
			foreach (NetConnection conn in Connections)
				Disconnect(conn, bye);
			// This Shutdown waits up to a second for the network thread and closes the socket
			// before it returns. The library's Shutdown only asks the network thread to close and
			// returns at once.
			m_Running = false;
			if (m_Thread != null && m_Thread != Thread.CurrentThread)
				m_Thread.Join(1000);
			if (m_Socket != null)
				m_Socket.Close();
			m_Socket = null;
		}

		public NetIncomingMessage ReadMessage()
		{
			NetIncomingMessage msg;
			return m_Received.TryDequeue(out msg) ? msg : null;
		}

		public NetOutgoingMessage CreateMessage()
		{
			return new NetOutgoingMessage();
		}

		/// <summary>
		/// The capacity is ignored here, while the library sets up a buffer of that size.
		/// </summary>
		public NetOutgoingMessage CreateMessage(int initialCapacity)
		{
			return new NetOutgoingMessage();
		}

		/// <summary>Messages are not pooled; the garbage collector takes them.</summary>
		public void Recycle(NetIncomingMessage msg)
		{
		}

		public void FlushSendQueue()
		{
		}

		/// <summary>Dropped unless the recipient is connected. Channel and method do not matter here.</summary>
		public void SendMessage(NetOutgoingMessage msg, NetConnection recipient, NetDeliveryMethod method, int sequenceChannel)
		{
			lock (m_Lock)
			{
				if (recipient == null || recipient.Status != NetConnectionStatus.Connected)
					return;
				Statistics.SentMessages++;
				SendRaw(recipient, KIND_DATA, msg.PeekDataBuffer());
			}
		}

		/// <summary>Queued as UnconnectedData from this peer's own socket for its ReadMessage, if that type is enabled.</summary>
		public void SendUnconnectedToSelf(NetOutgoingMessage msg)
		{
			if (!Configuration.IsMessageTypeEnabled(NetIncomingMessageType.UnconnectedData))
				return;
			byte[] data = msg.PeekDataBuffer();
			m_Received.Enqueue(new NetIncomingMessage(NetIncomingMessageType.UnconnectedData, data, 0, data.Length) { SenderEndPoint = (IPEndPoint)m_Socket.LocalEndPoint });
		}

		internal void Disconnect(NetConnection conn, string reason)
		{
			lock (m_Lock)
			{
				if (conn.Status == NetConnectionStatus.Disconnected || conn.Status == NetConnectionStatus.None)
					return;
				NetBuffer bye = new NetBuffer();
				bye.Write(reason ?? "");
				SendRaw(conn, KIND_DISCONNECT, bye.PeekDataBuffer());
				SetStatus(conn, NetConnectionStatus.Disconnecting, reason);
				SetStatus(conn, NetConnectionStatus.Disconnected, reason);
			}
		}

		/// <summary>Starts a handshake to host:port; the caller holds m_Lock.</summary>
		internal NetConnection BeginConnect(IPEndPoint remote)
		{
			if (!m_Running)
				throw new NetException("Must call Start() first");
			NetConnection conn = new NetConnection(this, remote);
			m_Connections[remote] = conn;
			SetStatus(conn, NetConnectionStatus.InitiatedConnect, "Locally requested connect");
			SendConnect(conn);
			return conn;
		}

		private void SendConnect(NetConnection conn)
		{
			NetBuffer hail = new NetBuffer();
			hail.Write(Configuration.AppIdentifier);
			conn.m_HandshakeAttempts++;
			SendRaw(conn, KIND_CONNECT, hail.PeekDataBuffer());
		}

		/// <summary>Queues the status message; a Disconnected connection is forgotten.</summary>
		private void SetStatus(NetConnection conn, NetConnectionStatus status, string reason)
		{
			conn.Status = status;
			if (status == NetConnectionStatus.Disconnected)
			{
				NetConnection known;
				if (m_Connections.TryGetValue(conn.RemoteEndPoint, out known) && known == conn)
					m_Connections.Remove(conn.RemoteEndPoint);
			}
			NetBuffer b = new NetBuffer();
			b.Write((byte)status);
			b.Write(reason ?? "");
			m_Received.Enqueue(new NetIncomingMessage(NetIncomingMessageType.StatusChanged, b.PeekDataBuffer(), 0, b.LengthBytes) { SenderConnection = conn, SenderEndPoint = conn.RemoteEndPoint });
		}

		private void SendRaw(NetConnection conn, byte kind, byte[] payload)
		{
			Socket socket = m_Socket;
			if (socket == null)
				return;
			byte[] datagram = new byte[payload.Length + 1];
			datagram[0] = kind;
			Buffer.BlockCopy(payload, 0, datagram, 1, payload.Length);
			try
			{
				socket.SendTo(datagram, conn.RemoteEndPoint);
				Statistics.SentPackets++;
				Statistics.SentBytes += datagram.Length;
				conn.m_LastSent = NetTime.Now;
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void NetworkLoop()
		{
			byte[] buffer = new byte[65536];
			while (m_Running)
			{
				try
				{
					Socket socket = m_Socket;
					while (socket != null && socket.Poll(10000, SelectMode.SelectRead))
					{
						EndPoint from = new IPEndPoint(IPAddress.Any, 0);
						int n = socket.ReceiveFrom(buffer, ref from);
						if (n > 0)
							lock (m_Lock)
								OnDatagram((IPEndPoint)from, buffer, n);
					}
				}
				catch (SocketException)
				{
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				lock (m_Lock)
					Heartbeat(NetTime.Now);
			}
		}

		private void OnDatagram(IPEndPoint from, byte[] data, int length)
		{
			Statistics.ReceivedPackets++;
			Statistics.ReceivedBytes += length;
			NetConnection conn;
			m_Connections.TryGetValue(from, out conn);
			if (conn != null)
				conn.m_LastHeard = NetTime.Now;
			NetIncomingMessage body = new NetIncomingMessage(NetIncomingMessageType.Data, data, 1, length - 1) { SenderConnection = conn, SenderEndPoint = from };

			switch (data[0])
			{
				case KIND_CONNECT:
					if (!Configuration.AcceptIncomingConnections)
						return;
					if (body.ReadString() != Configuration.AppIdentifier)
					{
						NetBuffer bye = new NetBuffer();
						bye.Write("Wrong application identifier!");
						SendRaw(new NetConnection(this, from), KIND_DISCONNECT, bye.PeekDataBuffer());
						return;
					}
					if (conn == null)
					{
						conn = new NetConnection(this, from);
						m_Connections[from] = conn;
					}
					SendRaw(conn, KIND_CONNECT_ACK, new byte[0]);
					if (conn.Status != NetConnectionStatus.Connected)
						SetStatus(conn, NetConnectionStatus.Connected, "Connected");
					break;
				case KIND_CONNECT_ACK:
					if (conn != null && conn.Status == NetConnectionStatus.InitiatedConnect)
						SetStatus(conn, NetConnectionStatus.Connected, "Connected");
					break;
				case KIND_DISCONNECT:
					if (conn != null)
						SetStatus(conn, NetConnectionStatus.Disconnected, body.ReadString());
					break;
				case KIND_DATA:
					if (conn != null && conn.Status == NetConnectionStatus.Connected)
					{
						Statistics.ReceivedMessages++;
						m_Received.Enqueue(body);
					}
					break;
			}
		}

		private void Heartbeat(double now)
		{
			foreach (NetConnection conn in new List<NetConnection>(m_Connections.Values))
			{
				if (conn.Status == NetConnectionStatus.InitiatedConnect && now - conn.m_LastSent >= HANDSHAKE_RESEND)
				{
					if (conn.m_HandshakeAttempts >= HANDSHAKE_ATTEMPTS)
						SetStatus(conn, NetConnectionStatus.Disconnected, "Failed to establish connection - no response from remote host");
					else
						SendConnect(conn);
				}
				else if (conn.Status == NetConnectionStatus.Connected)
				{
					if (now - conn.m_LastHeard > Configuration.ConnectionTimeout)
						SetStatus(conn, NetConnectionStatus.Disconnected, "Connection timed out");
					else if (now - conn.m_LastSent >= Configuration.PingInterval)
						SendRaw(conn, KIND_HEARTBEAT, new byte[0]);
				}
			}
		}
	}
}
