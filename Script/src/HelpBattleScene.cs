/*
 * Runs a help battle. On start it builds the battlefield objects, a BattleManager and the dungeon
 * UI, listens for duel start and duel request messages, asks the server to spawn the field player
 * and shows a wait indicator. A duel start message stores the battle data, stops both listeners
 * and starts the battle. A duel request with an error code stops them and goes back after OK. When
 * the battle ends or is left, the player goes either to the lobby or, if the scene was not entered
 * from the lobby, leaves the dungeon, accepts the help again and reloads the dungeon scene. Static
 * fields carry data into the scene and are reset when it is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using jsonData = fastJSON.JsonData;
using DalsanexMsgType = Dalsanex.Net.Client.PacketIds;
using Dalsanex.Net.Client;
using Dalsanex.Net.Constants;
using fastJSON;

public class HelpBattleScene : Scene
{
    private bool IsEnterFromLobby { get; set; }

    #region INSTANCE
    public static HelpBattleScene Instance = null;
    public static BattleHelpRequest ms_HelpRequest;
    public static jsonData ms_MapDataJson;
    public static jsonData ms_BattleData;
    public static string ms_PrevSceneName = string.Empty;

    public BattleManager m_BattleManager;
    DungeonPanel m_DungeonPanel;
    BattlePanel m_BattlePanel;
    Transform m_BattleField;
    #endregion

    #region GameObject Callbacks
    void Awake()
    {
        Instance = this;
        // Fixed once in Awake, so ms_PrevSceneName must be set before this scene loads. It is a
        // substring test, so any previous scene name containing "Lobby" counts as entering from
        // the lobby.
        IsEnterFromLobby = ms_PrevSceneName.Contains("Lobby") == true;
    }
    #endregion

    #region JOB_FLOW

    #region SCENE_FLOW
    public override void SceneStart(Action onInitEnd)
	{
		Initialize(onInitEnd);
        // Each handler removes both subscriptions, so whichever message arrives first ends
        // listening for the other.
        WebSocket.SubscribeHandler(DalsanexMsgType.ZSP_DUEL_START, Res_DuelStart);
        WebSocket.SubscribeHandler(DalsanexMsgType.ZSP_DUEL_REQUEST, Res_DuelRequst);
		ClientNet.webSocket.REQ_FieldPlayerSpawn(Vector3.zero, null);
		// Both message handlers hide this indicator.
		WaitPrgs.show(true, false);
        PlayerControlManager.ChangeCamera(CameraMode.Battle);
	}

    protected override void InitScene(Action onInitEnd)
    {
        InitBattleObject();
        InitBattleManager();
        CreateDungeonUIs();

        // If battle data was stored before the scene started, the battle begins here without
        // waiting for a duel start message.
        if (ms_BattleData != null)
            BattleStart();

        if (onInitEnd != null)
            onInitEnd();
    }

    void OnDestroy()
    {
        Instance = null;
        ms_MapDataJson = null;
        ms_BattleData = null;
        ms_PrevSceneName = string.Empty;
    }
    #endregion

    #region SERVICE_PROGRESS
    public void Res_DuelStart(A2XClientMessage msg)
    {
        ms_BattleData = msg.Data;
        WebSocket.UnsubscribeHandler(DalsanexMsgType.ZSP_DUEL_START , Res_DuelStart);
        WebSocket.UnsubscribeHandler(DalsanexMsgType.ZSP_DUEL_REQUEST , Res_DuelRequst);
        BattleStart();
        WaitPrgs.hide();
    }

    public void Res_DuelRequst(A2XClientMessage msg)
    {
        WebSocket.UnsubscribeHandler(DalsanexMsgType.ZSP_DUEL_START , Res_DuelStart);
        WebSocket.UnsubscribeHandler(DalsanexMsgType.ZSP_DUEL_REQUEST , Res_DuelRequst);

        // Only an error code leads anywhere: the message box runs Return once OK is pressed.
        if (msg.ReturnCode != (int)ErrorCodeClient.EC_NoError )
        {
            PopTitleMsgBox.Pop(
                string.Empty,
                LocalizeManager.GetErrorString( msg.ReturnCode ),
                PopTitleMsgBox.MT_OK,
                (o) =>
                    {
                        Return();
                    },
                null
             );
        }
        WaitPrgs.hide();
    }
    #endregion

    #region COMMON_PROGRESS
    /// <summary>
    /// Instantiates the resource under the parent at local zero and names it after the last path
    /// segment. For example, "Prefabs/In_Asset/_BattlePos/pos" gives an object named "pos".
    /// </summary>
    GameObject CreateObject(string path, Transform parent)
    {
        GameObject prefab = GameObject.Instantiate(ResourceDB.GetResource(path)) as GameObject;
        prefab.transform.parent = parent;
        prefab.transform.localPosition = Vector3.zero;
        string[] token = path.Split(new char[] { '/' });
        prefab.name = token[token.Length - 1];
        return prefab;
    }
    #endregion

    #region INIT_PROGRESS
    void InitBattleObject()
    {
        GameObject battleObj = GameObject.Find("Battle/Battle");
        // Without a "Battle/Battle" object, m_BattleField stays null and no camera or position
        // objects are made.
        if (battleObj == null) return;

        m_BattleField = battleObj.transform;
        // The dummy camera object goes beside the field, under its parent. The position object
        // goes inside the field.
        CreateObject("Prefabs/In_Asset/_Camera/P_Dummy", m_BattleField.transform.parent);
        CreateObject("Prefabs/In_Asset/_BattlePos/pos", m_BattleField);

        AssetBundleManager.RefreshShader(m_BattleField.gameObject);
        PlayerControlManager.InitBattleCamera();
    }

    void InitBattleManager()
    {
        // The end and leave callbacks are wired here, before any battle can start.
        m_BattleManager = this.gameObject.AddComponent<BattleManager>();
        m_BattleManager.On_BattleEnd = this.OnBattleEnd;
        m_BattleManager.On_BattleLeave = OnBattleLeave;
    }

    void CreateDungeonUIs()
    {
        m_DungeonPanel = DungeonPanel.Create();
        m_BattlePanel = BattlePanel.Create();
        // The battle panel starts hidden. OnBattleEnd later uses it to show the result toast.
        m_BattlePanel.gameObject.SetActive(false);
        NGUIScene.ResetNGUI();
    }
    #endregion

    #region BATTLE_PROGRESS
    void BattleStart()
    {
        // The battle data must carry a "mob_object_id" value, which is passed alongside the full
        // data.
        m_BattleManager.BattleRequest(ms_BattleData , ms_BattleData.GetInt("mob_object_id"));
        BattlePrepare();
    }

    void BattlePrepare()
    {
        jsonData clientData = m_BattleManager.GetBattleData();

        DungeonScene.PlayDungeonSound("Battle");
        m_BattleManager.SetBattleField(m_BattleField);
        BattleType type = BattleType.Helper;
        m_BattleManager.PrepareBattle(type);
    }

    void OnBattleEnd(bool isWin)
    {
        // Reads the player group through the static BattleManager.instance, not through
        // m_BattleManager.
        var player_group = BattleManager.instance.GetGroup<PlayerGroup>();
        if (isWin)
        {
            m_BattlePanel.ShowToast<ResultWin>(onHide_Complete_Win);
            foreach (var member in player_group.m_BattleMembers)
            {
                // On a win only members still alive play a voice. On a loss every member with an
                // actor does.
                if (member != null && member.Actor != null && !member.IsDied)
                {
                    member.Actor.PlayVoice("BattleWin", -1);
                }
            }
        }
        else
        {
            m_BattlePanel.ShowToast<ResultLose>(onHide_Complete_Lose);
            foreach (var member in player_group.m_BattleMembers)
            {
                if (member != null && member.Actor != null)
                {
                    member.Actor.PlayVoice("BattleLose", -1);
                }
            }
        }
    }

    IEnumerator onHide_Complete_Win()
    {
        // When help gacha data exists, its result popup is shown before leaving, and the data is
        // cleared afterward.
        if (BattleManager.instance.m_HelpGachaData != null)
        {
            PopHelpResult pop = PopHelpResult.Pop(BattleManager.instance.m_HelpGachaData);
            while (pop != null)
            {
                yield return null;
            }
            BattleManager.instance.m_HelpGachaData = null;
        }
        Return();
    }

    IEnumerator onHide_Complete_Lose()
    {
        Return();
        yield return null;
    }

    /// <summary>
    /// Picks the destination from IsEnterFromLobby, as OnBattleLeave also does.
    /// </summary>
    void Return()
    {
        if( IsEnterFromLobby )
            ReturnToLobby();
        else
            ReturnToDungeon_Step1();
    }

    void ReturnToLobby()
    {
        // Cleanup and the dungeon leave request run in the load callback. Passing true also clears
        // preload data, gain counts and the inventory cache.
        AutoFade.LoadLevelWithLoadingScene("Lobby", 0.0f, 1.0f, 0.0f, Color.black, () =>
        {
            CleanDungeonScene(true);
            ClientNet.webSocket.REQ_Dungeon_Leave(DungeonScene.RECV_LeaveFieldService);
        });
    }

    //던젼에서 돌입 -> 핼프 배틀 -> 다시 던젼으로 돌아오는 처리
    void ReturnToDungeon_Step1()
    {
        // On success, help is accepted again with the stored field server key, field id and
        // current map id, and the flow continues in Step2. On failure nothing further happens.
        ClientNet.webSocket.REQ_Dungeon_Leave( (rcode,data) =>
        {
            if (rcode == (int)ErrorCodeClient.EC_NoError)
            {
                ClientNet.webSocket.REQ_Accpet_Help( ClientNet.webSocket.EnterFieldServerKey, ClientNet.webSocket.EnterFieldId, string.Empty, DungeonScene.ms_MapInfo.Id, ReturnToDungeon_Step2 );
            }
        });
    }

    void ReturnToDungeon_Step2( int rcode, jsonData data )
    {
        // If the second request fails, the error is shown and OK falls back to the lobby.
        if (rcode != (int)ErrorCodeClient.EC_NoError)
        {
            PopTitleMsgBox.Pop(
                string.Empty,
                LocalizeManager.GetErrorString( rcode ),
                PopTitleMsgBox.MT_OK,
                (o) => { ReturnToLobby(); },
                null
             );
            return;
        }
        // The server's map data goes to RandomTile together with an "is_return_from_help" flag, so
        // the dungeon can tell this return apart from a fresh entry.
        RandomTile.ms_MapDataJson = data;
        RandomTile.AddClientInfoToMapInfo<bool>("is_return_from_help", true);
        WebSocket.lobbyClient.EnterService(ServiceTypes.SERVICE_TYPE_BATTLE);

        AutoFade.LoadLevelWithLoadingScene(DungeonScene.ms_MapInfo.SceneName, 0.0f, 1.0f, 0.0f, Color.black, () =>
        {
            CleanDungeonScene(false);
        });

        // The loading scene gets the map info, the map's battle scene as an additive scene when
        // one is named, and two preload interfaces.
        LoadingScene.ms_MapInfo = DungeonScene.ms_MapInfo;
        if (!string.IsNullOrEmpty(DungeonScene.ms_MapInfo.BattleSceneName))
            LoadingScene.AddAdditiveScene(DungeonScene.ms_MapInfo.BattleSceneName);
        LoadingScene.AddLoadingInterface(DungeonDataPreLoading.Create());
        LoadingScene.AddLoadingInterface(OtherPlayerManager.instance);
    }

    void OnBattleLeave(BattleLeaveTypes leaveType)
    {
        // The same lobby-or-dungeon choice as Return, kept as a delegate so it can also run from
        // the popup callback.
        System.Action on_ReturnAction = null;
        if (IsEnterFromLobby)
            on_ReturnAction = this.ReturnToLobby;
        else
            on_ReturnAction = this.ReturnToDungeon_Step1;

        // Giveup returns at once and CriticalDamage (helper died) waits for OK. Any other leave type does nothing
        // here.
        if (leaveType == BattleLeaveTypes.Giveup)
        {
            on_ReturnAction();
        }
        else if (leaveType == BattleLeaveTypes.CriticalDamage)
        {
            PopTitleMsgBox popup_msg = PopTitleMsgBox.Pop
            (
                string.Empty,
                LM.Tr("KEY_HelperDieMsg"),
                "MT_OK",
                (o) =>
                {
                    on_ReturnAction();
                },
                null
            );
        }
    }
    #endregion

    #region PROCESS_CLEAN
    void CleanDungeonScene(bool isReturnLobby)
    {
        // Releases the battle and then cleans up its end state, before the hero dungeon state is
        // ended.
        m_BattleManager.ReleaseBattle();
        m_BattleManager.CleanEndBattle();
        PlayerHeros.EndDungeon();

        if (isReturnLobby)
        {
            DungeonDataPreLoading.Clear();
            BattleGainItemUI.ClearCount();
            PlayerInventory.ClearCacheData();
        }

        AudioLive.UnloadClips();
        // Restores normal time scale, scaled by the debug factor.
        Time.timeScale = 1.0f * PopDebug.DebugTimeScale;
    }
    #endregion

    #endregion
}
