/*
 * Runs a PvP duel. SceneStart initializes the scene, subscribes to the duel start packet, requests
 * a field spawn and switches to the battle camera. Battle data either exists before InitScene,
 * which then starts the battle, or arrives later through Res_DuelStart. Res_DuelStart stores the
 * data statically and starts the battle on the live instance. BattleManager reports the result to
 * OnBattleEnd, whose toast coroutines complete or end the quest; ReturnToLobby loads the lobby
 * with CleanDungeonScene as its callback.
 */
using System;
using System.Collections;
using UnityEngine;
using fastJSON;
using Dalsanex.Net.Constants;
using Dalsanex.Net.Client;

public class PvpBattleScene : Scene
{
	#region Variables
	/// <summary>
	/// Static so Res_DuelStart can store it without an instance; OnDestroy clears it.
	/// </summary>
	[NonSerialized] public static JsonData ms_BattleData	= null;	// Battle에 보내기 위해서

	[NonSerialized] public BattleManager m_BattleManager	= null;
	public static PvpBattleScene Instance		= null;
	
	private DungeonPanel m_DungeonPanel							= null;
	private BattlePanel m_BattlePanel							= null;

	private Transform m_BattleField								= null;
	#endregion

	#region Unity Funcions
	private void Awake()
	{
		Instance			= this;
	}
	#endregion
	#region Scene Functions
	
	public override void SceneStart(Action onInitEnd = null)
	{
		Initialize( onInitEnd );

		WebSocket.SubscribeHandler(PacketIds.ZSP_DUEL_START, Res_DuelStart);
		ClientNet.webSocket.REQ_FieldPlayerSpawn(Vector3.zero);
		DungeonScene.PlayDungeonSound("World");
		WaitPrgs.show( true );
		m_BattleManager.SetBattleField( m_BattleField );
		PlayerControlManager.ChangeCamera( CameraMode.Battle );
	}
	
	protected override void InitScene(Action onInitEnd = null)
	{
		InitBattleObject();
		InitBattleManager();
		
		CreateDungeonUIs();
		if( ms_BattleData != null )
		{
			BattleStart();
		}
		
		if( onInitEnd != null )
		{
			onInitEnd();
		}
	}

	private void OnDestroy()
	{
		Instance			= null;
        ms_BattleData = null;
	}
	#endregion
	
	#region Recv Response

	/// <summary>
	/// Unsubscribes after the first packet, so later duel start packets are ignored until
	/// SceneStart subscribes again.
	/// </summary>
	public static void Res_DuelStart(A2XClientMessage msg)
	{
		ms_BattleData = msg.Data;
		
		WebSocket.UnsubscribeHandler(PacketIds.ZSP_DUEL_START, Res_DuelStart);

		if( Instance != null )
		{
			Instance.BattleStart();
		}
		
		WaitPrgs.hide();
	}
	
	#endregion
	#region Initialize Object

	/// <summary>
	/// Instantiates the resource under parent at its local origin and names it after the last path
	/// segment; for example, "Prefabs/In_Asset/_BattlePos/pos" gives "pos".
	/// </summary>
	private GameObject CreateObject(string path, Transform parent)
	{
		string[] paths = path.Split('/');
		
		GameObject obj = GameObject.Instantiate(ResourceDB.GetResource(path)) as GameObject;
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		
		obj.name = paths[paths.Length - 1];
		
		return obj;
	}
	
	private void InitBattleObject()
	{
		GameObject battleObj	= GameObject.Find("Battle/Battle");
		// Without "Battle/Battle" the method returns early and m_BattleField stays null.
		if (battleObj == null) {
			return;
		}
		
		// 배틀 필드 설정.
		m_BattleField = battleObj.transform;
		
		CreateObject("Prefabs/In_Asset/_Camera/P_Dummy", m_BattleField.transform.parent);
		CreateObject("Prefabs/In_Asset/_BattlePos/pos", m_BattleField);
		
		AssetBundleManager.RefreshShader(m_BattleField.gameObject);

		PlayerControlManager.InitBattleCamera();
	}
	
	private void InitBattleManager()
	{
		m_BattleManager					= gameObject.AddComponent<BattleManager>();
		m_BattleManager.On_BattleEnd	= OnBattleEnd;
		m_BattleManager.On_BattleLeave	= OnBattleLeave;
	}

	private void CreateDungeonUIs()
	{
		m_DungeonPanel						= DungeonPanel.Create();

		m_BattlePanel					= BattlePanel.Create();
		m_BattlePanel.gameObject.SetActive(false);		// 인트로에서 액티브를 킨다.

		NGUIScene.ResetNGUI();
	}
	
	private void BattleStart()
	{
		// The data's mob_object_id is passed along with the data, and BattlePrepare then prepares
		// the battle as Pvp.
		m_BattleManager.BattleRequest(ms_BattleData, ms_BattleData.GetInt("mob_object_id"));
		BattlePrepare();
	}

	private void BattlePrepare()
	{
		JsonData data			= m_BattleManager.GetBattleData();
		BattleType type			= BattleType.Pvp;
		
		m_BattleManager.PrepareBattle(type);
	}

	private void OnBattleEnd(bool isWin)
	{
		BattleGroup playerGroup = BattleManager.instance.GetGroup<PlayerGroup>();

		if(isWin)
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
		// 배틀을 이기면 퀘스트 상태만 바꾼다.
		QuestManager.QuestComplete();
		yield return null;
	}
	
	private IEnumerator onHide_Complete_Lose()
	{
		// 배틀을 지면 퀘스트 상태를 종료한다.
		QuestManager.QuestEnd();
		yield return null;
	}

	public void ReturnToLobby()
	{
		AutoFade.LoadLevelWithLoadingScene("Lobby", 0, 1f, 0, Color.black, CleanDungeonScene);
	}

	public void OnBattleLeave(BattleLeaveTypes leaveType)
	{
		// Every leave type is treated as a loss.
		OnBattleEnd( false );
	}
	
	/// <summary>
	/// Static, but it reads Instance, so a live scene is required.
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
		
		// Resets the time scale to the debug multiplier.
		Time.timeScale = 1f*PopDebug.DebugTimeScale;
		ClientNet.webSocket.REQ_Dungeon_Leave(DungeonScene.RECV_LeaveFieldService);
	}
	#endregion
}
