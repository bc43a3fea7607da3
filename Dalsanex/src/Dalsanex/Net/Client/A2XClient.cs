/*
 * Defines the numbers a client connection shares with its server: result codes, packet ids, packet
 * flags, payload encodings and reliability bits, plus tuning constants and one callback interface.
 * Nothing here holds state or runs logic. The interface is the only contract: its implementer
 * receives connection changes and three kinds of incoming messages, each paired with the
 * A2XNetClient it concerns. Whenever these enums are cast from or written as integers, the numeric
 * values matter, not the member names or the order they are declared in.
 */
namespace Dalsanex.Net.Client
{
    using Lidgren.Network;
    using System;
    /// <summary>
    /// Most result codes come in blocks of 100. An operation owns a base such as 0x2710 (10000) for
    /// entering a service, and each specific reason adds 1, 2, 3 and so on, so 0x2711 is 10001.
    /// Codes below 10000 form their own blocks: for example, 0x3e8 is 1000 and 0x898 is 2200.
    /// Because the values are sparse, casting an arbitrary int produces an unnamed value that
    /// Enum.IsDefined rejects.
    /// </summary>
    public enum ErrorCodes
    {
        /// <summary>
        /// Zero is success and one is a generic failure, and every other member is a more specific
        /// failure. A success test must therefore compare with MSG_SUCCESS, not check for
        /// inequality with MSG_FAILED.
        /// </summary>
        MSG_SUCCESS = 0,
        MSG_FAILED = 1,
        ERR_REST_DEVICE_EMPTY = 0x3e8,
        ERR_REST_ACCOUNT_EMPTY = 0x44c,
        ERR_REST_MATERIAL_EMPTY = 0x898,
        ERR_REST_MATERIAL_COUNT_LACK = 0x899,
        /// <summary>
        /// This code is 4401, which differs from ERR_PARTY_DUNGEON_ENTER_MATERIAL_LACK further down
        /// (0x2c8c, 11404), so the two need separate cases when matching.
        /// </summary>
        ERR_REST_PARTY_DUNGEON_ENTER_MATERIAL_LACK = 0x1131,
        ERR_ENTER_SERVICE_FAILED = 0x2710,
        ERR_ENTER_SERVICE_NO_SERVER = 0x2711,
        ERR_ENTER_SERVICE_IN_SERVICE = 0x2712,
        ERR_ENTER_SERVICE_NO_FIELD = 0x2713,
        ERR_ENTER_SERVICE_NOT_HELP_COUNT = 0x2714,
        /// <summary>
        /// ERR_NO_SERVICE is 10050, which lies inside the 10000 service-entry range rather than
        /// starting a block of its own.
        /// </summary>
        ERR_NO_SERVICE = 0x2742,
        ERR_LOGIN_FAILED = 0x2774,
        ERR_CHANNEL_JOIN_FAILED = 0x27d8,
        ERR_CHANNEL_JOIN_FULL = 0x27d9,
        ERR_CHANNEL_JOIN_NOT_EXIST = 0x27da,
        ERR_ENTER_CHAT_FAILED = 0x283c,
        ERR_LEAVE_CHAT_FAILED = 0x28a0,
        ERR_ENTER_BATTLE_FAILED = 0x2904,
        ERR_LEAVE_BATTLE_FAILED = 0x2968,
        ERR_SERVER_MIGRATE_FAILED = 0x29cc,
        ERR_SERVER_MIGRATE_NO_SERVER = 0x29cd,
        ERR_SERVER_MIGRATE_NO_SESSION = 0x29ce,
        ERR_PARTY_INFO_FAILED = 0x2a30,
        ERR_PARTY_CREATE_FAILED = 0x2a94,
        ERR_PARTY_CREATE_MATERIAL_LACK = 0x2a95,
        ERR_PARTY_JOIN_FAILED = 0x2af8,
        ERR_PARTY_JOIN_NOT_FOUND = 0x2af9,
        ERR_PARTY_JOIN_FULL = 0x2afa,
        ERR_PARTY_JOIN_NOT_READY = 0x2afb,
        ERR_PARTY_JOIN_PRIVATE = 0x2afc,
        ERR_PARTY_JOIN_LIMIT_LEVEL = 0x2afd,
        ERR_PARTY_JOIN_MATERIAL_LACK = 0x2afe,
        ERR_PARTY_LEAVE_FAILED = 0x2b5c,
        ERR_PARTY_REG_MATCHING_FAILED = 0x2bc0,
        ERR_PARTY_REG_MATCHING_MATERIAL_LACK = 0x2bc1,
        ERR_PARTY_INVITE_FAILED = 0x2c24,
        ERR_PARTY_INVITE_NO_LEADER = 0x2c25,
        ERR_PARTY_DUNGEON_ENTER_FAILED = 0x2c88,
        ERR_PARTY_DUNGEON_ENTER_NO_LEADER = 0x2c89,
        ERR_PARTY_DUNGEON_ENTER_TEAM_SET_PLAYER = 0x2c8a,
        ERR_PARTY_DUNGEON_ENTER_IN_BATTLE_PLAYER = 0x2c8b,
        ERR_PARTY_DUNGEON_ENTER_MATERIAL_LACK = 0x2c8c,
        ERR_PARTY_UPDATE_FAILED = 0x2cec,
        ERR_PARTY_UPDATE_NO_LEADER = 0x2ced,
        ERR_PARTY_MEMBER_UPDATE_FAILED = 0x2d50,
        ERR_PARTY_DUNGEON_END_FAILED = 0x2db4,
        ERR_PARTY_UNREG_MATCHING_FAILED = 0x2e18,
        /// <summary>
        /// 0x2e7c is 11900. The stamina, dead-monster and crystal codes after it extend that block
        /// as 11901 to 11903.
        /// </summary>
        ERR_RESERVED_02BATTLE_FAILED = 0x2e7c,
        ERR_BATTLE_NOT_ENOUGH_STAMINA = 0x2e7d,
        ERR_BATTLE_AREADY_DEAD_MONSTER = 0x2e7e,
        ERR_BATTLE_INSUFFICIENT_CRYSTAL_FAILED = 0x2e7f,
        ERR_BATTLE_REVIVAL_FAILED = 0x2ee0,
        ERR_BATTLE_REVIVAL_ALL_FAILED = 0x2f44,
        ERR_BATTLE_REVIVAL_ALL_MONSTER_TURN = 0x2f45,
        ERR_BATTLE_REVIVAL_ALL_NO_COUNT = 0x2f46,
        ERR_FIELD_DIG_FAILED = 0x2fa8,
        ERR_FIELD_DIG_NOT_FOUND = 0x2fa9,
        ERR_RESERVED_03 = 0x300c,
        ERR_RESERVED_04 = 0x3070,
        ERR_BATTLE_REQUEST_FAILED = 0x30d4,
        ERR_BATTLE_REQUEST_ENDED = 0x30d5,
        ERR_BATTLE_REQUEST_NO_SLOT = 0x30d6,
        ERR_BATTLE_REQUEST_HEALTH_LACK = 0x30d7,
        ERR_BATTLE_REQUEST_DEAD = 0x30d8,
        ERR_BATTLE_REQUEST_RE_ENTRY = 0x30d9,
        ERR_BATTLE_REQUEST_INTRUDE_DENY = 0x30da,
        ERR_BATTLE_REQUEST_PREPARE = 0x30db,
        ERR_RESERVED_05 = 0x3138,
        ERR_RESERVED_06 = 0x319c,
        ERR_BUDDY_RECALL_FAILED = 0x3200,
        ERR_RESERVED_07 = 0x3264,
        ERR_CAST_SKILL_FAILED = 0x32c8,
        ERR_CAST_SKILL_NO_ACTIVE = 0x32c9,
        ERR_CAST_SKILL_MANA_ENOUGH = 0x32ca,
        ERR_CAST_SKILL_BATTLE_END = 0x32cb,
        ERR_CAST_SKILL_CELL_OBJECT_EXIST = 0x32cc,
        ERR_CAST_SKILL_DEAD = 0x32cd,
        ERR_CAST_SKILL_NO_DUEL_READY = 0x32ce,
        ERR_CAST_SKILL_ABNORMAL_EFFECT = 0x32cf,
        ERR_CAST_SKILL_PAUSE = 0x32d0,
        ERR_CAST_TEAM_SKILL_FAILED = 0x332c,
        ERR_CAST_TEAM_SKILL_NO_ACTIVE = 0x332d,
        ERR_CAST_TEAM_SKILL_MANA_ENOUGH = 0x332e,
        ERR_CAST_TEAM_SKILL_BATTLE_END = 0x332f,
        ERR_QUEST_NPC_HELLO_FAILED = 0x3390,
        ERR_RESERVED_08 = 0x33f4,
        ERR_DUAL_LEAVE_FAILED = 0x3458,
        ERR_DUAL_LEAVE_WIPEOUT = 0x3459,
        ERR_PLAYER_HELP_ME_FAILED = 0x34bc,
        ERR_PLAYER_HELP_ME_REQUESTED = 0x34bd,
        ERR_PLAYER_HELP_LACK_FRIEND = 0x34be,
        ERR_ENTER_DUNGEON_FAILED = 0x3520,
        ERR_ENTER_DUNGEON_FULL = 0x3521,
        ERR_ENTER_DUNGEON_BOSS_SPAWNED = 0x3522,
        ERR_ENTER_DUNGEON_COUNTDOWN = 0x3523,
        ERR_EXIT_DUNGEON_FAILED = 0x3584,
        ERR_PARTY_HELP_FAILED = 0x35e8,
        ERR_DUEL_READY_FAILED = 0x364c,
        ERR_ATTACK_END_FAILED = 0x36b0,
        /// <summary>
        /// ERR_CODE_MAX is 14001, one above the highest code. A value below it is still not
        /// necessarily defined, because the blocks leave gaps such as 10005 to 10049.
        /// </summary>
        ERR_CODE_MAX = 0x36b1,
    }

    /// <summary>
    /// Every callback receives the A2XNetClient it concerns, so a single implementer can tell
    /// several connections apart.
    /// </summary>
    public interface IA2XClientEvent
    {
        /// <summary>
        /// The three connection callbacks take the client and a string and return nothing, so an
        /// implementer only observes a connect, failed connect or disconnect and cannot refuse one
        /// through these calls.
        /// </summary>
        void OnConnected(A2XNetClient conn, string strReason);
        void OnConnectFailed(A2XNetClient conn, string strReason);
        void OnDisconnect(A2XNetClient conn, string strReason);
        /// <summary>
        /// Proxy and system messages arrive as raw Lidgren messages. Only user messages are handed
        /// over as already decoded DalsanexPacket objects.
        /// </summary>
        void OnReceiveProxyMessage(A2XNetClient conn, NetIncomingMessage msg);
        void OnReceiveSystemMessage(A2XNetClient conn, NetIncomingMessage msg);
        void OnReceiveUserMessage(A2XNetClient conn, DalsanexPacket pkt);
    }

    /// <summary>
    /// Because these are const fields, the compiler copies their values into every assembly that
    /// reads them. Changing a value therefore means recompiling those assemblies too, not just this
    /// one.
    /// </summary>
    public static class NetConstants
    {
        /// <summary>
        /// Lidgren only connects peers configured with the same application identifier. Wherever
        /// this string reaches a NetPeerConfiguration, the server must use the identical text.
        /// </summary>
        public const string APP_IDENTIFIER = "zeus";
        public const bool AUTO_FLUSH_SEND_QUEUE = true;
        public const int DEFAULT_OUTGOING_MESSAGE_CAPACITY = 0x80;
        /// <summary>
        /// Lidgren orders and sequences messages separately on each sequence channel, so traffic on
        /// channel 0 and traffic on channel 10 do not wait for each other. Both numbers lie inside
        /// Lidgren's 0 to 31 channel range.
        /// </summary>
        public const int DEFAULT_USER_SEQUENCE_CHANNEL_ID = 0;
        /// <summary>
        /// Lidgren measures its timeout and ping interval in seconds. Applied there, these values
        /// mean 25 seconds of silence before a timeout and one ping per second.
        /// </summary>
        public const float CONNECTION_TIMEOUT = 25f;
        public const bool IS_NET_MESSAGE_COMPRESS = false;
        public const int MAX_IDLE_SESSION_KEEP_TIME_OUT = 0;
        public const float PING_INTERVAL = 1f;
        /// <summary>
        /// 0x1ffff is 131071 bytes, one byte short of 128 KiB; the send buffer below uses the same
        /// size. 0x80 above is 128, and 0x40 below is 64.
        /// </summary>
        public const int RECEIVE_BUFFER_SIZE = 0x1ffff;
        public const int RECYCLE_CACHE_MAX_COUNT = 0x40;
        public const int SEND_BUFFER_SIZE = 0x1ffff;
        public const int SYSTEM_SEQUENCE_CHANNEL_ID = 10;
        public const bool USE_MESSAGE_RECYCLING = false;
    }

    /// <summary>
    /// Backed by byte, so every value fits in one byte. None is zero, which makes it the value held
    /// by default(PacketEncoding) and by any fresh field.
    /// </summary>
    public enum PacketEncoding : byte
    {
        None = 0,
        Json = 1,
        Protobuf = 2
    }

    /// <summary>
    /// Each member is a single bit, so flags combine with |: PACKET_FLAG_UNICAST |
    /// PACKET_FLAG_ENCODING_JSON is 0x101. The two encoding bits equal the PacketEncoding values
    /// shifted left by eight (1 &lt;&lt; 8 = 0x100, 2 &lt;&lt; 8 = 0x200). Members are declared out
    /// of numeric order, but only their values count. No member is zero, so an empty set prints as
    /// 0.
    /// </summary>
    [Flags]
    public enum PacketFlags
    {
        PACKET_FLAG_ALL_BROADCAST = 8,
        PACKET_FLAG_BATTLE_MSG = 0x20,
        PACKET_FLAG_BROADCAST = 2,
        PACKET_FLAG_CHANNEL_MSG = 0x10,
        PACKET_FLAG_ENCODING_JSON = 0x100,
        PACKET_FLAG_ENCODING_PROTOBUF = 0x200,
        PACKET_FLAG_MULTICAST = 4,
        PACKET_FLAG_PARTY_MSG = 0x40,
        PACKET_FLAG_TARGET_NAME = 0x80,
        PACKET_FLAG_UNICAST = 1
    }

    /// <summary>
    /// Backed by ushort, and needs to be: ZP_HELLO2 is 0x8002 (32770), which is above the signed
    /// short limit of 32767. Most ids share a high byte from 0x20 to 0x25. A ZP_ request is often
    /// followed by a ZSP_ reply one value higher, as with ZP_DIG 0x2308 and ZSP_DIG 0x2309, but
    /// this does not always hold.
    /// </summary>
    public enum PacketIds : ushort
    {
        ZP_INVALID_PACKET = 0,
        ZP_HELLO1 = 1,
        /// <summary>
        /// ZP_HELLO2, ZP_HELLO3 and ZP_PING have 0x8000, 0x4000 and 0x2000 in their top bits, the
        /// same numbers as three PacketReliability members. Their low parts, 2, 3 and 4, continue
        /// the count from ZP_HELLO1.
        /// </summary>
        ZP_HELLO2 = 0x8002,
        ZP_HELLO3 = 0x4003,
        ZP_PING = 0x2004,
        ZSP_PONG = 0x2005,
        ZP_SERVER_HELLO = 6,
        ZSP_NET_MESSAGE = 0x2007,
        ZSP_LOG = 0x2008,
        ZP_SERVER_LOG = 0x2009,
        ZSP_LOGIN = 0x2100,
        ZSP_LOGOUT = 0x2101,
        ZP_BAD_NETWORK = 0x2102,
        ZSP_NET_IDLE = 0x2103,
        ZSP_NET_AWAKE = 0x2104,
        ZP_NET_KEEP_ALIVE_FAILED = 0x2105,
        ZP_NOTIFY = 0x2106,
        ZP_APP_EXIT = 0x2107,
        ZP_CHAT_EVENT = 0x2110,
        ZSP_CHAT_EVENT = 0x2111,
        ZP_MOVE_JOYSTICK = 0x2112,
        ZSP_MOVE_JOYSTICK = 0x2113,
        ZP_MOVE_TARGET = 0x2114,
        ZSP_MOVE_TARGET = 0x2115,
        ZP_MOVE_STOP = 0x2116,
        ZSP_MOVE_STOP = 0x2117,
        ZP_GUILD_ENTER_MEMBER = 0x2150,
        ZP_GUILD_LEAVE_MEMBER = 0x2151,
        ZP_MSG_BROADCAST = 0x2161,
        ZP_DEBUG_MSG = 0x2162,
        ZSP_DEBUG_MSG = 0x2163,
        ZP_ENTER_CHAT_SERVICE = 0x2200,
        /// <summary>
        /// This reply is 0x2202, two above its request, so a ZSP_ id cannot be worked out from its
        /// ZP_ id by adding one; look each id up instead.
        /// </summary>
        ZSP_ENTER_CHAT_SERVICE = 0x2202,
        ZP_LEAVE_CHAT_SERVICE = 0x2203,
        ZSP_LEAVE_CHAT_SERVICE = 0x2204,
        ZP_GET_CHANNEL_LIST = 0x2205,
        ZSP_GET_CHANNEL_LIST = 0x2206,
        ZP_JOIN_CHANNEL = 0x2207,
        ZSP_JOIN_CHANNEL = 0x2208,
        ZSP_CHANNEL_EVENT_JOIN = 0x2210,
        ZSP_CHANNEL_EVENT_LEAVE = 0x2211,
        ZSP_CHANNEL_EVENT_USER_FLAGS = 0x2212,
        ZP_CHANNEL_INFO = 0x2213,
        ZSP_CHANNEL_INFO = 0x2214,
        ZSP_ITEM_EQUIP_EVENT = 0x2221,
        ZSP_LEADER_CHANGE_EVENT = 0x2222,
        ZSP_FOLLOW_BACK_EVENT = 0x2223,
        ZSP_NEW_MAIL_EVENT = 0x2224,
        ZSP_ACHIEVEMENT_COMPLETED_EVENT = 0x2225,
        ZSP_COSTUME_EQUIP_EVENT = 0x2226,
        ZSP_FOLLOW_EVENT = 0x2227,
        ZP_ENTER_FIELD_SERVICE = 0x2300,
        ZSP_ENTER_FIELD_SERVICE = 0x2301,
        ZP_LEAVE_FIELD_SERVICE = 0x2302,
        ZSP_FIELD_PLAYER_SPAWN = 0x2303,
        ZSP_FIELD_EVENT_JOIN = 0x2304,
        ZSP_FIELD_EVENT_LEAVE = 0x2305,
        ZSP_LEAVE_FIELD_SERVICE = 0x2306,
        ZP_DIG = 0x2308,
        ZSP_DIG = 0x2309,
        ZSP_EVENT_DIG = 0x2310,
        ZSP_MONSTER_DIE = 0x2311,
        ZSP_MONSTER_RESPAWN = 0x2312,
        ZSP_BATTLE_HELP_ME = 0x2313,
        ZSP_MONSTER_STATUS = 0x2314,
        ZP_FIELD_ITEM_RESPAWN = 0x2315,
        ZP_FIELD_PLAYER_SPAWN = 0x2316,
        ZP_FIELD_STATE_CHANGED = 0x2317,
        ZSP_MONSTER_MOVE_TOWARDS = 0x2319,
        ZP_FIELD_PLAYER_READY = 0x2320,
        ZSP_FIELD_PLAYER_EVENT_READY = 0x2321,
        ZP_PLAYER_INFO = 0x2322,
        ZSP_PLAYER_INFO = 0x2323,
        ZP_FIELD_REPLICATE_INFO = 0x2324,
        ZSP_STAT_UPDATE = 0x2337,
        ZSP_STAT_UPDATE_CRYSTAL = 0x2338,
        ZSP_STAT_UPDATE_HP = 0x2339,
        ZSP_TELEPORT = 0x2340,
        ZSP_DROP_OBJECT = 0x2342,
        ZP_USE_OBJECT = 0x2343,
        ZSP_USE_OBJECT = 0x2344,
        ZSP_STAT_UPDATE_MANA = 0x2345,
        ZSP_UPDATE_FIELDS = 0x2346,
        ZSP_STAT_UPDATE_FURY = 0x2347,
        /// <summary>
        /// The ids read like decimals but are hex. ZP_PLAYER_HELP_ME 0x2349 and ZSP_PLAYER_HELP_ME
        /// 0x2350 are 7 apart, and 0x234a to 0x234f are unused.
        /// </summary>
        ZP_PLAYER_HELP_ME = 0x2349,
        ZSP_PLAYER_HELP_ME = 0x2350,
        ZSP_PLAYER_BATTLE_HELP_ME = 0x2351,
        ZSP_ENTER_DUNGEON_EVENT = 0x2352,
        ZSP_EXIT_DUNGEON_EVENT = 0x2353,
        ZP_ENTER_DUNGEON = 0x2354,
        ZSP_ENTER_DUNGEON = 0x2355,
        ZP_EXIT_DUNGEON = 0x2356,
        ZSP_EXIT_DUNGEON = 0x2357,
        ZP_FIELD_INFO = 0x2358,
        ZSP_FIELD_INFO = 0x2359,
        ZSP_BOSS_GAUGE = 0x2360,
        ZSP_DUNGEON_APPEAR = 0x2361,
        ZSP_DUNGEON_DISAPPEAR = 0x2362,
        ZP_DUEL_REQUEST = 0x2400,
        ZSP_DUEL_REQUEST = 0x2401,
        ZSP_DUEL_START = 0x2402,
        ZP_DUEL_READY = 0x2403,
        ZSP_DUEL_READY = 0x2404,
        ZSP_DUEL_EVENT_START = 0x2405,
        ZSP_PLAYER_TURN = 0x2406,
        ZSP_MONSTER_TURN = 0x2407,
        ZSP_DUEL_END = 0x2408,
        ZP_DUEL_LEAVE = 0x2409,
        /// <summary>
        /// ZSP_DUEL_LEAVE is 0x2410, seven above ZP_DUEL_LEAVE 0x2409, for the same hex-digit
        /// reason.
        /// </summary>
        ZSP_DUEL_LEAVE = 0x2410,
        ZSP_DUEL_EVENT_READY = 0x2411,
        ZSP_CREATE_ITEM = 0x2412,
        ZSP_BATTLE_PLAYER_ENTER = 0x2413,
        ZP_BATTLE_READY = 0x2414,
        ZSP_DROP_GOLD = 0x2415,
        ZSP_DROP_ITEMS = 0x2416,
        ZSP_FIELD_EVENT_TIME = 0x2417,
        ZSP_CREATE_ITEM_MAIL = 0x2418,
        ZSP_UPDATE_ITEM = 0x2419,
        ZSP_DROP_BAG_ITEMS = 0x2420,
        ZSP_CREATE_BAG_ITEM = 0x2421,
        ZSP_BATTLE_HOST_MIGRATE = 0x2422,
        ZSP_DROP_ELITE_POINT = 0x2423,
        ZP_REVIVE = 0x2430,
        ZSP_REVIVE = 0x2431,
        ZP_REVIVE_ALL = 0x2432,
        ZSP_REVIVE_ALL = 0x2433,
        ZSP_REVIVE_EVENT = 0x2434,
        ZSP_REVIVE_ALL_EVENT = 0x2435,
        ZSP_WIPEOUT = 0x2436,
        ZSP_PLAYER_EFFECTS = 0x2440,
        ZSP_PLAYER_ADD_EFFECT = 0x2441,
        ZSP_PLAYER_REMOVE_EFFECT = 0x2442,
        ZSP_PLAYER_TURN_END = 0x2443,
        ZSP_MONSTER_TURN_END = 0x2444,
        ZP_PLAYER_OPTION = 0x2445,
        ZSP_BATTLE_SPEED = 0x2446,
        ZSP_MONSTER_ACTION_END = 0x2447,
        ZP_CAST_SKILL = 0x2460,
        ZSP_CAST_SKILL = 0x2461,
        ZP_CAST_TEAM_SKILL = 0x2462,
        ZSP_CAST_TEAM_SKILL = 0x2463,
        ZP_BASIC_ATTACK = 0x2464,
        ZSP_BASIC_ATTACK = 0x2465,
        ZP_ATTACK_END = 0x2466,
        ZSP_ATTACK_END = 0x2467,
        /// <summary>
        /// Although the reply is declared first, its value 0x2469 is still one above the request
        /// 0x2468; declaration order has no effect on the values.
        /// </summary>
        ZSP_MONSTER_PATHFIND = 0x2469,
        ZP_MONSTER_PATHFIND = 0x2468,
        ZSP_QUEST_UPDATE = 0x2470,
        ZSP_QUEST_UNLOCK = 0x2471,
        ZP_QUEST_NPC_HELLO = 0x2472,
        ZSP_QUEST_NPC_HELLO = 0x2473,
        ZP_ENTER_SERVICE = 0x2500,
        ZSP_ENTER_SERVICE = 0x2501,
        ZP_LEAVE_SERVICE = 0x2502,
        ZSP_LEAVE_SERVICE = 0x2503,
        ZP_PARTY_LIST = 0x2510,
        ZSP_PARTY_LIST = 0x2511,
        ZP_CREATE_PARTY = 0x2512,
        ZSP_CREATE_PARTY = 0x2513,
        ZP_JOIN_PARTY = 0x2514,
        ZSP_JOIN_PARTY = 0x2515,
        ZP_LEAVE_PARTY = 0x2516,
        ZSP_LEAVE_PARTY = 0x2517,
        ZP_INVITE_PARTY = 0x2518,
        ZSP_INVITE_PARTY = 0x2519,
        ZP_MEMBER_UPDATE_PARTY = 0x2520,
        ZSP_MEMBER_UPDATE_PARTY = 0x2521,
        ZP_DUNGEON_ENTER_PARTY = 0x2522,
        ZSP_DUNGEON_ENTER_PARTY = 0x2523,
        ZP_DUNGEON_END_PARTY = 0x2524,
        ZSP_DUNGEON_END_PARTY = 0x2525,
        ZP_PARTY_INFO = 0x2526,
        ZSP_PARTY_INFO = 0x2527,
        ZP_UPDATE_PARTY = 0x2528,
        ZSP_UPDATE_PARTY = 0x2529,
        ZP_PARTY_REG_MATCHING = 0x2530,
        ZSP_PARTY_REG_MATCHING = 0x2531,
        ZP_PARTY_UNREG_MATCHING = 0x2532,
        ZSP_PARTY_UNREG_MATCHING = 0x2533,
        ZSP_PARTY_MATCHING = 0x2534,
        ZP_PARTY_HELP = 0x2535,
        ZSP_PARTY_INVITE_ACCEPT = 0x2536,
        ZSP_PARTY_INVITE_CANCEL = 0x2537,
        ZSP_PARTY_INVITE_REFUSE = 0x2538,
        ZSP_PARTY_EVENT_JOIN = 0x2550,
        ZSP_PARTY_EVENT_LEAVE = 0x2551,
        ZSP_PARTY_EVENT_DISBAND = 0x2552,
        ZSP_PARTY_EVENT_INVITED = 0x2553,
        ZSP_PARTY_EVENT_MEMBER_UPDATE = 0x2555,
        ZSP_PARTY_EVENT_DUNGEON_ENTER = 0x2556,
        ZSP_PARTY_EVENT_UPDATE = 0x2557,
        ZSP_PARTY_EVENT_CHANGE_LEADER = 0x2558,
        ZSP_PARTY_EVENT_AUTO_DUNGEON_ENTER = 0x2561,
        ZSP_PARTY_BOARD_EVENT_CREATED = 0x2580,
        ZSP_PARTY_BOARD_EVENT_DISBAND = 0x2581,
        ZSP_PARTY_BOARD_EVENT_UPDATE = 0x2582
    }

    /// <summary>
    /// Each member is one bit from 0x1000 to 0x8000, which leaves the low twelve bits clear. The
    /// enum has no [Flags] attribute, so a combination such as RELIABLE | RELIABLE_ORDERED (0x6000)
    /// prints as the number 24576 rather than as names.
    /// </summary>
    public enum PacketReliability
    {
        UNRELIABLE_SEQUENCED = 0x8000,
        RELIABLE = 0x4000,
        RELIABLE_ORDERED = 0x2000,
        RELIABLE_SEQUENCED = 0x1000
    }
}
