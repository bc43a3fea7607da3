/*
 * Runs a continuous battle that starts from a server duel-start message. SceneStart initializes
 * the scene, subscribes Res_DuelStart, requests the field spawn and shows the wait indicator.
 * Res_DuelStart stores the payload in the static ms_BattleData, unsubscribes, starts the battle if
 * the scene exists and hides the indicator. InitScene also starts the battle when data is already
 * present, so the battle can begin whichever arrives first. Results show a win or lose toast whose
 * hide coroutine completes or ends the quest, and CleanDungeonScene releases battle and cached
 * data before leaving the dungeon.
 */
using UnityEngine;
using System.Collections;
using fastJSON;

public class ContinuousBattleScene : Scene{

    public BattleManager m_BattleManager;

    private DungeonPanel   m_DungeonPanel;
    private BattlePanel    m_BattlePanel;

    private Transform m_BattleField;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static handlers use it to reach the live scene.
    /// </summary>
    public static ContinuousBattleScene Instance = null;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The duel-start handler is registered before the spawn request goes out. The matching
    /// WaitPrgs.hide is in Res_DuelStart.
    /// </summary>
    public override void SceneStart(System.Action onInitEnd)
    {
        Initialize(onInitEnd);

        WebSocket.SubscribeHandler(Dalsanex.Net.Client.PacketIds.ZSP_DUEL_START, Res_DuelStart);
        ClientNet.webSocket.REQ_FieldPlayerSpawn(Vector3.zero);
        DungeonScene.PlayDungeonSound("World");

        WaitPrgs.show();

        m_BattleManager.SetBattleField(m_BattleField);

        PlayerControlManager.ChangeCamera(CameraMode.Battle);
    }

    /// <summary>
    /// BattleStart uses m_BattleManager, so it must come after InitBattleManager, and SceneStart's
    /// SetBattleField relies on m_BattleField set by InitBattleObject.
    /// </summary>
    protected override void InitScene(System.Action onInitEnd)
    {
        InitBattleObject();
        InitBattleManager();
        CreateDungeonUIs();

        // Request BattleData
        if (ms_BattleData != null)
        {
            BattleStart();
        }

        if (onInitEnd != null)
            onInitEnd();
    }

    void OnDestroy()
    {
        Instance = null;
        // Clearing the static payload keeps a later scene instance from starting with this
        // battle's data.
        ms_BattleData = null;
    }

    /// <summary>
    /// Unsubscribes itself, so one subscription handles only the first duel-start message.
    /// </summary>
    public static void Res_DuelStart(Dalsanex.Net.Client.A2XClientMessage msg)
    {
        ms_BattleData = msg.Data;

        WebSocket.UnsubscribeHandler(Dalsanex.Net.Client.PacketIds.ZSP_DUEL_START, Res_DuelStart);

        if (Instance != null)
        {
            Instance.BattleStart();
        }

        WaitPrgs.hide();
    }

    /// <summary>
    /// Shared between the network handler and the scene; null means no duel data has arrived yet.
    /// </summary>
    public static JsonData ms_BattleData = null;



    /// <summary>
    /// Instantiates the resource under parent at its local origin and names it after the last path
    /// segment; for example, "Prefabs/In_Asset/_BattlePos/pos" yields "pos".
    /// </summary>
    private GameObject CreateObject(string path, Transform parent)
    {
        GameObject res = (GameObject)Instantiate(ResourceDB.GetResource(path));

        res.transform.parent = parent;
        res.transform.localPosition = Vector3.zero;

        string[] split = path.Split('/');
        res.name = split[split.Length - 1];

        return res;
    }

    /// <summary>
    /// Without a "Battle/Battle" object nothing is created and m_BattleField stays null. The dummy
    /// camera goes under the field's parent, while the position object goes under the field itself.
    /// </summary>
    private void InitBattleObject()
    {
        GameObject battlefield = GameObject.Find("Battle/Battle");

        if (battlefield == null)
            return;

        m_BattleField = battlefield.transform;

        CreateObject("Prefabs/In_Asset/_Camera/P_Dummy", m_BattleField.transform.parent);
        CreateObject("Prefabs/In_Asset/_BattlePos/pos", m_BattleField);

        AssetBundleManager.RefreshShader(m_BattleField.gameObject);

        PlayerControlManager.InitBattleCamera();
    }

    /// <summary>
    /// Replaces any inspector-assigned BattleManager with a new component on this object and routes
    /// both end and leave through this scene.
    /// </summary>
    private void InitBattleManager()
    {
        m_BattleManager = this.gameObject.AddComponent<BattleManager>();
        m_BattleManager.On_BattleEnd = OnBattleEnd;
        m_BattleManager.On_BattleLeave = OnBattleLeave;
    }


    private void CreateDungeonUIs()
    {
        // Create Panel
        m_DungeonPanel = DungeonPanel.Create();
        m_BattlePanel = BattlePanel.Create();

        // The battle panel is created hidden; OnBattleEnd shows result toasts through it.
        m_BattlePanel.gameObject.SetActive(false);

        NGUIScene.ResetNGUI();
    }

    /// <summary>
    /// Needs ms_BattleData to be non-null and to contain "mob_object_id".
    /// </summary>
    private void BattleStart()
    {
        m_BattleManager.BattleRequest(ms_BattleData, ms_BattleData.GetInt("mob_object_id"));

        // Prepare
        BattlePrepare();
    }

    
    private void BattlePrepare()
    {
        JsonData data = m_BattleManager.GetBattleData();
        BattleType type = BattleType.Continuous;

        m_BattleManager.PrepareBattle(type);
    }

    /// <summary>
    /// The toast type and voice depend only on isWin; quest completion or ending happens in the
    /// toast's hide coroutine.
    /// </summary>
    private void OnBattleEnd(bool isWin)
    {
        BattleGroup playerGroup = BattleManager.instance.GetGroup<PlayerGroup>();

        if (isWin == true)
        {
            m_BattlePanel.ShowToast<ResultWin>(onHide_Complete_Win);
            PlayerHeros.Player.PlayVoice("BattleWin");
        }
        else
        {
            m_BattlePanel.ShowToast<ResultLose>(onHide_Complete_Lose);
            PlayerHeros.Player.PlayVoice("BattleLose");
        }
    }

    private IEnumerator onHide_Complete_Win()
    {
        QuestManager.QuestComplete();
        yield return null;
    }

    private IEnumerator onHide_Complete_Lose()
    {
        QuestManager.QuestEnd();

        yield return null;
    }

    public void ReturnToLobby()
    {
        AutoFade.LoadLevelWithLoadingScene("Lobby", 0, 1.0f, 0f, Color.black
            , () => 
            {
                CleanDungeonScene();
            });
    }



    /// <summary>
    /// Every leave type is reported as a loss.
    /// </summary>
    public void OnBattleLeave(Dalsanex.Net.Constants.BattleLeaveTypes leaveType)
    {
        OnBattleEnd(false);
    }

    /// <summary>
    /// Reads Instance, so it has to run while this scene exists; ReturnToLobby calls it from the
    /// fade callback.
    /// </summary>
    public static void CleanDungeonScene()
    {
        Instance.m_BattleManager.ReleaseBattle();
        Instance.m_BattleManager.CleanEndBattle();
  
        PlayerHeros.EndDungeon();
        BattleGainItemUI.ClearCount();
        PlayerInventory.ClearCacheData();
        DungeonDataPreLoading.Clear();

        AudioLive.UnloadClips();

        // Restores time scale to normal multiplied by the debug factor.
        Time.timeScale = 1.0f * PopDebug.DebugTimeScale;
        
		ClientNet.webSocket.REQ_Dungeon_Leave(DungeonScene.RECV_LeaveFieldService);
    }
}
