/*
 * Wraps a Lidgren NetClient into a client session. It connects, logs in after the server hello,
 * sends framed packets and dispatches incoming ones to an IA2XClientEvent sink. Update drives
 * everything: it drains queued messages through NetworkUpdate, then about once per second runs the
 * keep-alive reconnect step and the per-service latency pings. Update runs either from the owner's
 * loop or from a private thread that Connect can start. Client-side events such as logout, idle,
 * awake, app exit, login results and Lidgren debug text are built as JSON channel packets and sent
 * unconnected to this same socket. They come back as UnconnectedData and reach the sink through
 * the same OnReceiveUserMessage path as server packets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Lidgren.Network;
using System.IO;
using System.Diagnostics;
using Dalsanex.Net.Constants;


namespace Dalsanex.Net.Client
{
    public class A2XNetClient
    {
        public static bool IsInterNetworkFixed
        {
            get { return NetPeer.IsInterNetworkFixed; }
            set { NetPeer.IsInterNetworkFixed = value; }
        }
        /// <summary>
        /// Service whose tracker answers GlobalTime, RemoteTimeOffset and ServerPing; while it is
        /// NONE or not a key of m_ServerLatencys, those properties return NaN.
        /// </summary>
        ServiceTypes m_CurrentService = ServiceTypes.SERVICE_TYPE_NONE;
        /// <summary>
        /// One latency tracker per entered service; membership here is what InService reports and
        /// decides which pongs ReceivedPong accepts.
        /// </summary>
        Dictionary<ServiceTypes, A2XServerLatency> m_ServerLatencys = new Dictionary<ServiceTypes, A2XServerLatency>();

        public bool InService(ServiceTypes serviceType)
        {
            return m_ServerLatencys.ContainsKey(serviceType);
        }

        /// <summary>
        /// Entering a service twice is ignored. The first service entered becomes current, and a
        /// later battle service takes over; e.g. entering channel then party keeps channel current,
        /// while entering channel then battle makes battle current.
        /// </summary>
        public void EnterService(ServiceTypes serviceType)
        {
            if (!m_ServerLatencys.ContainsKey(serviceType))
            {
                A2XServerLatency latency = new A2XServerLatency(this, serviceType);
                latency.InitializePing();
                m_ServerLatencys.Add(serviceType, latency);
                if(m_CurrentService == ServiceTypes.SERVICE_TYPE_NONE)
                    m_CurrentService = serviceType;
                else 
                {
                    if(serviceType == ServiceTypes.SERVICE_TYPE_BATTLE)
                        m_CurrentService = serviceType;
                }
            }
        }

        /// <summary>
        /// Reverses EnterService: e.g. with channel and battle entered, leaving battle makes
        /// channel current again, and leaving channel afterwards sets NONE. Leaving a service that
        /// was never entered changes nothing.
        /// </summary>
        public void LeaveService(ServiceTypes serviceType)
        {
            if (m_ServerLatencys.ContainsKey(serviceType))
            {
                m_ServerLatencys.Remove(serviceType);
                // When battle is left and no channel tracker remains, m_CurrentService still names
                // battle; since battle is no longer a key, the time and ping properties return
                // NaN. Leaving any non-battle service resets to NONE, even while a battle tracker
                // is still present.
                if(serviceType == ServiceTypes.SERVICE_TYPE_BATTLE)
                {
                    if(m_ServerLatencys.ContainsKey(ServiceTypes.SERVICE_TYPE_CHANNEL))
                        m_CurrentService = ServiceTypes.SERVICE_TYPE_CHANNEL;
                }
                else
                    m_CurrentService = ServiceTypes.SERVICE_TYPE_NONE;                    
            }
        }
        /// <summary>
        /// Ticks every tracker, not only the current one; Update calls this only on a heartbeat
        /// while connected.
        /// </summary>
        public void UpdateLatency()
        {
            foreach (var latency in m_ServerLatencys.Values)
            {
                latency.Update();
            }
        }
        /// <summary>
        /// Reached from OnReceiveUserMessage with the service type carried in the pong; pongs for a
        /// service that was not entered are dropped.
        /// </summary>
        internal void ReceivedPong(ServiceTypes serviceType, double now, int pongNumber, float remoteSendTime)
        {
            if (m_ServerLatencys.ContainsKey(serviceType))
            {
                m_ServerLatencys[serviceType].ReceivedPong(now, pongNumber, remoteSendTime);
            }
        }

        /// <summary>
        /// Server clock estimate from the current service's tracker, taken at NetTime.Now and
        /// narrowed to float.
        /// </summary>
        public float GlobalTime
        {
            get
            {
                if (m_CurrentService != ServiceTypes.SERVICE_TYPE_NONE && m_ServerLatencys.ContainsKey(m_CurrentService))
                {
                    return (float)m_ServerLatencys[m_CurrentService].GetRemoteTime(NetTime.Now);
                }
                return float.NaN;
            }
        }

        public float RemoteTimeOffset
        {
            get
            {
                if (m_CurrentService != ServiceTypes.SERVICE_TYPE_NONE && m_ServerLatencys.ContainsKey(m_CurrentService))
                {
                    return (float)m_ServerLatencys[m_CurrentService].RemoteTimeOffset;
                }
                return float.NaN;
            }
        }
        public float ServerPing
        {
            get 
            {
                if (m_CurrentService != ServiceTypes.SERVICE_TYPE_NONE && m_ServerLatencys.ContainsKey(m_CurrentService))
                {
                    return (float)m_ServerLatencys[m_CurrentService].AverageRoundtripTime;
                }
                return float.NaN;
            }
        }

        public NetClient Client
        {
            get
            {
                return m_Client;
            }
        }

        public long HostID
        {
            get
            {
                return m_HostID;
            }
        }

        public String Host { set; get; }
        public int Port { set; get; }

        /// <summary>
        /// True from the thread's creation in Connect until Destroy clears m_Thread; a Destroy
        /// issued from the packet thread itself leaves it set.
        /// </summary>
        public bool IsThreadMode
        {
            get { return (m_Thread != null); }
        }
        public String USN { set; get; }
        public String Token { set; get; }
        public String Name { set; get; }
        public String DeviceType { set; get; }
        public IPEndPoint ExternalIP { set; get; }

        /// <summary>
        /// Last status taken from a StatusChanged message; Disconnecting is never stored here, see
        /// NetworkUpdate.
        /// </summary>
        protected NetConnectionStatus m_ConnStatus;
        protected NetClient m_Client;
        protected NetConnection m_Connection;

        private IA2XClientEvent m_ClientEvent = null;
        private long m_HostID = 0;
        protected System.Threading.Thread m_Thread;
        protected bool m_bThreadRun = false;
        /// <summary>
        /// Set by OnLogin when the error code is 0, and cleared by Close after the logout message
        /// is sent.
        /// </summary>
        private bool m_bLogined = false;
        protected int m_TickCounter = 0;
        /// <summary>
        /// Starts at 0, so the first Update after NetTime passes one second fires a heartbeat at
        /// once.
        /// </summary>
        private double m_LastHeartbeat = 0;
        private readonly NetStatistics m_Statistics;
        /// <summary>
        /// Set by Close so that the Disconnected status it causes skips app-exit parsing and
        /// keep-alive; Connect clears it again.
        /// </summary>
        private bool m_bClosed = false;


        /// <summary>
        /// True while a keep-alive reconnect attempt is in flight, so heartbeats do not start
        /// another Connect until KeepAliveFailed or KeepAliveCompleted clears it.
        /// </summary>
        public bool IsReconnectPending { private set; get; }
        /// <summary>
        /// Keep-alive attempts since the last KeepAlive or KeepAliveCompleted, both of which reset
        /// it to 0.
        /// </summary>
        public int TryReconnectCounter { private set; get; }

        public static readonly uint MAX_KEEP_ALIVE_TRY_CONNECT = 3;

        /// <summary>
        /// Set when an established connection drops without Close or app exit; while it is true,
        /// heartbeats retry Connect until a non-first login calls KeepAliveCompleted.
        /// </summary>
        private bool m_bKeepAlivePending = false;
        /// <summary>
        /// Sent in the login request: true only in answer to the first server hello this instance
        /// sees, false for every later one, such as after a keep-alive reconnect.
        /// </summary>
        private bool m_bInstanceFirstLogin = true;

        /// <summary>
        /// Per-type counts of messages read during the latest Update; cleared at its start.
        /// </summary>
        public Dictionary<NetIncomingMessageType, int> IncomingMsgStats = new Dictionary<NetIncomingMessageType, int>();
        /// <summary>
        /// Per-packet-id counts of user packets, loopback ones included, during the latest Update.
        /// </summary>
        public Dictionary<PacketIds, int> IncomingUserMsgStats = new Dictionary<PacketIds, int>();

        public A2XNetClient()
        {
            Host = "";
            Port = 0;
            m_Thread = null;
            m_bThreadRun = false;
            USN = "";
            Token = "";
            Name = "";
            DeviceType = "";
            ExternalIP = null;
            m_Statistics = new NetStatistics();
            
            m_bKeepAlivePending = false;
            IsReconnectPending = false;
        }

        public bool IsConnected()
        {
            return m_ConnStatus == NetConnectionStatus.Connected;
        }

        public bool CanConnect()
        {
            return m_ConnStatus == NetConnectionStatus.Disconnected;
        }

        public String ToAddrString()
        {
            return String.Format("{0}:{1}", Host, Port);
        }

        /// <summary>
        /// Stores the endpoint, builds the NetClient on first use, optionally starts the packet
        /// thread, then starts the peer and issues the connect. Repeated calls reuse the existing
        /// NetClient and thread.
        /// </summary>
        public void Connect(String host, int port, bool bUseThread = false)
        {
            this.Host = host;
			this.Port = port;
			
            if (m_Client == null)
            {
                // The configuration is applied only when the NetClient is first built; the server
                // must use the same application identifier for Lidgren to accept the handshake.
                NetPeerConfiguration config = new NetPeerConfiguration("zeus");
                config.AutoFlushSendQueue = true;
                config.ConnectionTimeout = 25f;
                config.PingInterval = 1f;
                config.ReceiveBufferSize = 131071;
                config.SendBufferSize = 131071;
                config.UseMessageRecycling = false;
                config.RecycledCacheMaxCount = 64;
                config.DefaultOutgoingMessageCapacity = 128;

                config.EnableMessageType(NetIncomingMessageType.UnconnectedData);
                config.EnableMessageType(NetIncomingMessageType.VerboseDebugMessage | NetIncomingMessageType.DebugMessage | NetIncomingMessageType.WarningMessage | NetIncomingMessageType.ErrorMessage);
                m_Client = new NetClient(config);
            }

            // At most one packet thread exists: none is started while m_Thread is still set.
            if (bUseThread && m_Thread == null)
            {
                m_bThreadRun = bUseThread;
                m_Thread = new System.Threading.Thread(this.MessageLoop);

                m_Thread.Name = ToAddrString() + " Packet Thread";
                m_Thread.Start();
            }
            m_Client.Start();
            m_HostID = m_Client.UniqueIdentifier;
            Connect();
        }

        /// <summary>
        /// Begins an asynchronous connect to Host and Port; the outcome arrives later as a
        /// StatusChanged message in NetworkUpdate. It needs m_Client, which only Connect(host,
        /// port, ...) creates.
        /// </summary>
        public void Connect()
        {
            // m_bAppExit is only ever set to true, by AppExit, so once the server reports an app
            // exit this instance refuses every further connect.
            if (m_bAppExit)
                throw new NetException("app exit!!!");

            // Cleared so that a later drop of this new connection is handled by the keep-alive
            // logic again.
            m_bClosed = false;
            m_Connection = m_Client.Connect(Host, Port);
            m_ConnStatus = NetConnectionStatus.InitiatedConnect;
        }

        public void Reconnect()
        {
            if (m_Client == null)
            {
                throw new NetException("There is no connection");
            }
            Connect();
        }

        /// <summary>
        /// One heartbeat's reconnect attempt: allowed only while keep-alive is pending, it marks
        /// the attempt as in flight and counts it.
        /// </summary>
        private void KeepAliveReconnect()
        {
            if (m_Client == null)
            {
                throw new NetException("There is no connection");
            }

            if (!m_bKeepAlivePending)
            {
                throw new NetException("keep alive disable!!!");
            }

            Connect();
            IsReconnectPending = true;
            TryReconnectCounter++;
        }

        /// <summary>
        /// Intentional shutdown: a logged-in client first sends a logout system message and loops
        /// back ZSP_LOGOUT, then disconnects with a JSON reason of type 2.
        /// </summary>
        public void Close()
        {
            if (m_Client != null)
            {

                if (m_bLogined)
                {
                    NetBuffer buf = new NetBuffer();
                    buf.Write((byte)11);
                    buf.Write(USN);
                    buf.Write(Token);
                    buf.Write(Name);
                    SystemSendMessage(buf);

                    m_bLogined = false;

                    var jsonObj = new fastJSON.JsonData();
                    jsonObj["rcode"] = 0;
                    jsonObj["err_text"] = "";

                    LoopbackSendMsg(PacketIds.ZSP_LOGOUT, jsonObj);
                }

                var jsonObjRoot = new fastJSON.JsonData();
                jsonObjRoot.Add("type", 2);
                m_Client.Disconnect(jsonObjRoot.ToString());
            }
            // NetworkUpdate checks this flag on the resulting Disconnected status and, when it is
            // set, skips app-exit parsing and keep-alive.
            m_bClosed = true;
        }

        /// <summary>
        /// Disconnects with a reason of type 3 and sends no logout message. m_bClosed ends false,
        /// so if the connection was up, the Disconnected status that follows goes through the
        /// keep-alive branch of NetworkUpdate.
        /// </summary>
        public void ForceClose()
        {
            if (m_Client != null)
            {
                var jsonObjRoot = new fastJSON.JsonData();
                jsonObjRoot.Add("type", 3);
                m_Client.Disconnect(jsonObjRoot.ToString());
            }
            m_bClosed = false;
        }

        /// <summary>
        /// Entered on the first unexpected drop: it arms keep-alive with a fresh counter and loops
        /// back ZSP_NET_IDLE, and the next heartbeat makes the first reconnect attempt.
        /// </summary>
        void KeepAlive()
        {
            m_bKeepAlivePending = true;
            IsReconnectPending = false;
            TryReconnectCounter = 0;

            var jsonObjRoot = new fastJSON.JsonData();
            jsonObjRoot["rcode"] = 0;

            LoopbackSendMsg(PacketIds.ZSP_NET_IDLE, jsonObjRoot);
        }

        /// <summary>
        /// Called from OnLogin after a successful non-first login: it disarms keep-alive and loops
        /// back ZSP_NET_AWAKE.
        /// </summary>
        void KeepAliveCompleted()
        {
            m_bKeepAlivePending = false;
            IsReconnectPending = false;
            TryReconnectCounter = 0;

            var jsonObjRoot = new fastJSON.JsonData();
            jsonObjRoot["rcode"] = 0;

            LoopbackSendMsg(PacketIds.ZSP_NET_AWAKE, jsonObjRoot);
        }

        /// <summary>
        /// A reconnect attempt failed or the new connection dropped again. Only the in-flight flag
        /// is cleared, so keep-alive stays armed, the counter keeps its value and the next
        /// heartbeat retries.
        /// </summary>
        void KeepAliveFailed()
        {
            IsReconnectPending = false;

            var jsonObjRoot = new fastJSON.JsonData();
            jsonObjRoot["rcode"] = 0;

            LoopbackSendMsg(PacketIds.ZP_NET_KEEP_ALIVE_FAILED, jsonObjRoot);
        }

        /// <summary>
        /// Skips while an attempt is still in flight. E.g. after a drop, the next heartbeat makes
        /// attempt 1 (TryReconnectCounter 1); if it fails, the flag is cleared and the following
        /// heartbeat makes attempt 2.
        /// </summary>
        void UpdateKeepAlive()
        {
            if(!IsReconnectPending)
                KeepAliveReconnect();
        }

        /// <summary>
        /// Messages drained by the latest Update.
        /// </summary>
        public int LastMsgCount = 0;
        /// <summary>
        /// NetTime seconds spent draining messages in the latest Update; OnUpdate and heartbeat
        /// work are not included.
        /// </summary>
        public double LastFrameTime = 0;

        /// <summary>
        /// One tick: reset the stats, drain all queued messages, call OnUpdate, then run heartbeat
        /// work about once a second. MessageLoop calls this in thread mode; otherwise the owner
        /// calls it.
        /// </summary>
        public void Update()
        {
            LastMsgCount = 0;
            LastFrameTime = 0;
            IncomingMsgStats.Clear();
            IncomingUserMsgStats.Clear();

            var frameBeginTime = NetTime.Now;

            // Each true return is one message handled; the loop ends when ReadMessage finds the
            // queue empty.
            while (NetworkUpdate())
            {
                LastMsgCount++;
            }

            var frameEndTime = NetTime.Now;
            LastFrameTime = (frameEndTime - frameBeginTime);

            m_TickCounter++;
            OnUpdate();

            var now = NetTime.Now;
            var span = now - m_LastHeartbeat;
            if (span > 1.0 || span < 0) // heartbeat every second, or if time went backwards
            {
                m_LastHeartbeat = now;
                // Keep-alive runs before the latency step, and latency trackers are ticked only
                // while connected, so nothing is pinged while a reconnect is still under way.
                if (m_bKeepAlivePending)
                    UpdateKeepAlive();
                if(IsConnected())
                    UpdateLatency();
                
                OnHeartbeat();
            }
        }

        /// <summary>
        /// Subclass hook, called on every Update after the message queue is drained.
        /// </summary>
        public virtual void OnUpdate()
        {
          
        }

        public virtual void OnHeartbeat()
        {
        }

        /// <summary>
        /// Stops the packet thread by clearing the loop flag and aborting it. When called from the
        /// packet thread itself, it only clears the flag, so the loop exits after the current
        /// Update and m_Thread is kept.
        /// </summary>
        public void Destroy()
        {
            if (m_Thread != null)
            {
                m_bThreadRun = false;

                if (m_Thread.ManagedThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId)
                    return;
                m_Thread.Abort();
                m_Thread = null;
            }
        }

        /// <summary>
        /// Body of the packet thread: calls Update, with a 1 ms sleep between ticks, until Destroy
        /// clears m_bThreadRun.
        /// </summary>
        private void MessageLoop()
        {
            while (m_bThreadRun)
            {
                Update();
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Flushes pending sends, then reads and dispatches at most one message. It returns false
        /// when none was queued, which ends the drain loop in Update.
        /// </summary>
        public bool NetworkUpdate()
        {
            m_Client.FlushSendQueue();

            NetIncomingMessage msg;
            if ((msg = m_Client.ReadMessage()) == null)
                return false;

            AddIncomingMsg(msg.MessageType);

            switch (msg.MessageType)
            {
                case NetIncomingMessageType.VerboseDebugMessage:
                case NetIncomingMessageType.DebugMessage:
                case NetIncomingMessageType.ErrorMessage:
                case NetIncomingMessageType.WarningMessage:
                {
                    // Lidgren debug and warning text goes to the sink as a ZSP_NET_MESSAGE
                    // loopback packet, so it arrives in a later read, not immediately.
                    var builder = msg.ReadString();
                    var jsonData = new fastJSON.JsonData();
                    jsonData["msg"] = builder;
                    LoopbackSendMsg(PacketIds.ZSP_NET_MESSAGE, jsonData);
                }
                break;
                case NetIncomingMessageType.StatusChanged:
                {
                    NetConnectionStatus status = (NetConnectionStatus)msg.ReadByte();
                    String reason = msg.ReadString();
                    // Skipped before m_ConnStatus is written, so when Disconnected follows,
                    // prevStatus is still Connected and the drop is handled as a lost connection
                    // rather than a failed connect.
                    if (status == NetConnectionStatus.Disconnecting)
                        break;

                    NetConnectionStatus prevStatus = m_ConnStatus;
                    m_ConnStatus = status;

                    if (status == NetConnectionStatus.Connected)
                    {
                        if (m_ClientEvent != null)
                            m_ClientEvent.OnConnected(this, reason);
                    }

                    if (status == NetConnectionStatus.Disconnected)
                    {
                        if (prevStatus == NetConnectionStatus.Connected)
                        {
                            // Drops after Close skip the app-exit check and keep-alive and go
                            // straight to OnDisconnect.
                            if (!m_bClosed)
                            {
                                fastJSON.JsonData jsonObj = null;
                                try
                                {
                                    // A plain or malformed reason string leaves jsonObj null, and
                                    // the drop is then handled as one without app exit.
                                    jsonObj = fastJSON.JSON.Parse(reason);
                                }
                                catch (System.Exception ) { }

                                if(jsonObj != null)
                                {
                                    ByeTypes nType = ByeTypes.NONE;
                                    bool bAppExit = false;
                                    string reasonText = string.Empty;

                                    // The bye type is used only when it is passed on through
                                    // AppExit.
                                    nType = (ByeTypes)(byte)jsonObj.GetInt("type");
                                    if (jsonObj.ContainsKey("app_exit"))
                                        bAppExit = jsonObj.GetBool("app_exit");
                                    if (jsonObj.ContainsKey("reason"))
                                        reasonText = jsonObj.GetString("reason");

                                    if (bAppExit)
                                    {
                                        AppExit(nType, reasonText);
                                    }
                                }

                                // Example: a first unexpected drop calls KeepAlive; if the
                                // reconnected session drops again before its login completes,
                                // keep-alive is still pending and KeepAliveFailed is called
                                // instead.
                                if (!m_bAppExit)
                                {
                                    if (!m_bKeepAlivePending)
                                        KeepAlive();
                                    else
                                        KeepAliveFailed();
                                }
                            }
                            
                            if (m_ClientEvent != null)
                                m_ClientEvent.OnDisconnect(this, reason); 
                        }
                        else
                        {
                            // Disconnected without ever reaching Connected means the connect
                            // attempt failed. During keep-alive this frees the next heartbeat to
                            // retry; otherwise the sink gets OnConnectFailed.
                            if (m_bKeepAlivePending)
                                KeepAliveFailed();
                            else
                              if (m_ClientEvent != null)
                                  m_ClientEvent.OnConnectFailed(this, reason);
                        }
                    }
                }
                break;
                    
                case NetIncomingMessageType.UnconnectedData:
                    // Only this client's own loopback packets come unconnected; another sender's
                    // are dropped.
                    if (!m_Client.Socket.LocalEndPoint.Equals(msg.SenderEndPoint))
                        break;
                    // After the sender check, loopback packets take the Data path and are
                    // dispatched on the same first byte.
                    goto case NetIncomingMessageType.Data;
                case NetIncomingMessageType.Data:
                {
                    // Only the first byte is peeked to pick a handler; Position is reset so that
                    // each handler reads the message from its start. First bytes that match none
                    // of the cases are ignored but still counted in IncomingMsgStats.
                    DALSANEX_MESSAGE_TYPES dalsanexMsgType = (DALSANEX_MESSAGE_TYPES)msg.ReadByte();
                    msg.Position = 0;
                    switch (dalsanexMsgType)
                    {
                        case DALSANEX_MESSAGE_TYPES.SYSTEM_PACKET:
                            OnReceiveSystemMessage(msg);
                            break;
						case DALSANEX_MESSAGE_TYPES.PROXY_PACKET:
							OnReceiveProxyMessage(msg);
							break;
                        case DALSANEX_MESSAGE_TYPES.CHANNEL_PACKET:
                        case DALSANEX_MESSAGE_TYPES.BATTLE_PACKET:
                        case DALSANEX_MESSAGE_TYPES.PARTY_PACKET:
                            OnReceiveUserMessage(msg);
                            break;
                    }

                }
                break;
            }

            // Reached for every message whose handler returned normally, handled or ignored.
            m_Client.Recycle(msg);
          

            return true;
        }
        void OnReceiveSystemMessage(NetIncomingMessage msg)
        {
            // Skips the packet-type byte already examined by NetworkUpdate.
            msg.ReadByte(); //message type

            // The id byte is peeked and the position restored, so OnServerHello, OnLogin and the
            // sink all start at the id byte, which their own first ReadByte consumes.
            var pos = msg.Position;
            DALSANEX_SYSTEM_MESSAGE_IDS id = (DALSANEX_SYSTEM_MESSAGE_IDS)msg.ReadByte();
            msg.Position = pos;

            switch (id)
            {
                case DALSANEX_SYSTEM_MESSAGE_IDS.ID_DALSANEX_SERVER_HELLO:
                    OnServerHello(msg);
                    break;
                case DALSANEX_SYSTEM_MESSAGE_IDS.ID_DALSANEX_LOGIN:
                    OnLogin(msg);
                    break;
                // Other system ids go to the sink with the position at the id byte.
                default:
                    if (m_ClientEvent != null)
                        m_ClientEvent.OnReceiveSystemMessage(this, msg);
                    break;
            }
        }

		void OnReceiveProxyMessage(NetIncomingMessage msg)
        {
			if (m_ClientEvent != null)
				m_ClientEvent.OnReceiveProxyMessage(this, msg);
		}

        /// <summary>
        /// Deserializes the framed packet, counts its id, handles pongs itself and hands every
        /// other packet to the sink; loopback packets from LoopbackSendMsg arrive here too.
        /// </summary>
        void OnReceiveUserMessage(NetIncomingMessage msg)
        {
            try
            {

                var buf = msg;

                var packet = new DalsanexPacket();
                packet.Deserialize(buf);

                var header = packet.PacketHeader;
                AddIncomingUserMsg((PacketIds)header.PacketId);

                // Packets with this id are parsed as ZSP_PONG and fed to the latency tracker of
                // the service type named inside; they never reach the sink.
                if (header.PacketId == 8197)
                {
                    var respPong = new Dalsanex.Net.Protobuf.ZSP_PONG();

                    var serializer = new DalsanexMsgSerializer();
                    // Only PayloadNumBytes are peeked from the packet data for the protobuf
                    // reader.
                    var s = new MemoryStream(packet.PacketData.PeekBytes(header.PayloadNumBytes));
                    serializer.Deserialize(s, respPong, typeof(Dalsanex.Net.Protobuf.ZSP_PONG));

                    byte bServiceType = respPong.ServiceType;
                    byte bPingNum = respPong.PingNum;
                    float fServerTime = respPong.ServerTime;

                    ReceivedPong((ServiceTypes)bServiceType, NetTime.Now, bPingNum, fServerTime);
                    return;
                }
                
                if (m_ClientEvent != null)
                    m_ClientEvent.OnReceiveUserMessage(this, packet);

            }
            catch (NetException e)
            {
                // Only NetException is caught and printed; any other exception from
                // deserialization or the sink leaves NetworkUpdate before Recycle runs.
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Answers the server hello with the login system message; the reply arrives as
        /// ID_DALSANEX_LOGIN and is handled by OnLogin.
        /// </summary>
        protected virtual void OnServerHello(NetIncomingMessage msg)
        {
            msg.ReadByte(); //message type
            ExternalIP = msg.ReadIPEndPoint();

            var addr = msg.ReadString();
            var serverName = msg.ReadString();
            Console.WriteLine(String.Format("[OnServerHello] {0}({1}) ip={2}", serverName, addr, ExternalIP.ToString()));
            // The leading byte and the field order that follows have to match what the server
            // reads; SystemSendMessage puts its own prefix byte ahead of them.
            NetBuffer buf = new NetBuffer();
            buf.Write((byte)10);
            buf.Write(USN);
            buf.Write(Token);
            buf.Write(Name);
            buf.Write(DeviceType);
            buf.Write(m_bInstanceFirstLogin);
            // Cleared right after use, so every later hello on this instance sends false.
            m_bInstanceFirstLogin = false;

            SystemSendMessage(buf);

        }

        private bool m_bAppExit = false;

        /// <summary>
        /// Reads the login reply: an error code, a text and a first-logon flag.
        /// </summary>
        void OnLogin(NetIncomingMessage msg)
        {
            msg.ReadByte(); //message type
            int errorCode = msg.ReadInt32();
            String errText = msg.ReadString();
            bool bFirstLogon = msg.ReadBoolean();
            Console.WriteLine("[OnLogin] ErrorCode=" + errorCode + " Reason=" + errText + " FirstLogon=" + bFirstLogon);
            m_bLogined = (errorCode == 0) ? true : false;

            // Failures and first logons loop back ZSP_LOGIN with the code and text, while a
            // successful non-first logon calls KeepAliveCompleted. E.g. errorCode 0 with
            // bFirstLogon false gives ZSP_NET_AWAKE; errorCode 5 gives ZSP_LOGIN with rcode 5.
            if (!m_bLogined || bFirstLogon)
            {
                var jsonObj = new fastJSON.JsonData();
                jsonObj["rcode"] = errorCode;
                jsonObj["err_text"] = errText;

                LoopbackSendMsg(PacketIds.ZSP_LOGIN, jsonObj);
            }
            else if (m_bLogined)
            {
                KeepAliveCompleted();
            }
            else
            {
                ForceClose();
            }
        }

        /// <summary>
        /// Writes a leading byte 1 and then the buffer's bytes, and sends them reliable and ordered
        /// on sequence channel 10, separate from the channel 0 that SendPacket uses.
        /// </summary>
        public void SystemSendMessage(NetBuffer buf)
        {
            NetOutgoingMessage msg = m_Client.CreateMessage();
            msg.Write((byte)1);
            msg.Write(buf.PeekDataBuffer(), 0, buf.LengthBytes);
            NetSendMessage(msg, NetDeliveryMethod.ReliableOrdered, 10);
        }

        #region SendMsg
        /// <summary>
        /// The three JSON senders serialize param, or an empty object when it is null, to bytes and
        /// send them with header flags 0x0100; they differ only in packet type.
        /// </summary>
        public bool SendChannelMsg(PacketIds id, fastJSON.JsonData param)
        {
            if (param == null)
                param = new fastJSON.JsonData();

            var buf = Dalsanex.Net.Encoding.SystemEncoding.ToBytes(param.ToString());
            return SendMsg(DALSANEX_MESSAGE_TYPES.CHANNEL_PACKET, id, buf, 0x0100);
        }

        public bool SendBattleMsg(PacketIds id, fastJSON.JsonData param)
        {
            if (param == null)
                param = new fastJSON.JsonData();

            var buf = Dalsanex.Net.Encoding.SystemEncoding.ToBytes(param.ToString());
            return SendMsg(DALSANEX_MESSAGE_TYPES.BATTLE_PACKET, id, buf, 0x0100);
        }

        public bool SendPartyMsg(PacketIds id, fastJSON.JsonData param)
        {
            if (param == null)
                param = new fastJSON.JsonData();

            var buf = Dalsanex.Net.Encoding.SystemEncoding.ToBytes(param.ToString());
            return SendMsg(DALSANEX_MESSAGE_TYPES.PARTY_PACKET, id, buf, 0x0100);
        }

        /// <summary>
        /// The raw senders take an already serialized payload and go through SendObject, which ORs
        /// 0x0200 into the header flags instead of setting 0x0100.
        /// </summary>
        public bool RawSendChannelMsg(PacketIds id, byte[] payload)
        {
            return SendObject(DALSANEX_MESSAGE_TYPES.CHANNEL_PACKET, id, payload);
        }

        public bool RawSendBattleMsg(PacketIds id, byte[] payload)
        {
            return SendObject(DALSANEX_MESSAGE_TYPES.BATTLE_PACKET, id, payload);
        }

        public bool RawSendPartyMsg(PacketIds id, byte[] payload)
        {
            return SendObject(DALSANEX_MESSAGE_TYPES.PARTY_PACKET, id, payload);
        }

        /// <summary>
        /// Serializes sendObject with DalsanexMsgSerializer into a memory stream and sends those
        /// bytes as the payload.
        /// </summary>
        public bool SendObject<T>(DALSANEX_MESSAGE_TYPES type, PacketIds id, T sendObject)
        {
            var serializer = new DalsanexMsgSerializer();
            var stream = new System.IO.MemoryStream();
            serializer.Serialize(stream, sendObject);

            var payload = stream.ToArray();
            return SendObject(type, id, payload);
        }

        public bool SendObject(DALSANEX_MESSAGE_TYPES type, PacketIds id, byte[] payload)
        {
            DalsanexPacket packet = new DalsanexPacket();
            var header = packet.PacketHeader;
            header.PacketType = (byte)type;
            // ORs into the packet's initial flags rather than replacing them, unlike SendMsg,
            // which assigns them.
            header.Flags |= 0x0200;
            header.PacketId = (ushort)id;
            header.PayloadNumBytes = payload.Length;
            packet.PacketData.Write(payload);

            return SendPacket(packet);
        }

		/// <summary>
		/// Common exit for all framed sends: PacketUtil chooses the delivery method from the packet
		/// id, and sequence channel 0 is used.
		/// </summary>
		public bool SendPacket(DalsanexPacket packet)
        {
           var packetHeader = packet.PacketHeader;

           var deliveryMethod = PacketUtil.GetDeliveryMethod(packetHeader.PacketId);

           var msg = m_Client.CreateMessage(DalsanexPacketHeader.GetSize() + packetHeader.PayloadNumBytes);
           var buf = msg as NetBuffer;
           packet.Serialize(buf);

           return NetSendMessage(msg, deliveryMethod, 0);
        }


        /// <summary>
        /// Always returns true; the result of SendPacket is not passed on.
        /// </summary>
        public bool SendMsg(DALSANEX_MESSAGE_TYPES msgType, PacketIds id, byte[] payload, int flags = 0)
        {

            DalsanexPacket packet = new DalsanexPacket();
            var header = packet.PacketHeader;
            header.PacketType = (byte)msgType;
            header.Flags = flags;
            header.PacketId = (ushort)id;
            header.PayloadNumBytes = payload.Length;
            packet.PacketData.Write(payload);
            SendPacket(packet);
            return true;
        }

        /// <summary>
        /// Returns true whatever SendMessage reports.
        /// </summary>
        protected bool NetSendMessage(NetOutgoingMessage msg, NetDeliveryMethod method, int sequenceChannel)
        {
           m_Client.SendMessage(msg, method, sequenceChannel);
           return true;
        }

        /// <summary>
        /// Builds a channel packet with flags 0x0100 around the JSON payload and sends it
        /// unconnected to this client's own socket. It comes back through the UnconnectedData case
        /// of NetworkUpdate on a later read and reaches the sink's OnReceiveUserMessage like a
        /// server packet.
        /// </summary>
        public void LoopbackSendMsg(PacketIds packetID, fastJSON.JsonData param)
        {
            var payload = Dalsanex.Net.Encoding.SystemEncoding.ToBytes(JsonUtil.DalsanexNetSerialize(param));
            DalsanexPacket packet = new DalsanexPacket();
            var header = packet.PacketHeader;
            header.PacketType = (byte)DALSANEX_MESSAGE_TYPES.CHANNEL_PACKET;
            header.Flags = 0x0100;
            header.PacketId = (ushort)packetID;
            header.PayloadNumBytes = payload.Length;

            packet.PacketData.Write(payload);

            var msg = m_Client.CreateMessage();
            var buf = msg as NetBuffer;
            packet.Serialize(buf);
            m_Client.SendUnconnectedToSelf(msg);
        }
        #endregion
        #region Client Event
        /// <summary>
        /// Replaces the sink; with null, every callback is skipped, because each call site checks
        /// for null.
        /// </summary>
        public void SetEventSink(IA2XClientEvent clientEvent)
        {
            m_ClientEvent = clientEvent;
        }

        #endregion
        #region Debug Log

        internal void LogVerbose(String message)
        {
        }

        internal void LogDebug(String message)
        {
        }

        internal void LogWarning(String message)
        {
        }

        internal void LogError(String message)
        {
        }
        #endregion
        /// <summary>
        /// Adds iCount to the count for msgType and creates the entry on first sight; e.g. three
        /// Data messages in one Update leave Data at 3.
        /// </summary>
        public void AddIncomingMsg(NetIncomingMessageType msgType, int iCount = 1)
        {
            if (IncomingMsgStats.ContainsKey(msgType))
            {
                var before = IncomingMsgStats[msgType];
                IncomingMsgStats[msgType] = before + iCount;
            }
            else
            {
                IncomingMsgStats.Add(msgType, iCount);
            }
        }
        public void AddIncomingUserMsg(PacketIds packetId, int iCount = 1)
        {
            if (IncomingUserMsgStats.ContainsKey(packetId))
            {
                var before = IncomingUserMsgStats[packetId];
                IncomingUserMsgStats[packetId] = before + iCount;
            }
            else
            {
                IncomingUserMsgStats.Add(packetId, iCount);
            }
        }
        /// <summary>
        /// Loops back ZP_APP_EXIT with the bye type and reason, then sets m_bAppExit, which blocks
        /// keep-alive for this drop and every later Connect.
        /// </summary>
        private void AppExit(ByeTypes byeType, string strReason)
        {
            var jsonObj = new fastJSON.JsonData();
            jsonObj["rcode"] = 0;
            jsonObj["bye_type"] = (int)(byte)byeType;
            jsonObj["reason"] = strReason;
            LoopbackSendMsg(PacketIds.ZP_APP_EXIT, jsonObj);
            m_bAppExit = true;
        }

        /// <summary>
        /// Copies six counters from the Lidgren statistics into the single m_Statistics instance
        /// and returns it, so every caller gets the same object, overwritten by the next call.
        /// </summary>
        public NetStatistics GetStatistics()
        {
            var serverStat = m_Client.Statistics;
            m_Statistics.ReceivedBytes = serverStat.ReceivedBytes;
            m_Statistics.ReceivedMessages = serverStat.ReceivedMessages;
            m_Statistics.ReceivedPackets = serverStat.ReceivedPackets;
            m_Statistics.SentBytes = serverStat.SentBytes;
            m_Statistics.SentMessages = serverStat.SentMessages ;
            m_Statistics.SentPackets = serverStat.SentPackets;


            return m_Statistics;
        }
    }
}
