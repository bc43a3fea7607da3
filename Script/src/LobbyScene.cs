/*
 * Runs the lobby scene. On load it asks the server for lobby-entry data, spawns the player and the
 * lobby NPCs, and starts the camera and control. It then waits for free-field and event data and
 * plays a chain of pop-ups and tutorials before joining the channel service. InitSceneProcess
 * drives first entry and InstantReloginSeq repeats a shorter version on relogin; both wait on
 * flags that server callbacks set, checking them once per frame. Static helpers move the player to
 * dungeons or help battles: SendDungeonEnter sends the entry request and stores the reply's map
 * data and field keys, and GoToDungeon then loads the scenes. Static state such as the NPC
 * dictionary, the spawn areas, the first-lobby flag and the previous-field tag outlives the
 * instance, and is cleared in OnDestroy or at the end of setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fastJSON;
using System;
using UnityEngine.SceneManagement;

public class LobbyScene : Scene
{
	/// <summary>
	/// Root "Lobby" object, assigned at the start of InitSceneProcess. PlayerSpawn looks for
	/// spawn_dummy under it, so it must be set before PlayerSpawn runs.
	/// </summary>
	public static GameObject _lobyySceneRoot;
	/// <summary>
	/// Lobby NPCs keyed by their spawn area id, filled by CreateLobbyNPCs and cleared in OnDestroy.
	/// Dictionary.Add throws on a repeated key, so each spawn area id must be unique and the
	/// dictionary must be empty before a new lobby load.
	/// </summary>
	public static Dictionary<string, CNPC> LobbyNPCList = new Dictionary<string, CNPC>();
	/// <summary>
	/// Spawn areas in the order GetComponentsInChildren returned them, added alongside each NPC and
	/// cleared in OnDestroy.
	/// </summary>
	public static List<NPCSpawnArea> LobbyMovePoint = new List<NPCSpawnArea>();

	/// <summary>
	/// Set in Awake and reset to null in OnDestroy, so it is non-null only while a lobby object
	/// exists.
	/// </summary>
	public static LobbyScene Instance = null;
	/// <summary>
	/// Static, so it survives scene reloads. It stays true until the first complete PopUpSequnce,
	/// which gates the nickname tutorial, IAP setup, the notice web view and OneSignal default tags
	/// so they run once per session.
	/// </summary>
	public static bool m_isFirstLobby = true;
	/// <summary>
	/// Holds "OpenField" when the player returns from an open field. That value keeps the fade
	/// stopped, opens the open-field pop-up and skips the lobby tutorials; InitSceneProcess resets
	/// it to empty at its end.
	/// </summary>
	public static string m_PrevField = string.Empty;

	/// <summary>
	/// Created in InitSceneProcess once event data has arrived. PopUpSequnce searches it for the
	/// guide system, so the pop-up sequence needs it to be assigned first.
	/// </summary>
	private LobbyUIPanel m_lobbyUIPanel = null;

	void Awake()
	{
		Instance = this;		
	}

	/// <summary>
	/// Clears open-field bag, charge selection and quest progress left from the previous scene, and
	/// stops auto-questing. It does this before dispatching "Lobby_awake", so listeners see the
	/// cleared state.
	/// </summary>
	public override void SceneStart(Action onInitEnd)
	{
		PopNewMeetHero.Clear();

		AudioLive.PlayBgMusic("bgm_Main", 1, 1);
        Resources.UnloadUnusedAssets();
        base.Initialize(onInitEnd);
        MonoSingleton<AutoMoveManager>.instance.init();

        PlayerOpenFieldInventory.Clear();

        PopOpenFieldCharge.recvOpenFieldInfo = null;
        PopOpenFieldCharge.selectBag = null;

        QuestManager.m_curQuestInfo = null;
        QuestManager.m_progressQuestInfo = null;
        QuestManager.m_progressQuestInfoFromG = null;
        MonoSingleton<QuestManager>.instance.StopAutoQuest();

        EventManager.dispatchEvent("Lobby_awake", null);
    }

    /// <summary>
    /// Refreshes shaders on the scene's "Lobby" object, then hands onInitEnd to the setup
    /// coroutine. That coroutine calls it only after the lobby UI panel exists.
    /// </summary>
    protected override void InitScene( Action onInitEnd)
    {
        AssetBundleManager.RefreshShader(GameObject.Find("Lobby"));
        StartCoroutine(InitSceneProcess(onInitEnd));
    }

    /// <summary>
    /// Snaps other players to the ground and applies the lobby option for showing nicknames.
    /// </summary>
    void Start()
    {
        MonoSingleton<OtherPlayerManager>.instance.SetGroundYAll();
        HasParent<CActor, Label_Nickname>.Show(PopGameOptionLobby.showNickName);
    }

    /// <summary>
    /// Saves the player's lobby place with false, stops auto-movement and empties the static NPC
    /// collections. Without the clearing, the next CreateLobbyNPCs would hit duplicate keys.
    /// </summary>
    private void OnDestroy ()
    {
        UI_Utill.SaveLobbyPlayerPlace(false);

        AutoMoveManager.StopAll();
        LobbyNPCList.Clear();
        LobbyMovePoint.Clear();
        Instance = null;
    }

    // Update is called once per frame
    void Update ()
    {
    }

    /// <summary>
    /// Convenience overload that enters the quest's map.
    /// </summary>
    public static void GoToDungeon(QuestInfo qInfo, bool isRetry = false)
    {
        GoToDungeon(qInfo.MapId, isRetry);
    }

    /// <summary>
    /// Returns at once when an enter-field packet is already outstanding, which keeps a second tap
    /// from sending a second request. The scene load runs only from the success callback.
    /// </summary>
    public static void GoToDungeon(string mapID, bool isRetry = false)
    {
        if (WebSocket.IsSendedPacket(Dalsanex.Net.Client.PacketIds.ZP_ENTER_FIELD_SERVICE))
        {
            A2X.LogError("(WebSocket.IsSendedPacket(Dalsanex.Net.Client.PacketIds.ZP_ENTER_FIELD_SERVICE) == true");
            return;
        }

        // SendDungeonEnter returns before calling this on a non-zero rcode, so this block runs
        // only after a successful reply. The map's SceneName is loaded and its BattleSceneName is
        // added on top.
        SendDungeonEnter(mapID, isRetry, delegate (int rcode, JsonData data) {

            MapInfo mapInfo = GameData_EX<MapData, MapInfo>.GetData(mapID);

            DungeonScene.ms_MapInfo = mapInfo;
            LoadingScene.ms_MapInfo = mapInfo;

            string sceneName = mapInfo.SceneName;
            string battleSceneName = mapInfo.BattleSceneName;

            // Stores the current lobby position, so PlayerSpawn can place the player there again
            // on return.
            UI_Utill.SaveLobbyPlayerPlace();

            AutoFade.LoadLevelWithLoadingScene(sceneName, 0f, 1f, 0f, Color.black, null);

            // The battle scene and the two loading interfaces are queued right after the load
            // request, inside the same callback.
            LoadingScene.AddAdditiveScene(battleSceneName);
            LoadingScene.AddLoadingInterface(DungeonDataPreLoading.Create());
            LoadingScene.AddLoadingInterface(MonoSingleton<OtherPlayerManager>.instance);

            // Marks the coming scene as a normal dungeon, not an instance dungeon, and takes input
            // away from the lobby player.
            DungeonSceneAttacher.DungeonSceneScriptType = DungeonSceneAttacher.Type.DungeonScene;
            DungeonScene.IsInstanceDungeon = false;
            PlayerControlManager.EndControl();
            A2X.Log(sceneName + "로 입장합니다");
        });
    }

    /// <summary>
    /// Shows the wait indicator and sends the current party with the map id. On error it shows the
    /// server's error box and skips onRecv. On success it records the reply before calling onRecv,
    /// so the callback can rely on the stored map data and field keys.
    /// </summary>
    public static void SendDungeonEnter(string mapID, bool isRetry = false, Action<int, JsonData> onRecv = null)
    {
        if (WebSocket.IsSendedPacket(Dalsanex.Net.Client.PacketIds.ZP_ENTER_FIELD_SERVICE))
        {
            A2X.LogError("(WebSocket.IsSendedPacket(Dalsanex.Net.Client.PacketIds.ZP_ENTER_FIELD_SERVICE) == true");
            return;
        }

        WaitPrgs.show(true);

        A2X.Log("REQ_Dungeon_Enter");
        ClientNet.webSocket.REQ_Dungeon_Enter(PlayerPartyManager.CurParty, mapID, (rcode, data) => {
            WaitPrgs.hide();
            if (rcode != 0)
            {
                ClientNet.popErrorMsgBox(rcode);
                return;
            }

            // Keeps the whole reply as the map data for the dungeon, with the retry flag added as
            // client-side info.
            RandomTile.ms_MapDataJson = data;
            RandomTile.AddClientInfoToMapInfo("is_retry", isRetry);

            MonoSingleton<OtherPlayerManager>.instance.ClearOtherUsers_LobbyToDungeon();

            // Switches the lobby client to the battle service. server_key and field_id are kept on
            // the socket for the later field connection.
            WebSocket.lobbyClient.EnterService(Dalsanex.Net.Constants.ServiceTypes.SERVICE_TYPE_BATTLE);

            ClientNet.webSocket.EnterFieldServerKey = data.GetString("server_key");
            ClientNet.webSocket.EnterFieldId = data.GetInt("field_id");
            // Sets the party group from the current party before leaving the lobby.
            PlayerHeros.ChangePartyGroup(PlayerPartyManager.CurParty);

            if (onRecv != null)
                onRecv(rcode, data);
        });
    }

    /// <summary>
    /// Same flow as GoToDungeon, but map info always comes from "W1_1" and the scene and battle
    /// scene names are fixed strings instead of the map's own.
    /// </summary>
    public static void TestGoToPvpDungeon()
    {
        if (WebSocket.IsSendedPacket(Dalsanex.Net.Client.PacketIds.ZP_ENTER_FIELD_SERVICE))
        {
            A2X.LogError("(WebSocket.IsSendedPacket(Dalsanex.Net.Client.PacketIds.ZP_ENTER_FIELD_SERVICE) == true");
            return;
        }

        TestPvpEnter("W1_1", false, delegate (int rcode, JsonData data) {
            MapInfo mapInfo = GameData_EX<MapData, MapInfo>.GetData("W1_1");

            DungeonScene.ms_MapInfo = mapInfo;
            LoadingScene.ms_MapInfo = mapInfo;

            string sceneName = "Dungeon_Pvp_Battle_01";
            string battleSceneName = "Dungeon_Temple_Battle_01";

            UI_Utill.SaveLobbyPlayerPlace();

            AutoFade.LoadLevelWithLoadingScene(sceneName, 0f, 1f, 0f, Color.black, null);

            LoadingScene.AddAdditiveScene(battleSceneName);
            LoadingScene.AddLoadingInterface(DungeonDataPreLoading.Create());
            LoadingScene.AddLoadingInterface(MonoSingleton<OtherPlayerManager>.instance);

            DungeonSceneAttacher.DungeonSceneScriptType = DungeonSceneAttacher.Type.DungeonScene;
            DungeonScene.IsInstanceDungeon = false;
            PlayerControlManager.EndControl();
            A2X.Log(sceneName + "로 입장합니다");
        });
    }

    /// <summary>
    /// Same request flow as SendDungeonEnter, except the retry flag is not written into the map
    /// data.
    /// </summary>
    public static void TestPvpEnter(string mapID, bool isRetry = false, Action<int, JsonData> onRecv = null)
    {
        if (WebSocket.IsSendedPacket(Dalsanex.Net.Client.PacketIds.ZP_ENTER_FIELD_SERVICE))
        {
            A2X.LogError("(WebSocket.IsSendedPacket(Dalsanex.Net.Client.PacketIds.ZP_ENTER_FIELD_SERVICE) == true");
            return;
        }

        WaitPrgs.show(true);

        A2X.Log("REQ_Dungeon_Enter");
        ClientNet.webSocket.REQ_Dungeon_Enter(PlayerPartyManager.CurParty, mapID, (rcode, data) => {
            WaitPrgs.hide();

            if (rcode != 0)
            {
                ClientNet.popErrorMsgBox(rcode);
                return;
            }

            RandomTile.ms_MapDataJson = data;
            MonoSingleton<OtherPlayerManager>.instance.ClearOtherUsers_LobbyToDungeon();

            WebSocket.lobbyClient.EnterService(Dalsanex.Net.Constants.ServiceTypes.SERVICE_TYPE_BATTLE);

            ClientNet.webSocket.EnterFieldServerKey = data.GetString("server_key");
            ClientNet.webSocket.EnterFieldId = data.GetInt("field_id");
            PlayerHeros.ChangePartyGroup(PlayerPartyManager.CurParty);

            if (onRecv != null)
                onRecv(rcode, data);
        });
    }

    /// <summary>
    /// Sends no request of its own: data is an existing reply that must hold "map_id". The active
    /// scene's name is saved for the help battle, and the additive battle scene is added only when
    /// the map names one.
    /// </summary>
    public static void GoToBattleHelp(JsonData data, BattleHelpRequest helpRequest)
    {
        PlayerHeros.ChangePartyGroup(PlayerPartyManager.CurParty);

        HelpBattleScene.ms_MapDataJson = data;
        // Recorded before the load starts, while the active scene is still the lobby.
        HelpBattleScene.ms_PrevSceneName = SceneManager.GetActiveScene().name;
        HelpBattleScene.ms_HelpRequest = helpRequest;

        MonoSingleton<OtherPlayerManager>.instance.ClearOtherUsers_LobbyToDungeon();

        UI_Utill.SaveLobbyPlayerPlace();

        string mapId = data.GetString("map_id");
        MapInfo map = GameData_EX<MapData, MapInfo>.GetData(mapId);

        AutoFade.LoadLevelWithLoadingScene("HelpBattleScene", 0f, 1f, 0f, Color.black, null);

        LoadingScene.ms_MapInfo = map;
        if (!string.IsNullOrEmpty(map.BattleSceneName))
            LoadingScene.AddAdditiveScene(map.BattleSceneName);

        WebSocket.lobbyClient.EnterService(Dalsanex.Net.Constants.ServiceTypes.SERVICE_TYPE_BATTLE);

        PlayerControlManager.EndControl();
    }

    /// <summary>
    /// Reconnects only when the socket is down or lobby entry has not completed. If both already
    /// hold, it does nothing.
    /// </summary>
    void InitLobbyConnection()
    {
        if (!(ClientNet.webSocket.IsConnectSocket && ClientNet.webSocket.LobbyIsCompleteEntry))
        {
            ClientNet.webSocket.LobbyConnect();
        }
    }

    /// <summary>
    /// Reruns lobby setup without reloading the scene.
    /// </summary>
    public void Relogin()
    {
        StartCoroutine(InstantReloginSeq());
    }

    /// <summary>
    /// Lighter version of InitSceneProcess for relogin. It reuses the existing NPCs, re-requests
    /// lobby entry, respawns the player and waits for the same data, then resumes any pending quest
    /// or open-field bag.
    /// </summary>
    private IEnumerator InstantReloginSeq()
    {
        WaitPrgs.show();

        // Clearing removes every actor nickname label, so the NPCs' labels are rebuilt here from
        // the spawn areas. Ids missing from LobbyNPCList are skipped.
        HasParent<CActor, Label_Nickname>.Clear();
        Transform NpcDummy = GameObject.Find("NPC_Dummy").transform;
        NPCSpawnArea[] components = NpcDummy.GetComponentsInChildren<NPCSpawnArea>();
	    foreach (NPCSpawnArea spawn in components)
	    {
            CNPC npc = GetNpc(spawn.m_Id);
            if (npc != null)
			    Label_Nickname.Create(npc, true);
	    }

        bool isLobbyEnterRecv = false;
        // On a non-zero rcode only the flag is set, leaving account data as it was, so the wait
        // below still ends.
        ClientNet.webServer.REQ_LobbyEnter((rcode, data) => {
            if (rcode != 0)
            {
                isLobbyEnterRecv = true;
                return;
            }

            if (data.ContainsKey("account"))
                PlayerHeros.Account.SetData(data.GetObject("account"));

            bool ism = false;
            bool iar = false;
            if (data.ContainsKey("is_new_mail"))
                ism = data.GetBool("is_new_mail");
            if (data.ContainsKey("is_achievement_reward"))
                iar = data.GetBool("is_achievement_reward");
            // Red dots are recomputed only when the mail or achievement flag actually changed.
            // Missing keys count as false.
            if (PlayerHeros.is_achievement_reward != iar || PlayerHeros.is_new_mail != ism)
            {
                PlayerHeros.is_achievement_reward = iar;
                PlayerHeros.is_new_mail = ism;
                RedDotMgr.UpdateAllList();
            }

            isLobbyEnterRecv = true;
        });
        
        PlayerSpawn();
        
        PlayerControlManager.SetMainCameraEnable(true);
        PlayerControlManager.onTarget = PlayerHeros.Player;
        PlayerControlManager.StartControl();
        // Control is started so the target is bound, then paused until event data arrives, and
        // resumed after the wait.
        PlayerControlManager.Pause();

        SceneSetting sceneSetting = GetComponent<SceneSetting>();        
        PlayerControlManager.StartCameraView(sceneSetting);
        
        // The lobby socket is reconnected only when IsLoadSceneDirect is false.
        if (false == IsLoadSceneDirect)
            InitLobbyConnection();
        
        QuestManager.EventQuestPreload(null);
        yield return null;
        
        bool isRecvFF = false;
        FreeFieldinfoMgr.Load(() => {
            isRecvFF = true;
        });
        yield return null;        
		
        bool isRecvEv = false;
        MonoSingleton<GameEventManager>.instance.ReqData(() => {
            isRecvEv = true;
        });

        // Only the event-data flag is awaited here. The lobby-enter and free-field flags are
        // checked further down.
        while (!isRecvEv)
            yield return null;

        PlayerControlManager.Resume();
        MonoSingleton<OtherPlayerManager>.instance.Initilize();
        AudioLive.UnloadClip("bgm_Login");

        // Same wait as on first entry: the rest of the reload needs the account data and the
        // free-field info; a failed lobby-enter reply also sets its flag.
        while (true)
        {
            if (false == isLobbyEnterRecv || false == isRecvFF)
            {
                yield return null;
                continue;
            }
            break;
        }
        HasParent<CActor, Label_Nickname>.Show(PopGameOptionLobby.showNickName);

        if (LobbyUIPanel.instance != null)
        {
            LobbyUIPanel.SetVisible(true);
            LobbyUIPanel.instance.SetNpcProduce();
        }

        // A pending quest takes priority. The open-field bag is handled only when no quest id is
        // left.
        if (!string.IsNullOrEmpty(PlayerHeros.PrevUncompleteQuest_ID))
            PrevUncompleteQuestProcess();
        else if (PlayerHeros.Account.inven_bag.is_status == true)
            PrevUncompleteOpenFieldProcess();

        EventManager.dispatchEvent("LobbyScene reload", null);
        yield return null;
        WaitPrgs.hide();
    }

    /// <summary>
    /// Ordering matters here: the player must be spawned and control bound before the camera view
    /// starts, and the UI panel must exist before onInitEnd and PopUpSequnce, which reads
    /// m_lobbyUIPanel.
    /// </summary>
    private IEnumerator InitSceneProcess(Action onInitEnd)
    {
        _lobyySceneRoot = GameObject.Find("Lobby");

        // Keeps the fade from finishing while returning from an open field or a party game. The
        // matching callbacks below set it back to false.
        if (m_PrevField == "OpenField" || PartyGameManager.IsPartyGame == true)
            AutoFade.fadeingStop = true;

        bool isLobbyEnterRecv = false;
        ClientNet.webServer.REQ_LobbyEnter((rcode, data) => {
            if (rcode != 0)
            {
                isLobbyEnterRecv = true;
                return;
            }

            if (data.ContainsKey("account"))
                PlayerHeros.Account.SetData(data.GetObject("account"));

            bool ism = false;
            bool iar = false;
            if (data.ContainsKey("is_new_mail"))
                ism = data.GetBool("is_new_mail");
            if (data.ContainsKey("is_achievement_reward"))
                iar = data.GetBool("is_achievement_reward");
            if (PlayerHeros.is_achievement_reward != iar || PlayerHeros.is_new_mail != ism)
            {
                PlayerHeros.is_achievement_reward = iar;
                PlayerHeros.is_new_mail = ism;
                RedDotMgr.UpdateAllList();
            }

            isLobbyEnterRecv = true;
        });
        
        PlayerSpawn();
        
        PlayerControlManager.onTarget = PlayerHeros.Player;
        PlayerControlManager.StartControl();
        PlayerControlManager.Pause();
        
        ChatManager.Initialize();                

        QuestManager.EventQuestPreload(null);
        yield return null;        
        
        bool isRecvFF = false;
        FreeFieldinfoMgr.Load(() => {
            isRecvFF = true;
        });
        yield return null;
        
        bool isRecvEv = false;
        MonoSingleton<GameEventManager>.instance.ReqData(() => {
            isRecvEv = true;
        });

        while (!isRecvEv)
            yield return null;

        // The panel is created only after event data has arrived, and shaders are refreshed on its
        // objects.
        m_lobbyUIPanel = A2X_UI_Base.AddUI<LobbyUIPanel>("Prefabs/In_Asset/UI/lobby/LobbyUIPanel");
		AssetBundleManager.RefreshShader(m_lobbyUIPanel.gameObject);

        // onInitEnd runs one frame after the panel is added.
        yield return null;
        if (onInitEnd != null)
            onInitEnd();
        
        SceneSetting sceneSetting = GetComponent<SceneSetting>();
        PlayerControlManager.StartCameraView(sceneSetting);

        // From an open field the open-field pop-up reopens over the panel. From a party game the
        // lobby UI and main camera are hidden and the party room is restored. Each case releases
        // the fade in its own callback.
        if (m_PrevField == "OpenField")
        {
            yield return null;
            PopOpenField.Pop(m_lobbyUIPanel, false, () => {
                AutoFade.fadeingStop = false;
            });
        }
        else if (PartyGameManager.IsPartyGame == true)
        {
            HasParent<CActor, Label_Nickname>.Show(PopGameOptionLobby.showNickName);
            LobbyUIPanel.SetVisible(false);
            PlayerControlManager.SetMainCameraEnable(false);
            
            PartyRoomScene.ExistCheckAndAction(() => {
                MonoSingleton<PartyGameManager>.instance.ReturnPartyRoom();
                AutoFade.fadeingStop = false;
            });
        }

        GameObject LobbyNPCs = new GameObject("LobbyNPCs");
        // CreateLobbyNPCs has no yield in its loop, so StartCoroutine runs it to the end right
        // here. The NPCs already exist when GetNpc is used further down.
        StartCoroutine(CreateLobbyNPCs(LobbyNPCs));
        
        PlayerControlManager.Resume();
        MonoSingleton<OtherPlayerManager>.instance.Initilize();
        A2X.Log("@@@@@@@@@@@@@@@@@@@@@@@@@ Lobby");        
        AudioLive.UnloadClip("bgm_Login");

        // Waits until both the lobby-enter reply and the free-field info have arrived; a non-zero
        // rcode from REQ_LobbyEnter also sets its flag, so the setup can still finish.
        while (true)
        {
                if (false == isLobbyEnterRecv || false == isRecvFF)
                {
                    yield return null;
                    continue;
                }
                break;
        }
        // Shown after both replies are in, and hidden only once the socket is connected and any
        // fade has ended.
        WaitPrgs.show();
        
        // Requests achievement data, then updates the panel's red dots when it arrives.
        AchievementManager.ReqData(true, () => {
            RedDotMgr.UpdateRedDot(m_lobbyUIPanel);
        });
        
        if (LobbyUIPanel.instance != null)
        {
            LobbyUIPanel.instance.SetNpcProduce();
        }

        // When TutorialManager.curType is 300, connecting is postponed until the pop-up sequence
        // is done and that type has changed. Otherwise it happens here, and the loop waits only
        // for the socket, not for lobby entry to complete.
        if( TutorialManager.curType != 300 && false == IsLoadSceneDirect )
        {
            InitLobbyConnection();
            while (!ClientNet.webSocket.IsConnectSocket)
                yield return null;
        }

        while (AutoFade.isFading)
            yield return null;

        WaitPrgs.hide();

        // Follow and follower lists and owned gear are requested without waiting for their
        // replies.
        FriendManager.RequestFollowList(1, false, null, true);
        FriendManager.RequestFollowerList(true, 1, null, true);

        PlayerInventory.GetOwnedArmorList();
        PlayerInventory.GetOwnedWeaponList();
        PlayerInventory.GetOwnedAccessoryList();
        // PopUpSequnce runs inline, so all of its pop-ups finish before "LobbyScene init before
        // connect" is dispatched.
        yield return StartCoroutine(PopUpSequnce());

        EventManager.dispatchEvent("LobbyScene init before connect", null);

        A2X.Log("TutorialManager " + TutorialManager.curType);
        if (TutorialManager.curType == 300 )
        {
            while (TutorialManager.curType == 300)
                yield return null;

            if (false == IsLoadSceneDirect)
            {
                InitLobbyConnection();
                while (!ClientNet.webSocket.IsConnectSocket)
                    yield return null;
            }
        }
        // With raycast grounding, the two strolling NPCs get colliders that start disabled.
        // Otherwise they also get gravity. GetNpc returns null for an id that was not spawned.
        if (CActor.useRaycastOnGround)
        {
            GetNpc("npc_susan").PrepareCollider();
            GetNpc("npc_lux").PrepareCollider();
            GetNpc("npc_susan").m_Collider.enabled = false;
            GetNpc("npc_lux").m_Collider.enabled = false;
        }
        else
        {
            GetNpc("npc_susan").PrepareGravity();
            GetNpc("npc_susan").PrepareCollider();
            GetNpc("npc_lux").PrepareGravity();
            GetNpc("npc_lux").PrepareCollider();
        }

        GetNpc("npc_susan").StartRandomStroll();
        GetNpc("npc_lux").StartRandomStroll();

        // Same resume order as on relogin: the quest first, then the open-field bag.
        if (!string.IsNullOrEmpty(PlayerHeros.PrevUncompleteQuest_ID))
            PrevUncompleteQuestProcess();
        else if (PlayerHeros.Account.inven_bag.is_status == true)
            PrevUncompleteOpenFieldProcess();

        // Joins the channel service only when not already in it, so a repeated entry sends no
        // second request.
        if (!WebSocket.IsEnteredService(Dalsanex.Net.Constants.ServiceTypes.SERVICE_TYPE_CHANNEL))
            ClientNet.webSocket.REQ_EnterService(Dalsanex.Net.Constants.ServiceTypes.SERVICE_TYPE_CHANNEL);

        EventManager.dispatchEvent("LobbyScene init", null);

        // Cleared so the next lobby entry is not treated as a return from the open field. The
        // unload frees assets released during setup.
        m_PrevField = string.Empty;
        Resources.UnloadUnusedAssets();
        yield return null;
    }

    /// <summary>
    /// Resumes a quest left unfinished. With status "Reward" it completes the quest on the server
    /// and shows the rewards. With "Progress" it offers to restart the quest, where OK enters its
    /// dungeon and Cancel resets it. Any other status leaves the stored id untouched.
    /// </summary>
    public void PrevUncompleteQuestProcess()
    {
        if (!string.IsNullOrEmpty(PlayerHeros.PrevUncompleteQuest_ID))
        {
            string quest_id = PlayerHeros.PrevUncompleteQuest_ID;
            string status = PlayerHeros.PrevUncompleteQuest_Status;
            if (status == "Reward")
            {
                // The id and status are cleared before the request, so a second call in the
                // meantime does not complete the quest twice.
                PlayerHeros.PrevUncompleteQuest_ID = string.Empty;
                PlayerHeros.PrevUncompleteQuest_Status = string.Empty;

                ClientNet.webServer.REQ_QuestComplete(quest_id, (rcode1, data1) => {
                    // On a failed completion nothing is shown, and the cleared id is not restored.
                    if (rcode1 != 0)
                        return;

                    // The quest record and rewards are read only after the player confirms the
                    // message box.
                    PopTitleMsgBox pop = PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_QuestRewardYet"), PopTitleMsgBox.MT_OK, (o) => {
                        JsonData json_quest = data1.GetObject("quest");
                        RecvQuestInfo recvQuestInfo = new RecvQuestInfo();
                        json_quest.FillObject(recvQuestInfo);
                        QuestManager.m_progressQuestInfo = recvQuestInfo;

                        List<object> items = new List<object>();
                        JsonData json_items = data1.GetObject("new_items");

                        // "new_items" is optional. When present, its "items" list is turned into
                        // inventory items for the reward list.
                        if (json_items != null)
                        {
                            JsonData json_item = json_items.GetObject("items");
                            List<InvenItem> itms = PlayerInventory.MakeItems(json_item);
                            for (int ii = 0; ii < itms.Count; ii++)
                                items.Add(itms[ii]);
                        }

                        QuestInfo qinfo = GameData_EX<QuestData, QuestInfo>.GetData(recvQuestInfo.quest_id);
                        List<RewardInfo> rewards = null;
                        // A success_count of 1 means this was the first clear, so FirstRewards is
                        // used. Any other count uses Rewards.
                        if (recvQuestInfo.success_count == 1)
                            rewards = qinfo.FirstRewards;
                        else
                            rewards = qinfo.Rewards;

                        // Only the first Gold entry is tracked, with its Count as the earned
                        // amount.
                        RewardInfo rInfo = rewards.Find((RewardInfo info) =>
                        {
                            return (info.Type == "Gold");
                        });

                        if (rInfo != null)
                        {
                            AnalyticsTJ.TrackEvent("GoldEarn", "Quest", null, rInfo.Count);
                        }

                        // The level before the reward is captured for the close handler. For
                        // example, at level 4 before and 5 after, PopRankUp(4, 5) is shown and the
                        // player's nickname label is refreshed.
                        int curlevel = AccountLevelExpData.GetLvFromExp(PlayerHeros.EXP);
                        List<object> dupItems = new List<object>();
                        PopItemGetList pp = PopItemGetList.pop(string.Empty, NGUIScene.guiRoot, false);
                        PopItemGetList.SetDataAndRecv(data1, items, dupItems);

                        // For a first reward, event clear rewards of type Gold or Crystal are
                        // added as ribbon-marked icons. Any other type is only logged.
                        bool isFirst = data1.GetBool("is_first_reward");
                        if (isFirst)
                        {
                            GameEventManager.QuestRewards info = GameEventManager.GetQuestClearReward(quest_id);
                            if (info != null)
                            {
                                for (int ii = 0; ii < info.Rewards.Count; ii++)
                                {
                                    if (info.Rewards[ii].Type == "Gold" || info.Rewards[ii].Type == "Crystal")
                                    {
                                        BaseIcon icon = PopItemGetList.MakeIcon(info.Rewards[ii].Type, info.Rewards[ii].Amount);
                                        BaseIcon.AddRibbone(icon.gameObject, "event");
                                        dupItems.Add(icon);
                                    }
                                    else
                                    {
                                        A2X.LogError(info.Rewards[ii].Type );
                                    }
                                }
                            }
                        }
                        // When the list reports zero entries, confirm is pressed at once so the
                        // pop-up closes itself.
                        pp.ShowStart(dupItems, (int nCount) => {
                            if (nCount == 0)
                                pp.OnClickConfirm();
                        });

                        // The listener removes itself on its first call, so it runs for one close
                        // only.
                        EventManager.addEventListener("PopItemGetList_Close", (ev) => {
                            EventManager.removeEventListener(ev);
                            PlayerHeros.Account.level = AccountLevelExpData.GetLvFromExp(PlayerHeros.EXP);
                            if (PlayerHeros.Account.level > curlevel)
                            {
                                PopRankUp.Pop(curlevel, PlayerHeros.Account.level);
                                var comp = HasParent<CActor, Label_Nickname>.Find(PlayerHeros.Player);
                                if (comp != null)
                                {
                                    comp.UpdateName();
                                }
                            }
                        });
                    });
                    pop.ShowCloseButn(false);
                    AnalyticsTJ.TrackEvent("QuestID", "Final", quest_id, 1);
                    AnalyticsTJ.TrackEvent("FirstUser", "Quest", quest_id, 1);
                });
            }
            else if(status == "Progress")
            {
                PopTitleMsgBox pop = PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_ProgressQuestConfirm"), PopTitleMsgBox.MT_OK_CANCEL, (o) => {
                    QuestInfo questInfo = GameData_EX<QuestData, QuestInfo>.GetData(quest_id);
                    // The stored id is cleared only after StartQuest succeeds. On failure the
                    // quest stays pending for the next lobby entry.
                    QuestManager.StartQuest(questInfo, delegate (int rcode, JsonData data)
                    {
                        if (rcode != 0)
                            return;

                        GoToDungeon(questInfo);
                        PlayerHeros.PrevUncompleteQuest_ID = string.Empty;
                        PlayerHeros.PrevUncompleteQuest_Status = string.Empty;
                    });
                }
                , (o) => {
                    // Cancelling drops the pending quest locally and asks the server to reset it.
                    PlayerHeros.PrevUncompleteQuest_ID = string.Empty;
                    PlayerHeros.PrevUncompleteQuest_Status = string.Empty;
                    ClientNet.webServer.REQ_QuestReset();
                }
                );
                pop.ShowCloseButn(false);
            }
        }
    }

    /// <summary>
    /// Handles a bag left from an unfinished open-field run. If is_confirm is false, the bag's
    /// contents are collected at once. If true, a dialog asks whether to resume: OK restores the
    /// bag and re-enters the field, Cancel collects.
    /// </summary>
    public void PrevUncompleteOpenFieldProcess()
    {
        Action onRecvReward = () => {
            // Shared collect path. On success the bag is marked done, and a result pop-up appears
            // only if something came back.
            ClientNet.webServer.REQ_FreeFieldInvenRecv((rcode, data) => {
                if (rcode != 0)
                    return;

                PlayerHeros.Account.inven_bag.is_status = false;
                JsonData item_data = data.GetObject("inven_items");
                JsonData mail_data = data.GetObject("mail_items");

                // Shows the pop-up when there are inventory or mail items or non-zero gold or
                // elite points. Gold and elite points are passed to the pop-up and then zeroed on
                // the account.
                if (item_data != null && item_data.Count != 0 ||
                    mail_data != null && mail_data.Count != 0 ||
                    PlayerHeros.Account.inven_bag.gold != 0 ||
                    PlayerHeros.Account.inven_bag.elite_point != 0)
                {
                    string msg = LM.Tr("KEY_OpenFieldInvenRecvMsg");
                    PopItemGetListNpc pp = PopItemGetListNpc.pop(msg, gameObject);
                    pp.SetDataAndRecv(data);
                    pp.SetGold(PlayerHeros.Account.inven_bag.gold);
                    pp.SetElitePoint(PlayerHeros.Account.inven_bag.elite_point);
                    pp.SetBagInfo(string.Empty);
                    PlayerHeros.Account.inven_bag.gold = 0;
                    PlayerHeros.Account.inven_bag.elite_point = 0;
                }
            });
        };

        if (PlayerHeros.Account.inven_bag.is_status == true)
        {
            if (PlayerHeros.Account.inven_bag.is_confirm == false)
            {
                onRecvReward();
            }
            else
            {
                PopTitleMsgBox pop = PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_ProgressopenFieldConfirm"), PopTitleMsgBox.MT_OK_CANCEL, (o) => {
                    // The stored field's info is kept for the charge pop-up before the bag's item
                    // list is fetched.
                    PopOpenFieldCharge.recvOpenFieldInfo = FreeFieldinfoMgr.Get(PlayerHeros.Account.inven_bag.field_id);

                    ClientNet.webServer.REQ_FreeFieldInvenList((rcode, data) => {
                        if (rcode != 0)
                            return;

                        PlayerHeros.Account.inven_bag.is_status = false;
                        // The open-field inventory is rebuilt from the reply, with the account
                        // bag's gold and elite points carried over.
                        PlayerOpenFieldInventory.Clear();
                        PlayerOpenFieldInventory.AddItems(data);
                        PlayerOpenFieldInventory.Gold = PlayerHeros.Account.inven_bag.gold;
                        PlayerOpenFieldInventory.ElitePoint = PlayerHeros.Account.inven_bag.elite_point;

                        // Restarts the field run with the stored field and bag ids. On success the
                        // selected bag gets the account's slot count and the player enters the
                        // field's map.
                        ClientNet.webServer.REQ_FreeFieldStart(PlayerHeros.Account.inven_bag.field_id, PlayerHeros.Account.inven_bag.bag_id, (rcode1, data2) => {
                            if (rcode1 != 0)
                                return;

                            PopOpenFieldCharge.selectBag = GameData_EX<InvenBagData, InvenBagInfo>.GetData(PlayerHeros.Account.inven_bag.bag_id).Clone();
                            PopOpenFieldCharge.selectBag.SlotCount = PlayerHeros.Account.inven_bag.max_count;
                            UI_Utill.MakeDeleteItemList(data2, true);

                            FreeFieldInfo field = GameData_EX<FreeFieldData, FreeFieldInfo>.GetData(PlayerHeros.Account.inven_bag.field_id);
                            GoToDungeon(field.MapId, false);
                        });

                        // Cleared once they have been copied into the open-field inventory.
                        PlayerHeros.Account.inven_bag.gold = 0;
                        PlayerHeros.Account.inven_bag.elite_point = 0;
                    });
                },
                (o) => {
                    onRecvReward();
                });
                pop.ShowCloseButn(false);
            }
        }
    }

    public void PopUp() {
        StartCoroutine(PopUpSequnce());
    }

    /// <summary>
    /// Shows event banners. Without isForce they appear at most once per calendar day.
    /// </summary>
    public void PopEventSeq(bool isForce = false)
    {
        StartCoroutine(ePopEventSeq(isForce));
    }

    private IEnumerator ePopEventSeq( bool isForce = false)
    {
        // Compares the stored day of month with today's. For example, a date stored on the 3rd,
        // checked on the 4th, gives isPop true and stores the new date. Checked again on the 3rd,
        // it stops.
        if (!isForce)
        {
            bool isPop = false;
            string date = ExtendPlayerPrefs.GetStringUTF8("eventPopCheckDate", string.Empty);

            if (string.IsNullOrEmpty(date))
                isPop = true;
            else
            {
                DateTime datePop = new DateTime();
                datePop = DateTime.Parse(date);
                isPop = (datePop.Day != DateTime.Now.Day) ;                
            }
            if (isPop == false)
                yield break;

            ExtendPlayerPrefs.SetStringUTF8("eventPopCheckDate" , DateTime.Now.ToString());
        }
        
        List<GameBannerBase> lst = GameEventManager.GetLobbyBannerList();
        
        // An empty banner list triggers an event-data request and a wait. The loop below only runs
        // when lst holds entries.
        if( lst.Count == 0 )
        {
            bool isRecvEv = false;
            MonoSingleton<GameEventManager>.instance.ReqData(() => {
                isRecvEv = true;
            });

            while (!isRecvEv)
                yield return null;
        }
        if( lst.Count == 0)
            yield break;
        
        for (int i = 0; i < lst.Count; i++)
        {
            // Banners with is_display false are skipped.
            if (lst[i].parent.web.is_display == false)
                continue;

            string target = string.Empty;
            JsonData funcJsn = null;
            // fn is a JSON string. Its "target" decides whether a shop banner opens the shop with
            // the given category and product ids.
            if (!string.IsNullOrEmpty(lst[i].parent.web.fn))
            {
                funcJsn = JSON.Parse(lst[i].parent.web.fn);
                target = funcJsn.GetString("target");
            }
            
            // Only banners with a link are shown. Each one waits for its web view to close and a
            // 0.1 second pause, and also for the shop to close when OK opened it.
            if (!string.IsNullOrEmpty(lst[i].parent.link))
            {
                bool isPopShop = false;
                if (target == "Shop")
                {
                    string category_id = funcJsn.GetString("category_id");
                    string product_id = funcJsn.GetString("product_id");
                    PopWebViewMsgBox pop = PopWebViewMsgBox.Pop(lst[i].parent.name, lst[i].parent.link, PopWebViewMsgBox.MT_OK, () => {
                        isPopShop = true;
                        PopShop.Pop(null, null, category_id, product_id);
                    }, null);
                    pop._btnOk.GetComponentInChildren<UILabel>().text = LM.Tr("KEY_NowGo");
                }
                else
                {
                    PopWebView.Pop(lst[i].parent.link, lst[i].parent.name, NGUIScene.guiRoot.GetComponent<UIRoot>());
                }
                yield return TutorialManager.WaitEvent("PopWebView_OnDestroy");
                yield return TutorialManager.WaitSeconds(0.1f);
                if (isPopShop)
                    yield return TutorialManager.WaitEvent("PopShop destroy");
            }
        }
    }

    /// <summary>
    /// Same once-per-day check as the event banners, using its own stored date. On a new day, the
    /// attendance event pop-ups run and then the attendance pop-up.
    /// </summary>
    private IEnumerator ePopAttendanceSeq()
    {
        bool isPop = false;
        string date = ExtendPlayerPrefs.GetStringUTF8("AttendEventPopDate", string.Empty);

        if (string.IsNullOrEmpty(date))
            isPop = true;
        else
        {
            DateTime datePop = new DateTime();
            datePop = DateTime.Parse(date);
            isPop = (datePop.Day != DateTime.Now.Day);
        }

        if ( isPop )
        {
            ExtendPlayerPrefs.SetStringUTF8("AttendEventPopDate", DateTime.Now.ToString());

            yield return StartCoroutine(PopAttendanceEvent.SerialPop());
            yield return StartCoroutine(PopAttendance.Pop());
        }
    }

    /// <summary>
    /// Shows the notice web view after a tutorial, then the daily event banners.
    /// </summary>
    public IEnumerator OnTutorialEnd()
    {
        UIPanel panel = UI_Utill.GetTopDepthPanel(NGUIScene.guiRoot);
        PopWebView.Pop(GameSetting.WebSite + GameSetting.URLNotices, LM.Tr("KEY_Notice"), panel);
        yield return TutorialManager.WaitEvent("PopWebView_OnDestroy");
        yield return StartCoroutine(ePopEventSeq(false));
    }

    /// <summary>
    /// Plays the lobby pop-ups in order. First come the nickname tutorial and IAP setup on first
    /// entry, then attendance, notices and banners outside the main tutorial. Next come requests
    /// left in LobbyEnterSequence.meta by the previous scene, and last the guide system. meta is
    /// cleared at the end.
    /// </summary>
    IEnumerator PopUpSequnce()
    {
        if (m_isFirstLobby)
        {
            // A nickname equal to the USN is treated as not yet chosen, so the nickname tutorial
            // runs and is awaited.
            if (!TutorialManager.isMainTutorialInprogress() && PlayerHeros.Player.Status.NAME == PlayerHeros.Player.Status.USN)
            {
                TutorialManager.TutorialStart("exceptionNickName", true);
                yield return TutorialManager.WaitEvent("tutorial_complete_exceptionNickName");
            }

            PlatformServiceInst.InitIAP_Instance();
        }

        if (!TutorialManager.isMainTutorialInprogress())
        {
            yield return StartCoroutine(ePopAttendanceSeq());

            if (m_isFirstLobby)
            {
                UIPanel panel = UI_Utill.GetTopDepthPanel(NGUIScene.guiRoot);
                PopWebView.Pop(GameSetting.WebSite + GameSetting.URLNotices, LM.Tr("KEY_Notice"), panel);
                yield return TutorialManager.WaitEvent("PopWebView_OnDestroy");
            }

            yield return StartCoroutine(ePopEventSeq(false));
        }
        
        // Set for returns from both an open field and a party game, so both skip the tutorial
        // branches below.
        bool fromOpenField = false;
        if ( m_PrevField == "OpenField" || PartyGameManager.IsPartyGame == true)
        {
            fromOpenField = true;
        }

        // "Quest_Clear_Town" holds a quest id whose Clear_Town scenario is shown. The wait applies
        // only when a pop-up was created.
        if (UI_Utill.LobbyEnterSequence.meta.ContainsKey("Quest_Clear_Town"))
        {
            string qID = UI_Utill.LobbyEnterSequence.meta["Quest_Clear_Town"] as string;
            QuestInfo qInfo = GameData_EX<QuestData, QuestInfo>.GetData(qID);
            PopScenarioScript pop = PopScenarioScript.Pop(qInfo, "Clear_Town");
            if (pop != null)
            {
                yield return StartCoroutine(TutorialManager.WaitEvent("PopScenarioScript destroy"));
            }
        }

        // With the test-script flag set, meta is cleared and the sequence stops here, leaving
        // m_isFirstLobby unchanged.
        if (TutorialManager._isTestScript)
        {
            UI_Utill.LobbyEnterSequence.meta.Clear();
            yield break;
        }        

        if (UI_Utill.LobbyEnterSequence.meta.ContainsKey("curRank"))
        {			
            // One rank-up pop-up per step. For example, curRank 2 and nextRank 4 show (2,3) and
            // then (3,4), each awaited along with any field-open pop-up it triggers.
            int curRank = (int)UI_Utill.LobbyEnterSequence.meta["curRank"];
            int nextRank = (int)UI_Utill.LobbyEnterSequence.meta["nextRank"];
			for (int i = curRank; i < nextRank; i++)
			{
				PopRankUp.Pop(i, i + 1);
                yield return StartCoroutine(TutorialManager.WaitEvent("PopRankUp OnDestroy"));
                yield return StartCoroutine(TutorialManager.WaitSeconds(0.1f));
                if (UI_Utill.GetA2XComponent<PopFieldOpen>() != null)
                {
                    yield return StartCoroutine(TutorialManager.WaitEvent("PopFieldOpen OnDestroy"));
                }
			}
        }
        if (UI_Utill.LobbyEnterSequence.meta.ContainsKey("PopReview"))
        {
            PopReview.Pop();
            yield return StartCoroutine(TutorialManager.WaitEvent("PopReview OnDestroy"));
        }

        // Only the first matching branch of this chain runs. A requested tutorial is awaited only
        // if it actually started.
        if (!fromOpenField && UI_Utill.LobbyEnterSequence.meta.ContainsKey("TutorialStart"))
        {
            string tutoID = (string)UI_Utill.LobbyEnterSequence.meta["TutorialStart"];
            if (TutorialManager.TutorialStart(tutoID, true))
            {
                yield return StartCoroutine(TutorialManager.WaitEvent("tutorial_complete_" + tutoID));
            }
        }
        else if (UI_Utill.LobbyEnterSequence.meta.ContainsKey("PopAchiveMent"))
        {
            PopAchievement.Pop();
            yield return StartCoroutine(TutorialManager.WaitEvent("PopAchievement destroy"));
        }
        else if (UI_Utill.LobbyEnterSequence.meta.ContainsKey("PopMyDetailInfo"))
        {
            string type = (string)UI_Utill.LobbyEnterSequence.meta["PopMyDetailInfo"];
            // "item_upgrade", "level_up" and "skill_upgrade" set OpenType before opening. "evolve"
            // opens only when an evolvable ally is found, and any other value opens the default
            // view.
            if (type == "item_upgrade")
            {
                PopMyDetailInfo.OpenType = "item_upgrade";
                PopMyDetailInfo.Pop(null);
            }
            else if(type == "level_up")
            {
                PopMyDetailInfo.OpenType = "level_up";
                PopMyDetailInfo.Pop();
            }
            else if (type == "evolve")
            {
                CAlly retAlly;
                if (RedDotMgr.isEvolutionable(true, out retAlly))
                {
                    PopMyDetailInfo.Pop(retAlly);
                }
            }
            else if (type == "skill_upgrade")
            {

                CAlly ac = null;
                // The skill-upgrade view opens on the character from "skill_upgrade_uid" when
                // given. Otherwise it gets a null ally.
                if(UI_Utill.LobbyEnterSequence.meta.ContainsKey("skill_upgrade_uid"))
                {
                    string charID = (string)UI_Utill.LobbyEnterSequence.meta["skill_upgrade_uid"];
                    ac = PlayerAllyCharacterList.Find(charID);
                }
                
                PopMyDetailInfo.OpenType = "skill_up";
                PopMyDetailInfo.Pop(ac);
            }
            else
            {
                PopMyDetailInfo.Pop();
            }
            yield return StartCoroutine(TutorialManager.WaitEvent("PopMyDetailInfo destroy"));
        }
        else if (UI_Utill.LobbyEnterSequence.meta.ContainsKey("PopIllustBook"))
        {
            PopIllustBook.Pop();
            yield return StartCoroutine(TutorialManager.WaitEvent("PopIllustBook destroy"));
        }
        else if (UI_Utill.LobbyEnterSequence.meta.ContainsKey("PopMyInfoTeamSetting"))
        {
            string type = (string)UI_Utill.LobbyEnterSequence.meta["PopMyInfoTeamSetting"];
            if (type == "skill_upgrade")
            {
                PopMyInfoTeamSetting.Pop();
            }
            else
            {
                PopMyInfoTeamSetting.Pop();
            }
            yield return StartCoroutine(TutorialManager.WaitEvent("PopMyInfoTeamSetting destroy"));
        }
        else if (!fromOpenField && UI_Utill.GetA2XComponent<PopQuest>() == null)
        {
            if (RedDotMgr.IsCanEquipTutorial() && !TutorialManager.isCompleteEventTutorial("equipItem") )
            {
                if (TutorialManager.TutorialStart("equipItem", true))
                {
                    yield return StartCoroutine(TutorialManager.WaitEvent("tutorial_complete_equipItem"));
                }
            }            
            else if (RedDotMgr.isEvolutionableActor(PlayerHeros.Player, true, false) && PlayerHeros.Player.Status.GRADE == 1 && !TutorialManager.isCompleteEventTutorial("evolution"))
            {
                if (TutorialManager.TutorialStart("evolution", true))
                {
                    yield return StartCoroutine(TutorialManager.WaitEvent("tutorial_complete_evolution"));
                }
            }            
            else if (RedDotMgr.IsCanProduceTuto("CreateEventRun") && !TutorialManager.isCompleteEventTutorial("CreateEventRun"))
            {
                if (TutorialManager.TutorialStart("CreateEventRun", true))
                {
                    yield return StartCoroutine(TutorialManager.WaitEvent("arrive_to_produce_npc"));
                }
            }
            else if (RedDotMgr.IsCanProduceTuto("CreateRyeBread") && !TutorialManager.isCompleteEventTutorial("CreateRyeBread"))
            {
                if (TutorialManager.TutorialStart("CreateRyeBread", true))
                {
                    yield return StartCoroutine(TutorialManager.WaitEvent("arrive_to_produce_npc"));
                }
            }
        }

        // Searches the lobby panel's hierarchy, so m_lobbyUIPanel must already exist.
        ElGuidSystem es = UI_Utill.GetComponentRecursively<ElGuidSystem>(m_lobbyUIPanel.gameObject);
        if (es != null)
            es.Init();
        else
            A2X.LogError("es != null");

        UI_Utill.LobbyEnterSequence.meta.Clear();

        // Default tags are sent once, on the first lobby.
        if (m_isFirstLobby)
            OneSignalMgr.SendDefaultTags();

        m_isFirstLobby = false;
        yield return null;
    }

    /// <summary>
    /// A LastLobbyPosition of zero means no saved place. The player is then put at a random angle
    /// around spawn_dummy, at a random distance up to its SpawnRange. For example, with Range 3 the
    /// point is at most 3 units away horizontally. Otherwise the saved lobby place is restored.
    /// </summary>
    private void PlayerSpawn()
    {        
        if (PlayerHeros.LastLobbyPosition == Vector3.zero)
        {
            Transform spawn_dummy = _lobyySceneRoot.transform.FindChild("spawn_dummy");

            if (spawn_dummy != null)
            {
                float range = spawn_dummy.GetComponent<SpawnRange>().Range;
                Vector3 pos = Quaternion.AngleAxis(UnityEngine.Random.Range(0F, 360F), Vector3.up) * Vector3.left;
                pos *= UnityEngine.Random.Range(0F, range);
                
                PlayerHeros.Player.Position = spawn_dummy.position + pos;
            }
            else
            {
                // Fallback position when the scene has no spawn_dummy.
                PlayerHeros.Player.Position = new Vector3(0f, 0.2f, 0f);
                A2X.Log("spawn_dummy not found!");
            }            
        }
        else
        {            
            UI_Utill.PlaceLobbyPlayerCharacter();
        }

        PlayerHeros.Player.SetActive(true);

        Label_Nickname.Create(PlayerHeros.Player, true);        
    }

    /// <summary>
    /// Creates one NPC per spawn area under "NPC_Dummy", each with a nickname label, and records it
    /// in both static collections. A null container only logs and stops.
    /// </summary>
    private IEnumerator CreateLobbyNPCs(GameObject LobbyNPCs)
    {
        if (LobbyNPCs == null)
        {
            A2X.LogError("LobbyNPCs is null");
            yield break;
        }

        Transform NpcDummy = GameObject.Find("NPC_Dummy").transform;
        NPCSpawnArea[] components = NpcDummy.GetComponentsInChildren<NPCSpawnArea>();
	    foreach (NPCSpawnArea spawn in components)
	    {
		    CNPC npc = ActorManager.CreateNPC(spawn.m_Id, spawn.transform);
			Label_Nickname.Create(npc, true);
            LobbyNPCList.Add(spawn.m_Id, npc);
			LobbyMovePoint.Add(spawn);
	    }    
    }

    /// <summary>
    /// Returns null for an id that has no spawned NPC.
    /// </summary>
    public static CNPC GetNpc(string name)
    {
        if (LobbyNPCList.ContainsKey(name))
            return LobbyNPCList[name];
        else
            return null;
    }

    /// <summary>
    /// With null, every NPC collider is enabled. With an NPC, every other NPC's collider is
    /// disabled and aNPC's own is left as it was. NPCs without a collider are skipped.
    /// </summary>
    public static void SetAutoMoveTarget (CNPC aNPC)
    {
        foreach (KeyValuePair<string, CNPC> kv in LobbyNPCList)
        {
            if (kv.Value.m_Collider != null)
            {
                if (aNPC == null)
                    kv.Value.m_Collider.enabled = true;
                else if (kv.Value != aNPC)
                    kv.Value.m_Collider.enabled = false;
            }
        }
    }
}
