/*
 * Keeps one lobby client in static fields, opens it with the account's address, id and token, and
 * pumps it from Update when the client has no thread of its own. Outgoing requests are built as
 * JSON or protobuf and sent to the battle, channel or party server. Every send waits until the
 * login reply marks entry complete, and battle sends also need the battle service entered with no
 * leave pending. Each incoming message first clears any pending wait that lists its id, then runs
 * the handlers registered in Awake, then one queued per-request callback. Login chains into the
 * chat service, the channel list and a join of its first channel. Field handlers write into cached
 * map data when no tile map is built, so a later build picks up the changes.
 */
using System;
using System.IO;
using fastJSON;
using UnityEngine;
using Dalsanex.Net.Client;
using Dalsanex.Net.Constants;
using Dalsanex.Net.Protobuf;
using Lidgren.Network;
using System.Diagnostics;
using System.Collections.Generic;

/// <summary>
/// Network hub for the lobby connection. It builds and sends requests, routes each reply to the
/// handlers subscribed for its packet id, and then to any one-shot callback queued for that id.
/// Most state is static, so there should only be one live instance.
/// </summary>
public class WebSocket : MonoBehaviour, IA2XClientEvent
{
    /// <summary>
    /// Shared by every instance because it is static. It is null before the first LobbyConnect and
    /// after Disconnect. Sends reach it only after IsConnectSocket has checked it, while some
    /// receive handlers, such as RECV_EnterChatService, RECV_LeaveFieldService and
    /// RECV_MonsterMoveToward, call it directly.
    /// </summary>
    public static A2XNetClient lobbyClient = null;
    /// <summary>
    /// True means the current drop is expected, either after Disconnect or after a duplicate-login
    /// bye. OnDisconnect and the SERVICE_ERROR notice in RECV_Notify read it before calling
    /// Relogin, and LobbyConnect sets it back to false.
    /// </summary>
    public static bool userDisconnect = false;

    /// <summary>
    /// Written only by RECV_JoinChannel from the reply's ch_id, and read by channelName2 to
    /// decorate the channel name.
    /// </summary>
    public static string channelId { get; set; }
    private static string _channelName;
    /// <summary>
    /// Invoked from the channelName setter with the decorated name, never the raw one.
    /// </summary>
    public static Action<string> On_ChangeChannelName;
    /// <summary>
    /// Holds server-confirmed services from ZSP_ENTER_SERVICE and ZSP_LEAVE_SERVICE replies. It is
    /// separate from lobbyClient.InService, which is what gates battle sends in SendMessage_Json
    /// and SendMessage_Raw.
    /// </summary>
    public static Dictionary<ServiceTypes, bool> EnteredService = new Dictionary<ServiceTypes, bool>();
    /// <summary>
    /// One FIFO queue of one-shot callbacks per reply id. Each incoming reply consumes only the
    /// oldest callback, so callbacks pair with replies only if the server answers requests of the
    /// same id in the order they were sent.
    /// </summary>
    private Dictionary<PacketIds, Queue<Action<int, JsonData>>> cb_data = new Dictionary<PacketIds, Queue<Action<int, JsonData>>>();

    #region ReceivePacket 대기
    /// <summary>
    /// Pending requests, keyed by the sent packet id, each mapped to the reply ids that will clear
    /// it. An entry is removed as soon as any one of those replies arrives.
    /// </summary>
    private static Dictionary<PacketIds, PacketIds[]> m_WaitReceivePackets = new Dictionary<PacketIds, PacketIds[]>();
    #endregion

    /// <summary>
    /// One static instance serializes outgoing protobuf payloads in SendMessage_PB and deserializes
    /// incoming ones in CastPacket.
    /// </summary>
    private static DalsanexMsgSerializer m_DalsanexSerializer = new DalsanexMsgSerializer();
    /// <summary>
    /// Handlers are multicast delegates, so several subscribers on one id all run, in subscription
    /// order.
    /// </summary>
    private static Dictionary<PacketIds, Action<A2XClientMessage>> ReceiveMsgFunc = new Dictionary<PacketIds, Action<A2XClientMessage>>();

    /// <summary>
    /// Lets RECV_MoveStop keep either manager's On_MoveStop in one variable. The call there passes
    /// foreceStop as false explicitly.
    /// </summary>
    private delegate void MoveStopDelegate(string usn, Vector3 pos, Vector3 dir, float fMoveTime, bool foreceStop = false);

    /// <summary>
    /// A service counts as entered only after a successful ZSP_ENTER_SERVICE reply has set it to
    /// true. Types never seen return false.
    /// </summary>
    public static bool IsEnteredService(ServiceTypes type)
    {
        // Checking ContainsKey first keeps the indexer from throwing for a type that has no entry
        // yet.
        if (!EnteredService.ContainsKey(type) || !EnteredService[type])
            return false;
        return true;
    }

    /// <summary>
    /// The getter returns the decorated form, not the raw name stored by the setter. For example,
    /// _channelName "Alpha" with channelId "3" reads back as "Alpha(3)". Listeners also get the
    /// decorated form, so channelId must be set before this, as RECV_JoinChannel does.
    /// </summary>
    public static string channelName
    {
        get { return channelName2; }
        set {
            _channelName = value;
            // The field is stored before listeners run, so a listener that reads channelName gets
            // the new value.
            if (On_ChangeChannelName != null) On_ChangeChannelName(channelName2);
        }
    }

    static string channelName2
    {
        get
        {
            // Null strings concatenate as empty. Before any channel join, with both values null,
            // this returns "()". With _channelName "Alpha" and channelId still null it returns
            // "Alpha()".
            return _channelName + "(" + channelId + ")";
        }
    }

    /// <summary>
    /// Connected alone is not enough. Sends stay blocked until the login reply succeeds and sets
    /// LobbyIsCompleteEntry, and again once the chat service is left.
    /// </summary>
    public bool IsConnectSocket
    {
        get
        {
            // The null check comes first so IsConnected is never called on a null client.
            // LobbyIsCompleteEntry is an instance property, so only the instance that received the
            // login reply reports a usable socket.
            return lobbyClient != null && lobbyClient.IsConnected() && LobbyIsCompleteEntry;
        }
    }

    public string EnterFieldServerKey { get; set; }
    public int EnterFieldId { get; set; }
    public bool LobbyIsCompleteEntry { get; set; }
    public bool IsSendFieldLeaveService { get; set; }

    void Start()
    {
        // Each new component starts blocked; only RECV_Login on this instance unblocks it.
        LobbyIsCompleteEntry = false;
    }

    /// <summary>
    /// The client is pumped from the main thread only when it is not running its own network
    /// thread.
    /// </summary>
    void Update()
    {
        if (lobbyClient != null && !lobbyClient.IsThreadMode)
        {
            lobbyClient.Update();
        }
    }

    #region Unity_Callback

    void OnApplicationPause(bool state)
    {
        if (state)
        {
        }
        else if (DungeonScene.Instance != null)
        {
        }
    }

    void OnApplicationQuit()
    {
        A2X.Log("Application QUIT (WebSocket)");
        // Disconnect sets userDisconnect before closing, so the disconnect callback raised while
        // quitting does not start a relogin.
        Disconnect();
    }

    void OnExit(object data)
    {
        // The event payload is ignored.
        Application.Quit();
    }
    #endregion

    #region Connection

    /// <summary>
    /// userDisconnect is cleared before the early return, so calling this while already connected
    /// still re-enables automatic relogin on a later drop.
    /// </summary>
    public void LobbyConnect()
    {
        A2X.Log("LobbyConnect!!! ");
        userDisconnect = false;

        if (lobbyClient != null && lobbyClient.IsConnected())
        {
            return;
        }

        A2X.Log("[LobbyConnect] try lobbyserver("+ UserAccount.LobbyIP + ":" + UserAccount.LobbyPORT + " connecting!");
        // Each attempt makes a new client and drops the old reference without closing it. Reaching
        // this line means the old client was null or not connected.
        lobbyClient = new A2XNetClient();
        // Registers this component as the receiver of the new client's connect, disconnect and
        // message callbacks, so OnReceiveUserMessage and OnDisconnect below are called for it.
        lobbyClient.SetEventSink(this);
        // USN, token and name are all set before Connect, so they are in place when the connection
        // starts.
        lobbyClient.USN = UserAccount.USN;
        lobbyClient.Token= UserAccount.AuthToken;
        lobbyClient.Name = PlayerHeros.Player.Status.NAME;
        // Name is read from PlayerHeros.Player, so the player must be loaded before connecting.
        lobbyClient.Connect(UserAccount.LobbyIP, UserAccount.LobbyPORT, false);
        A2X.Log("[LobbyConnect] Name=" + PlayerHeros.Player.Status.NAME + " USN = " + UserAccount.USN);
    }

    #endregion

    /// <summary>
    /// Returns null when there is no connected client, so callers must null-check.
    /// </summary>
    public NetStatistics GetStatistics()
    {
        // Both conditions are needed: a client that exists but has dropped also yields null.
        if (lobbyClient != null && lobbyClient.IsConnected())
        {
            return lobbyClient.GetStatistics();
        }

        return null;
    }



    //OnConnected는 다른쓰레드에서 실행됨
    public void OnConnected(A2XNetClient conn, string strReason)
    {
        // Only logs. Sending is still blocked until the login reply sets LobbyIsCompleteEntry.
        A2X.Log("Server Connect To " + conn.ToAddrString() + " Success!");
    }

    //OnConnected Failed는 다른쓰레드에서 실행됨
    public void OnConnectFailed(A2XNetClient conn, string strReason)
    {
        // Only logs a warning. No retry is started from here, and userDisconnect is left as it
        // was.
        A2X.LogWarning("Could not connect server : " + conn.ToAddrString());
    }


    //OnDisconnect는 다른쓰레드에서 실행됨
    public void OnDisconnect(A2XNetClient conn, string strBye)
    {
        A2X.LogWarning("Game Server " + conn.ToAddrString() + " Disconnected : " + strBye);
        // The bye text may or may not be JSON. Any parse exception is swallowed and leaves byeMsg
        // null, which takes the plain relogin branch at the end.
        JsonData byeMsg = null;
        try
        {
            byeMsg = JSON.Parse(strBye);
        }
        catch (Exception )
        {
            byeMsg = null;
        }
        if (byeMsg != null)
        {
            // The type is narrowed to a byte before the enum cast, so only the low 8 bits of the
            // sent value matter.
            var byeType = (ByeTypes)(byte)byeMsg.GetInt("type");
            // reason is used only in the dungeon notice below.
            var reason = byeMsg.GetString("reason");
            // A duplicate login sets userDisconnect, so no relogin is attempted. The only way out
            // is the popup, which quits the app; its close button is hidden so it cannot be
            // dismissed.
            if (byeType == ByeTypes.DUPLICATE_LOGIN)
            {
                userDisconnect = true;
                PopTitleMsgBox popup = PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_DuplicateLogin"), PopTitleMsgBox.MT_OK, delegate (object o) {
                    UI_Utill.ApplicationQuit(null);
                }, null);
                popup.ShowCloseButn(false);
            }
            else
            {
                // The notice popup is shown only inside a dungeon. The relogin below happens in
                // every scene unless Disconnect() was called first.
                if (DungeonScene.Instance != null)
                {
                    PopTitleMsgBox.Pop(string.Empty, string.Format("Network Disconnected!({0})-{1}", byeType, reason), PopTitleMsgBox.MT_NO_BTN, null);
                }
                if (!userDisconnect)
                {
                    UI_Utill.Get().Relogin();
                }
            }
        }
        else
        {
            // A bye that is not JSON gets no popup in any scene, only the relogin, again skipped
            // when the drop was requested through Disconnect or a duplicate login.
            if (!userDisconnect)
            {
                UI_Utill.Get().Relogin();
            }
        }
    }

    #region Debug_Log

    /// <summary>
    /// The logging switch is checked before ToDecodeString, so the JSON is never turned into text
    /// when logging is off. A null param becomes an empty string before the string overload runs.
    /// </summary>
    public void DEBUG_LOG(bool send, PacketIds id, JsonData param = null)
    {
        if (!A2X.isLog())
            return;
        DEBUG_LOG(send, id, param != null ? param.ToDecodeString() : string.Empty);
    }

    /// <summary>
    /// Filled by SetIgnoreLogMsg in Awake. The send log, the receive log in OnReceiveUserMessage
    /// and the body dump in CastPacket all consult it, so an id added here disappears from all
    /// three.
    /// </summary>
    private static List<PacketIds> m_IgnorePacketDebug = new List<PacketIds>();
    /// <summary>
    /// The separator lines for duel start/end/leave and turn start only frame the normal log line
    /// written below. Packets in m_IgnorePacketDebug skip all of this.
    /// </summary>
    public void DEBUG_LOG(bool send, PacketIds id, string param = null)
    {
        if (!A2X.isLog())
            return;
        if (!m_IgnorePacketDebug.Contains(id))
        {
            string str = string.Empty;
            switch (id)
            {
                case PacketIds.ZSP_DUEL_START:
                    // Separator lines are logged with isTime false.
                    DEBUG_LOG("\n================================================================" + id + "================================================================", false);
                    break;
                case PacketIds.ZSP_DUEL_END:
                    // Only the end of the local player's own battle gets a closing separator.
                    // Other players' duels ending nearby are logged without one.
                    if(BattleManager.IsBattle)
                    {
                        // On this path param is the decoded JSON text of the received packet,
                        // parsed back so mob_object_id can be compared with the local battle's
                        // monster. A missing key reads as 0.
                        JsonData data = param.ParseJson();
                        int object_id = data.TryValue("mob_object_id", 0);
                        if(BattleManager.instance.BattleMonsterObjectId == object_id)
                            DEBUG_LOG("================================================================" + id + "================================================================\n", false);
                    }
                    break;
                case PacketIds.ZSP_DUEL_LEAVE:
                    // Only the received ZSP_DUEL_LEAVE reaches this case, so param is the reply
                    // text. A missing object_id reads as 0.
                    JsonData data1 = param.ParseJson();
                    if (PlayerHeros.Player.BattleObjectId == data1.TryValue("object_id", 0))
                    {
                        DEBUG_LOG("\n================================================================" + id + "================================================================", false);
                    }
                    break;
                case PacketIds.ZSP_PLAYER_TURN:
                case PacketIds.ZSP_MONSTER_TURN:
                    DEBUG_LOG("", false);
                    break;
            }

            string ib = send ? "Send" : "Rcv";
            // For example, send true, ZP_DIG and param {"index":5} produce "<Send>[ZP_DIG] :
            // {"index":5}". A null param prints nothing after the colon.
            str = string.Format("<{0}>[{1}] : {2}", ib, id.ToString(), param != null ? param : string.Empty);

            DEBUG_LOG(str);
        }
    }
    /// <summary>
    /// The text goes to A2XPacketLog before the timestamp is prefixed, so the logged line carries
    /// no time.
    /// </summary>
    public static void DEBUG_LOG(string str, bool isTime = true)
    {
        if (!A2X.isLog())
            return;
        A2XPacketLog.Log(str);
        // The format uses hh, a 12-hour clock, so 14:05:09 becomes [02:05:09].
        if (isTime)
            str = System.DateTime.Now.ToString("[hh:mm:ss]") + " " + str;
    }

    /// <summary>
    /// With Conditional, calls and their argument evaluation are removed from builds that do not
    /// define UNITY_EDITOR. The file is appended to, never truncated.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void INTERNAL_DEBUG_LOG(string str)
    {
        // The relative path is resolved against the process working directory. Each call opens and
        // disposes its own writer, so lines from separate calls are never interleaved within one
        // call.
        using (System.IO.StreamWriter writer = new System.IO.StreamWriter("packet_game.log", true))
        {
            writer.Write(str + "\r\n");
            writer.Close();
        }
    }

    #endregion
    
    /// <summary>
    /// Selects which of the client's three send methods carries a packet in SendMessage_Json and
    /// SendMessage_Raw. Any value outside these three sends nothing.
    /// </summary>
    public enum ServerType
    {
        Battle = 0,
        Channel = 1,
        Party = 2
    }


    /// <summary>
    /// userDisconnect is set first so the OnDisconnect callback raised by Close() does not trigger
    /// a relogin.
    /// </summary>
    public void Disconnect()
    {
        userDisconnect = true;
        
        if (lobbyClient != null)
        {
            // Close runs before Destroy and the reference is cleared last. Afterwards
            // IsConnectSocket is false and every send method returns at once.
            lobbyClient.Close();
            lobbyClient.Destroy();
            lobbyClient = null;
        }
        // A later LobbyConnect must therefore wait for a new login reply before anything can be
        // sent.
        LobbyIsCompleteEntry = false;
    }

    /// <summary>
    /// A dungeon scene takes priority over party membership, so moves made inside a party dungeon
    /// go to the battle server.
    /// </summary>
    ServerType GetServerType()
    {
        // Channel is the fallback when the player is neither in a dungeon scene nor in a party
        // room.
        var serverType = ServerType.Channel;
        if (DungeonScene.Instance != null)
        {
            if (BattleManager.IsBattle)
            {
                // The error is only logged; the battle server is still chosen.
                A2X.LogError("왜 전투중인데 이동 패킷을 보내?");
            }
            serverType = ServerType.Battle;
        }
        else if (PartyGameManager.PartyRoomData != null)
        {
            serverType = ServerType.Party;
        }
        return serverType;
    }


    /// <summary>
    /// Used for both move target and move stop. For a stop, pos2 carries the facing direction
    /// rather than a target point. MoveTime is stamped with the client's global clock.
    /// </summary>
    PB_REQ_MOVE WriteMovePacket(Vector3 pos1, Vector3 pos2)
    {
        // The same packet type serves both ZP_MOVE_TARGET and ZP_MOVE_STOP; only the packet id
        // passed to SendMessage_PB tells them apart.
        return new PB_REQ_MOVE
        {
            LocalX = pos1.x,
            LocalY = pos1.y,
            LocalZ = pos1.z,
            TargetX = pos2.x,
            TargetY = pos2.y,
            TargetZ = pos2.z,
            MoveTime = lobbyClient.GlobalTime
        };
    }

    // 캐릭터 이동 요청
    public void REQ_MoveToTarget(Vector3 charPos, Vector3 targetPos )
    {
        // The connection check must come before WriteMovePacket, which reads
        // lobbyClient.GlobalTime and would dereference a null client.
        if (!IsConnectSocket)
            return;
        // uiBasePos is where characters sit while shown in UI. Sending it as a world position
        // would teleport the character for other players.
        if (charPos == UI_Utill.uiBasePos)
        {
            A2X.LogError("Don't send ui Position");
            return;
        }
        var pb = WriteMovePacket(charPos, targetPos);
        var serverType = GetServerType();
        SendMessage_PB(serverType, PacketIds.ZP_MOVE_TARGET, pb);
    }

    // 캐릭터 이동 멈춤
    public void REQ_MoveStop(Vector3 charPos, Vector3 dir)
    {
        // Unlike REQ_MoveToTarget, a stop is not checked against uiBasePos.
        if (!IsConnectSocket)
            return;
        var pb = WriteMovePacket(charPos, dir);
        var serverType = GetServerType();
        SendMessage_PB(serverType, PacketIds.ZP_MOVE_STOP, pb);
    }

    //채팅보내기
    public static void FillChatMessage(string msg, ChatTypes chatType, ZP_CHAT_EVENT pb)
    {
        // The enum is narrowed to a byte to fit the packet field.
        pb.Type = (byte)chatType;

        pb.SourceUSN = UserAccount.USN;
        // With no loaded player the placeholder "Name" is sent and the character fields below stay
        // unset.
        pb.SourceName = PlayerHeros.Player != null ? PlayerHeros.Player.Status.NAME : "Name";
        pb.Message = msg;
        if (PlayerHeros.Player != null)
        {
            // Equal ids mean the shown character is the hero itself, so job and gender are sent.
            // Otherwise the shown character is an ally and only its id is sent, with gender left
            // unset.
            if (PlayerHeros.Player.VisualAllyId == PlayerHeros.Player.Status.CHARID)
            {
                pb.CharType = (byte)CharacterTypes.Hero;
                pb.CharId = PlayerHeros.Player.Status.JOB;
                // Gender is stored as text and parsed to the enum before narrowing to a byte.
                pb.CharGender = (byte)PlayerHeros.Player.Feature.Gender.ParseEnum<GenderTypes>();
            }
            else
            {
                pb.CharType = (byte)CharacterTypes.Ally;
                // The visual ally must exist in PlayerAllyCharacterList, or the next line
                // dereferences null.
                var ally = PlayerAllyCharacterList.Find(PlayerHeros.Player.VisualAllyId);
                pb.CharId = ally.Status.ID;
            }
        }
    }

    public void REQ_Chat(string msg, ChatTypes chatType = ChatTypes.CHAT_TALK)
    {
        var pb = new ZP_CHAT_EVENT();
        FillChatMessage(msg, chatType, pb);
        // Party chat goes to the party server and battle chat to the battle server. Channel and
        // lobby chat also go to the battle server while in a dungeon; any other type stays on the
        // channel server.
        var serverType = ServerType.Channel;
        if (chatType == ChatTypes.CHAT_TALK_PARTY)
            serverType = ServerType.Party;
        else if (chatType == ChatTypes.CHAT_TALK_BATTLE)
            serverType = ServerType.Battle;
        else if (chatType == ChatTypes.CHAT_TALK || chatType == ChatTypes.CHAT_TALK_LOBBY)
        {
            if (DungeonScene.Instance != null)
                serverType = ServerType.Battle;
        }
        // SendMessage_PB serializes the protobuf object. The chat path has no connection check of
        // its own and relies on the one in SendMessage_Raw.
        SendMessage_PB(serverType, PacketIds.ZP_CHAT_EVENT, pb);
    }

    /// <summary>
    /// Whispers are always routed through the channel server, even inside a dungeon. Unlike
    /// FillChatMessage, this requires PlayerHeros.Player to be non-null.
    /// </summary>
    public void REQ_Whisper(string target, string msg)
    {
        var pb = new ZP_CHAT_EVENT();

        pb.Type = (byte)ChatTypes.CHAT_WHISPER;

        pb.SourceUSN = UserAccount.USN;
        pb.SourceName = PlayerHeros.Player.Status.NAME;
        pb.Message = msg;

        // TargetName is set only for whispers; FillChatMessage leaves it unset.
        pb.TargetName = target;

        if (PlayerHeros.Player.VisualAllyId == PlayerHeros.Player.Status.CHARID)
        {
            // 플레이어
            pb.CharType = (byte)CharacterTypes.Hero;
            pb.CharId = PlayerHeros.Player.Status.JOB;
            pb.CharGender = (byte)PlayerHeros.Player.Feature.Gender.ParseEnum<GenderTypes>();
        }
        else
        {
            // 소환수
            pb.CharType = (byte)CharacterTypes.Ally;
            var ally = PlayerAllyCharacterList.Find(PlayerHeros.Player.VisualAllyId);
            pb.CharId = ally.Status.ID;
        }

        SendMessage_PB(ServerType.Channel, PacketIds.ZP_CHAT_EVENT, pb);
    }

    /// <summary>
    /// 채널 인원 정보 요청
    /// </summary>
    /// <param name="channelId">채널 Id</param>
    public void REQ_ChannelInfo(string channelId)
    {
        JsonData param = new JsonData();
        // The id is sent as text under ch_id. The reply goes to RECV_ChannelInfo, which forwards
        // it only on code 0.
        param.Add("ch_id", channelId);

        SendMessage_Json(ServerType.Channel, PacketIds.ZP_CHANNEL_INFO, param);
    }

    /// <summary>
    /// 채널 리스트 요청
    /// </summary>
    public void REQ_ChannelList()
    {
        // No auto_join key is sent, so RECV_ChannelList hands the result to the channel-list popup
        // instead of joining a channel.
        SendMessage_Json(ServerType.Channel, PacketIds.ZP_GET_CHANNEL_LIST);
    }

    /// <summary>
    /// 채널서버 교체
    /// </summary>
    /// <param name="ch_id">채널Id</param>
    /// <param name="ch_name">채널 이름</param>
    public void REQ_ChannelChange(string ch_id, string ch_name)
    {
        JsonData param = new JsonData();
        // The same request is sent by the login chain in RECV_ChannelList, which passes the first
        // channel's id and name.
        param.Add("flag", 0);
        param.Add("ch_id", ch_id);
        param.Add("name", ch_name);

        Vector3 vPos = PlayerHeros.Player.Position;
        // The current player position goes as a three-float array in x, y, z order, so
        // PlayerHeros.Player must be loaded.
        float[] pos = new float[3] { vPos.x, vPos.y, vPos.z };
        param["pos"] = pos;
        SendMessage_Json(ServerType.Channel, PacketIds.ZP_JOIN_CHANNEL, param);
    }

    #region Battle Packet

    /// <summary>
    /// 던전입장
    /// </summary>
    /// <param name="map_id">던전이름</param>
    public void REQ_Dungeon_Enter(int party_group_id, string map_id, Action<int, JsonData> cb = null)
    {
        JsonData param = new JsonData();
        param["group_id"] = party_group_id;
        param["map_id"] = map_id;

        // The callback is queued and the wait registered before the send, whether or not
        // SendMessage_Json actually transmits. ZP_ENTER_FIELD_SERVICE passes the battle gate even
        // before the battle service has been entered.
        RegisterCallback(PacketIds.ZSP_ENTER_FIELD_SERVICE, cb);
        RegisterPacketWaiting(PacketIds.ZP_ENTER_FIELD_SERVICE, PacketIds.ZSP_ENTER_FIELD_SERVICE);
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_ENTER_FIELD_SERVICE, param);
    }

    /// <summary>
    /// 필드플레이어 스폰 요청
    /// </summary>
    /// <param name="startPos">시작 벡터</param>
    public void REQ_FieldPlayerSpawn(Vector3 startPos, Action<int, JsonData> recvCallback = null)
    {
        JsonData vec = new JsonData();
        // The start point goes as a three-element array under loc.
        vec.Add((float)startPos.x);
        vec.Add((float)startPos.y);
        vec.Add((float)startPos.z);

        JsonData param = new JsonData();
        param.Add("loc", vec);

        SendMessage_Json(ServerType.Battle, PacketIds.ZP_FIELD_PLAYER_SPAWN, param);
        // Here the callback is queued after the send. ZSP_FIELD_PLAYER_SPAWN also reaches
        // RECV_FieldStateChanged through its subscription, before this callback runs.
        RegisterCallback(PacketIds.ZSP_FIELD_PLAYER_SPAWN, recvCallback);
    }

    /// <summary>
    /// 인스턴스 던전입장확인
    /// </summary>
    /// <param name="fieldId"></param>
    /// <param name="recvCallback"></param>
    public void REQ_InstanceDungeonEnter(int fieldId, Action<int, JsonData> recvCallback = null)
    {
        JsonData param = new JsonData();
        param.Add("field_id", fieldId);

        // The reply ZSP_ENTER_DUNGEON clears the wait, runs RECV_InstanceDungeonEnter and then
        // fires the queued callback, if one was given.
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_ENTER_DUNGEON, param);
        RegisterPacketWaiting(PacketIds.ZP_ENTER_DUNGEON, PacketIds.ZSP_ENTER_DUNGEON);
        RegisterCallback(PacketIds.ZSP_ENTER_DUNGEON, recvCallback);
    }

    /// <summary>
    /// 인스턴스 던전 확인
    /// </summary>
    public void REQ_InstanceDungeonExit()
    {
        // No callback is taken; the result arrives only through RECV_InstanceDungeonExit.
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_EXIT_DUNGEON);
        RegisterPacketWaiting(PacketIds.ZP_EXIT_DUNGEON, PacketIds.ZSP_EXIT_DUNGEON);
    }

    /// <summary>
    /// 필드 정보 요청
    /// </summary>
    public void REQ_FieldInfo()
    {
        // The reply is handled by RECV_FieldInfo, which reads the plrs list and applies the local
        // player's own row.
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_FIELD_INFO);
    }

    /// <summary>
    /// 필드 Dig 요청
    /// </summary>
    /// <param name="nIndex">Tile 인덱스</param>
    public void REQ_Dig(int nIndex, Action<int, JsonData> cb = null)
    {
        JsonData param = new JsonData();
        // The tile index goes under index. RECV_DIG handles the ZSP_DIG reply, while ZSP_EVENT_DIG
        // is handled separately by RECV_EventDIG.
        param["index"] = nIndex;
        // Without a callback nothing is queued, so the ZSP_DIG reply reaches only its subscribed
        // handler.
        if (cb != null)
            RegisterCallback(PacketIds.ZSP_DIG, cb);
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_DIG, param);
    }

    /// <summary>
    /// 필드 ObjectReady 요청
    /// </summary>
    public void Req_FieldPlayerReady()
    {
        // No payload, wait or callback is attached.
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_FIELD_PLAYER_READY);
    }

    /// <summary>
    /// 필드 서비스 종료 
    /// </summary>
    public void REQ_Dungeon_Leave(Action<int, JsonData> cb)
    {
        RegisterCallback(PacketIds.ZSP_LEAVE_FIELD_SERVICE, cb);
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_LEAVE_FIELD_SERVICE);
        // The flag is raised only after the send, so the leave packet itself passes the battle
        // gate. From then on other battle sends are dropped until RECV_LeaveFieldService clears
        // it.
        IsSendFieldLeaveService = true;
    }

    /// <summary>
    /// 일반 공격 패킷
    /// </summary>
    /// <param name="actor">공격하는 캐릭터</param>
    /// <param name="target">공격 대상</param>
    public void REQ_Attack(int actor, int target)
    {
        var pb = new ZP_BASIC_ATTACK();
        pb.ActorObjectId = actor;
        pb.TargetObjectId = target;

        // If an attack is already awaiting its reply, the wait entry is left unchanged, but the
        // packet is still sent.
        RegisterPacketWaiting(PacketIds.ZP_BASIC_ATTACK, PacketIds.ZSP_BASIC_ATTACK);
        // The send goes through SendMessage_PB, so the local EventManager event fires even if the
        // socket is not ready and nothing is transmitted.
        SendMessage_PB<ZP_BASIC_ATTACK>(ServerType.Battle, PacketIds.ZP_BASIC_ATTACK, pb);
    }

    /// <summary>
    /// 궁극기 패킷
    /// </summary>
    //게임패드 공용
    public void REQ_UseSkill(string skillId, int actor, int target)
    {
        var pb = new ZP_CAST_SKILL();
        pb.ActorObjectId = actor;
        pb.TargetObjectId = target;
        pb.SkillId = skillId;

        RegisterPacketWaiting(PacketIds.ZP_CAST_SKILL, PacketIds.ZSP_CAST_SKILL);
        // The wait is cleared by ZSP_CAST_SKILL, whose handler RECV_CastSkill discards the reply
        // while battle setup is incomplete.
        SendMessage_PB(ServerType.Battle, PacketIds.ZP_CAST_SKILL, pb);
    }

    /// <summary>
    /// 팀스킬 패킷
    /// </summary>
    public void REQ_UseTeamSkill(int target, string skillID = "")
    {
        var pb = new ZP_CAST_TEAM_SKILL();
        pb.Target = target;
        // A null or empty id leaves TeamSkillId at its default, so only the target is sent.
        if(!skillID.IsNullOrEmpty())
        {
            pb.TeamSkillId = skillID;
        }
        RegisterPacketWaiting(PacketIds.ZP_CAST_TEAM_SKILL, PacketIds.ZSP_CAST_TEAM_SKILL);
        SendMessage_PB(ServerType.Battle, PacketIds.ZP_CAST_TEAM_SKILL, pb);
    }

    /// <summary>
    /// 사망한 동료 부활
    /// </summary>
    /// <param name="object_id">부활시킬 동료의 object_id</param>
    public void REQ_Revive(int object_id, Action<int, JsonData> recvCallback)
    {
        JsonData param = new JsonData();
        param.Add("object_id", object_id);
        // ZSP_REVIVE has no subscribed handler, so this callback is what marks the reply handled;
        // without one the reply is logged as an unhandled packet.
        RegisterPacketWaiting(PacketIds.ZP_REVIVE, PacketIds.ZSP_REVIVE);
        RegisterCallback(PacketIds.ZSP_REVIVE, recvCallback);
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_REVIVE, param);
    }

    /// <summary>
    /// 모든 동료 부활
    /// </summary>
    public void REQ_Revive_All(Action<int, JsonData> recvCallback)
    {
        // ZSP_REVIVE_ALL also has no subscribed handler, and no wait is registered for this
        // request.
        RegisterCallback(PacketIds.ZSP_REVIVE_ALL, recvCallback);
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_REVIVE_ALL);
    }

    /// <summary>
    /// 배틀 요청
    /// </summary>
    public void REQ_DuelRequest(int object_id, Vector3 pos)
    {
        JsonData param = new JsonData();
        param.Add("object_id", object_id);

        JsonData vPos = new JsonData();
        vPos.Add(pos.x);
        vPos.Add(pos.y);
        vPos.Add(pos.z);
        // The target's object id and a three-float position are sent together.
        param.Add("pos", vPos);

        // A duel request stays pending until either the request reply or the duel start arrives,
        // whichever comes first.
        RegisterPacketWaiting(PacketIds.ZP_DUEL_REQUEST, PacketIds.ZSP_DUEL_REQUEST, PacketIds.ZSP_DUEL_START);
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_DUEL_REQUEST, param);
    }

    /// <summary>
    /// 배틀시작 요청
    /// </summary>
    public void REQ_DuelReady(Action<int, JsonData> recvCallBack = null)
    {
        // RECV_DuelReady runs first for the reply, then this callback.
        RegisterCallback(PacketIds.ZSP_DUEL_READY, recvCallBack);
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_DUEL_READY);
    }

    /// <summary>
    /// 전투 턴 종료
    /// </summary>
    public void Req_AttackEnd(BattleTurnTypes turnType)
    {
        JsonData param = new JsonData();
        // The enum goes as its integer value.
        param.Add("turn_type", (int)turnType);
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_ATTACK_END, param);
    }

    /// <summary>
    /// 배틀셋 요청
    /// </summary>
    public void REQ_Duel_Leave(BattleLeaveTypes leave_type)
    {
        JsonData param = new JsonData();
        param.Add("leave_type", (int)leave_type);
        // The reply runs RECV_Duel_Leave, and the DEBUG_LOG switch adds a separator line when its
        // object id is the local player's.
        RegisterPacketWaiting(PacketIds.ZP_DUEL_LEAVE, PacketIds.ZSP_DUEL_LEAVE);
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_DUEL_LEAVE, param);
    }

    /// <summary>
    /// 몬스터 도움 요청
    /// </summary>
    public void REQ_Help_Me(Action<int, JsonData> recvCallBack = null)
    {
        RegisterCallback(PacketIds.ZSP_BATTLE_HELP_ME, recvCallBack);
        RegisterPacketWaiting(PacketIds.ZP_PLAYER_HELP_ME, PacketIds.ZSP_BATTLE_HELP_ME);
        // The reply id differs from the request id: ZSP_BATTLE_HELP_ME clears the wait and fires
        // this callback, while its subscribed handler RECV_PlayerHelpMe does nothing.
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_PLAYER_HELP_ME);
    }

    /// <summary>
    /// 배틀 요청 수락
    /// </summary>
    public void REQ_Accpet_Help(string server_key, int field_id, string help_usn, string map_id, Action<int, JsonData> recvCallBack = null)
    {
        JsonData param = new JsonData();
        param.Add("server_key", server_key);
        param.Add("field_id", field_id);
        param.Add("help_usn", help_usn);
        // The party group comes from PlayerPartyManager.CurParty rather than from a parameter.
        param.Add("group_id", PlayerPartyManager.CurParty);
        // map_id is omitted entirely when null or empty.
        if (!map_id.IsNullOrEmpty())
            param.Add("map_id", map_id);

        // Shares the ZSP_ENTER_FIELD_SERVICE callback queue and the ZP_ENTER_FIELD_SERVICE wait
        // with REQ_Dungeon_Enter and REQ_EnterPartyField. If two of these are in flight, replies
        // pair with callbacks in queue order and the second wait registration is ignored.
        RegisterCallback(PacketIds.ZSP_ENTER_FIELD_SERVICE, recvCallBack);
        RegisterPacketWaiting(PacketIds.ZP_ENTER_FIELD_SERVICE, PacketIds.ZSP_ENTER_FIELD_SERVICE);

        SendMessage_Json(ServerType.Battle, PacketIds.ZP_ENTER_FIELD_SERVICE, param);
    }

    /// <summary>
    /// 던전배틀 스피드 컨트롤
    /// </summary>
    public void REQ_BattleSpeed(float battle_speed)
    {
        JsonData param = new JsonData();
        param.Add("battle_speed", battle_speed);
        // The wait is keyed by ZP_PLAYER_OPTION and cleared by ZSP_BATTLE_SPEED, which
        // RECV_BattleSpeed handles.
        RegisterPacketWaiting(PacketIds.ZP_PLAYER_OPTION, PacketIds.ZSP_BATTLE_SPEED);
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_PLAYER_OPTION, param);
    }

    public void REQ_IntrudeDeny(bool is_intrude_deny)
    {
        JsonData param = new JsonData();
        param.Add("is_intrude_deny", is_intrude_deny);
        // Uses the same ZP_PLAYER_OPTION id as REQ_BattleSpeed but with another key and no wait.
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_PLAYER_OPTION, param);
    }

    #endregion

    #region Field Action Packet

    /// <summary>
    /// 오브젝트 사용 요청
    /// </summary>
    /// <param name="object_id"></param>
    public void REQ_UseObject(int object_id)
    {
        JsonData param = new JsonData();
        param.Add("object_id", object_id);
        // Only the object id is sent, with no wait or callback.
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_USE_OBJECT, param);
    }

    #endregion

    #region Quest Packet

    public void REQ_QuestNPC_Hello(string NPCId)
    {
        A2X.Log("REQ_QuestNPC_Hello");
        var pb = new ZP_QUEST_NPC_HELLO();
        pb.NPCId = NPCId;

        // Cleared by ZSP_QUEST_NPC_HELLO, whose handler RECV_QuestNPC_Hello dispatches either the
        // NPC status or -1.
        RegisterPacketWaiting(PacketIds.ZP_QUEST_NPC_HELLO, PacketIds.ZSP_QUEST_NPC_HELLO);
        SendMessage_PB<ZP_QUEST_NPC_HELLO>(ServerType.Battle, PacketIds.ZP_QUEST_NPC_HELLO, pb);
    }

    #endregion

    public void REQ_EnterService(ServiceTypes type, Action<int, JsonData> recvCallBack=null)
    {
        A2X.Log("Req_EnterService : " + type.ToString());
        // The request carries no payload, so type affects only which server receives it.
        SendMessage_Json(GetServerType(type), PacketIds.ZP_ENTER_SERVICE);
        // RECV_EnterService runs for the reply before this callback, so EnteredService already
        // holds the result when the callback sees it.
        RegisterCallback(PacketIds.ZSP_ENTER_SERVICE, recvCallBack);
    }

    public void REQ_LeaveService(ServiceTypes type, Action<int, JsonData> recvCallBack=null)
    {
        A2X.Log("Req_LeaveService");
        // RECV_LeaveService likewise updates EnteredService before this callback runs.
        SendMessage_Json(GetServerType(type), PacketIds.ZP_LEAVE_SERVICE);
        RegisterCallback(PacketIds.ZSP_LEAVE_SERVICE, recvCallBack);
    }

    ServerType GetServerType(ServiceTypes type)
    {
        var serverType = ServerType.Channel;
        // Service types other than battle and party, the channel type included, go to the channel
        // server.
        switch(type)
        {
            case ServiceTypes.SERVICE_TYPE_BATTLE:
                serverType = ServerType.Battle;
                break;
            case ServiceTypes.SERVICE_TYPE_PARTY:
                serverType = ServerType.Party;
                break;
            default:
                serverType = ServerType.Channel;
                break;
        }
        return serverType;
    }

    #region Message_Broadcast
    public void BroadCast(JsonData data)
    {
        // The data is forwarded unchanged. Receivers handle it in RECV_MsgBroadCast, which acts
        // only on a helmet key.
        SendMessage_Json(WebSocket.ServerType.Channel, PacketIds.ZP_MSG_BROADCAST, data);
    }

    public void REQ_DebugMsg(bool isBroadcast, List<string> targetList, string type, JsonData meta)
    {
        JsonData param = new JsonData();
        // The server flag is "is_multicast", the inverse of isBroadcast. Targets are sent only for
        // multicast, so targetList may be null when broadcasting.
        param.Add("is_multicast", !isBroadcast);
        if (!isBroadcast)
        {
            JsonData targets = new JsonData();
            // When multicasting, targetList must be non-null, since ForEach is called on it
            // directly.
            targetList.ForEach(target =>
            {
                targets.Add(target);
            });
            param.Add("targets", targets);
        }
        // host_usn lets receivers skip their own debug messages and address a reply back, as
        // RECV_DebugMsg does.
        param.Add("host_usn", UserAccount.USN);
        param.Add("type", type);
        if(meta!=null)
            param.Add("meta", meta);
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_DEBUG_MSG, param);
    }

    #endregion

    #region Monster
    /// <summary>
    /// 이동 경로 패킷
    /// </summary>
    public void REQ_MonsterPathfind(int object_id, MoveTowardTypes toward_Type, float reach_time, Vector3 destPos, JsonData original = null)
    {
        JsonData param = new JsonData();
        param.Add("object_id", object_id);
        param.Add("toward_type", (int)toward_Type);
        param.Add("reach_time", reach_time);
        // Although original defaults to null, these reads index it, so a caller must pass the
        // received request data, as RECV_MonsterPathfind does. gt and start_pos go back unchanged.
        param.Add("gt", original["gt"]);
        param.Add("start_pos", original["start_pos"]);
        
        JsonData posList = new JsonData();
        posList.Add((float)destPos.x);
        posList.Add((float)destPos.y);
        posList.Add((float)destPos.z);
        // end_pos is the computed stop point, cast to float per component.
        param.Add("end_pos", posList);
        
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_MONSTER_PATHFIND, param);
    }
    #endregion
    
    #region common

    /// <summary>
    /// 패킷 보내기
    /// </summary>
    /// <param name="id">패킷 id</param>
    /// <param name="param">패킷에 넣을 데이터</param>
    public void SendMessage_Json(ServerType type, PacketIds id, JsonData param = null)
    {
        // The local event fires before the connection check, so listeners see every request,
        // including ones dropped below.
        EventManager.dispatchEvent(id.ToString(), new ZEvent(param));
        if (!IsConnectSocket)
            return;

        switch (type)
        {
            case ServerType.Battle:
                // Battle packets are dropped silently unless the battle service is entered and no
                // leave is pending. ZP_ENTER_FIELD_SERVICE is the exception, because it is what enters
                // the service.
                if (id == PacketIds.ZP_ENTER_FIELD_SERVICE || (lobbyClient.InService(ServiceTypes.SERVICE_TYPE_BATTLE) && !IsSendFieldLeaveService))
                    lobbyClient.SendBattleMsg(id, param);
                break;
            case ServerType.Channel:
                // Channel and party sends are not gated on any service state.
                lobbyClient.SendChannelMsg(id, param);
                break;
            case ServerType.Party:
                lobbyClient.SendPartyMsg(id, param);
                break;
            default:
                break;
        }
        if (param != null)
        {
            // Pathfind requests are frequent and are kept out of the general log.
            if(id != PacketIds.ZP_MONSTER_PATHFIND)
                A2X.Log(id + "  " + param.ToString());
        }
        else
            A2X.Log(id);

        // DEBUG_LOG still runs for ZP_MONSTER_PATHFIND, but that id is in m_IgnorePacketDebug, so
        // it is skipped there too.
        DEBUG_LOG(true, id, param);
    }

    /// <summary>
    /// Raw sends follow the same battle gate as JSON but dispatch no local event. The default log
    /// only records that a raw packet was sent.
    /// </summary>
    public void SendMessage_Raw(ServerType type, PacketIds id, byte[] param = null, bool isLog = true)
    {
        if (!IsConnectSocket)
            return;

        switch (type)
        {
            case ServerType.Battle:
                if (id == PacketIds.ZP_ENTER_FIELD_SERVICE || (lobbyClient.InService(ServiceTypes.SERVICE_TYPE_BATTLE) && !IsSendFieldLeaveService))
                    lobbyClient.RawSendBattleMsg(id, param);
                break;
            case ServerType.Channel:
                lobbyClient.RawSendChannelMsg(id, param);
                break;
            case ServerType.Party:
                lobbyClient.RawSendPartyMsg(id, param);
                break;
        }
        // SendMessage_PB passes isLog false and logs the readable object instead.
        if (isLog)
            DEBUG_LOG(true, id, "is RawPacket");
    }

    /// <summary>
    /// The payload is serialized with the shared DalsanexMsgSerializer. The raw send is told not to
    /// log, so the packet is logged once here in readable form.
    /// </summary>
    public void SendMessage_PB<T>(ServerType type, PacketIds id, T obj)
    {
        // The event carries the protobuf object and fires before serialization and before
        // SendMessage_Raw checks the connection, so it fires even when nothing is sent.
        EventManager.dispatchEvent(id.ToString(), new ZEvent(obj));
        using (MemoryStream stream = new MemoryStream())
        {
            m_DalsanexSerializer.Serialize(stream, obj);
            // ToArray copies the serialized bytes out of the stream before the stream is disposed.
            byte[] bytes = stream.ToArray();
            SendMessage_Raw(type, id, bytes, false);
            DEBUG_LOG(true, id, obj.ToString());
        }
    }
    #endregion

    #region Callback

    void RegisterCallback(PacketIds id, Action<int, JsonData> cb)
    {
        // A null callback is not queued. A later caller's callback can then be fired by the reply
        // to this request.
        if (cb == null)
            return;
        // Queues are created lazily per reply id and never removed, so an id whose callbacks are
        // used up keeps an empty queue.
        if (cb_data.ContainsKey(id))
        {
            cb_data[id].Enqueue(cb);
        }
        else
        {
            var queue = new Queue<Action<int, JsonData>>();
            queue.Enqueue(cb);
            cb_data.Add(id, queue);
        }
    }

    public void ClearCallback()
    {
        // Replacing the dictionary drops every pending callback without calling it.
        // m_WaitReceivePackets is left as it was.
        cb_data = new Dictionary<PacketIds, Queue<Action<int, JsonData>>>();
    }

    /// <summary>
    /// Returns true once a callback has run, even if it threw. The exception is logged and the
    /// packet still counts as handled. An empty queue left in the dictionary returns false.
    /// </summary>
    bool FireCallback(A2XClientMessage aMessage)
    {
        if (cb_data.ContainsKey(aMessage.PacketId))
        {
            var queue = cb_data[aMessage.PacketId];
            if (queue.Count > 0)
            {
                var cb = queue.Dequeue();
                if (cb != null)
                {
                    try
                    {
                        cb(aMessage.ReturnCode, aMessage.Data);
                    }
                    catch (Exception e)
                    {
                        A2X.LogError(e.Message + " : " + aMessage.Data.ToString());
                    }
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// While a request id is still pending, registering it again is ignored, so the first set of
    /// expected replies stays in force.
    /// </summary>
    public static void RegisterPacketWaiting(PacketIds sendPacket, params PacketIds[] recvPackets)
    {
        if (IsSendedPacket(sendPacket))
            return;
        // For example, REQ_DuelRequest stores ZP_DUEL_REQUEST with [ZSP_DUEL_REQUEST,
        // ZSP_DUEL_START]. Whichever arrives first removes the entry, and the other one later
        // matches nothing unless another request lists it.
        m_WaitReceivePackets[sendPacket] = recvPackets;
    }

    public static bool IsSendedPacket(PacketIds sendPacket)
    {
        // Stays true from RegisterPacketWaiting until one of the listed replies arrives or
        // ResetPacketWaiting runs.
        return m_WaitReceivePackets.ContainsKey(sendPacket);
    }

    /// <summary>
    /// At most one pending entry is removed per reply. Returning right after Remove also avoids
    /// continuing to enumerate a modified dictionary.
    /// </summary>
    public static void UnregisterPacketWaiting(PacketIds recvPacket)
    {
        // When two pending requests list the same reply id, dictionary enumeration order decides
        // which one this reply clears.
        foreach (var pair in m_WaitReceivePackets)
        {
            foreach (var packet in pair.Value)
            {
                if (packet == recvPacket)
                {
                    m_WaitReceivePackets.Remove(pair.Key);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Drops all pending waits without firing anything. Queued callbacks in cb_data are not
    /// touched.
    /// </summary>
    public static void ResetPacketWaiting()
    {
        m_WaitReceivePackets.Clear();
    }

    #endregion

    #region Party Packet

    public void REQ_CreateParty(bool isPublic, string party_field_id, int difficulty, int min_level, int max_level, int level, Action<int, JsonData> recvCallBack = null)
    {
        JsonData param = new JsonData();
        // The server encodes visibility as 1 for public and 2 for private, not 0/1.
        param.Add("public_party", isPublic ? 1 : 2);
        param.Add("party_field_id", party_field_id);
        param.Add("difficulty", difficulty);
        param.Add("min_level", min_level);
        param.Add("max_level", max_level);
        param.Add("level", level);
        // The friends list is always sent empty.
        param.Add("friends", JsonData.Empty);
        // meta comes from the party manager instance and rune is the current rune count, the same
        // pair sent by REQ_JoinParty and REQ_PartyRegMatching.
        param.Add("meta", PartyGameManager.instance.MakeMetaData());
        param.Add("rune", PlayerInventory.GetRuneCount());
        SendMessage_Json(ServerType.Party, PacketIds.ZP_CREATE_PARTY, param);
        // The callback is queued after the send. RECV_CreateParty runs for the reply first but
        // takes no action, so the callback carries the result.
        RegisterCallback(PacketIds.ZSP_CREATE_PARTY, recvCallBack);
    }

    public void REQ_JoinParty(int party_id, int level, string invite_usn = "", Action<int, JsonData> recvCallBack = null)
    {
        JsonData param = new JsonData();
        param.Add("party_id", party_id);
        param.Add("level", level);
        // invite_usn is sent even when empty, which is the default for a join without an invite.
        param.Add("invite_usn", invite_usn);
        param.Add("meta", PartyGameManager.instance.MakeMetaData());
        param.Add("rune", PlayerInventory.GetRuneCount());
        SendMessage_Json(ServerType.Party, PacketIds.ZP_JOIN_PARTY, param);
        RegisterCallback(PacketIds.ZSP_JOIN_PARTY, recvCallBack);
    }

    public void REQ_UpdateParty(bool isPublic, int difficulty, int min_level, int max_level, Action<int, JsonData> recvCallBack = null)
    {
        JsonData param = new JsonData();
        // Unlike REQ_CreateParty, neither the party field id, level, meta nor rune count is sent.
        param.Add("public_party", isPublic ? 1 : 2);
        param.Add("difficulty", difficulty);
        param.Add("min_level", min_level);
        param.Add("max_level", max_level);
        SendMessage_Json(ServerType.Party, PacketIds.ZP_UPDATE_PARTY, param);
        RegisterCallback(PacketIds.ZSP_UPDATE_PARTY, recvCallBack);
    }

    public void REQ_PartyRegMatching(string party_field_id, int difficulty, int level, Action<int, JsonData> recvCallBack = null)
    {
        JsonData param = new JsonData();
        param.Add("party_field_id", party_field_id);
        param.Add("difficulty", difficulty);
        param.Add("level", level);
        param.Add("meta", PartyGameManager.instance.MakeMetaData());
        param.Add("rune", PlayerInventory.GetRuneCount());
        SendMessage_Json(ServerType.Party, PacketIds.ZP_PARTY_REG_MATCHING, param);
        RegisterCallback(PacketIds.ZSP_PARTY_REG_MATCHING, recvCallBack);
    }

    public void REQ_PartyUnRegMatching(Action<int, JsonData> recvCallBack = null)
    {
        // No payload is sent. ZSP_PARTY_UNREG_MATCHING has no subscribed handler, so without a
        // callback the reply is logged as unhandled.
        SendMessage_Json(ServerType.Party, PacketIds.ZP_PARTY_UNREG_MATCHING);
        RegisterCallback(PacketIds.ZSP_PARTY_UNREG_MATCHING, recvCallBack);
    }

    public void REQ_LeaveParty(Action<int, JsonData> recvCallBack = null)
    {
        // ZSP_LEAVE_PARTY runs RECV_DefalutHandler, which does nothing, so only the callback acts
        // on the reply.
        SendMessage_Json(ServerType.Party, PacketIds.ZP_LEAVE_PARTY);
        RegisterCallback(PacketIds.ZSP_LEAVE_PARTY, recvCallBack);
    }

    public void REQ_MemberUpdateParty(int status, JsonData meta, Action<int, JsonData> recvCallBack = null)
    {
        JsonData param = new JsonData();
        param.Add("status", status);
        // meta is passed through exactly as given.
        param.Add("meta", meta);
        SendMessage_Json(ServerType.Party, PacketIds.ZP_MEMBER_UPDATE_PARTY, param);
        // ZSP_MEMBER_UPDATE_PARTY has no subscribed handler, so the callback is its only consumer.
        RegisterCallback(PacketIds.ZSP_MEMBER_UPDATE_PARTY, recvCallBack);
    }

    public void REQ_DungeonEnterParty(Action<int, JsonData> recvCallBack = null)
    {
        // ZSP_DUNGEON_ENTER_PARTY has no subscribed handler; RECV_PartyEventDungeonEnter handles
        // the separate ZSP_PARTY_EVENT_DUNGEON_ENTER id.
        SendMessage_Json(ServerType.Party, PacketIds.ZP_DUNGEON_ENTER_PARTY);
        RegisterCallback(PacketIds.ZSP_DUNGEON_ENTER_PARTY, recvCallBack);
    }

    /// <summary>
    /// The party must exist in party field data and have a step for its difficulty; the local
    /// player must be in partyRoomData.players.
    /// </summary>
    public void REQ_EnterPartyField(PartyRoomData partyRoomData, Action<int, JsonData> recvCallBack = null)
    {
        PartyFieldInfo fieldInfo = GameData_EX<PartyFieldData, PartyFieldInfo>.GetData(partyRoomData.party_field_id);
        // The map id is taken from the step matching the room's difficulty.
        PartyFieldInfo.FieldStep step = fieldInfo.GetStep(partyRoomData.difficulty);

        JsonData param = new JsonData();
        // group_id comes from the party game group, not from the CurParty value used by
        // REQ_Accpet_Help.
        param.Add("group_id", PlayerPartyManager.PartyGameGroup.Index);
        param.Add("map_id", step.MapId);

        JsonData party = new JsonData();
        party.Add("party_id", partyRoomData.party_id);
        party.Add("party_field_id", partyRoomData.party_field_id);
        party.Add("step", partyRoomData.difficulty);

        JsonData battleMeta = new JsonData();
        // revival_count is the local player's own stored count, which RECV_ReviveAllEvent
        // overwrites with the server's available_count.
        battleMeta.Add("revival_count", partyRoomData.GetPlayer(UserAccount.USN).battle_meta.revival_count);
        party.Add("battle_meta", battleMeta);

        JsonData usns = new JsonData();
        // Every room member's usn is listed, the local player included.
        foreach (PartyGamePlayer player in partyRoomData.players)
        {
            usns.Add(player.usn);
        }
        party.Add("usns", usns);
        param.Add("party", party);

        RegisterCallback(PacketIds.ZSP_ENTER_FIELD_SERVICE, recvCallBack);
        RegisterPacketWaiting(PacketIds.ZP_ENTER_FIELD_SERVICE, PacketIds.ZSP_ENTER_FIELD_SERVICE);
        SendMessage_Json(ServerType.Battle, PacketIds.ZP_ENTER_FIELD_SERVICE, param);
    }

    public void REQ_DungeonEndParty(Action<int, JsonData> recvCallBack = null)
    {
        // ZSP_DUNGEON_END_PARTY has no subscribed handler, so the callback is its only consumer.
        RegisterCallback(PacketIds.ZSP_DUNGEON_END_PARTY, recvCallBack);
        SendMessage_Json(ServerType.Party, PacketIds.ZP_DUNGEON_END_PARTY);
    }

    public void REQ_InviteParty(List<string> usns, Action<int, JsonData> recvCallBack = null)
    {
        JsonData param = new JsonData();
        JsonData invite_usns = new JsonData();
        // Each usn becomes one element of the invite_usns array.
        usns.ForEach(usn =>
        {
            invite_usns.Add(usn);
        });
        param.Add("invite_usns", invite_usns);
        RegisterCallback(PacketIds.ZSP_INVITE_PARTY, recvCallBack);
        SendMessage_Json(ServerType.Party, PacketIds.ZP_INVITE_PARTY, param);
    }

    #endregion

    #region Receive

    /// <summary>
    /// Handlers are registered in Awake, before any Start or Update, so no packet can arrive before
    /// routing is in place.
    /// </summary>
    void Awake()
    {
        SetReceiveMsgFunc();
        SetIgnoreLogMsg();
    }

    public static void SubscribeHandler(PacketIds id, Action<A2XClientMessage> func)
    {
        // Adding to an existing entry combines delegates, so subscribing the same method twice
        // makes it run twice per packet.
        if (ReceiveMsgFunc.ContainsKey(id))
            ReceiveMsgFunc[id] += func;
        else
            ReceiveMsgFunc.Add(id, func);
    }

    public static void UnsubscribeHandler(PacketIds id, Action<A2XClientMessage> func)
    {
        // Removing the last handler leaves a null value under the key. OnReceiveUserMessage skips
        // a null delegate, so that id then counts as handled only through a callback.
        if (ReceiveMsgFunc.ContainsKey(id))
            ReceiveMsgFunc[id] -= func;
    }

    /// <summary>
    /// msg.Body must hold a protobuf byte array. A JSON-encoded message makes the cast yield null
    /// and the stream constructor throw.
    /// </summary>
    public static T CastPacket<T>(A2XClientMessage msg) where T : PB_ABSTRACT_MSG, new()
    {
        T packet = null;
        byte[] body = msg.Body as byte[];
        using (MemoryStream stream = new MemoryStream(body))
        {
            // Deserialize returns object, so the cast fixes the type to T.
            packet = (T)m_DalsanexSerializer.Deserialize(stream, null, typeof(T));
        }
        if (!m_IgnorePacketDebug.Contains(msg.PacketId))
            DEBUG_LOG(packet.ToString(), false);
        return packet;
    }

    void SetReceiveMsgFunc()
    {
        // Handler names do not always match their ids: ZSP_PLAYER_INFO goes to
        // RECV_FieldPlayerSpawn, ZSP_FIELD_PLAYER_SPAWN to RECV_FieldStateChanged,
        // ZSP_UPDATE_FIELDS to RECV_StatUpdateExp, and ZSP_PLAYER_HELP_ME and ZSP_BATTLE_HELP_ME
        // to Recv_BattleHelpMe and RECV_PlayerHelpMe respectively.
        SubscribeHandler(PacketIds.ZSP_LOG, RECV_Log);
        SubscribeHandler(PacketIds.ZSP_LOGIN, RECV_Login);
        SubscribeHandler(PacketIds.ZSP_NET_IDLE, RECV_Idle);
        SubscribeHandler(PacketIds.ZSP_NET_AWAKE, RECV_Awake);
        // RECV_Log serves both ZSP_LOG and ZP_SERVER_LOG.
        SubscribeHandler(PacketIds.ZP_SERVER_LOG, RECV_Log);
        SubscribeHandler(PacketIds.ZP_APP_EXIT, RECV_AppExit);
        SubscribeHandler(PacketIds.ZSP_CHANNEL_INFO, RECV_ChannelInfo);
        SubscribeHandler(PacketIds.ZSP_ENTER_CHAT_SERVICE, RECV_EnterChatService);
        SubscribeHandler(PacketIds.ZSP_LEAVE_CHAT_SERVICE, RECV_LeaveChatService);
        SubscribeHandler(PacketIds.ZSP_GET_CHANNEL_LIST, RECV_ChannelList);
        SubscribeHandler(PacketIds.ZSP_JOIN_CHANNEL, RECV_JoinChannel);
        SubscribeHandler(PacketIds.ZSP_CHAT_EVENT, RECV_ChatEvent);
        SubscribeHandler(PacketIds.ZSP_MOVE_TARGET, RECV_MoveTarget);
        SubscribeHandler(PacketIds.ZSP_MOVE_STOP, RECV_MoveStop);
        SubscribeHandler(PacketIds.ZSP_CHANNEL_EVENT_JOIN, RECV_ChannelEventJoin);
        SubscribeHandler(PacketIds.ZSP_FIELD_EVENT_JOIN, RECV_FieldEventJoin);
        SubscribeHandler(PacketIds.ZSP_CHANNEL_EVENT_LEAVE, RECV_ChannelEventLeave);
        SubscribeHandler(PacketIds.ZSP_FIELD_EVENT_LEAVE, RECV_FieldEventLeave);
        SubscribeHandler(PacketIds.ZSP_ITEM_EQUIP_EVENT, RECV_EquipEvent);
        SubscribeHandler(PacketIds.ZSP_LEADER_CHANGE_EVENT, RECV_PlayerViewChange);
        SubscribeHandler(PacketIds.ZSP_PLAYER_INFO, RECV_FieldPlayerSpawn);
        SubscribeHandler(PacketIds.ZSP_LEAVE_FIELD_SERVICE, RECV_LeaveFieldService);
        SubscribeHandler(PacketIds.ZSP_DIG, RECV_DIG);
        SubscribeHandler(PacketIds.ZSP_EVENT_DIG, RECV_EventDIG);
        SubscribeHandler(PacketIds.ZP_FIELD_ITEM_RESPAWN, RECV_FieldRespawnItem);
        SubscribeHandler(PacketIds.ZSP_MONSTER_RESPAWN, RECV_MonsterRespawn);
        SubscribeHandler(PacketIds.ZSP_MONSTER_MOVE_TOWARDS, RECV_MonsterMoveToward);
        SubscribeHandler(PacketIds.ZSP_MONSTER_DIE, RECV_MonsterDie);
        SubscribeHandler(PacketIds.ZSP_CREATE_ITEM, Recv_CreateItem);
        SubscribeHandler(PacketIds.ZSP_CREATE_ITEM_MAIL, Recv_CreateItemToMail);
        SubscribeHandler(PacketIds.ZSP_FIELD_PLAYER_SPAWN, RECV_FieldStateChanged);
        SubscribeHandler(PacketIds.ZSP_CREATE_BAG_ITEM, Recv_CreateBagItem);
        SubscribeHandler(PacketIds.ZSP_PLAYER_HELP_ME, Recv_BattleHelpMe);
        SubscribeHandler(PacketIds.ZSP_QUEST_UPDATE, RECV_QuestUpdate);
        SubscribeHandler(PacketIds.ZSP_QUEST_NPC_HELLO, RECV_QuestNPC_Hello);
        SubscribeHandler(PacketIds.ZSP_DUEL_REQUEST, RECV_DuelRequest);
        SubscribeHandler(PacketIds.ZSP_DUEL_START, RECV_DuelStart);
        SubscribeHandler(PacketIds.ZSP_DUEL_READY, RECV_DuelReady);
        SubscribeHandler(PacketIds.ZSP_DUEL_EVENT_START, RECV_DuelEventStart);
        SubscribeHandler(PacketIds.ZSP_DUEL_EVENT_READY, RECV_DuelEventReady);
        SubscribeHandler(PacketIds.ZSP_BASIC_ATTACK, RECV_Basic_Attack);
        SubscribeHandler(PacketIds.ZSP_ATTACK_END, RECV_AttackEnd);
        SubscribeHandler(PacketIds.ZSP_PLAYER_TURN, RECV_PlayerTurnStart);
        SubscribeHandler(PacketIds.ZSP_MONSTER_TURN, RECV_MonsterTurnStart);
        SubscribeHandler(PacketIds.ZSP_MONSTER_ACTION_END, RECV_MonsterActionEnd);
        SubscribeHandler(PacketIds.ZSP_PLAYER_TURN_END, RECV_PlayerTurnEnd);
        SubscribeHandler(PacketIds.ZSP_MONSTER_TURN_END, RECV_MonsterTurnEnd);
        SubscribeHandler(PacketIds.ZSP_BATTLE_PLAYER_ENTER, RECV_IntrudeUser);
        SubscribeHandler(PacketIds.ZSP_CAST_SKILL, RECV_CastSkill);
        SubscribeHandler(PacketIds.ZSP_PLAYER_ADD_EFFECT, RECV_PlayerAddEffect);
        SubscribeHandler(PacketIds.ZSP_PLAYER_REMOVE_EFFECT, RECV_PlayerRemoveEffect);
        SubscribeHandler(PacketIds.ZSP_STAT_UPDATE_MANA, RECV_UpdateMana);
        SubscribeHandler(PacketIds.ZSP_STAT_UPDATE_FURY, RECV_UpdateFury);
        SubscribeHandler(PacketIds.ZSP_CAST_TEAM_SKILL, RECV_UseTeamSkill);
        SubscribeHandler(PacketIds.ZSP_DUEL_END, RECV_DuelEnd);
        SubscribeHandler(PacketIds.ZSP_REVIVE_EVENT, RECV_ReviveEvent);
        SubscribeHandler(PacketIds.ZSP_REVIVE_ALL_EVENT, RECV_ReviveAllEvent);
        SubscribeHandler(PacketIds.ZSP_FIELD_PLAYER_EVENT_READY, RECV_FieldPlayerEventReady);
        SubscribeHandler(PacketIds.ZSP_DUEL_LEAVE, RECV_Duel_Leave);
        SubscribeHandler(PacketIds.ZSP_BATTLE_HELP_ME, RECV_PlayerHelpMe);
        SubscribeHandler(PacketIds.ZSP_PLAYER_BATTLE_HELP_ME, RECV_PlayerBattleHelpMe);
        SubscribeHandler(PacketIds.ZSP_DROP_GOLD, RECV_DropGold);
        SubscribeHandler(PacketIds.ZSP_DROP_ELITE_POINT, RECV_DropElitePoint);
        SubscribeHandler(PacketIds.ZSP_DROP_ITEMS, RECV_DropItems);
        SubscribeHandler(PacketIds.ZSP_DROP_BAG_ITEMS, RECV_DropBagItems);
        SubscribeHandler(PacketIds.ZSP_MONSTER_STATUS, RECV_MonsterStatus);
        SubscribeHandler(PacketIds.ZSP_BATTLE_SPEED, RECV_BattleSpeed);
        SubscribeHandler(PacketIds.ZSP_FIELD_EVENT_TIME, RECV_FieldEventTime);
        SubscribeHandler(PacketIds.ZSP_WIPEOUT, RECV_Wipeout);
        SubscribeHandler(PacketIds.ZSP_BATTLE_HOST_MIGRATE, RECV_BattleHostMigrate);
        SubscribeHandler(PacketIds.ZSP_DUNGEON_APPEAR, RECV_DungeonAppear);
        SubscribeHandler(PacketIds.ZSP_DUNGEON_DISAPPEAR, RECV_DungeonDisappear);
        SubscribeHandler(PacketIds.ZSP_ENTER_DUNGEON, RECV_InstanceDungeonEnter);
        SubscribeHandler(PacketIds.ZSP_ENTER_DUNGEON_EVENT, RECV_InstanceDungeonEnterEvent);
        SubscribeHandler(PacketIds.ZSP_EXIT_DUNGEON, RECV_InstanceDungeonExit);
        SubscribeHandler(PacketIds.ZSP_EXIT_DUNGEON_EVENT, RECV_InstanceDungeonExitEvent);
        SubscribeHandler(PacketIds.ZSP_FIELD_INFO, RECV_FieldInfo);
        SubscribeHandler(PacketIds.ZSP_BOSS_GAUGE, RECV_BossGauge);
        SubscribeHandler(PacketIds.ZSP_STAT_UPDATE_HP, RECV_StatUpdateHP);
        SubscribeHandler(PacketIds.ZSP_STAT_UPDATE_CRYSTAL, RECV_UpdateCrystal);
        SubscribeHandler(PacketIds.ZSP_UPDATE_FIELDS, RECV_StatUpdateExp);
        SubscribeHandler(PacketIds.ZSP_CREATE_PARTY, RECV_CreateParty);
        SubscribeHandler(PacketIds.ZSP_JOIN_PARTY, RECV_JoinParty);
        // RECV_DefalutHandler does nothing. Subscribing it makes these replies count as handled,
        // so they are not logged as unhandled even without a callback.
        SubscribeHandler(PacketIds.ZSP_LEAVE_PARTY, RECV_DefalutHandler);
        SubscribeHandler(PacketIds.ZSP_PARTY_EVENT_JOIN, RECV_PartyEventJoin);
        SubscribeHandler(PacketIds.ZSP_PARTY_EVENT_LEAVE, RECV_PartyEventLeave);
        SubscribeHandler(PacketIds.ZSP_UPDATE_PARTY, RECV_DefalutHandler);
        SubscribeHandler(PacketIds.ZSP_PARTY_EVENT_UPDATE, RECV_PartyEventUpdate);
        SubscribeHandler(PacketIds.ZSP_PARTY_REG_MATCHING, RECV_PartyRegMatching);
        SubscribeHandler(PacketIds.ZSP_PARTY_MATCHING, RECV_PartyMatching);
        SubscribeHandler(PacketIds.ZSP_PARTY_EVENT_MEMBER_UPDATE, RECV_PartyEventMemberUpdate);
        SubscribeHandler(PacketIds.ZSP_PARTY_EVENT_CHANGE_LEADER, RECV_PartyEventChangeLeader);
        SubscribeHandler(PacketIds.ZSP_PARTY_EVENT_DUNGEON_ENTER, RECV_PartyEventDungeonEnter);
        SubscribeHandler(PacketIds.ZSP_PARTY_EVENT_AUTO_DUNGEON_ENTER, RECV_PartyEventAutoDungeonEnter);
        SubscribeHandler(PacketIds.ZSP_PARTY_EVENT_INVITED, RECV_PartyEventInvited);
        SubscribeHandler(PacketIds.ZSP_PARTY_INVITE_ACCEPT, RECV_DefalutHandler);
        SubscribeHandler(PacketIds.ZSP_PARTY_INVITE_CANCEL, RECV_DefalutHandler);
        SubscribeHandler(PacketIds.ZSP_PARTY_INVITE_REFUSE, RECV_DefalutHandler);
        SubscribeHandler(PacketIds.ZSP_ENTER_SERVICE, RECV_EnterService);
        SubscribeHandler(PacketIds.ZSP_LEAVE_SERVICE, RECV_LeaveService);
        SubscribeHandler(PacketIds.ZP_NOTIFY, RECV_Notify);
        SubscribeHandler(PacketIds.ZP_MSG_BROADCAST, RECV_MsgBroadCast);
        SubscribeHandler(PacketIds.ZSP_FOLLOW_EVENT, RECV_FollowEvent);
        SubscribeHandler(PacketIds.ZSP_FOLLOW_BACK_EVENT, RECV_FollowBackEvent);
        SubscribeHandler(PacketIds.ZSP_NEW_MAIL_EVENT, RECV_NewMailEvent);
        SubscribeHandler(PacketIds.ZSP_ACHIEVEMENT_COMPLETED_EVENT, RECV_AchivementCompletedEvent);
        SubscribeHandler(PacketIds.ZSP_UPDATE_ITEM, RECV_UpdateItem);
        SubscribeHandler(PacketIds.ZSP_DEBUG_MSG, RECV_DebugMsg);
        SubscribeHandler(PacketIds.ZSP_MONSTER_PATHFIND, RECV_MonsterPathfind);
    }

    /// <summary>
    /// High-frequency movement and pathfind packets are kept out of the packet log to avoid
    /// flooding it.
    /// </summary>
    void SetIgnoreLogMsg()
    {
        m_IgnorePacketDebug.Add(PacketIds.ZP_MOVE_TARGET);
        m_IgnorePacketDebug.Add(PacketIds.ZSP_MOVE_TARGET);
        m_IgnorePacketDebug.Add(PacketIds.ZSP_MONSTER_MOVE_TOWARDS);
        m_IgnorePacketDebug.Add(PacketIds.ZP_MOVE_STOP);
        m_IgnorePacketDebug.Add(PacketIds.ZSP_MOVE_STOP);
        m_IgnorePacketDebug.Add(PacketIds.ZP_MONSTER_PATHFIND);
        m_IgnorePacketDebug.Add(PacketIds.ZSP_MONSTER_PATHFIND);
    }

    public void OnReceiveUserMessage(A2XNetClient conn, DalsanexPacket pkt)
    {
        // Converts the raw packet to a message and then shares the path with callers that already
        // hold an A2XClientMessage.
        A2XClientMessage message = A2XClientMessage.FromPacket(pkt);
        OnReceiveUserMessage(message);
    }

    /// <summary>
    /// The order matters: pending waits are cleared first, then the subscribed handler runs, then
    /// one queued callback. A packet can be handled by both, and is reported as unhandled only if
    /// neither exists.
    /// </summary>
    public void OnReceiveUserMessage(A2XClientMessage aMessage)
    {
        if (aMessage == null)
        {
            A2X.Log("OnReceiveUserMessage null");
            return;
        }
        if (!m_IgnorePacketDebug.Contains(aMessage.PacketId))
        {
            // JSON messages log their data; others fall back to the message's ToString, and
            // CastPacket later logs the decoded protobuf body.
            if (aMessage.Data != null)
                DEBUG_LOG(false, aMessage.PacketId, aMessage.Data);
            else
                DEBUG_LOG(false, aMessage.PacketId, aMessage.ToString());
        }
        UnregisterPacketWaiting(aMessage.PacketId);

        bool handled = false;
        Action<A2XClientMessage> func = null;
        // TryGetValue plus the null check covers both an unknown id and a key left null after
        // every handler was unsubscribed.
        if (ReceiveMsgFunc.TryGetValue(aMessage.PacketId, out func) && func != null)
        {
            // A handler exception is not caught here, so it leaves OnReceiveUserMessage before the
            // callback and the unhandled check run for this message.
            func(aMessage);
            handled = true;
        }
        if (FireCallback(aMessage))
        {
            if (aMessage.Data != null)
                A2X.Log("RECV : " + aMessage.PacketId + " " + aMessage.Data.ToDecodeString());
            else
                A2X.Log("RECV : " + aMessage.PacketId);
            handled = true;
        }
        if (!handled)
        {
            A2X.LogError("Unhandled Packet id : " + aMessage.PacketId);
        }
    }

    /// <summary>
    /// Proxy and Lidgren system messages are accepted by the interface and ignored.
    /// </summary>
    public void OnReceiveProxyMessage(A2XNetClient conn, NetIncomingMessage msg)
    {
    }

    public void OnReceiveSystemMessage(A2XNetClient conn, NetIncomingMessage msg)
    {
    }

    void RECV_DefalutHandler(A2XClientMessage msg)
    {
    }

    void RECV_Log(A2XClientMessage msg)
    {
        A2X.Log(msg.PacketId.ToString() + " : " + msg.Data.ToString());
    }

    /// <summary>
    /// A non-zero code leaves entry incomplete, so every later send stays blocked. Only code 10100
    /// is logged.
    /// </summary>
    void RECV_Login(A2XClientMessage msg)
    {
        if (msg.ReturnCode != 0)
        {
            if (msg.ReturnCode == 10100)
            {
                A2X.LogError("RECV_Login " + msg.ReturnCode);
            }
            return;
        }
        // This must be set before the next send, because SendMessage_Json drops everything while
        // IsConnectSocket is false.
        LobbyIsCompleteEntry = true;
        // Starts the login chain: ZSP_ENTER_CHAT_SERVICE leads to a channel list request with
        // auto_join, and RECV_ChannelList then joins the first channel.
        SendMessage_Json(ServerType.Channel, PacketIds.ZP_ENTER_CHAT_SERVICE);
        // Unity objects test false when missing. The idle component exists only after RECV_Idle
        // has created it, so a first login skips this call.
        if (NetIdleProcess.Instance)
        {
            NetIdleProcess.Instance.Recv_Reconnect();
        }
    }

    void RECV_Idle(A2XClientMessage msg)
    {
        A2X.LogWarning("ZP_NET_IDLE");
        // The idle-handling component is created lazily on the first idle notice and is then
        // reused.
        if (NetIdleProcess.Instance == null)
        {
            // The component is added to ClientNet's game object, not to this one.
            ClientNet.instance.gameObject.AddComponent<NetIdleProcess>();
        }
    }

    void RECV_Awake(A2XClientMessage msg)
    {
        A2X.LogWarning("ZP_NET_AWAKE");
        if (NetIdleProcess.Instance)
        {
            NetIdleProcess.Instance.Recv_Awake();
        }
    }

    /// <summary>
    /// The bye fields are read but not acted on.
    /// </summary>
    void RECV_AppExit(A2XClientMessage msg)
    {
        if (msg.Data.ContainsKey("bye_type"))
        {
            int byeType = 0;
            string reason = string.Empty;
            JsonUtil.TryGetInt(msg.Data, "bye_type", out byeType);
            JsonUtil.TryGetString(msg.Data, "reason", out reason);
        }
        else
        {
            A2X.LogError("ZP_APP_EXIT bye_type not found!");
        }
    }

    void RECV_ChannelInfo(A2XClientMessage msg)
    {
        if (msg.ReturnCode == 0)
        {
            // Non-zero codes are dropped without a log or popup.
            OtherPlayerManager.instance.On_ChannelInfo(msg.Data);
        }
    }

    void RECV_EnterChatService(A2XClientMessage msg)
    {
        if (msg.ReturnCode == 0)
        {
            JsonData param = new JsonData();
            // auto_join marks this list request as coming from login. RECV_ChannelList then joins
            // the first channel instead of showing the list.
            param["auto_join"] = true;
            SendMessage_Json(ServerType.Channel, PacketIds.ZP_GET_CHANNEL_LIST, param);
            // The channel service is marked entered on the client after the list request is sent.
            // Channel sends are not gated on it, so the request still goes out.
            lobbyClient.EnterService(ServiceTypes.SERVICE_TYPE_CHANNEL);
        }
        else
        {
            ClientNet.popErrorMsgBox(msg.ReturnCode, string.Empty, null);
        }
    }

    void RECV_LeaveChatService(A2XClientMessage msg)
    {
        if (msg.ReturnCode == 0)
        {
            LobbyIsCompleteEntry = false;
            // LobbyIsCompleteEntry is cleared first, so IsConnectSocket stays false until another
            // login reply arrives.
            lobbyClient.LeaveService(ServiceTypes.SERVICE_TYPE_CHANNEL);
        }
        else
        {
            ClientNet.popErrorMsgBox(msg.ReturnCode, string.Empty, null);
        }
    }

    void RECV_ChannelList(A2XClientMessage msg)
    {
        if (msg.ReturnCode == 0)
        {
            // The request set auto_join, so this relies on the reply carrying that key back.
            if (msg.HasKey("auto_join"))
            {
                JsonData channels = msg.GetArray("channels");
                // For example, a list [{ch_id:"3", name:"Alpha"}, {ch_id:"4", ...}] leads to
                // REQ_ChannelChange("3", "Alpha"), and RECV_JoinChannel then sets channelName so
                // it reads "Alpha(3)".
                int count = channels.Count;
                // With auto_join and an empty list, no channel is joined.
                if (count > 0)
                {
                    JsonData channel = channels[0] as JsonData;
                    REQ_ChannelChange(channel.GetString("ch_id"), channel.GetString("name"));
                }
            }
            else
            {
                // A plain list request, as from REQ_ChannelList, is handed to the channel-list
                // popup with its code.
                PopChannelList.RecvList(msg.ReturnCode, msg.Data);
            }
        }
        else
        {
            A2X.LogWarning("ZP_GET_CHANNEL_LIST : " + msg.ReturnCode);
        }
    }

    void RECV_JoinChannel(A2XClientMessage msg)
    {
        if (msg.ReturnCode == 0)
        {
            // Other lobby users are loaded from user_list before the channel id and name change.
            OtherPlayerManager.instance.On_EntryLobby(msg.Data.GetArray("user_list"));
            A2X.Log("Channel Join Success - " + msg.GetString("ch_id"));
            // channelId is set before channelName so the change event carries the new decorated
            // name.
            channelId = msg.GetString("ch_id");
            channelName = msg.GetString("name");
            PopChannelList popChannelList = UI_Utill.GetComponentFromRoot<PopChannelList>();
            if (popChannelList)
                popChannelList.RecvChannelChange(msg.ReturnCode, msg.Data);
        }
        else
        {
            // On failure the popup, if open, receives the code as well, and an error box is shown
            // in addition.
            PopChannelList popChannelList = UI_Utill.GetComponentFromRoot<PopChannelList>();
            if (popChannelList)
                popChannelList.RecvChannelChange(msg.ReturnCode, msg.Data);
            ClientNet.popErrorMsgBox(msg.ReturnCode, string.Empty, null);
        }
    }

    void RECV_ChatEvent(A2XClientMessage msg)
    {
        var pb = CastPacket<ZSP_CHAT_EVENT>(msg);
        // Battle chat is ignored when there is no BattleManager. Every other type goes to the chat
        // manager.
        if (pb.Type == (byte)ChatTypes.CHAT_TALK_BATTLE)
        {
            if (BattleManager.instance != null)
                BattleManager.instance.RecvBattleChat(pb);
        }
        else
        {
            ChatManager.On_RecvChatMsg(pb);
        }
    }

    void Read_MovePacket(A2XClientMessage msg, out string usn, out Vector3 p1, out Vector3 p2, out float movetime)
    {
        // Each component of both out vectors is assigned, which meets the definite-assignment rule
        // for out structs.
        var pb = CastPacket<PB_PLAYER_MOVE>(msg);
        usn = pb.USN;
        p1.x = pb.LocalX;
        p1.y = pb.LocalY;
        p1.z = pb.LocalZ;
        p2.x = pb.TargetX;
        p2.y = pb.TargetY;
        p2.z = pb.TargetZ;
        movetime = pb.MoveTime;
    }

    void RECV_MoveTarget(A2XClientMessage msg)
    {
        // Movement is expected only as protobuf. JSON copies are logged and dropped.
        if (!msg.IsEncodingProtobuf())
        {
            A2X.Log("CharcterMoveTarget raw packet!!!!");
            return;
        }
        Vector3 pos = Vector3.zero;
        Vector3 target = Vector3.zero;
        string usn = string.Empty;
        float moveTime = 0f;
        Read_MovePacket(msg, out usn, out pos, out target, out moveTime);
        // A target equal to uiBasePos is rejected before the own-echo check.
        if (target == UI_Utill.uiBasePos)
        {
            A2X.LogError("Don't recv ui Position");
            return;
        }
        // The server echoes the local player's own moves. Those are dropped because local movement
        // is already applied.
        if (usn == UserAccount.USN)
            return;

        Action<string, Vector3, Vector3, float> moveToTarget;
        // Party members in the lobby are driven by the party manager. Everyone else, including
        // party members outside the lobby, goes to OtherPlayerManager.
        if (LobbyScene.Instance != null && PartyGameManager.PartyRoomData != null && PartyGameManager.PartyRoomData.GetPlayer(usn) != null)
            moveToTarget = PartyGameManager.instance.On_MoveToTarget;
        else
            moveToTarget = OtherPlayerManager.instance.On_MoveToTarget;
        moveToTarget(usn, pos, target, moveTime);
    }

    void RECV_MoveStop(A2XClientMessage msg)
    {
        if (!msg.IsEncodingProtobuf())
        {
            A2X.Log("CharcterMoveStop raw packet!!!!");
            return;
        }
        Vector3 pos = Vector3.zero;
        Vector3 dir = Vector3.zero;
        string usn = string.Empty;
        float moveTime = 0f;
        // For a stop, the second vector is the facing direction written by REQ_MoveStop, not a
        // target point.
        Read_MovePacket(msg, out usn, out pos, out dir, out moveTime);
        if (usn == UserAccount.USN)
            return;

        MoveStopDelegate moveStop;
        if (LobbyScene.Instance != null && PartyGameManager.PartyRoomData != null && PartyGameManager.PartyRoomData.GetPlayer(usn) != null)
            moveStop = PartyGameManager.instance.On_MoveStop;
        else
            moveStop = OtherPlayerManager.instance.On_MoveStop;
        moveStop(usn, pos, dir, moveTime, false);
    }

    void RECV_ChannelEventJoin(A2XClientMessage msg)
    {
        // The whole payload goes to the lobby user list.
        OtherPlayerManager.instance.On_AddLobbyUser(msg.Data);
    }

    void RECV_ChannelEventLeave(A2XClientMessage msg)
    {
        OtherPlayerManager.instance.On_DelOtherPlayer_Lobby(msg.Data);
    }

    void RECV_FieldEventJoin(A2XClientMessage msg)
    {
        // Guest sessions are not shown as field players.
        if (msg.Data.GetBool("is_guest_session"))
            return;
        // In a party game the matching member slot, if present, is then marked connected again.
        OtherPlayerManager.instance.AddFieldUser(msg.Data);
        if (PartyGameManager.IsPartyGame)
        {
            var plr = msg.GetObject("plr");
            string usn = plr.GetString("usn");
            PartyMemberList memberList = UI_Utill.GetComponentFromRoot<PartyMemberList>();
            if (memberList != null)
            {
                PartyMemberSlot slot = memberList.GetSlot(usn);
                if (slot != null)
                    slot.SetDisconnect(false);
            }
        }
    }

    void RECV_FieldEventLeave(A2XClientMessage msg)
    {
        int object_id = msg.GetInt("object_id");
        // The local player is only taken out of the dungeon on a forced leave. Other leave types
        // are left to their own flows.
        if (PlayerHeros.Player.BattleObjectId == object_id)
        {
            // leave_type is read only for the local player.
            var leaveType = (FieldLeaveTypes)msg.GetInt("leave_type");
            if (DungeonScene.Instance != null && leaveType == FieldLeaveTypes.System)
            {
                DungeonScene.Instance.LeaveDungeon(null);
            }
        }
        else
        {
            A2X.Log("RECV_FieldEventLeave other !!");
            if (PartyGameManager.IsPartyGame)
            {
                // The usn is looked up through the field player before DelOtherPlayer removes it
                // at the end, so this lookup must come first.
                var player = OtherPlayerManager.instance.FindFieldPlayer(object_id);
                if (player != null)
                {
                    string usn = player.usn;
                    PartyMemberList memberList = UI_Utill.GetComponentFromRoot<PartyMemberList>();
                    if (memberList != null)
                    {
                        PartyMemberSlot slot = memberList.GetSlot(usn);
                        if (slot != null)
                            slot.SetDisconnect(true);
                    }
                }
                // Party games remove the member arrow; outside them the friend arrow is removed,
                // both keyed by object id.
                HasParent<int, PartyMemberArrow>.Remove(object_id);
            }
            else
            {
                HasParent<int, FriendsArrow>.Remove(object_id);
            }
            // An active battle is told about the exit before the player object is deleted.
            if (BattleManager.instance != null && BattleManager.IsBattle)
            {
                BattleManager.instance.OnUserExit(object_id);
            }
            OtherPlayerManager.instance.DelOtherPlayer(object_id);
        }
    }

    void RECV_EquipEvent(A2XClientMessage msg)
    {
        OtherPlayerManager.instance.UpdateOtherPlayer(msg.Data);
    }

    void RECV_PlayerViewChange(A2XClientMessage msg)
    {
        OtherPlayerManager.instance.ChangeViewPlayer(msg.Data);
    }

    void RECV_DIG(A2XClientMessage msg)
    {
        // The dungeon scene gets every result, failures included, and DungeonScene.Instance must
        // exist. Inventory changes apply only on code 0.
        DungeonScene.Instance.OnRecvDig(msg.ReturnCode, msg.Data);
        if (msg.ReturnCode == 0)
        {
            JsonData material = msg.GetObject("material");
            string item_id = material.GetString("item_id");
            int count = material.GetInt("count");
            // The material count from the reply is written to the inventory, and the dig panel
            // refreshes afterwards.
            PlayerInventory.UpdataMaterialItemCount(item_id, count);
            DungeonPanel.Instance.UpdateDigItem();
        }
    }

    void RECV_EventDIG(A2XClientMessage msg)
    {
        int object_id = msg.GetInt("object_id");
        int index = msg.GetInt("index");
        // Without a built tile map, the dug item is flagged "del" in the cached map data so it is
        // skipped when the map is built.
        if (RandomTile.ms_Instance == null)
        {
            if (RandomTile.ms_MapDataJson != null)
            {
                JsonData items = RandomTile.ms_MapDataJson.GetObject("items");
                // count is cached before the loop. The first item with a matching index is flagged
                // and the search stops.
                for (int count = items.Count, i = 0; i < count; i++)
                {
                    JsonData item = items[i] as JsonData;
                    if (item.GetInt("index") == index)
                    {
                        item.Add("del", true);
                        break;
                    }
                }
            }
            return;
        }
        OtherPlayer player = OtherPlayerManager.instance.FindFieldPlayer(object_id);
        if (player != null)
        {
            GameObject itemObject = RandomTile.ms_Instance.GetItemByIndex(index);
            // An index with no live item object ends here with nothing shown.
            if (itemObject == null)
                return;
            Collider itemCollider = itemObject.GetComponentInChildren<Collider>();
            // The collect animation plays only when the item is on screen. Otherwise, or when the
            // digger is unknown, the item just vanishes at once.
            if (itemCollider != null && UI_Utill.IsVisibleFrom(itemCollider.bounds, Camera.main))
            {
                player.Actor.GettingFieldItem(itemObject, player.Actor.CollectAnimEnd);
            }
            else
            {
                RandomTile.ms_Instance.DisapearItem(index, 0f, false);
            }
        }
        else
        {
            A2X.Log(string.Format("DisapearItem objectId={0} index={1}", object_id, index));
            // An unknown digger still makes the item disappear at once, with delay 0.
            RandomTile.ms_Instance.DisapearItem(index, 0f, false);
        }
    }

    void RECV_FieldRespawnItem(A2XClientMessage msg)
    {
        // Respawns arriving while no tile map is built are dropped with a warning, not stored in
        // cached map data.
        if (RandomTile.ms_Instance != null)
            RandomTile.ms_Instance.RespawnItem(msg.Data);
        else
            A2X.LogWarning("씬 전환중 온 아이템 리스폰 무시!!");
    }

    void RECV_MonsterRespawn(A2XClientMessage msg)
    {
        // Monster respawns with no built map are dropped without a log.
        if (RandomTile.ms_Instance != null)
            RandomTile.ms_Instance.RespawnMob(msg.Data);
    }

    void RECV_MonsterDie(A2XClientMessage msg)
    {
        // The same cached-data flagging as digging applies to monsters that die while the field
        // scene is not loaded.
        if (DungeonScene.Instance)
        {
            DungeonScene.Instance.OnFieldMonsterDead(msg.GetInt("object_id"));
        }
        else if (RandomTile.ms_MapDataJson != null)
        {
            JsonData monsters = RandomTile.ms_MapDataJson.GetObject("monsters");
            for (int count = monsters.Count, i = 0; i < count; i++)
            {
                JsonData monster = monsters[i] as JsonData;
                // The message's object_id is read on every iteration; the first match is flagged
                // and the search stops.
                if (monster.GetInt("object_id") == msg.GetInt("object_id"))
                {
                    monster.Add("del", true);
                    break;
                }
            }
        }
    }

    void Recv_CreateItem(A2XClientMessage msg)
    {
        JsonData item_data = msg.GetObject("item");
        if (item_data == null)
        {
            A2X.LogError("item_data == null");
            return;
        }
        // Item JSON that cannot be converted is logged and dropped.
        InvenItem item = PlayerHeros.JsonToItem(item_data);
        if (item == null)
        {
            A2X.LogError("item == null");
            return;
        }
        // Quest items are not added as field drops.
        if (item.GetStaticInfo().Type == "Quest")
            return;
        PlayerInventory.AddFieldDropItem(item);
    }

    void Recv_CreateItemToMail(A2XClientMessage msg)
    {
        JsonData item_data = msg.GetObject("item");
        if (item_data == null)
        {
            A2X.LogError("item_data == null");
            return;
        }
        // Mail drops carry only type, id and amount, passed straight to the inventory.
        string type = item_data.GetString("type");
        string id = item_data.GetString("id");
        int amount = item_data.GetInt("amount");
        PlayerInventory.AddFieldDropItemToMail(type, id, amount);
    }

    void Recv_CreateBagItem(A2XClientMessage msg)
    {
        JsonData items = msg.GetObject("items");
        if (items == null)
        {
            A2X.LogError("items == null");
            return;
        }
        A2X.Log(items.ToString());
        // The whole items object is handed over in one call.
        PlayerOpenFieldInventory.AddItems(items);
    }

    void Recv_BattleHelpMe(A2XClientMessage msg)
    {
        int object_id = msg.GetInt("object_id");
        JsonData players = msg.GetArray("players");
        // Each entry is a bare object id, parsed from its string form.
        for (int i = 0; i < players.Count; i++)
        {
            // For example, a players entry of 17 is read as the text "17" and parsed to 17. A
            // non-numeric entry makes int.Parse throw.
            int player_object_id = int.Parse(players[i].ToString());
            var player = OtherPlayerManager.instance.FindFieldPlayer(player_object_id);
            if (player != null)
            {
                // The nickname label, found through the actor, shows a help bubble with duration
                // 0.
                Label_Nickname nickname = HasParent<CActor, Label_Nickname>.Find(player.Actor);
                if (nickname != null)
                    nickname.SetBubbleSpeech("Help!!!", 0f);
                if (PartyGameManager.IsPartyGame)
                {
                    PartyMemberList memberList = UI_Utill.GetComponentFromRoot<PartyMemberList>();
                    // In party games PartyMemberList must exist, since it is used without a null
                    // check.
                    memberList.SetHelp(player.usn, true);
                }
            }
        }
        if (RandomTile.ms_Instance != null)
        {
            // GetFieldMonsterData must find the monster, or the next line throws.
            RandomTile.FieldMonsterData monData = RandomTile.ms_Instance.GetFieldMonsterData(object_id);
            monData.IsHelpMe = true;
        }
        else
        {
            // Without a built map the help flag is not recorded anywhere; only an error is logged.
            A2X.LogError("RandomTile.ms_Instance != null");
        }
    }

    void RECV_FieldStateChanged(A2XClientMessage msg)
    {
        // The state is narrowed to a byte before the enum cast.
        var state = (FieldState)(byte)msg.GetInt("state");
        // Only the EXITING state is recorded, and only into cached map data.
        if (state == FieldState.EXITING && RandomTile.ms_MapDataJson != null)
        {
            RandomTile.ms_MapDataJson["state"] = (int)state;
        }
    }

    void RECV_DropItems(A2XClientMessage msg)
    {
        List<JsonData> dropItems = new List<JsonData>();
        JsonData items = msg.GetArray("items");
        foreach (JsonData item in items.ListData)
        {
            // Quest materials are filtered out of battle drops. Bag drops below are passed through
            // unfiltered.
            if (item.GetString("type") == "Material")
            {
                string id = item.GetString("id");
                MaterialInfo info = GameData_EX<MaterialData, MaterialInfo>.GetData(id);
                // A material missing from the table is kept, since only a found Quest type is
                // skipped.
                if (info != null && info.Type == "Quest")
                    continue;
            }
            dropItems.Add(item);
        }
        // An empty list after filtering sends nothing to the battle manager.
        if (dropItems.Count <= 0)
            return;
        int object_id = msg.GetInt("object_id");
        BattleManager.instance.OnDropItems(object_id, dropItems);
    }

    void RECV_DropBagItems(A2XClientMessage msg)
    {
        List<JsonData> dropItems = new List<JsonData>();
        JsonData items = msg.GetArray("items");
        foreach (JsonData item in items.ListData)
        {
            dropItems.Add(item);
        }
        if (dropItems.Count <= 0)
            return;
        int object_id = msg.GetInt("object_id");
        BattleManager.instance.OnDropItems(object_id, dropItems);
    }

    void RECV_DropGold(A2XClientMessage msg)
    {
        // Gold and elite points go straight to the battle manager, which must exist.
        int gold = msg.GetInt("gold");
        int object_id = msg.GetInt("object_id");
        BattleManager.instance.DropGold(object_id, gold);
    }

    void RECV_DropElitePoint(A2XClientMessage msg)
    {
        int elite_point = msg.GetInt("elite_point");
        BattleManager.instance.DropElitePoint(elite_point);
    }

    void RECV_MonsterMoveToward(A2XClientMessage msg)
    {
        // Non-zero codes are ignored.
        if (msg.ReturnCode != 0)
            return;
        int object_id = msg.GetInt("object_id");
        Vector3 pos = Utils.JsonToVector3(msg.GetObject("pos"));
        // Both points are snapped to the ground with a 0.01 tolerance before use.
        pos = CActor.GetGroundY(pos, 0.01f);
        Vector3 tpos = Utils.JsonToVector3(msg.GetObject("tpos"));
        tpos = CActor.GetGroundY(tpos, 0.01f);
        var moveTowardType = (MoveTowardTypes)msg.GetInt("move_toward_type");
        CFieldMonster monster = null;
        if (RandomTile.ms_Instance)
        {
            // A monster not found in the built map is ignored.
            monster = RandomTile.ms_Instance.GetMonster(object_id);
            if (monster)
                monster.SetStroll(tpos, moveTowardType);
        }
        else
        {
            // With no built map, the stroll is stored in cached map data. move_type 2 and the
            // current global time let the later build resume the move.
            if (RandomTile.ms_MapDataJson == null)
                return;
            JsonData monsters = RandomTile.ms_MapDataJson.TryValue<JsonData>("monsters", null);
            if (monsters == null)
                return;
            for (int count = monsters.Count, i = 0; i < count; i++)
            {
                JsonData mon = monsters[i] as JsonData;
                if (object_id != mon.GetInt("object_id"))
                    continue;
                // The raw pos and tpos from the message are stored, not the ground-snapped values
                // used for a live monster.
                mon["pos"] = msg.GetObject("pos");
                mon["tpos"] = msg.GetObject("tpos");
                mon["move_time"] = lobbyClient.GlobalTime;
                mon["move_type"] = 2;
                mon["move_toward_type"] = msg.GetInt("move_toward_type");
                break;
            }
        }
    }

    void RECV_MonsterStatus(A2XClientMessage msg)
    {
        // Status changes outside a dungeon scene are dropped.
        int status = msg.GetInt("status");
        int object_id = msg.GetInt("object_id");
        if (DungeonScene.Instance)
            DungeonScene.Instance.OnChangeMonsterStatus(object_id, status);
    }

    void RECV_DuelRequest(A2XClientMessage msg)
    {
        switch (msg.ReturnCode)
        {
            // 12500 gets a full error box, the listed codes a short notice, and other codes no
            // popup. The result is still logged at error level and forwarded for every code,
            // including success.
            case 12500:
                ClientNet.popErrorMsgBox(msg.ReturnCode, string.Empty, null);
                break;
            case 12501:
            case 12502:
            case 12504:
            case 12505:
            case 12506:
            case 12507:
                // The localized text for the code is shown for 2 seconds.
                string errorMsg = LocalizeManager.GetErrorString(msg.ReturnCode, string.Empty);
                popSmallNotice.Pop(errorMsg, 2f, false, false);
                break;
        }
        A2X.LogError("REQ_DuelRequest : " + msg.ReturnCode);
        if (DungeonScene.Instance)
            DungeonScene.Instance.Res_BattleRequest(msg.ReturnCode, msg.Data);
    }

    void RECV_DuelStart(A2XClientMessage msg)
    {
        if (DungeonScene.Instance == null)
            return;
        // Both success and failure codes go to the scene.
        DungeonScene.Instance.Res_BattleStart(msg.ReturnCode, msg.Data);
    }

    void RECV_DuelReady(A2XClientMessage msg)
    {
        if (BattleManager.instance == null)
            return;
        BattleManager.instance.Res_DuelReady(msg.ReturnCode, msg.Data);
    }

    void RECV_DuelEventStart(A2XClientMessage msg)
    {
        int plr_object_id = msg.GetInt("plr_object_id");
        int monster_object_id = msg.GetInt("monster_object_id");
        if (DungeonScene.Instance == null)
        {
            // With no dungeon scene, ms_MapDataJson is read without a null check, so cached map
            // data must exist. The monster is flagged in_battle and given the battle position.
            JsonData monsters = RandomTile.ms_MapDataJson.GetObject("monsters");
            for (int count = monsters.Count, i = 0; i < count; i++)
            {
                JsonData monster = monsters[i] as JsonData;
                if (monster.GetInt("object_id") == monster_object_id)
                {
                    monster["in_battle"] = true;
                    monster["pos"] = msg.GetArray("pos");
                    break;
                }
            }
        }
        else
        {
            // With a scene loaded, the other player's battle start is applied live.
            OtherPlayerManager.instance.OtherPlayerBattleStart(plr_object_id, monster_object_id);
        }
    }

    void RECV_DuelEventReady(A2XClientMessage msg)
    {
        if (BattleManager.instance == null)
            return;
        BattleStateTool.Log("[RECV_DuelEventReady] " + msg.Data.ToNiceString());
        BattleManager.instance.Res_DuelReadyEvent(msg.ReturnCode, msg.Data);
    }

    void RECV_Basic_Attack(A2XClientMessage msg)
    {
        var pb = CastPacket<ZSP_BASIC_ATTACK>(msg);
        if (pb.ReturnCode != 0)
        {
            // Code 13003 is dropped silently, with no popup and the drag selection kept.
            if (pb.ReturnCode == 13003)
                return;
            // Other errors show an error box and cancel the local drag-target selection.
            A2X.LogError("Res_AttackPacket Error = " + pb.ReturnCode + " " + pb.ErrorText);
            ClientNet.popErrorMsgBox(pb.ReturnCode, string.Empty, null);
            var playerGroup = BattleManager.instance.GetGroup<PlayerGroup>() as PlayerGroup;
            playerGroup.CancelDragSelectingTarget();
            return;
        }
        // Attacks arriving before battle setup completes are ignored.
        if (!BattleManager.instance.IsBattleReadyComplete)
            return;
        BattleManager.instance.OnAttackPacket(pb);
    }

    void RECV_AttackEnd(A2XClientMessage msg)
    {
        // This and the turn handlers below use BattleManager.instance without a null check, so
        // they assume a battle manager exists.
        BattleManager.instance.OnPlayerAttackEnd(msg.ReturnCode, msg.Data);
    }

    void RECV_PlayerTurnStart(A2XClientMessage msg)
    {
        BattleManager.instance.OnTurnStart(msg.Data, BattleTurnTypes.PLAYER_TURN);
    }

    void RECV_PlayerTurnEnd(A2XClientMessage msg)
    {
        BattleManager.instance.OnTurnEnd(msg.Data, BattleTurnTypes.PLAYER_TURN);
    }

    void RECV_MonsterTurnStart(A2XClientMessage msg)
    {
        BattleManager.instance.OnTurnStart(msg.Data, BattleTurnTypes.MONSTER_TURN);
    }

    void RECV_MonsterTurnEnd(A2XClientMessage msg)
    {
        BattleManager.instance.OnTurnEnd(msg.Data, BattleTurnTypes.MONSTER_TURN);
    }

    void RECV_MonsterActionEnd(A2XClientMessage msg)
    {
        BattleManager.instance.RECV_EndMonsterAction();
    }

    void RECV_IntrudeUser(A2XClientMessage msg)
    {
        JsonData data = msg.Data;
        // object_id is read only for the log; the whole payload goes to OnUserIntrude.
        int object_id = msg.GetInt("object_id");
        BattleStateTool.Log("새로운 유저 난입: {0}", object_id);
        BattleManager.instance.OnUserIntrude(data);
    }

    void RECV_UpdateMana(A2XClientMessage msg)
    {
        JsonData data = msg.Data;
        int object_id = data.GetInt("object_id");
        int mana = data.GetInt("mana");
        int effect_mana = data.GetInt("effect_mana");
        // Members not in the current battle are ignored.
        BattleMember member = BattleManager.instance.GetBattleMember(object_id);
        if (member == null)
            return;
        BattleStateTool.Log(Color.yellow, "[Mana] : {0}", data.ToString());
        string type = data.GetString("type");
        // On a heal, the mana value is set and the heal amount is also shown. Other types only set
        // the value.
        if (type == ManaModTypes.HEAL.ToString() || type == ManaModTypes.SKILL_HEAL.ToString())
        {
            member.Actor.SetMana(mana);
            ManaValue.Heal(member.Actor, effect_mana);
        }
        else
        {
            member.Actor.SetMana(mana);
        }
    }

    void RECV_UpdateFury(A2XClientMessage msg)
    {
        JsonData data = msg.Data;
        // UpdateFury receives the whole payload on either branch.
        var playerGroup = BattleManager.instance.GetGroup<PlayerGroup>() as PlayerGroup;
        string type = data.GetString("type");
        BattleStateTool.Log(Color.yellow, "[Fury] : {0}", data.ToString());
        if (type == FuryModTypes.HEAL.ToString())
        {
            int fury = data.GetInt("fury");
            int effect_fury = data.GetInt("effect_fury");
            playerGroup.UpdateFury(data);
        }
        else
        {
            playerGroup.UpdateFury(data);
        }
    }

    void RECV_CastSkill(A2XClientMessage msg)
    {
        // The readiness check comes before CastPacket, so skills arriving early are neither
        // decoded nor logged.
        if (!BattleManager.instance.IsBattleReadyComplete)
            return;
        var pb = CastPacket<ZSP_CAST_SKILL>(msg);
        if (pb.ReturnCode == 0)
        {
            BattleManager.instance.OnCastSkill(pb);
        }
        else
        {
            // Code 13003 is dropped silently, as for basic attacks.
            if (pb.ReturnCode == 13003)
                return;
            A2X.LogWarning(string.Format("[RECV_CastSkill] : {0} ({1}_{2})", pb.ErrorText, ((ErrorCodes)pb.ReturnCode).ToString(), pb.ReturnCode));
            ClientNet.popErrorMsgBox(pb.ReturnCode, string.Empty, null);
            var playerGroup = BattleManager.instance.GetGroup<PlayerGroup>() as PlayerGroup;
            playerGroup.CancelDragSelectingTarget();
        }
    }

    void RECV_PlayerAddEffect(A2XClientMessage msg)
    {
        JsonData data = msg.Data;
        BattleManager.instance.OnPlayerAddEffect(data);
    }

    void RECV_PlayerRemoveEffect(A2XClientMessage msg)
    {
        JsonData data = msg.Data;
        BattleManager.instance.OnPlayerRemoveEffect(data);
    }

    void RECV_UseTeamSkill(A2XClientMessage msg)
    {
        // Same readiness gate as RECV_CastSkill. Unlike skills and attacks, code 13003 is not
        // exempted here, so it shows an error box.
        if (!BattleManager.instance.IsBattleReadyComplete)
            return;
        var pb = CastPacket<ZSP_CAST_TEAM_SKILL>(msg);
        if (pb.ReturnCode == 0)
        {
            BattleManager.instance.OnCastTeamSkill(pb);
        }
        else
        {
            A2X.LogWarning(string.Format("[RECV_CastTeamSkill] : {0} ({1}_{2})", pb.ErrorText, ((ErrorCodes)pb.ReturnCode).ToString(), pb.ReturnCode));
            ClientNet.popErrorMsgBox(pb.ReturnCode, string.Empty, null);
            var playerGroup = BattleManager.instance.GetGroup<PlayerGroup>() as PlayerGroup;
            playerGroup.CancelDragSelectingTarget();
        }
    }

    void RECV_DuelEnd(A2XClientMessage msg)
    {
        if (BattleManager.instance == null)
            return;
        int mob_object_id = msg.GetInt("mob_object_id");
        // A duel-end for the local battle's monster ends the local battle. Any other duel-end only
        // returns the listed players to the field.
        if (BattleManager.instance.BattleMonsterObjectId == mob_object_id)
        {
            BattleManager.instance.Res_BattleEnd(msg.Data);
        }
        else
        {
            JsonData plrs = msg.GetArray("plrs");
            // Each listed player leaves battle by usn.
            foreach (JsonData plr in plrs.ListData)
            {
                string usn = plr.GetString("usn");
                bool is_helper = plr.GetBool("is_helper");
                OtherPlayerManager.instance.OtherPlayerBattleEnd(usn);
            }
        }
        if (RandomTile.ms_Instance != null)
        {
            // This runs after both branches above whenever a tile map is built.
            CFieldMonster monster = RandomTile.ms_Instance.GetMonster(mob_object_id);
            if (monster)
            {
                monster.FieldStand();
                bool is_player_win = msg.Data.GetBool("is_player_win");
                // A monster that was not beaten leaves battle state and can fight again.
                if (!is_player_win)
                    monster.IsBattle = false;
            }
            // The battle icon over the monster is removed whatever the result.
            HasParent<int, FieldBattleIcon>.Remove(mob_object_id);
        }
    }

    void RECV_ReviveEvent(A2XClientMessage msg)
    {
        int object_id = msg.GetInt("object_id");
        if (BattleManager.IsBattle)
        {
            // In battle, revival goes through the battle manager; the branch below handles it on
            // the field.
            BattleManager.instance.Revive(object_id);
        }
        else
        {
            A2X.Log("RECV_ReviveEvent " + object_id);
            // The revived object must be in the local party group; otherwise only an error is
            // logged.
            CAlly ally = PlayerHeros.partyGroup.GetByBattleOID(object_id);
            if (ally == null)
            {
                A2X.LogError("RECV_ReviveEvent error " + object_id);
                return;
            }
            ally.Status.IsDie = false;
            // Outside battle, a revived player character comes back with 1 HP. Allies only have
            // their dead flag cleared.
            if (ally is CPlayer)
                ally.SetHP(1);
            popSmallNotice.Pop(LocalizeManager.Translate("KEY_ReviveMember", ally.Status.NAME), 2f, false, false);
            // The event name carries the id, so a listener for one object listens for, for
            // example, "ZSP_REVIVE_EVENT 42".
            EventManager.dispatchEvent("ZSP_REVIVE_EVENT " + object_id, null);
        }
    }

    void RECV_ReviveAllEvent(A2XClientMessage msg)
    {
        int object_id = msg.GetInt("object_id");
        if (PartyGameManager.IsPartyGame)
        {
            // RetryBattle reports whether the revive restarted a battle. Only when it did not is
            // the actor restored on the field.
            bool isRetry = BattleManager.instance.RetryBattle(msg.Data);
            if (!isRetry)
            {
                CActor actor = null;
                if (PlayerHeros.Player.BattleObjectId == object_id)
                {
                    actor = PlayerHeros.Player;
                    PlayerControlManager.Resume();
                    PlayerHeros.Player.Status.IsDie = false;
                    // Members[1] is assumed to exist in the party game group and is also marked
                    // alive.
                    PlayerPartyManager.PartyGameGroup.Members[1].Status.IsDie = false;
                }
                else
                {
                    var player = OtherPlayerManager.instance.FindFieldPlayer(object_id);
                    if (player != null && player.Actor != null && !player.IsBattle)
                        actor = player.Actor;
                }
                if (actor != null)
                {
                    // The tomb is removed, the actor re-enabled and the spawn effect played.
                    // PartyMemberList is used without a null check.
                    Tomb.Remove(actor);
                    actor.SetActive(true);
                    actor.PlaySpawnEffect(true, true);
                    PartyMemberList memberList = UI_Utill.GetComponentFromRoot<PartyMemberList>();
                    memberList.SetDie(actor.Status.USN, false);
                }
            }
            if (object_id == PlayerHeros.Player.BattleObjectId)
            {
                // The server's remaining revive count replaces the local party meta, which
                // REQ_EnterPartyField sends back on entry.
                int available_count = msg.GetInt("available_count");
                PartyGamePlayer partyPlayer = PartyGameManager.PartyRoomData.GetPlayer(UserAccount.USN);
                partyPlayer.battle_meta.revival_count = available_count;
            }
            else
            {
                var player = OtherPlayerManager.instance.FindFieldPlayer(object_id);
                if (player != null)
                    player.IsWipeout = false;
            }
        }
        else
        {
            // Outside party games the result of RetryBattle is not checked.
            BattleManager.instance.RetryBattle(msg.Data);
        }
    }

    void RECV_FieldPlayerEventReady(A2XClientMessage msg)
    {
        int object_id = msg.GetInt("object_id");
        // The local player's own ready event is ignored.
        if (PlayerHeros.Player.BattleObjectId == object_id)
            return;
        var player = OtherPlayerManager.instance.FindFieldPlayer(object_id);
        if (player == null)
            return;
        // ReturnField runs before the party checks, so a wiped-out member is first returned and
        // then hidden as a tomb.
        player.ReturnField();
        if (PartyGameManager.IsPartyGame)
        {
            // A wiped-out party member returning to the field is hidden and shown as a tomb.
            if (player.IsWipeout)
            {
                player.Actor.SetActive(false);
                Tomb.CreateTomb(player.Actor, false);
                PartyMemberList dieList = UI_Utill.GetComponentFromRoot<PartyMemberList>();
                dieList.SetDie(player.usn, true);
            }
            PartyMemberList memberList = UI_Utill.GetComponentFromRoot<PartyMemberList>();
            memberList.SetHelp(player.usn, false);
        }
        Label_Nickname nickname = HasParent<CActor, Label_Nickname>.Find(player.Actor);
        // The help bubble set by Recv_BattleHelpMe is cleared by passing null.
        if (nickname != null)
            nickname.SetBubbleSpeech(null, 0f);
        FieldStateTool.Log("ReturnPos_FieldPlayerEventReady - {0}", player.Actor.transform.position.ToString());
    }

    void RECV_Duel_Leave(A2XClientMessage msg)
    {
        if (msg.ReturnCode == 0)
        {
            int object_id = msg.GetInt("object_id");
            // The local player's leave ends its own duel; anyone else's leave only removes that
            // user from the battle.
            if (PlayerHeros.Player.BattleObjectId == object_id)
                BattleManager.instance.OnDuelLeave(msg.Data);
            else
                BattleManager.instance.LeaveUser(object_id);
        }
        else
        {
            ClientNet.popErrorMsgBox(msg.ReturnCode, string.Empty, null);
            A2X.LogWarning("RECV_Duel_Leave : " + msg.ToString());
        }
    }

    void RECV_PlayerHelpMe(A2XClientMessage msg)
    {
    }

    void RECV_PlayerBattleHelpMe(A2XClientMessage msg)
    {
        // A help request from the local player is ignored; others are added to the request list.
        string help_usn = msg.GetString("help_usn");
        if (help_usn == UserAccount.USN)
            return;
        RequestManager.AddHelp(msg.Data);
    }

    void RECV_BattleSpeed(A2XClientMessage msg)
    {
        float battle_speed = msg.GetFloat("battle_speed");
        if (BattleManager.instance != null)
        {
            // Only the battle's main player stores the new speed in their own options. Everyone
            // else applies it without saving it.
            if (BattleManager.instance.IsBattleMainPlayer)
                PlayerHeros.Account.option.battle_speed = battle_speed;
            BattleManager.instance.OnChangeBattleSpeed(battle_speed, true);
        }
    }

    void RECV_Wipeout(A2XClientMessage msg)
    {
        int object_id = msg.GetInt("object_id");
        if (PartyGameManager.IsPartyGame)
        {
            // The local player's wipeout goes to the battle manager. Another member's wipeout is
            // only flagged, and RECV_ReviveAllEvent clears that flag again.
            if (object_id == PlayerHeros.Player.BattleObjectId)
            {
                BattleManager.instance.OnWipeOut(object_id);
            }
            else
            {
                var player = OtherPlayerManager.instance.FindFieldPlayer(object_id);
                // The player must be known to OtherPlayerManager, or this line throws.
                player.IsWipeout = true;
                if (!player.IsBattle)
                    A2X.LogWarning("[ZSP_WIPEOUT] 배틀아 아닌 상태로 전멸할 수 있을까?");
            }
        }
        else
        {
            // Outside party games every wipeout goes to the battle manager.
            BattleManager.instance.OnWipeOut(object_id);
        }
    }

    void RECV_BattleHostMigrate(A2XClientMessage msg)
    {
        BattleManager.instance.BattleHostMigrate(msg.Data);
    }

    void RECV_StatUpdateHP(A2XClientMessage msg)
    {
        // HP updates outside a battle are dropped.
        if (BattleManager.IsBattle)
            BattleManager.instance.OnUpdateHP(msg.Data);
    }

    #endregion

    #region Cash/Gold/CapsuleInfo Update

    //캐시/골드/티켓 on_Recv()
    void RECV_UpdateCrystal(A2XClientMessage msg)
    {
        if (msg.ReturnCode == 0)
        {
            // Free and paid crystal counts are replaced, not added to, and only on code 0.
            int free_crystal = msg.GetInt("free_crystal");
            PlayerHeros.FreeCrystal = free_crystal;


            int cash_crystal = msg.GetInt("cash_crystal");
            PlayerHeros.CashCrystal = cash_crystal;
        }
    }

    //골드 on_Recv()
    void RECV_StatUpdateGold(A2XClientMessage msg)
    {
        // Gold is replaced with the server's total on code 0.
        if (msg.ReturnCode == 0)
        {
            int new_gold = msg.GetInt("gold");
            PlayerHeros.Gold = new_gold;
        }
    }

    #endregion

    #region Exp/LvUp

    //경험치 on_Recv()
    void RECV_StatUpdateExp(A2XClientMessage msg)
    {
        // The update arrives as protobuf. The ally lookup uses the packet's object id and is null
        // for objects outside the local party group.
        var pbMsg = CastPacket<ZSP_UPDATE_FIELDS>(msg);

        var ally = PlayerHeros.partyGroup.GetByBattleOID(pbMsg.ObjectId);

        for (int i = 0; i < pbMsg.Fields.Count; i++)
        {
            var field = pbMsg.Fields[i];
            // Level is skipped here. Exp only applies when the object id maps to a party ally,
            // while gold always updates.
            if (field.FieldId == (ushort)CharacterStatus.LEVEL)
            {
                continue;
            }
            else if (field.FieldId == (ushort)CharacterStatus.EXP)
            {
                if (ally != null)
                {
                    ally.Status.EXP = field.ValueInt;
                }
            }
            else if (field.FieldId == (ushort)CharacterStatus.GOLD)
            {
                PlayerHeros.Gold = field.ValueInt;
            }
            else if (field.FieldId == (ushort)CharacterStatus.TOTAL_DAMAGE)
            {
            }
        }
    }

    //레벨업 on_Recv()
    void RECV_NotifyLevelUp(A2XClientMessage msg)
    {
        if (msg.ReturnCode == 0)
        {
            // Only the hero's level is set, on code 0.
            PlayerHeros.Player.Status.LV = msg.GetInt("level");
        }
    }

    #endregion

    #region Item/Equip

    void RECV_FieldPlayerSpawn(A2XClientMessage msg)
    {
        if (msg.ReturnCode == 0)
        {
            // me describes the local player. When present it is applied before the other players
            // and monsters.
            JsonData data = msg.GetObject("me");
            if (data != null)
            {
                // The battle object id is stored first, since later handlers compare object ids
                // against it.
                PlayerHeros.Player.BattleObjectId = data.GetInt("object_id");
                var playerGroup = BattleManager.instance.GetGroup<PlayerGroup>() as PlayerGroup;
                // BattleManager.instance and its PlayerGroup must exist here.
                playerGroup.InitMaxFury(0, data.GetInt("max_fury"));

                var jsonQuest = data.GetObject("quest");
                RecvQuestInfoFromG recvQuestInfo = new RecvQuestInfoFromG();
                // Quest progress from the spawn reply becomes the baseline that RECV_QuestUpdate
                // compares against.
                jsonQuest.FillObject(recvQuestInfo);
                QuestManager.m_progressQuestInfoFromG = recvQuestInfo;

                if (DungeonScene.Instance != null)
                {
                    JsonData vPos = data.GetArray("pos");
                    // For example, a stored spawn of (0,0,0) and a server position of (0.5,0,0.5)
                    // differ by about 0.71, so the local point is kept; (2,0,0) differs by 2 and
                    // replaces it.
                    Vector3 pos = Utils.JsonToVector3(vPos);
                    // The server position replaces the local spawn point only when they differ by
                    // more than 1 unit, so small drifts are ignored.
                    if ((pos - (Vector3)DungeonScene.Instance.m_SpawnPostion).magnitude > 1.0f)
                    {
                        DungeonScene.Instance.m_SpawnPostion = pos;
                        PlayerHeros.Player.Position = pos;
                        A2X.Log("RECV_FieldPlayerSpawn : " + pos.ToString());
                    }
                    PlayerHeros.Player.SetActive(true);
                    PlayerHeros.Player.FieldStand();
                    // The spawn effect plays at the stored spawn point, which is the server's
                    // position only when it was replaced above.
                    PlayerHeros.Player.PlaySpawnEffect(DungeonScene.Instance.m_SpawnPostion, false, true);
                    if(PartyGameManager.IsPartyGame)
                    {
                        if (data.GetBool("is_wipeout"))
                        {
                            DungeonScene.Instance.CreateFieldTomb_LocalPlayer();
                        }
                    }
                    else
                    {
                        // HP and ally state are restored only outside party games. In party games
                        // only the wiped-out tomb is applied.
                        PlayerHeros.Player.Stats.HP = data.GetInt("hp");

                        JsonData ally_lists = data.GetArray("ally_mobs");
                        // Allies missing from the local list are logged and skipped.
                        foreach (JsonData ally_list in ally_lists.ListData)
                        {
                            JsonData ally_data = ally_list;
                            string ally_id = ally_data.GetString("item_id");
                            CAlly ally = PlayerAllyCharacterList.Find(ally_id);
                            if (ally != null)
                            {
                                ally.BattleObjectId = ally_data.GetInt("object_id");
                                if (ally_data.GetBool("is_died"))
                                {
                                    ally.SetDieState();
                                }
                            }
                            else
                            {
                                A2X.LogError("ally != null id " + ally_id);
                            }
                        }

                        if (DungeonPanel.Instance != null)
                            DungeonPanel.Instance.UpdateReviveBtn();
                    }
                }
                // Dispatched after the local player is applied, whether or not a dungeon scene
                // exists.
                EventManager.dispatchEvent("RECV_FieldPlayerSpawn");
            }
            // Other players are processed even when me is missing.
            JsonData other_player_list = msg.GetObject("plrs");
            for (int i = 0; i < other_player_list.Count; i++)
            {
                JsonData other_player = other_player_list[i] as JsonData;
                OtherPlayerManager.instance.SetFieldPlayerPosition(other_player);

                // Hiding by dungeon_id applies only on the open field, not inside an instance
                // dungeon.
                if (!DungeonScene.IsInstanceDungeon)
                {
                    int dungeonID = other_player.GetInt("dungeon_id");
                    // A dungeon_id other than -1 means the player is inside an instance dungeon,
                    // so they are hidden on the open field.
                    if (dungeonID != -1)
                    {
                        int object_id = other_player.GetInt("object_id");
                        OtherPlayer p = OtherPlayerManager.instance.FindFieldPlayer(object_id);
                        if (p != null && p.Actor != null)
                        {
                            p.Actor.SetActive(false);
                        }
                    }
                }
            }

            if (RandomTile.ms_Instance != null)
            {
                // Monsters are updated only when a tile map is built.
                JsonData mobs = msg.GetObject("monsters");
                foreach (JsonData mob in mobs.ListData)
                {
                    RandomTile.ms_Instance.UpdateFieldMonster(mob);
                }
            }

            if (DungeonScene.IsInstanceDungeon || PartyGameManager.IsPartyGame)
            {
                // Both gauge keys must be present before the panel is updated.
                if (msg.Data.ContainsKey("boss_gauge") && msg.Data.ContainsKey("max_boss_gauge"))
                {
                    var gauge = msg.GetInt("boss_gauge");
                    var gauge_max = msg.GetInt("max_boss_gauge");
                    DungeonPanel.Instance.SetFieldBossGauge(gauge, gauge_max);
                }
            }
        }
    }
    void RECV_LeaveFieldService(A2XClientMessage msg)
    {
        // The leave-pending flag is cleared whatever the return code, so battle sends resume even
        // after a failed leave. The battle service is only left on success.
        IsSendFieldLeaveService = false;
        if (msg.ReturnCode == 0)
        {
            // Only a successful leave marks the battle service left on the client, which closes
            // the battle gate for later sends.
            lobbyClient.LeaveService(ServiceTypes.SERVICE_TYPE_BATTLE);
        }
    }
    void RECV_FieldEventTime(A2XClientMessage msg)
    {
        // The type key carries the field event id used as the list key below.
        var isEventTime = msg.Data.GetBool("is_event_time");
        var fieldId = msg.GetString("type");
        var leftTime = msg.GetInt("left_time");
        if (DungeonScene.Instance)
        {
            if (isEventTime)
            {
                DungeonPanel.Instance.AddOpenFieldEvent(fieldId, leftTime);
            }
            else
            {
                DungeonPanel.Instance.RemveOpenFieldEvent(fieldId);
            }
        }
        else
        {
            // Without a dungeon scene, events are kept in cached map data. The first removal by
            // type wins, and the loop stops right after the list changes.
            var events = RandomTile.ms_MapDataJson.GetArray("events");
            // The events list is created on first use, but ms_MapDataJson itself must exist.
            if(events == null)
            {
                events = new JsonData();
                RandomTile.ms_MapDataJson.Add("events", events);
            }
            if(isEventTime)
            {
                var event_info = new JsonData();
                event_info.Add("type", fieldId);
                event_info.Add("left_time", leftTime);
                events.Add(event_info);
            }
            else
            {
                foreach(JsonData data in events.ListData)
                {
                    if (data.GetString("type") == fieldId)
                    {
                        events.ListData.Remove(data);
                        break;
                    }
                }
            }
        }

    }

    void RECV_DungeonAppear(A2XClientMessage msg)
    {
        // Portal appear and disappear notices are ignored while inside an instance dungeon.
        if (DungeonScene.IsInstanceDungeon)
            return;
        // The portal object is stored as is in cached data, or passed to the scene.
        var portal = msg.GetObject("portal");
        if (DungeonScene.Instance == null)
        {
            // portals must exist in cached data, since Add is called without a check.
            var portals = RandomTile.ms_MapDataJson.GetArray("portals");
            portals.Add(portal);
        }
        else
        {
            DungeonScene.Instance.DungeonAppear(portal);
        }
    }

    void RECV_DungeonDisappear(A2XClientMessage msg)
    {
        if (DungeonScene.IsInstanceDungeon)
            return;
        var portal = msg.GetObject("portal");
        var field_id = portal.GetInt("field_id");
        if (DungeonScene.Instance == null)
        {
            var portals = RandomTile.ms_MapDataJson.GetArray("portals");
            // The first portal with the matching field_id is found and removed from the cached
            // list.
            var removePortal = portals.ListData.Find(data =>
            {
                return (data as JsonData).GetInt("field_id") == field_id;
            }) as JsonData;
            portals.ListData.Remove(removePortal);
        }
        else
        {
            DungeonScene.Instance.DungeonDisappear(field_id);
        }
    }

    /// <summary>
    /// Shared by the enter and exit events; isEnter decides whether the player's actor is hidden or
    /// shown.
    /// </summary>
    void RECV_DungeonUpdateEvent(A2XClientMessage msg, bool isEnter)
    {
        if (DungeonScene.IsInstanceDungeon)
            return;
        var portal = msg.GetObject("portal");
        var field_id = portal.GetInt("field_id");
        var num_of_players = portal.GetInt("num_of_players");
        var object_id = msg.GetInt("object_id");
        // Without a built map, only the cached portal's player count changes.
        if (RandomTile.ms_Instance == null)
        {
            var portals = RandomTile.ms_MapDataJson.GetArray("portals");
            if(portals != null)
            {
                var updatePortal = portals.ListData.Find(data =>
                {
                    return (data as JsonData).GetInt("field_id") == field_id;
                }) as JsonData;
                if(updatePortal != null)
                {
                    updatePortal["num_of_players"] = num_of_players;
                }
                else
                {
                    A2X.LogError("updatePortal != null");
                }
            }
            else
            {
                A2X.LogError("portals != null");
            }
        }
        else
        {
            // With a map built, the live portal is updated and the actor toggled.
            RandomTile.ms_Instance.UpdatePortal(field_id, num_of_players);
            var character = OtherPlayerManager.instance.FindFieldPlayer(object_id);
            if (character != null && character.Actor!=null)
            {
                // A player entering an instance dungeon is hidden on the field, and shown again on
                // exit.
                character.Actor.SetActive(!isEnter);
            }
        }
    }

    void RECV_InstanceDungeonEnter(A2XClientMessage msg)
    {
        if (msg.ReturnCode != 0)
        {
            // On failure player control is resumed; on success the scene enters the dungeon, which
            // needs DungeonScene.Instance.
            PlayerControlManager.Resume();
        }
        else
        {
            DungeonScene.Instance.EnterInstanceDungeon(msg.Data);
        }
    }
    void RECV_InstanceDungeonEnterEvent(A2XClientMessage msg)
    {
        // The shared update runs first; the instance field id is then recorded on the player.
        RECV_DungeonUpdateEvent(msg, true);
        
        var portal = msg.GetObject("portal");
        var field_id = portal.GetInt("field_id");
        var object_id = msg.GetInt("object_id");
        var character = OtherPlayerManager.instance.FindFieldPlayer(object_id);
        if(character!=null)
        {
            character.InstanceFieldID = field_id;
        }
    }
    void RECV_InstanceDungeonExit(A2XClientMessage msg)
    {
        // Runs for every return code and needs a dungeon scene.
        DungeonScene.Instance.ExitInstanceDungeon(msg.Data);
    }
    void RECV_InstanceDungeonExitEvent(A2XClientMessage msg)
    {
        RECV_DungeonUpdateEvent(msg, false);
        var object_id = msg.GetInt("object_id");
        var character = OtherPlayerManager.instance.FindFieldPlayer(object_id);
        if (character != null)
        {
            // -1 marks the player as outside any instance dungeon, matching the dungeon_id check
            // in RECV_FieldPlayerSpawn.
            character.InstanceFieldID = -1;
        }
    }
    void RECV_FieldInfo(A2XClientMessage msg)
    {
        JsonData other_player_list = msg.GetObject("plrs");

        for (int i = 0; i < other_player_list.Count; i++)
        {
            JsonData other_player = other_player_list[i] as JsonData;
            OtherPlayerManager.instance.SetFieldPlayerPosition(other_player);

            // Every row, the local player's included, goes through SetFieldPlayerPosition first;
            // the row whose usn matches is then also applied to the local player.
            if (PlayerHeros.Player.Status.USN == other_player.GetString("usn"))
            {
                PlayerHeros.Player.BattleObjectId = other_player.GetInt("object_id");
                if (DungeonScene.Instance != null)
                {
                    PlayerHeros.Player.Stats.HP = other_player.GetInt("hp");

                    JsonData ally_lists = other_player.GetArray("ally_mobs");
                    foreach (JsonData ally_list in ally_lists.ListData)
                    {
                        JsonData ally_data = ally_list;
                        string ally_id = ally_data.GetString("item_id");
                        CAlly ally = PlayerAllyCharacterList.Find(ally_id);
                        if (ally != null)
                        {
                            ally.BattleObjectId = ally_data.GetInt("object_id");
                            if (ally_data.GetBool("is_died"))
                            {
                                ally.SetDieState();
                            }
                            else
                            {
                                // Unlike RECV_FieldPlayerSpawn, living allies also get their HP
                                // here.
                                ally.Stats.HP = ally_data.GetInt("hp");
                            }
                        }
                        else
                        {
                            A2X.LogError("ally != null id " + ally_id);
                        }
                    }
                    // DungeonPanel.Instance is used without a check here.
                    DungeonPanel.Instance.UpdateReviveBtn();
                }
            }
        }
    }
    void RECV_BossGauge(A2XClientMessage msg)
    {
        var gauge = msg.GetInt("gauge");
        var gauge_max = msg.GetInt("max_gauge");
        if (DungeonPanel.Instance)
        {
            DungeonPanel.Instance.SetFieldBossGauge(gauge, gauge_max);
        }

        // When the gauge is full, every non-boss field monster outside battle dies and is removed.
        // Those in battle get a boss arrow instead. This needs a built map.
        if (gauge == gauge_max)
        {
            // Runs whenever gauge equals max, including a gauge of 0 with a maximum of 0.
            foreach (var monData in RandomTile.ms_Instance.m_MapInfo.field_monsters)
            {
                if(monData.Monster.Type == MonsterTypes.Boss)
                {
                    continue;
                }
                if(monData.IsBattle)
                {
                    FieldBossArrow.Create(monData.Monster);
                }
                else
                {
                    // Each dying monster is removed from the map in the callback passed to
                    // BattleDie.
                    monData.Monster.BattleDie((actor) => {
                        RandomTile.ms_Instance.RemoveFieldMonster(actor, true);
                    });
                }
            }
        }
    }
    #endregion

    #region Party game
    void RECV_CreateParty(A2XClientMessage msg)
    {
        // No action on either code; a queued callback from REQ_CreateParty is what consumes the
        // result.
        if (msg.ReturnCode == 0)
        {
        }
    }

    void RECV_JoinParty(A2XClientMessage msg)
    {
        // As with RECV_CreateParty, the reply is left to the queued callback.
        if (msg.ReturnCode == 0)
        {
        }
    }

    void RECV_PartyEventJoin(A2XClientMessage msg)
    {
        var plr = msg.GetObject("plr");
        var usn = plr.GetString("usn");
        // Join notices for the local player are ignored; others update the party room.
        if (usn == UserAccount.USN)
        {
            A2X.Log("내가 파티에 Join한 정보는 무시한다.");
            return;
        }

        PartyGameManager.instance.JoinEvent(msg.Data);
    }

    void RECV_PartyEventLeave(A2XClientMessage msg)
    {
        var usn = msg.GetString("usn");
        // The local player's own leave notice is ignored.
        if (usn == UserAccount.USN)
        {
            A2X.Log("내가 파티에서 떠난 정보는 무시한다.");
            return;
        }
        PartyGameManager.instance.LeaveEvent(msg.Data);
    }

    void RECV_PartyEventUpdate(A2XClientMessage msg)
    {
        PartyGameManager.instance.UpdatePartyRoom(msg.Data);
        var party = msg.GetObject("party");
        var players = party.GetArray("players");
        bool foundLeader = false;
        // Only counts leaders to log duplicates; the room update above has already been applied.
        foreach (JsonData player in players.ListData)
        {
            if (player.GetBool("is_leader"))
            {
                if (foundLeader == false)
                {
                    foundLeader = true;
                }
                else
                {
                    A2X.LogError("왜 한 파티에 is_leader 가 둘이나 있냐!! " + party.ToDecodeString());
                }
            }
        }
    }

    void RECV_PartyRegMatching(A2XClientMessage msg)
    {
    }

    void RECV_PartyMatching(A2XClientMessage msg)
    {
        // The search dialog is used without a null check, so it must be open when a match arrives.
        PartyGameSearchDialog dlg = UI_Utill.GetComponentFromRoot<PartyGameSearchDialog>();
        dlg.OnPartySearchComplete(msg.Data);
    
    }

    void RECV_PartyEventMemberUpdate(A2XClientMessage msg)
    {
        if (PartyGameManager.instance == null)
        {
            A2X.LogError("PartyGameManager.instance == null");
            return;
        }
        PartyGameManager.instance.UpdatePartyMember(msg.Data);
    }

    void RECV_PartyEventChangeLeader(A2XClientMessage msg)
    {
        if (PartyGameManager.instance == null)
        {
            A2X.LogError("PartyGameManager.instance == null");
            return;
        }
        else
        {
            PartyGameManager.instance.LeaderChange(msg.Data);
        }
    }

    void RECV_PartyEventDungeonEnter(A2XClientMessage msg)
    {
        
        if (PartyGameManager.instance == null)
        {
            A2X.LogError("PartyGameManager.instance == null");
            return;
        }

        PartyGameManager.instance.UpdatePartyRoom(msg.Data);
        var party = msg.GetObject("party");
        var players = party.GetArray("players");
        foreach (JsonData player in players.ListData)
        {
            string usn = player.GetString("usn");
            // Every listed player must already be in PartyRoomData, or FillObject gets null.
            var partyPlayer = PartyGameManager.PartyRoomData.GetPlayer(usn);
            player.FillObject(partyPlayer);
        }

        if (PartyRoomPanel.Instance != null)
        {
            // When the panel exists, field entry proceeds at once.
            PartyRoomPanel.OnWaitPartyFieldEnter();
        }
        else
        {
            // If the room panel does not exist yet, field entry waits until it does.
            WaitCallback.Subscribe(() =>
            {
                return PartyRoomPanel.Instance != null;
            }, PartyRoomPanel.OnWaitPartyFieldEnter);
        }

        // Quest stats are saved whichever path was taken above.
        QuestManager.SaveStat();
    }

    void RECV_PartyEventAutoDungeonEnter(A2XClientMessage msg)
    {
        PartyGameManager.instance.AutoJoinPartyRoom(msg.Data);
    }

    void RECV_PartyEventInvited(A2XClientMessage msg)
    {
        RequestManager.AddPartyInvite(msg.Data);
    }


    #endregion

    #region Service 

    //서비스 입장
    void RECV_EnterService(A2XClientMessage msg)
    {
        if (msg.ReturnCode == 0)
        {
            ServiceTypes serviceType = (ServiceTypes)msg.GetInt("service_type");
            // Set to true on success; the value stays until a leave reply for the same type.
            EnteredService[serviceType] = true;
        }
    }

    //서비스 퇴장
    void RECV_LeaveService(A2XClientMessage msg)
    {
        if (msg.ReturnCode == 0)
        {
            // A leave reply without service_type is treated as leaving PARTY.
            ServiceTypes serviceType = (ServiceTypes)msg.Data.TryValue<int>("service_type", (int)ServiceTypes.SERVICE_TYPE_PARTY);
            EnteredService[serviceType] = false;
        }
    }

    #endregion

    #region Quest

    void RECV_QuestUpdate(A2XClientMessage msg)
    {
        if (msg.ReturnCode == 0)
        {
            JsonData jsonQuest = msg.Data.GetObject("quest");
            if (jsonQuest == null)
            {
                A2X.LogError("quest == null");
                return;
            }
            RecvQuestInfoFromG recvQuestInfo = new RecvQuestInfoFromG();
            jsonQuest.FillObject(recvQuestInfo);
            // With no stored progress, nothing is compared and the new progress is simply stored.
            if (QuestManager.m_progressQuestInfoFromG != null)
            {
                // Only objectives not already clear are compared. A changed count or clear state
                // shows a notice after 1 second, using the new objective values captured now.
                for (int i = 0; i < QuestManager.m_progressQuestInfoFromG.objectives.Count; i++)
                {
                    RecvQuesObjective prevObjective = QuestManager.m_progressQuestInfoFromG.objectives[i];
                    if (!prevObjective.is_clear)
                    {
                        // recv is assumed to exist for every previous objective index.
                        RecvQuesObjective recv = recvQuestInfo.GetObjective(prevObjective.idx);
                        if (prevObjective.is_clear != recv.is_clear || prevObjective.count != recv.count)
                        {
                            // The objective's description comes from the current quest definition,
                            // looked up by the same index.
                            ObjectiveInfo oInfo = QuestManager.m_curQuestInfo.GetObjective(prevObjective.idx);
                            DelayedCall.delayCall(1f, () =>
                            {
                                // Three outcomes: cleared shows "<desc> Complete !", a non-zero
                                // count shows "<desc> +1", and a count of 0 shows only the
                                // description. The +1 text is fixed whatever the count change was.
                                if (recv.is_clear)
                                {
                                    string strMsg = oInfo.Desc + " Complete !";
                                    if (UI_Utill.GetA2XComponent<PopScenarioScript>() != null)
                                    {
                                        // If a scenario popup is open, the completion notice waits
                                        // until it is destroyed. The listener removes itself after
                                        // firing once.
                                        EventManager.addEventListener("PopScenarioScript destroy", new Action<ZEvent>((e) =>
                                        {
                                            EventManager.removeEventListener(e);
                                            popSmallNotice.Pop(strMsg, 2f, false, false);
                                        }), null);
                                    }
                                    else
                                    {
                                        popSmallNotice.Pop(strMsg, 2f, false, false);
                                    }
                                }
                                else if (recv.count != 0)
                                {
                                    popSmallNotice.Pop(oInfo.Desc + " +1", 2f, false, false);
                                }
                                else
                                {
                                    popSmallNotice.Pop(oInfo.Desc, 2f, false, false);
                                }
                            }, null);
                        }
                    }
                }
            }
            // The new progress always replaces the old, even when no objective changed.
            QuestManager.m_progressQuestInfoFromG = recvQuestInfo;
        }
    }

    void RECV_QuestNPC_Hello(A2XClientMessage msg)
    {
        var pb = CastPacket<ZSP_QUEST_NPC_HELLO>(msg);
        if (pb.ReturnCode == 0)
        {
            EventManager.dispatchEvent("RECV_QuestNPC_Hello", new ZEvent(pb.NPCStatus));
        }
        else
        {
            // Failure dispatches -1 in place of the NPC status, so listeners get an event either
            // way.
            EventManager.dispatchEvent("RECV_QuestNPC_Hello", new ZEvent(-1));
            A2X.LogWarning(string.Format("[RECV_QuestNPC_Hello] : {0} ({1}_{2})", pb.ErrorText, ((ErrorCodes)pb.ReturnCode).ToString(), pb.ReturnCode));
            ClientNet.popErrorMsgBox(pb.ReturnCode, string.Empty, null);
        }
    }

    #endregion

    #region Notify

    void RECV_Notify(A2XClientMessage msg)
    {
        // The notice type is narrowed to a byte before the enum cast, as with bye types.
        NotifyTypes ntfType = (NotifyTypes)(byte)msg.GetInt("type");
        switch (ntfType)
        {
            // Server state changes take no action beyond the log at the end.
            case NotifyTypes.SERVER_STATE_CHANGE:
                break;
            case NotifyTypes.SERVICE_ERROR:
                // metadata is used without a null check when its code is compared.
                JsonData metadata = msg.GetObject("metadata");
                A2X.LogError("SERVICE_ERROR : " + msg.ToString());
                // Only code 10050 forces a relogin, and only when the user has not disconnected on
                // purpose.
                if (userDisconnect == false && metadata.GetInt("code") == 10050)
                {
                    if (A2X.isLog())
                    {
                        popSmallNotice.Pop("서버가 죽었는지 서버개발자에게 확인해 보세요.", 2f, false, false);
                    }
                    UI_Utill.Get().Relogin();
                }
                break;
            case NotifyTypes.BUNDLE_UPDATE:
                // Patch, version and maintenance notices all force a logout through a popup with
                // no close button.
                PopTitleMsgBox popupp = PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_NewPatchRecv"), PopTitleMsgBox.MT_OK, delegate (object o) {
                    PlayerHeros.Logout(false);
                }, null);
                popupp.ShowCloseButn(false);
                break;   
            case NotifyTypes.STORE_UPDATE:
                PopTitleMsgBox popup = PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_Low_Version"), PopTitleMsgBox.MT_OK, delegate (object o) {
                    PlayerHeros.Logout(false);
                }, null);
                popup.ShowCloseButn(false);
                break;
            case NotifyTypes.MAINTENANCE:
                PopTitleMsgBox popup2 = PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_ServerMaintenance"), PopTitleMsgBox.MT_OK, delegate (object o) {
                    PlayerHeros.Logout(false);
                }, null);
                popup2.ShowCloseButn(false);
                break;
            case NotifyTypes.ADD_FREE_FIELD_EVENT:
            case NotifyTypes.UPDATE_FREE_FIELD_EVENT:
            case NotifyTypes.DELETE_FREE_FIELD_EVENT:
                // Any change to free field events reloads the whole list.
                FreeFieldinfoMgr.Load();
                break;
            case NotifyTypes.DUNGEON_COUNTDOWN:
                if (!PartyGameManager.IsPartyGame)
                {
                    // The timeout exit timer is deferred until no battle is running. Party games
                    // skip it.
                    WaitCallback.Subscribe(() =>
                    {
                        return !BattleManager.IsBattle;
                    }, delegate () {
                        InstanceDungeonExitTimer.Create();
                    });
                }
                break;
        }
        // Every notice, handled or not, is logged at the end.
        A2X.Log(msg.Data.ToDecodeString());
    }

    void RECV_MsgBroadCast(A2XClientMessage msg)
    {
        // Only the helmet key is handled; other broadcast contents are ignored.
        if (msg.Data.ContainsKey("helmet"))
        {
            var helmet = msg.Data.GetObject("helmet");
            string usn = helmet.GetString("usn");
            bool use = helmet.GetBool("use");
            // Helmet broadcasts from the local player are echoes and are ignored.
            if (usn == UserAccount.USN)
                return;
            // A sender without a loaded actor is skipped.
            var otherPlayer = OtherPlayerManager.instance.FindOtherPlayer(usn);
            if(otherPlayer!=null && otherPlayer.Actor != null)
            {
                otherPlayer.Actor.UseHelmet(use, false);
            }
        }
    }

    void RECV_FollowEvent(A2XClientMessage msg)
    {
        if (msg.Data.ContainsKey("friend"))
        {
            string usn = msg.Data.GetString("friend");
            A2X.Log("RECV_FollowEvent : " + usn);
            // An empty friend usn is ignored.
            if(!usn.IsNullOrEmpty())
            {
                FriendManager.RecvFromGameServerFollow(usn);
            }
        }
    }

    void RECV_FollowBackEvent(A2XClientMessage msg)
    {
        if (msg.Data.ContainsKey("friend"))
        {
            string usn = msg.Data.GetString("friend");
            A2X.Log("RECV_FollowBackEvent : " + usn);
            if (!usn.IsNullOrEmpty())
            {
                FriendManager.RecvFromGameServerFollowBack(usn);
            }
        }
    }

    void RECV_NewMailEvent(A2XClientMessage msg)
    {
        // Only the red-dot marker is set; the mail itself is not fetched here.
        RedDotMgr.SetNewMailRecv(true);
    }
    void RECV_AchivementCompletedEvent(A2XClientMessage msg)
    {
        if (msg.Data.ContainsKey("id"))
        {
            var id = msg.Data.GetString("id");
        }
    }
    #endregion

    void RECV_UpdateItem(A2XClientMessage msg)
    {
        var type = msg.GetString("type");
        // Only Material updates are applied; each entry sets one item's count.
        if (type == "Material")
        {
            JsonData items = msg.GetArray("items");
            foreach (JsonData data in items.ListData)
            {
                string item_id = data.GetString("item_id");
                int count = data.GetInt("count");
                PlayerInventory.UpdataMaterialItemCount(item_id, count);
            }
        }
    }

    void RECV_MonsterPathfind(A2XClientMessage msg)
    {
        var startPos = Utils.JsonToVector3(msg.GetArray("start_pos"));
        var endPos = Utils.JsonToVector3(msg.GetArray("end_pos"));
        var toward_type = (MoveTowardTypes)msg.GetInt("toward_type");
        // Dash moves use speed 0.8 and all others 5. The computed reach time and end position are
        // sent back with the original request data.
        float moveSpeed = (toward_type == MoveTowardTypes.Run) ? 0.8f : 5f;

        Vector3 charPos = Vector3.zero;
        // GetMoveTime returns the reach time and writes the point reached into charPos, which goes
        // back as end_pos.
        float reachTime = ActorMoveController.GetMoveTime(startPos, endPos, moveSpeed, ref charPos);
        int object_id = msg.GetInt("object_id");
        // The incoming data is passed as original, so gt and start_pos return unchanged.
        REQ_MonsterPathfind(object_id, toward_type, reachTime, charPos, msg.Data);
    }

    void RECV_DebugMsg(A2XClientMessage msg)
    {
        var host_usn = msg.GetString("host_usn");
        // Debug requests sent by this client are ignored. Position replies go back only to the
        // requesting host.
        if (UserAccount.USN == host_usn)
            return;
        var type = msg.GetString("type");
        if(type == "ReqMonsterPosition")
        {
            // Position replies need a dungeon scene and a built map; otherwise the request is
            // ignored.
            if (DungeonScene.Instance == null || RandomTile.ms_Instance == null)
            {
                return;
            }
            
            JsonData data = new JsonData();
            // The reply names the local player by battle object id and name.
            data.Add("object_id", PlayerHeros.Player.BattleObjectId);
            data.Add("name", PlayerHeros.Player.Status.NAME);
            JsonData monList = new JsonData();
            // Every field monster's object id and current world position is listed.
            foreach(var monData in RandomTile.ms_Instance.m_MapInfo.field_monsters)
            {
                JsonData mon = new JsonData();
                mon.Add("object_id", monData.ObjectId);
                mon.Add("x", monData.Monster.transform.position.x);
                mon.Add("y", monData.Monster.transform.position.y);
                mon.Add("z", monData.Monster.transform.position.z);
                monList.Add(mon);
            }
            data.Add("mons", monList);
            List<string> usn = new List<string>();
            usn.Add(host_usn);
            // Sent as a multicast addressed only to the requesting host.
            REQ_DebugMsg(false, usn, "ResMonsterPosition", data);
            return;
        }
        else if(type == "ResMonsterPosition")
        {
            var meta = msg.GetObject("meta");
        }
    }
}
