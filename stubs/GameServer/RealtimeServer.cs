// Stand-in for the game's real-time server: the Dalsanex protocol over the Lidgren stand-in on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Dalsanex.Net.Client;
using Dalsanex.Net.Constants;
using Dalsanex.Net.Protobuf;
using fastJSON;
using Lidgren.Network;

namespace GameServer
{
	/// <summary>
	/// Sends the server hello on connect, answers login/logout system messages, and hands user
	/// packets to the handler registered for their PacketIds (Register adds or replaces one). The
	/// handlers run on the server's own thread.
	/// </summary>
	public class RealtimeServer
	{
		private readonly string m_Host;
		private readonly string m_ServerName;
		private readonly Dictionary<PacketIds, Action<RealtimeSession, DalsanexPacket>> m_Handlers = new Dictionary<PacketIds, Action<RealtimeSession, DalsanexPacket>>();
		private readonly Dictionary<NetConnection, RealtimeSession> m_Sessions = new Dictionary<NetConnection, RealtimeSession>();
		private readonly DalsanexMsgSerializer m_Serializer = new DalsanexMsgSerializer();
		private NetServer m_Net;
		private Thread m_Thread;
		private volatile bool m_Running;

		/// <summary>Where the server reports what it does; Console by default.</summary>
		public Action<string> Log = Console.WriteLine;
		/// <summary>Whether a USN's auth token is the one the web API gave (set by the host that joins them).</summary>
		public Func<string, string, bool> CheckToken;

		public RealtimeServer(string host = "127.0.0.1", string serverName = "GameServer")
		{
			m_Host = host;
			m_ServerName = serverName;
			Register(PacketIds.ZP_PING, OnPing);
			Register(PacketIds.ZP_ENTER_SERVICE, OnEnterService);
			Register(PacketIds.ZP_LEAVE_SERVICE, OnLeaveService);
			Register(PacketIds.ZP_CHAT_EVENT, OnChat);
		}

		public int Port
		{
			get { return m_Net == null ? 0 : m_Net.Port; }
		}

		public IEnumerable<PacketIds> HandledPackets
		{
			get { return m_Handlers.Keys; }
		}

		public List<RealtimeSession> Sessions
		{
			get { lock (m_Sessions) return m_Sessions.Values.ToList(); }
		}

		public void Register(PacketIds id, Action<RealtimeSession, DalsanexPacket> handler)
		{
			m_Handlers[id] = handler;
		}

		/// <summary>Port 0 picks a free one (see Port).</summary>
		public void Start(int port)
		{
			var config = new NetPeerConfiguration(NetConstants.APP_IDENTIFIER);
			config.LocalAddress = IPAddress.Parse(m_Host);
			config.Port = port;
			config.ConnectionTimeout = NetConstants.CONNECTION_TIMEOUT;
			config.PingInterval = NetConstants.PING_INTERVAL;
			m_Net = new NetServer(config);
			m_Net.Start();
			m_Running = true;
			m_Thread = new Thread(Loop) { IsBackground = true, Name = "GameServer real-time" };
			m_Thread.Start();
		}

		/// <summary>Clients are dropped with a NET_CLOSED bye (no app exit), so they keep alive.</summary>
		public void Stop()
		{
			m_Running = false;
			if (m_Thread != null)
				m_Thread.Join(2000);
			if (m_Net != null)
				m_Net.Shutdown(ByeJson(ByeTypes.NET_CLOSED, false, "server stopped"));
		}

		/// <summary>The bye reason the client reads: type, app_exit, reason.</summary>
		public void Disconnect(RealtimeSession session, ByeTypes type, bool appExit, string reason)
		{
			Log(string.Format("[RealtimeServer] bye {0} {1} app_exit={2} '{3}'", session.USN, type, appExit, reason));
			session.Connection.Disconnect(ByeJson(type, appExit, reason));
		}

		private static string ByeJson(ByeTypes type, bool appExit, string reason)
		{
			var bye = new JsonData();
			bye["type"] = (int)type;
			bye["app_exit"] = appExit;
			bye["reason"] = reason;
			return bye.ToString();
		}

		public RealtimeSession FindSession(string usn)
		{
			return Sessions.FirstOrDefault(s => s.IsLoggedIn && s.USN == usn);
		}

		#region Send and read helpers for handlers

		public void SendJson(RealtimeSession session, DALSANEX_MESSAGE_TYPES type, PacketIds id, JsonData data)
		{
			Send(session, type, id, Dalsanex.Net.Encoding.SystemEncoding.ToBytes(data.ToString()), (int)DALSANEX_PACKET_FLAGS.PACKET_ENCODING_JSON);
		}

		public void SendProto(RealtimeSession session, DALSANEX_MESSAGE_TYPES type, PacketIds id, object message)
		{
			var stream = new MemoryStream();
			m_Serializer.Serialize(stream, message);
			Send(session, type, id, stream.ToArray(), (int)DALSANEX_PACKET_FLAGS.PACKET_ENCODING_PROTOBUF);
		}

		public JsonData ReadJson(DalsanexPacket packet)
		{
			return JsonUtil.DalsanexNetDeserialize(System.Text.Encoding.UTF8.GetString(packet.Data));
		}

		public T ReadProto<T>(DalsanexPacket packet)
		{
			return (T)m_Serializer.Deserialize(new MemoryStream(packet.Data), null, typeof(T));
		}

		private void Send(RealtimeSession session, DALSANEX_MESSAGE_TYPES type, PacketIds id, byte[] payload, int flags)
		{
			var packet = new DalsanexPacket();
			packet.PacketHeader.PacketType = (byte)type;
			packet.PacketHeader.Flags = flags;
			packet.PacketHeader.PacketId = (ushort)id;
			packet.PacketHeader.PayloadNumBytes = payload.Length;
			packet.PacketData.Write(payload);
			NetOutgoingMessage msg = m_Net.CreateMessage();
			packet.Serialize(msg);
			m_Net.SendMessage(msg, session.Connection, PacketUtil.GetDeliveryMethod((ushort)id), NetConstants.DEFAULT_USER_SEQUENCE_CHANNEL_ID);
		}

		private void SendSystem(RealtimeSession session, NetBuffer body)
		{
			NetOutgoingMessage msg = m_Net.CreateMessage();
			msg.Write((byte)DALSANEX_MESSAGE_TYPES.SYSTEM_PACKET);
			msg.Write(body.PeekDataBuffer());
			m_Net.SendMessage(msg, session.Connection, NetDeliveryMethod.ReliableOrdered, NetConstants.SYSTEM_SEQUENCE_CHANNEL_ID);
		}

		#endregion

		private void Loop()
		{
			while (m_Running)
			{
				NetIncomingMessage msg;
				while ((msg = m_Net.ReadMessage()) != null)
				{
					try
					{
						OnMessage(msg);
					}
					catch (Exception e)
					{
						Log("[RealtimeServer] " + e.Message);
					}
				}
				Thread.Sleep(1);
			}
		}

		private void OnMessage(NetIncomingMessage msg)
		{
			RealtimeSession session;
			lock (m_Sessions)
				m_Sessions.TryGetValue(msg.SenderConnection, out session);

			if (msg.MessageType == NetIncomingMessageType.StatusChanged)
			{
				var status = (NetConnectionStatus)msg.ReadByte();
				string reason = msg.ReadString();
				if (status == NetConnectionStatus.Connected)
				{
					session = new RealtimeSession(msg.SenderConnection);
					lock (m_Sessions)
						m_Sessions[msg.SenderConnection] = session;
					SendHello(session);
				}
				else if (status == NetConnectionStatus.Disconnected && session != null)
				{
					lock (m_Sessions)
						m_Sessions.Remove(msg.SenderConnection);
					Log(string.Format("[RealtimeServer] {0} left: {1}", session.USN ?? msg.SenderConnection.RemoteEndPoint.ToString(), reason));
				}
				return;
			}
			if (msg.MessageType != NetIncomingMessageType.Data || session == null)
				return;

			var type = (DALSANEX_MESSAGE_TYPES)msg.ReadByte();
			if (type == DALSANEX_MESSAGE_TYPES.SYSTEM_PACKET)
			{
				OnSystemMessage(session, msg);
				return;
			}
			msg.Position = 0;
			var packet = new DalsanexPacket();
			packet.Deserialize(msg);
			Action<RealtimeSession, DalsanexPacket> handler;
			if (!session.IsLoggedIn)
				Log("[RealtimeServer] ignored before login: " + (PacketIds)packet.PacketId);
			else if (m_Handlers.TryGetValue((PacketIds)packet.PacketId, out handler))
				handler(session, packet);
			else
				Log("[RealtimeServer] no handler for " + (PacketIds)packet.PacketId);
		}

		private void SendHello(RealtimeSession session)
		{
			var hello = new NetBuffer();
			hello.Write((byte)DALSANEX_SYSTEM_MESSAGE_IDS.ID_DALSANEX_SERVER_HELLO);
			hello.Write(session.Connection.RemoteEndPoint);
			hello.Write(m_Host + ":" + Port);
			hello.Write(m_ServerName);
			SendSystem(session, hello);
		}

		/// <summary>
		/// Login needs a USN and its auth token; a USN already logged in elsewhere is dropped with
		/// DUPLICATE_LOGIN and app_exit, so it stays off. The first-logon flag echoes the client's, so a
		/// re-login after a drop completes its keep-alive.
		/// </summary>
		private void OnSystemMessage(RealtimeSession session, NetIncomingMessage msg)
		{
			var id = (DALSANEX_SYSTEM_MESSAGE_IDS)msg.ReadByte();
			if (id == DALSANEX_SYSTEM_MESSAGE_IDS.ID_DALSANEX_LOGIN)
			{
				session.USN = msg.ReadString();
				session.Token = msg.ReadString();
				session.Name = msg.ReadString();
				session.DeviceType = msg.ReadString();
				bool firstLogin = msg.ReadBoolean();
				bool tokenOk = CheckToken == null || CheckToken(session.USN, session.Token);
				int error = string.IsNullOrEmpty(session.USN) || !tokenOk ? (int)ErrorCodes.ERR_LOGIN_FAILED : 0;
				string text = error == 0 ? "" : tokenOk ? "USN is empty" : "auth token mismatch";
				if (error == 0)
				{
					RealtimeSession old = FindSession(session.USN);
					if (old != null && old != session)
						Disconnect(old, ByeTypes.DUPLICATE_LOGIN, true, "logged in elsewhere");
				}
				session.IsLoggedIn = error == 0;
				Log(string.Format("[RealtimeServer] login {0} ({1}) first={2} -> {3}", session.USN, session.Name, firstLogin, error));

				var reply = new NetBuffer();
				reply.Write((byte)DALSANEX_SYSTEM_MESSAGE_IDS.ID_DALSANEX_LOGIN);
				reply.Write(error);
				reply.Write(text);
				reply.Write(firstLogin);
				SendSystem(session, reply);
			}
			else if (id == DALSANEX_SYSTEM_MESSAGE_IDS.ID_DALSANEX_LOGOUT)
			{
				session.IsLoggedIn = false;
				session.Services.Clear();
				Log("[RealtimeServer] logout " + session.USN);
			}
		}

		#region Handlers

		private void OnPing(RealtimeSession session, DalsanexPacket packet)
		{
			var ping = ReadProto<ZP_PING>(packet);
			var pong = new ZSP_PONG { ServiceType = ping.ServiceType, PingNum = ping.PingNum, ServerTime = (float)NetTime.Now };
			SendProto(session, (DALSANEX_MESSAGE_TYPES)packet.PacketType, PacketIds.ZSP_PONG, pong);
		}

		/// <summary>The service is the one the packet type names; entering twice also succeeds.</summary>
		private void OnEnterService(RealtimeSession session, DalsanexPacket packet)
		{
			var type = (DALSANEX_MESSAGE_TYPES)packet.PacketType;
			ServiceTypes service = type.ToServiceType();
			session.Services.Add(service);
			Log("[RealtimeServer] " + session.USN + " entered " + service);
			SendJson(session, type, PacketIds.ZSP_ENTER_SERVICE, ServiceReply(service));
		}

		private void OnLeaveService(RealtimeSession session, DalsanexPacket packet)
		{
			var type = (DALSANEX_MESSAGE_TYPES)packet.PacketType;
			ServiceTypes service = type.ToServiceType();
			session.Services.Remove(service);
			Log("[RealtimeServer] " + session.USN + " left " + service);
			SendJson(session, type, PacketIds.ZSP_LEAVE_SERVICE, ServiceReply(service));
		}

		private static JsonData ServiceReply(ServiceTypes service)
		{
			var reply = new JsonData();
			reply["rcode"] = 0;
			reply["service_type"] = (int)service;
			return reply;
		}

		/// <summary>
		/// A whisper goes to the session named TargetName and back to the sender as WHISPERSENT;
		/// any other chat to every logged-in session, the sender included.
		/// </summary>
		private void OnChat(RealtimeSession session, DalsanexPacket packet)
		{
			var chat = ReadProto<ZP_CHAT_EVENT>(packet);
			var type = (DALSANEX_MESSAGE_TYPES)packet.PacketType;
			Func<byte, ZSP_CHAT_EVENT> relay = chatType => new ZSP_CHAT_EVENT
			{
				Type = chatType, SourceUSN = chat.SourceUSN, SourceName = chat.SourceName, Message = chat.Message,
				TargetName = chat.TargetName, CharType = chat.CharType, CharId = chat.CharId, CharGender = chat.CharGender
			};
			if (chat.Type == (byte)ChatTypes.CHAT_WHISPER)
			{
				foreach (RealtimeSession s in Sessions.Where(s => s.IsLoggedIn && s.Name == chat.TargetName))
					SendProto(s, type, PacketIds.ZSP_CHAT_EVENT, relay(chat.Type));
				SendProto(session, type, PacketIds.ZSP_CHAT_EVENT, relay((byte)ChatTypes.CHAT_WHISPERSENT));
				return;
			}
			foreach (RealtimeSession s in Sessions.Where(s => s.IsLoggedIn))
				SendProto(s, type, PacketIds.ZSP_CHAT_EVENT, relay(chat.Type));
		}

		#endregion
	}
}
