/*
 * Runs the client side of a turn-based battle whose progress is set by server messages, reached
 * through one static instance. A battle request stores the server's duel JSON. PrepareBattle waits
 * for any scenario or tutorial overlay, builds ally and enemy groups from that JSON, and the
 * duel-ready response places every member in a grid cell before turns begin. Turns then alternate
 * as the server announces them: the local side plays its members and reports its attack end, while
 * enemy attack packets are queued and replayed one at a time. Messages arriving before the battle
 * counts as started edit the stored JSON instead of live objects, and a server end result leads
 * through OnBattleEnd to the On_BattleEnd callback and later ReleaseBattle.
 */
using Dalsanex.Net.Client;
using Dalsanex.Net.Constants;
using Dalsanex.Net.Protobuf;
using fastJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Awake makes the most recently woken BattleManager the static instance read by the static
/// battle-state properties, and OnDestroy sets it back to null, so those properties report false
/// whenever no manager exists.
/// </summary>
public class BattleManager : MonoBehaviour
{
	/// <summary>
	/// Names of the battle events sent through EventManager; listeners may also use the plain strings.
	/// </summary>
	public static class BEvents
	{
		public const string PlayerTurnAttackReady = "PlayerTurnAttackReady";
		public const string HeroTeamSkillCast = "HeroTeamSkillCast";
		public const string HeroTeamSkillEnd = "HeroTeamSkillEnd";
		public const string NextHeroSelected = "NextHeroSelected";
		public const string SomeHeroAttackEnd = "SomeHeroAttackEnd";
	}

	public const float BattleSpeed_Normal = 1.4f;

	public const float BattleSpeed_Fast = 2f;

	public static BattleManager instance;

	/// <summary>
	/// True from the moment PrepareBattle's deferred setup builds the scene until the end of
	/// ReleaseBattle; OnChangeBattleSpeed does nothing while it is false, and WaitMonsterActionEnd
	/// stops polling once it turns false.
	/// </summary>
	private bool m_IsBattleMode;

	public Action<bool> On_BattleEnd;

	private BackgroundEffect m_BGEffect;

	private Transform m_BattleField;

	private GameObject m_BattleMonParentObject;

	protected PlayerGroup m_PlayerGroup;

	protected MonsterGroup m_EnemyGroup;

	protected PvpTargetGroup m_PvpTargetGroup;

	/// <summary>
	/// Grid cells of each side keyed by their cell index, collected by SetBattleBatchDummy; because
	/// Dictionary.Add throws on a repeated index, the maps are emptied before the cells are
	/// collected again, as ContinuousNextBattle does.
	/// </summary>
	private Dictionary<int, BattleCell> m_AllyCells = new Dictionary<int, BattleCell>();

	private Dictionary<int, BattleCell> m_EnemyCells = new Dictionary<int, BattleCell>();

	/// <summary>
	/// One BattleUser per player, keyed by the object id of that player's hero; IsSoloBattle is
	/// true when exactly one entry remains, and many handlers index it with the local hero's id, so
	/// the local entry must exist once members are created.
	/// </summary>
	private Dictionary<int, BattleUser> m_BattleUsers = new Dictionary<int, BattleUser>();

	private BattleSequence m_BattleSequence1;

	private int m_BattleMonsterObjectId = -2;

	public BattleLeaveTypes m_BattleLeaveType;

	/// <summary>
	/// True until the first PlayerTurnStart or EnemyTurnStart, so the first OnTurnStart starts its
	/// turn without checking that the previous side has finished acting.
	/// </summary>
	private bool IsFirstTurnStart = true;

	/// <summary>
	/// Actors of players who left during a monster turn while still alive; their removal waits for
	/// ExitUserProcess at the next OnTurnEnd.
	/// </summary>
	private List<CActor> m_ExitWaitActor = new List<CActor>();

	/// <summary>
	/// Players who joined mid-battle, keyed by object id and holding their intrude JSON;
	/// Res_DuelReadyEvent adds a ready_data entry, and they enter the field either at once outside
	/// a monster turn or at the next player turn through ProcessIntrudeWaitUsers.
	/// </summary>
	private Dictionary<int, JsonData> m_IntrudeUsers = new Dictionary<int, JsonData>();

	/// <summary>
	/// True while an enemy attack or skill is being played; enemy packets that arrive meanwhile are
	/// queued, and PlayNextAttack clears it before taking the next packet.
	/// </summary>
	private bool IsDoingActorAttack;

	/// <summary>
	/// Set only after the enemy turn's tick damage animations finish in EnemyTurnStartProcess and
	/// cleared by OnEndEnemyAction; while false, enemy attack and skill packets are queued instead
	/// of played.
	/// </summary>
	private bool IsEnableMonsterAttack;

	/// <summary>
	/// Makes OnBattleEnd run its body once per battle; InitValue resets it when the next battle is
	/// prepared.
	/// </summary>
	private bool IsBattleEndProcess;

	/// <summary>
	/// Server battle data stored by BattleRequest and read while the scene is built, then set to
	/// null; until then, handlers that see IsBattle false edit this JSON, so joins, leaves,
	/// wipe-outs and readies are applied when the members are created.
	/// </summary>
	private JsonData m_DuelRequestData;

	/// <summary>
	/// Enemy-side attack, skill and team skill packets waiting to be played in arrival order;
	/// cleared at preparation, on a plain leave and at cleanup so no packet from an earlier battle
	/// is replayed.
	/// </summary>
	private Queue<PB_ABSTRACT_MSG> m_AttackPacketQueue = new Queue<PB_ABSTRACT_MSG>();

	/// <summary>
	/// Object id of the hero of the player leading the battle, the one named as dueler in the duel
	/// data or made host by BattleHostMigrate; IsBattleMainPlayer compares it with the local hero's
	/// id.
	/// </summary>
	public int m_BattleMainObjectId;

	/// <summary>
	/// HP change records per object id gathered by OnUpdateHP; OnDieActor marks records it has
	/// applied with isEffected, and RemoveUpdateHpState drops marked records and empty lists.
	/// </summary>
	public Dictionary<int, List<JsonData>> m_HPUpdateLists = new Dictionary<int, List<JsonData>>();

	public Action<int> On_PlayerTurnStart;

	public Action<int> On_EnemyTurnStart;

	public Action<CActor> On_EnterIntruder;

	public JsonData m_HelpGachaData;

	/// <summary>
	/// State effects whose target object id has no member yet, kept in arrival order per id; they
	/// are replayed through OnPlayerAddEffect when EnterIntrudeUser or BattleHostMigrate adds that
	/// member, and OnPlayerRemoveEffect deletes matching cached entries.
	/// </summary>
	private Dictionary<int, List<JsonData>> m_CacheStateEffects = new Dictionary<int, List<JsonData>>();

	public Action<BattleLeaveTypes> On_BattleLeave;

	/// <summary>
	/// Handle of the running WaitOtherPlayerAttack coroutine, or null, so SetWaitOtherPlayerAttack
	/// starts at most one and can stop it.
	/// </summary>
	private Coroutine m_CoroutineWaitOtherPlayerAttack;

	/// <summary>
	/// Speed and rate are multiplied with the debug time scale into Time.timeScale whenever either
	/// setter runs; for example speed 2, rate 1 and debug scale 1 give a time scale of 2, and
	/// setting BattleSpeed to 1 at battle end gives 1.
	/// </summary>
	private static float ms_BattleSpeed = 2f;

	private static float ms_BattleSpeedRate = 1f;

	/// <summary>
	/// Bit masks built by shifting 1 by each named layer's index and OR-ing the results, used as
	/// the layer mask argument of Physics.Raycast in PickObject.
	/// </summary>
	public static int ms_PickObjectLayerMask = 1 << LayerMask.NameToLayer("Character") | 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Others");

	public static int ms_CellLayerMask = 1 << LayerMask.NameToLayer("Cell");

	/// <summary>
	/// Returns true when an instance exists and its current sequence equals any argument; with no
	/// arguments, or no instance, the result is false.
	/// </summary>
	public static bool IsAnyBattleSequance(params BattleSequence[] sequences)
	{
		if (instance == null)
		{
			return false;
		}
		foreach (BattleSequence battleSequence in sequences)
		{
			if (instance.m_BattleSequence == battleSequence)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts BattlePrepare, Battle and BattleEnd as battle; in other sequences, such as None or
	/// BattleWait after a request, the packet handlers below treat the battle as not started and
	/// patch m_DuelRequestData instead of live members.
	/// </summary>
	public static bool IsBattle => IsAnyBattleSequance(BattleSequence.BattlePrepare, BattleSequence.Battle, BattleSequence.BattleEnd);

	public static bool IsBattleEnd => IsAnyBattleSequance(BattleSequence.BattleEnd);

	public static bool IsBattleMode
	{
		get
		{
			// The bool cast is Unity's object test, which is also false once the component has
			// been destroyed.
			if ((bool)instance)
			{
				return instance.m_IsBattleMode;
			}
			return false;
		}
	}

	public static bool IsPlayerTurn
	{
		get
		{
			if ((bool)instance)
			{
				return instance.TurnType_Local == BattleTurnTypes.PLAYER_TURN;
			}
			return false;
		}
	}

	public BattleGroup EnemyGroup
	{
		get
		{
			if (IsPvp())
			{
				return m_PvpTargetGroup;
			}
			return m_EnemyGroup;
		}
	}

	public static float BattleSpeed
	{
		get
		{
			return ms_BattleSpeed;
		}
		set
		{
			ms_BattleSpeed = value;
			// Time.timeScale is recomputed from both factors on every set, so the speed applies to
			// all scaled time in the game, including the WaitForSeconds delays in the coroutines
			// here.
			UnityEngine.Time.timeScale = ms_BattleSpeed * ms_BattleSpeedRate * PopDebug.DebugTimeScale;
		}
	}

	public static float BattleSpeedRate
	{
		get
		{
			return ms_BattleSpeedRate;
		}
		set
		{
			ms_BattleSpeedRate = value;
			UnityEngine.Time.timeScale = ms_BattleSpeed * ms_BattleSpeedRate * PopDebug.DebugTimeScale;
		}
	}

	public BattleResult m_BattleResult { get; set; }

	public BattleType m_BattleType { get; set; }

	/// <summary>
	/// Logs only when the value actually changes; assigning the same sequence twice is silent.
	/// </summary>
	public BattleSequence m_BattleSequence
	{
		get
		{
			return m_BattleSequence1;
		}
		set
		{
			if (m_BattleSequence1 != value)
			{
				m_BattleSequence1 = value;
				BattleStateTool.Log(Color.magenta, "BattleSequence - " + m_BattleSequence1);
			}
		}
	}

	/// <summary>
	/// TurnType_Server is the turn the server last announced, set by OnTurnStart even before the
	/// battle is running; TurnType_Local is the turn the client has actually started playing. They
	/// differ while the previous side is still animating, which OnTurnStart, OnAllMemberAttackEnd
	/// and the forced start after 5 seconds rely on.
	/// </summary>
	protected BattleTurnTypes TurnType_Local { get; set; }

	protected BattleTurnTypes TurnType_Server { get; set; }

	public bool IsPartyBattle => m_BattleType == BattleType.Party;

	public bool IsIntrudeBattle => m_BattleType == BattleType.Intrude || m_BattleType == BattleType.Helper;

	public int BattleMonsterObjectId => m_BattleMonsterObjectId;

	public bool IsBattleReadyComplete { get; set; }

	public bool IsSoloBattle => m_BattleUsers.Count == 1;

	public bool IsBattleMainPlayer => m_BattleMainObjectId == PlayerHeros.Player.BattleObjectId;

	public bool isBattleEndProcess => IsBattleEndProcess;

	public Dictionary<int, JsonData> IntrudeUsers => m_IntrudeUsers;

	public int TurnCount { get; set; }

	public int ContinuousBattleCount { get; set; }

	public int ContinuousBattleCountMax { get; set; }

	private void Awake()
	{
		instance = this;
		// The sequence starts at None so IsBattle is false, and the two battle groups are created
		// and linked before any battle request arrives.
		m_BattleSequence = BattleSequence.None;
		InitBattleGroup();
	}

	private void OnDestroy()
	{
		instance = null;
	}

	public JsonData GetBattleData()
	{
		return m_DuelRequestData;
	}

	/// <summary>
	/// Stores the request and moves to BattleWait; since IsBattle is false there, packets arriving
	/// before PrepareBattle has built the scene edit the stored data instead of members.
	/// </summary>
	public void BattleRequest(JsonData data, int battleObjectId)
	{
		m_BattleMonsterObjectId = battleObjectId;
		m_DuelRequestData = data;
		m_BattleSequence = BattleSequence.BattleWait;
	}

	/// <summary>
	/// True only for a Continuous battle on its last challenge; for example challenge 5 of
	/// max_challenge 5 is the boss stage, while 4 of 5 is not.
	/// </summary>
	private bool IsContinuousBattleBossStage()
	{
		if (ContinuousBattleCount == ContinuousBattleCountMax && m_BattleType == BattleType.Continuous)
		{
			return true;
		}
		return false;
	}

	public bool IsPvp()
	{
		if (m_BattleType == BattleType.Pvp)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Resets per-battle state, reads the continuous-battle counters, then runs the scene setup
	/// either at once or after a scenario or tutorial overlay is destroyed. The setup builds
	/// members from the stored data, switches UI and camera to battle, and schedules
	/// SEQ_StartBattle_Step1 one second later, unless the server already ended the battle, in which
	/// case it goes straight to OnBattleEnd.
	/// </summary>
	public virtual void PrepareBattle(BattleType type)
	{
		A2X.Log("PrepareBattle " + type);
		EventManager.dispatchEvent("PrepareBattle");
		UI_Utill.Destroy<PopMenu>(instantly: false);
		UI_Utill.Destroy<PopOption>(instantly: false);
		UI_Utill.Destroy<PopTitleMsgBox>(instantly: false);
		AutoMoveManager.StopAll(stopCallback: false);
		InitValue();
		m_BattleType = type;
		// The data is captured in a local because the setup sets m_DuelRequestData to null and may
		// run later, after an overlay event; edits made to this same JSON object by pre-start
		// handlers before then are still seen.
		JsonData data = m_DuelRequestData;
		if (type == BattleType.Continuous)
		{
			ContinuousBattleCount = data.GetInt("challenge");
			ContinuousBattleCountMax = data.GetInt("max_challenge");
		}
		Action innerFunc = delegate
		{
			PrepareBattleBasic(data);
			// When the local player turns out to be the host of an intrude battle, the battle is
			// played as Normal and a host-change notice is shown.
			if (m_BattleType == BattleType.Intrude && PlayerHeros.Player.BattleObjectId == m_BattleMainObjectId)
			{
				m_BattleType = BattleType.Normal;
				string msg = LocalizeManager.Translate("KEY_BattleHostChangeMsg");
				popSmallNotice.Pop(msg, 2f, isDarkBG: false, isSlideEffect: false);
			}
			DungeonPanel.Instance.SetBattleMode(on: true);
			BattlePanel.Instance.BattleStart();
			m_IsBattleMode = true;
			// Cleared only after PrepareBattleBasic, because CreatePlayerGroupMember reads the
			// dueler from it.
			m_DuelRequestData = null;
			m_PlayerGroup.SetAutoBattle(GameSetting.Battle_Auto);
			// Res_BattleEnd may have moved the sequence to BattleEnd while the overlay was open or
			// the members were built; the battle then ends without starting any turn.
			if (IsBattleEnd)
			{
				A2X.Log("씬 구성 다 됐는데 전투는 종료됐음!!");
				OnBattleEnd();
			}
			else
			{
				// The sequence becomes BattlePrepare right away, so IsBattle turns true and later
				// packets go to live members, while the first step runs one second later.
				DelayedCall.delayCall(1f, SEQ_StartBattle_Step1);
				m_BattleSequence = BattleSequence.BattlePrepare;
			}
		};
		// PvP starts immediately; otherwise the setup waits for the scenario popup or the tutorial
		// image to be destroyed, checked in that order. Each listener removes itself before
		// running, so the setup runs once.
		if (IsPvp())
		{
			innerFunc();
		}
		else if ((bool)PopScenarioScript.instance)
		{
			EventManager.addEventListener("PopScenarioScript destroy", delegate(ZEvent e)
			{
				EventManager.removeEventListener(e);
				innerFunc();
			});
		}
		else if ((bool)TutorialImage._inst)
		{
			EventManager.addEventListener("destroyedTutorialImage", delegate(ZEvent e)
			{
				EventManager.removeEventListener(e);
				innerFunc();
			});
		}
		else
		{
			innerFunc();
		}
	}

	/// <summary>
	/// A null field is rejected with an error log. The field is activated and its cells collected
	/// into the cell maps on every call, even when the same field is set again.
	/// </summary>
	public void SetBattleField(Transform battlefield)
	{
		if (battlefield == null)
		{
			A2X.LogError("battlefield == null");
			return;
		}
		battlefield.gameObject.SetActive(true);
		SetBattleBatchDummy(battlefield);
		if (battlefield != m_BattleField)
		{
			m_BattleField = battlefield;
		}
	}

	/// <summary>
	/// Takes the cells under the field's pos child, shows the background grid only when the
	/// showGrid preference is set, initializes every BattleCell and files it in the ally or enemy
	/// map by its team and index.
	/// </summary>
	private void SetBattleBatchDummy(Transform battleField)
	{
		Transform transform = battleField.FindChild("pos");
		bool active = ExtendPlayerPrefs.GetBool("showGrid", @default: false);
		transform.Find("Cell_bg").gameObject.SetActive(active);
		List<BattleCell> componentsRecursively = UI_Utill.GetComponentsRecursively<BattleCell>(transform.gameObject);
		for (int i = 0; i < componentsRecursively.Count; i++)
		{
			BattleCell battleCell = componentsRecursively[i];
			battleCell.Initilize();
			if (battleCell.m_TeamType == BattleCell.TeamTypes.Ally)
			{
				m_AllyCells.Add(battleCell.m_CellIndex, battleCell);
			}
			else
			{
				m_EnemyCells.Add(battleCell.m_CellIndex, battleCell);
			}
		}
	}

	/// <summary>
	/// Builds one BattleUser with members for each entry of the plrs array; the entry whose usn
	/// matches the dueler sets the main object id, and the local account's entry takes the
	/// local-player path while all others take the remote path.
	/// </summary>
	public void CreatePlayerGroupMember(JsonData members)
	{
		PlayerAllyCharacterList.HideAll(withDestory: false);
		foreach (JsonData listDatum in members.ListData)
		{
			JsonData jsonData = listDatum.GetObject("data");
			string usn = jsonData.GetString("usn");
			bool isLocalUser = UserAccount.USN == usn;
			string duelerUsn = m_DuelRequestData.GetString("dueler");
			if (duelerUsn == usn)
			{
				m_BattleMainObjectId = listDatum.GetInt("object_id");
			}
			if (isLocalUser)
			{
				JsonToAllyBattleMember_Player(listDatum);
			}
			else
			{
				JsonToAllyBattleMember_Other(listDatum);
			}
		}
	}

	/// <summary>
	/// Registers the local player: the hero's object id from the data becomes
	/// PlayerHeros.Player.BattleObjectId, which later lookups of the local BattleUser use as key,
	/// and the local hero plus each listed ally mob from the local ally list are added as
	/// player-controlled members.
	/// </summary>
	public void JsonToAllyBattleMember_Player(JsonData json_a_user)
	{
		JsonData jsonData = json_a_user.GetObject("data");
		string usn = jsonData.GetString("usn");
		string nick_name = jsonData.GetString("nick_name");
		int objectId = json_a_user.GetInt("object_id");
		PlayerHeros.Player.BattleObjectId = objectId;
		BattleUser battleUser = new BattleUser();
		battleUser.LeaderObjectId = objectId;
		battleUser.UserName = nick_name;
		battleUser.USN = usn;
		battleUser.IsBattleReady = false;
		m_BattleUsers.Add(objectId, battleUser);
		// A dead member is hidden entirely, while a living one keeps its actor active but hides
		// its model until BattleEnterAnimation shows it after the duel-ready response.
		Action<BattleMember, JsonData> func_Die = delegate(BattleMember battleMember, JsonData json)
		{
			battleMember.Actor.Status.IsDie = json.GetBool("is_died");
			if (battleMember.Actor.Status.IsDie)
			{
				battleMember.Actor.SetActive(isActive: false);
			}
			else
			{
				battleMember.Actor.ModelObject.SetActive(false);
			}
		};
		Func<CActor, JsonData, BattleMember> func_BattleMember = delegate(CActor actor, JsonData json)
		{
			actor.Status.USN = usn;
			actor.BattleObjectId = json.GetInt("object_id");
			BattleMember battleMember = m_PlayerGroup.AddMember(actor, isPlayerMember: true);
			battleMember.UserName = nick_name;
			battleUser.Members.Add(battleMember);
			func_Die(battleMember, json);
			return battleMember;
		};
		func_BattleMember(PlayerHeros.Player, json_a_user);
		if (json_a_user.ContainsKey("ally_mobs"))
		{
			JsonData jsonData2 = json_a_user.GetArray("ally_mobs");
			foreach (JsonData listDatum in jsonData2.ListData)
			{
				string id = listDatum.GetString("item_id");
				CAlly cAlly = PlayerAllyCharacterList.Find(id);
				cAlly.SetActive(active: true);
				func_BattleMember(cAlly, listDatum);
			}
		}
		// Fury and its maximum are taken from the user entry, not from any member.
		m_PlayerGroup.InitMaxFury(json_a_user.GetInt("fury"), json_a_user.GetInt("max_fury"));
	}

	/// <summary>
	/// Registers another player's hero and ally mobs as non-player members of the player group.
	/// Missing is_ready counts as ready and missing is_wipeout as not wiped out; only ready users
	/// are placed in cells and get tombs for dead members, so a user that is not ready stays
	/// unplaced until Res_DuelReadyEvent.
	/// </summary>
	public void JsonToAllyBattleMember_Other(JsonData json_a_user)
	{
		JsonData jsonData = json_a_user.GetObject("data");
		string usn = jsonData.GetString("usn");
		string nick_name = jsonData.GetString("nick_name");
		int objectId = json_a_user.GetInt("object_id");
		bool is_ready = JsonDataExtension.TryValue(json_a_user, "is_ready", @default: true);
		bool is_wipeout = JsonDataExtension.TryValue(json_a_user, "is_wipeout", @default: false);
		BattleUser battleUser = new BattleUser();
		battleUser.LeaderObjectId = objectId;
		battleUser.UserName = nick_name;
		battleUser.USN = usn;
		battleUser.IsWipeOut = is_wipeout;
		battleUser.IsBattleReady = is_ready;
		m_BattleUsers.Add(battleUser.LeaderObjectId, battleUser);
		// A dead member is put into its death state; a tomb is made only for a ready user, whose
		// members have cells.
		Action<bool, BattleMember, JsonData> func_Die = delegate(bool ready, BattleMember battleMember, JsonData json)
		{
			battleMember.Actor.Status.IsDie = json.GetBool("is_died");
			if (battleMember.IsDied)
			{
				battleMember.Actor.SetDieState();
				if (ready)
				{
					Tomb.CreateTomb(battleMember.Actor);
				}
			}
		};
		// A ready member without cell_index is logged as an error and left unplaced; otherwise it
		// is placed on its ally cell.
		Action<bool, BattleMember, JsonData> func_Ready = delegate(bool ready, BattleMember battleMember, JsonData json)
		{
			if (ready)
			{
				if (!json.ContainsKey("cell_index"))
				{
					A2X.LogError("ready를 했는데 왜 cell_index가 없어? : " + JsonDataExtension.ToDecodeString(json_a_user));
				}
				else
				{
					battleMember.Cell_Index = JsonDataExtension.TryValue<int>(json, "cell_index", 0);
					SetBattleBatch(battleMember, battleMember.GetBattleCell());
				}
			}
		};
		Func<CActor, JsonData, BattleMember> func_BattleMember = delegate(CActor actor, JsonData json)
		{
			actor.Status.USN = usn;
			actor.name += "_battle";
			actor.BattleObjectId = json.GetInt("object_id");
			BattleMember battleMember = m_PlayerGroup.AddMember(actor, false);
			battleMember.UserName = nick_name;
			battleUser.Members.Add(battleMember);
			// Placement runs before the death step, so a dead member of a ready user already
			// stands on its cell when its tomb is made.
			func_Ready(is_ready, battleMember, json);
			func_Die(is_ready, battleMember, json);
			return battleMember;
		};
		COtherHero hero = OtherPlayerManager.CreatePlayer_battleServer(json_a_user);
		func_BattleMember(hero, json_a_user);
		if (json_a_user.ContainsKey("ally_mobs"))
		{
			JsonData jsonData2 = json_a_user.GetArray("ally_mobs");
			foreach (JsonData listDatum in jsonData2.ListData)
			{
				CAlly ally = PlayerHeros.JsonToOtherAllyCharacter(listDatum);
				func_BattleMember(ally, listDatum);
			}
		}
		// When the leader joins already wiped out, the battle panel shows the
		// wait-for-leader-revive message.
		if (objectId == m_BattleMainObjectId && is_wipeout && BattlePanel.Instance != null)
		{
			BattlePanel.Instance.ShowWaitOtherPlayerAttack(LM.Tr("KEY_WaitLeaderRevive"));
		}
		// Rank defaults to 1 when rank_level is missing.
		hero.Status.RANK = JsonDataExtension.TryValue<int>(json_a_user, "rank_level", 1);
		PopNewMeetHero.Add(hero);
	}

	/// <summary>
	/// Fills the PvP enemy side from the detail data of one fixed character: once the
	/// OtherPlayerInfo is created, its party members become enemies in order, member i getting
	/// object id i + 1 and cell i + 1, so the first member sits in cell 1. Nothing is created when
	/// the request returns a nonzero code.
	/// </summary>
	private void CreateEnemyGroupMemberPvp()
	{
		if (m_BattleMonParentObject == null)
		{
			m_BattleMonParentObject = new GameObject("BattleMon");
		}
		ClientNet.webServer.REQ_CharacterInfoDetail("58aa496a7dcd9e67365deb5d", "Detail", false, delegate(int rcode, JsonData data2)
		{
			if (rcode == 0)
			{
				OtherPlayerInfo pInfo = new OtherPlayerInfo();
				pInfo.Create(data2, delegate
				{
					for (int i = 0; i < pInfo.m_partyGroup.Members.Length; i++)
					{
						CActor cActor = pInfo.m_partyGroup.Members[i];
						cActor.SetActive(isActive: true);
						cActor.Status.IFF = IFFType.Enemy;
						cActor.transform.parent = m_BattleMonParentObject.transform;
						cActor.BattleObjectId = i + 1;
						BattleMember battleMember = m_EnemyGroup.AddMember(cActor);
						battleMember.Cell_Index = i + 1;
						SetBattleBatch(battleMember, battleMember.GetBattleCell());
						cActor.MakeBattleArrow();
						cActor.ShowBattleArrow(isShow: false);
						BattleHP.Create(cActor);
					}
				});
			}
		});
	}

	/// <summary>
	/// Creates one monster per entry, placed by cell_index, with its active skills added in array
	/// order. A dead monster is hidden; a living one starts from the given hp, or full HP when hp
	/// is missing, and gets a normal HP bar if its type is Normal or the boss bar otherwise. Every
	/// monster gets a hidden battle arrow.
	/// </summary>
	private void CreateEnemyGroupMember(JsonData enemysData)
	{
		if (m_BattleMonParentObject == null)
		{
			m_BattleMonParentObject = new GameObject("BattleMon");
		}
		foreach (JsonData listDatum in enemysData.ListData)
		{
			CMonster cMonster = ActorManager.CreateEnemyMonster(listDatum.GetString("id"));
			cMonster.transform.parent = m_BattleMonParentObject.transform;
			cMonster.BattleObjectId = listDatum.GetInt("object_id");
			cMonster.SetMaxHP(listDatum.GetInt("max_hp"));
			cMonster.Status.GRADE = listDatum.GetInt("grade");
			BattleMember battleMember = m_EnemyGroup.AddMember(cMonster);
			battleMember.Cell_Index = listDatum.GetInt("cell_index");
			SetBattleBatch(battleMember, battleMember.GetBattleCell());
			JsonData jsonData = listDatum.GetArray("skills");
			for (int i = 0; i < jsonData.Count; i++)
			{
				JsonData json = jsonData[i] as JsonData;
				CMonActiveSkill skill = new CMonActiveSkill(json);
				cMonster.Skill.AddSkill(isActiveSkill: true, i, skill);
			}
			bool isDied = (cMonster.Status.IsDie = listDatum.GetBool("is_died"));
			if (isDied)
			{
				cMonster.SetActive(isActive: false);
			}
			else
			{
				if (listDatum.ContainsKey("hp"))
				{
					int hp = listDatum.GetInt("hp");
					cMonster.SetHP(hp);
				}
				else
				{
					cMonster.RecoveryMaxHP();
				}
				if (cMonster.Type == MonsterTypes.Normal)
				{
					BattleHP.Create(cMonster);
				}
				else
				{
					BattleHP_Boss.Create(cMonster);
				}
			}
			cMonster.MakeBattleArrow();
			cMonster.ShowBattleArrow(isShow: false);
		}
	}

	/// <summary>
	/// The turn type from the data is used only while no turn has been announced; OnTurnStart
	/// records the server turn even before the battle runs, and that newer value is kept.
	/// </summary>
	private void PrepareBattleBasic(JsonData data)
	{
		JsonData jsonData = data.GetArray("monsters");
		JsonData jsonData2 = data.GetArray("plrs");
		if (TurnType_Server == BattleTurnTypes.NONE)
		{
			string turnType = data.GetString("turn_type");
			TurnType_Local = (TurnType_Server = turnType.ParseEnum<BattleTurnTypes>());
			BattleStateTool.Log("PrepareBattleBasic - BattleTurnTypes : " + turnType);
		}
		else
		{
			BattleStateTool.Log("PrepareBattleBasic - PreBattleTurnTypes : " + TurnType_Server);
		}
		CreatePlayerGroupMember(jsonData2);
		if (IsPvp())
		{
			CreateEnemyGroupMemberPvp();
		}
		else
		{
			CreateEnemyGroupMember(jsonData);
		}
		PlayerControlManager.ChangeCamera(CameraMode.Battle);
	}

	/// <summary>
	/// Resets the per-battle flags and the packet, effect, HP and exit lists; PrepareBattle calls
	/// it before the battle type is set.
	/// </summary>
	private void InitValue()
	{
		IsBattleReadyComplete = false;
		IsDoingActorAttack = false;
		TurnCount = 0;
		ContinuousBattleCount = 0;
		ContinuousBattleCountMax = 0;
		IsFirstTurnStart = true;
		IsBattleEndProcess = false;
		m_AttackPacketQueue.Clear();
		m_CacheStateEffects.Clear();
		m_HPUpdateLists.Clear();
		m_ExitWaitActor.Clear();
	}

	/// <summary>
	/// The groups are added as components only once, then linked to each other as match groups, and
	/// the player group's end-of-actions callback is routed to OnEndPlayerAction.
	/// </summary>
	protected virtual void InitBattleGroup()
	{
		if (m_PlayerGroup == null)
		{
			m_PlayerGroup = gameObject.AddComponent<PlayerGroup>();
		}
		if (m_EnemyGroup == null)
		{
			m_EnemyGroup = gameObject.AddComponent<MonsterGroup>();
		}
		m_PlayerGroup.On_EndAction = OnEndPlayerAction;
		m_PlayerGroup.MatchGroup = m_EnemyGroup;
		m_EnemyGroup.MatchGroup = m_PlayerGroup;
	}

	/// <summary>
	/// Either ends a battle that already finished or starts it. In a monster turn the client waits
	/// in SEQ_StartBattleWait_Step1 and re-runs this step at the next player turn; otherwise it
	/// sends the duel-ready request. Outside PvP, the battleChat tutorial during quest QS_0003 or
	/// the help tutorial on a continuous boss stage can hold the start until that tutorial's
	/// completion event.
	/// </summary>
	protected virtual void SEQ_StartBattle_Step1()
	{
		if (IsBattleEnd)
		{
			A2X.Log("씬 구성 다 됐는데 전투는 종료됐음!!");
			OnBattleEnd();
		}
		else
		{
			Action StartBattle = delegate
			{
				if (TurnType_Server == BattleTurnTypes.MONSTER_TURN)
				{
					StartCoroutine(SEQ_StartBattleWait_Step1());
					BattleStateTool.DrawSeprate(Color.magenta, "BattleStartWait - EnemyturnStart");
				}
				else
				{
					ClientNet.webSocket.REQ_DuelReady(null);
					BattleStateTool.DrawSeprate(Color.magenta, "BattleStart");
				}
			};
			if (IsPvp())
			{
				StartBattle();
			}
			else if (!TutorialManager.isCompleteEventTutorial("battleChat") && QuestManager.m_progressQuestInfo != null && QuestManager.m_progressQuestInfo.quest_id == "QS_0003")
			{
				// When TutorialStart returns false no listener is added and the battle starts at
				// once.
				if (TutorialManager.TutorialStart("battleChat"))
				{
					EventManager.addEventListener("tutorial_complete_battleChat", delegate(ZEvent e)
					{
						EventManager.removeEventListener(e);
						StartBattle();
					});
				}
				else
				{
					StartBattle();
				}
			}
			else if (IsContinuousBattleBossStage())
			{
				if (TutorialManager.TutorialStart("help"))
				{
					EventManager.addEventListener("tutorial_complete_help", delegate(ZEvent e)
					{
						EventManager.removeEventListener(e);
						StartBattle();
					});
				}
				else
				{
					StartBattle();
				}
			}
			else
			{
				StartBattle();
			}
		}
	}

	/// <summary>
	/// Applies one member's server snapshot: mana and HP, death, cell placement when cell_index is
	/// present, a tomb for a dead ally that has none yet, an HP bar for a living non-player member,
	/// and every listed state effect. Members of the side whose turn it is keep the server's
	/// attack-ended flag through InitStatus; all others start fresh.
	/// </summary>
	private void OnDuelReay_BattleMember(JsonData json_plr, BattleMember member, bool isPlayerTeam)
	{
		if (member != null && !(member.Actor == null))
		{
			int objectId = json_plr.GetInt("object_id");
			member.Actor.SetMaxMana(json_plr.GetInt("max_mana"));
			member.Actor.SetMana(json_plr.GetInt("mana"));
			member.Actor.SetMaxHP(json_plr.GetInt("max_hp"));
			member.Actor.SetHP(json_plr.GetInt("hp"));
			bool isDied = json_plr.GetBool("is_died");
			bool isAttackEnd = JsonDataExtension.TryValue<bool>(json_plr, "is_atk_end", @default: false);
			member.Actor.Status.IsDie = isDied;
			if (json_plr.ContainsKey("cell_index"))
			{
				int cellIndex = json_plr.GetInt("cell_index");
				member.Cell_Index = cellIndex;
				BattleCell.TeamTypes teamType = (isPlayerTeam ? BattleCell.TeamTypes.Ally : BattleCell.TeamTypes.Enemy);
				BattleCell cell = GetCell(teamType, cellIndex);
				SetBattleBatch(member, cell);
			}
			if (isDied)
			{
				member.Actor.SetDieState();
				if (isPlayerTeam && HasParent<CActor, Tomb>.Find(member.Actor) == null)
				{
					Tomb.CreateTomb(member.Actor);
				}
			}
			else
			{
				if (!member.IsPlayerMember)
				{
					BattleHP.Create(member.Actor);
				}
				JsonData jsonData = json_plr.GetObject("effects");
				if (jsonData.Count > 0)
				{
					// All effects of the member share the one effect_abnormals value, cast to
					// EffectFlags, and each is wrapped as effected plus effect, the layout the
					// effect packet handlers here read.
					int effectAbnormals = json_plr.GetInt("effect_abnormals");
					foreach (JsonData listDatum in jsonData.ListData)
					{
						JsonData jsonData2 = new JsonData();
						jsonData2.Add("effected", member.BattleObjectId);
						jsonData2.Add("effect", listDatum);
						string effectId = listDatum.GetString("id");
						member.Actor.AddStateEffect(effectId, (EffectFlags)effectAbnormals, jsonData2);
					}
				}
			}
			// For example an ally during PLAYER_TURN with is_atk_end true gets InitStatus(true),
			// while the same ally during MONSTER_TURN gets InitStatus() whatever the flag says.
			bool isPlayerTurnMember = isPlayerTeam && TurnType_Server == BattleTurnTypes.PLAYER_TURN;
			bool isEnemyTurnMember = !isPlayerTeam && TurnType_Server == BattleTurnTypes.MONSTER_TURN;
			if (isPlayerTurnMember || isEnemyTurnMember)
			{
				member.InitStatus(isAttackEnd);
				if (isAttackEnd)
				{
					BattleStateTool.Log("<{0}> is_atk_end == true", objectId);
				}
			}
			else
			{
				member.InitStatus();
			}
		}
	}

	/// <summary>
	/// Handles the server's answer to the local duel-ready request: unless the battle already
	/// ended, it marks the local user ready, applies snapshots to every player, their ally mobs and
	/// every monster, sets speed and turn counter, and hands SEQ_StartBattle_Step2 to the
	/// BattleStart panel while the local members play their entry animation.
	/// </summary>
	public void Res_DuelReady(int rcode, JsonData data)
	{
		if (IsBattleEnd)
		{
			A2X.Log("씬 구성 다 됐는데 전투는 종료됐음!!");
			OnBattleEnd();
			return;
		}
		AudioLive.PlayClip("Hit_Critical", mute: true);
		IsBattleReadyComplete = true;
		Action<JsonData, bool> action = delegate(JsonData memberData, bool isAlly)
		{
			int objectId = memberData.GetInt("object_id");
			BattleMember member = null;
			// Members are looked up by object id in the group of their side; entries without a
			// matching member are skipped.
			member = ((!isAlly) ? m_EnemyGroup.GetMember(objectId) : m_PlayerGroup.GetMember(objectId));
			if (member != null)
			{
				OnDuelReay_BattleMember(memberData, member, isAlly);
			}
		};
		BattleUser battleUser = m_BattleUsers[PlayerHeros.Player.BattleObjectId];
		battleUser.IsBattleReady = true;
		JsonData jsonData = data.GetArray("plrs");
		foreach (JsonData listDatum in jsonData.ListData)
		{
			action(listDatum, arg2: true);
			if (listDatum.ContainsKey("ally_mobs"))
			{
				JsonData jsonData2 = listDatum.GetArray("ally_mobs");
				foreach (JsonData listDatum2 in jsonData2.ListData)
				{
					action(listDatum2, arg2: true);
				}
			}
		}
		JsonData jsonData3 = data.GetArray("monsters");
		foreach (JsonData listDatum3 in jsonData3.ListData)
		{
			action(listDatum3, arg2: false);
		}
		// Speed falls back to 1 when battle_speed is missing, zero or negative.
		float battleSpeed = 1f;
		if (data.ContainsKey("battle_speed"))
		{
			battleSpeed = data.GetFloat("battle_speed");
			if (battleSpeed <= 0f)
			{
				battleSpeed = 1f;
			}
			if (IsBattleMainPlayer && PlayerHeros.Account.option.battle_speed != battleSpeed)
			{
				A2X.LogError($"왜 내가 가지고 있는 배속이랑 다르게 오는가? Local : {PlayerHeros.Account.option.battle_speed}, Server : {battleSpeed}");
			}
		}
		OnChangeBattleSpeed(battleSpeed, showMessage: false);
		// One less than the server tick, since PlayerTurnStart adds one: a turn_tick of 3 gives 2
		// here and 3 once the player turn starts.
		TurnCount = data.GetInt("turn_tick") - 1;
		PlayerHeros.Player.OnBattleStart();
		BattleStart panel = (BattleStart)NGUIScene.GetPanel("BattleStart");
		panel.Show(SEQ_StartBattle_Step2);
		StartCoroutine(BattleEnterAnimation());
	}

	/// <summary>
	/// Shows each living member of the local user with an HP bar and entry animation, waiting a
	/// random 0.05 to 0.2 seconds after every member, dead or alive, so entries are staggered; in
	/// an intrude or helper battle the hero then greets the others.
	/// </summary>
	private IEnumerator BattleEnterAnimation()
	{
		BattleUser user = GetBattleUser(PlayerHeros.Player.BattleObjectId);
		for (int i = 0; i < user.Members.Count; i++)
		{
			BattleMember battleMember = user.Members[i];
			if (battleMember != null)
			{
				if (!battleMember.IsDied)
				{
					battleMember.Actor.ModelObject.SetActive(true);
					BattleHP.Create(battleMember.Actor);
					battleMember.Actor.BattleEnter();
				}
				float delay = UnityEngine.Random.Range(0.05f, 0.2f);
				yield return new WaitForSeconds(delay);
			}
		}
		if (IsIntrudeBattle)
		{
			PlayerHeros.Player.PlayVoice("BattleHelp");
			BattleChat.SendHelloMessage();
		}
	}

	/// <summary>
	/// Enters the Battle sequence and starts the turn the server last announced; with no turn yet,
	/// it only enters Battle, and OnTurnStart starts the turn later because the sequence is then
	/// past BattlePrepare.
	/// </summary>
	protected virtual IEnumerator SEQ_StartBattle_Step2()
	{
		if (IsBattleEnd)
		{
			OnBattleEnd();
		}
		else if (TurnType_Server == BattleTurnTypes.NONE)
		{
			BattleStateTool.Log("TURN이 None이면 진행하지 않고 턴 패킷이 오기를 기다린다");
			m_BattleSequence = BattleSequence.Battle;
		}
		else if (TurnType_Server == BattleTurnTypes.PLAYER_TURN)
		{
			m_BattleSequence = BattleSequence.Battle;
			PlayerTurnStart();
		}
		else if (TurnType_Server == BattleTurnTypes.MONSTER_TURN)
		{
			m_BattleSequence = BattleSequence.Battle;
			EnemyTurnStart();
		}
		yield return null;
	}

	/// <summary>
	/// Another player reported ready with their cell and their ally mobs' cells. Before the battle,
	/// that player's stored entry gets is_ready and the cells. During it, a known user's members
	/// are placed, with tombs for dead ones, while an intruder keeps the ready data and enters at
	/// once unless a monster turn is running.
	/// </summary>
	public void Res_DuelReadyEvent(int rcode, JsonData data)
	{
		int objectId = data.GetInt("object_id");
		if (!IsBattle)
		{
			JsonData jsonData = m_DuelRequestData.GetArray("plrs");
			foreach (JsonData listDatum in jsonData.ListData)
			{
				if (objectId == listDatum.GetInt("object_id"))
				{
					listDatum["is_ready"] = true;
					if (listDatum.ContainsKey("cell_index"))
					{
						listDatum["cell_index"] = data.GetInt("cell_index");
					}
					else
					{
						listDatum.Add("cell_index", data.GetInt("cell_index"));
					}
					JsonData jsonData2 = listDatum.GetArray("ally_mobs");
					JsonData jsonData3 = data.GetArray("ally_mobs");
					foreach (JsonData listDatum2 in jsonData2.ListData)
					{
						int allyObjectId = listDatum2.GetInt("object_id");
						foreach (JsonData listDatum3 in jsonData3.ListData)
						{
							if (allyObjectId == listDatum3.GetInt("object_id"))
							{
								if (listDatum2.ContainsKey("cell_index"))
								{
									listDatum2["cell_index"] = listDatum3.GetInt("cell_index");
								}
								else
								{
									listDatum2.Add("cell_index", listDatum3.GetInt("cell_index"));
								}
								break;
							}
						}
					}
					BattleStateTool.Log("[전투가 발생하기 전에 누군가가 Ready를 하였다] " + JsonDataExtension.ToNiceString(listDatum));
					break;
				}
			}
			return;
		}
		BattleUser battleUser = GetBattleUser(objectId);
		if (battleUser != null)
		{
			JsonData jsonData4 = data.GetArray("ally_mobs");
			foreach (BattleMember member in battleUser.Members)
			{
				int cellIndex;
				if (member.Actor is CHero)
				{
					cellIndex = data.GetInt("cell_index");
				}
				else
				{
					// An ally mob's cell is the one listed for its object id in the packet's
					// ally_mobs array.
					JsonData allyData = (JsonData)jsonData4.ListData.Find((object ally) => ((JsonData)ally).GetInt("object_id") == member.BattleObjectId);
					cellIndex = allyData.GetInt("cell_index");
				}
				member.Cell_Index = cellIndex;
				BattleCell cell = GetCell(BattleCell.TeamTypes.Ally, cellIndex);
				SetBattleBatch(member, cell);
				if (member.IsDied)
				{
					Tomb.CreateTomb(member.Actor);
				}
				else
				{
					member.Actor.SetActive(isActive: true);
				}
			}
			battleUser.IsBattleReady = true;
		}
		else if (m_IntrudeUsers.ContainsKey(objectId))
		{
			JsonData jsonData6 = m_IntrudeUsers[objectId];
			jsonData6.Add("ready_data", data);
			// During a monster turn the intruder stays in m_IntrudeUsers with its ready data and
			// is entered by ProcessIntrudeWaitUsers at the next player turn.
			if (TurnType_Local == BattleTurnTypes.MONSTER_TURN)
			{
				return;
			}
			m_IntrudeUsers.Remove(objectId);
			EnterIntrudeUser(jsonData6);
		}
		else
		{
			A2X.LogWarning("난입도 아니고, 미리 들어온 유저도 아니고, 무슨상황인가?");
		}
	}

	/// <summary>
	/// Shows the waiting message and polls every fixed update until the server announces a player
	/// turn, then re-runs SEQ_StartBattle_Step1. An ended battle is treated as lost, and a leave
	/// stops the wait.
	/// </summary>
	private IEnumerator SEQ_StartBattleWait_Step1()
	{
		BattlePanel.Instance.ShowWaitOtherPlayerAttack(null);
		while (TurnType_Server != BattleTurnTypes.PLAYER_TURN)
		{
			if (IsBattleEnd)
			{
				m_BattleResult = BattleResult.Lose;
				OnBattleEnd();
				yield break;
			}
			if (m_BattleSequence == BattleSequence.BattleLeave)
			{
				yield break;
			}
			yield return new WaitForFixedUpdate();
		}
		SEQ_StartBattle_Step1();
	}

	/// <summary>
	/// Records the server turn first; nothing else happens until the battle passes BattlePrepare,
	/// since SEQ_StartBattle_Step2 then starts the recorded turn. The previous group is the other
	/// side. If it is still acting, a check runs after 5 seconds and forces the start only when
	/// TurnCount has not changed and the local turn still differs; otherwise the previous turn's
	/// state is cleared and the new turn starts at once.
	/// </summary>
	public void OnTurnStart(JsonData data, BattleTurnTypes turnType)
	{
		TurnType_Server = turnType;
		BattleStateTool.Log("서버에서 턴 시작 - " + TurnType_Server.ToString() + " START");
		if (m_BattleSequence <= BattleSequence.BattlePrepare)
		{
			return;
		}
		BattleGroup prevGroup = null;
		Action turnStartFunc = null;
		if (turnType == BattleTurnTypes.PLAYER_TURN)
		{
			prevGroup = m_EnemyGroup;
			turnStartFunc = PlayerTurnStart;
		}
		else
		{
			prevGroup = m_PlayerGroup;
			turnStartFunc = EnemyTurnStart;
		}
		if (!IsFirstTurnStart && !prevGroup.IsAllMemberActionEnd(false))
		{
			string msg = string.Format("OnTurnStart - {0}턴을 시작할 준비가 되어있지않다. 아직 캐릭터가 연출중이다.", turnType);
			BattleStateTool.Log(msg);
			int CurrentTurn = TurnCount;
			// For example an enemy turn announced at TurnCount 4 while player members still act is
			// normally started by OnAllMemberAttackEnd; this check forces it after 5 seconds only
			// if TurnCount is still 4 and the local turn is still PLAYER_TURN.
			DelayedCall.delayCall(5f, delegate
			{
				if (CurrentTurn == TurnCount && TurnType_Local != TurnType_Server)
				{
					msg = string.Format("OnTurnStart - 5초 기달려봤는데 그대로 인거 같아서 강제로 게임을 진행한다.", turnType);
					A2X.LogError(msg);
					BattleStateTool.Log(msg);
					PrevTurnStateClear(prevGroup);
					turnStartFunc();
				}
			});
		}
		else
		{
			PrevTurnStateClear(prevGroup);
			turnStartFunc();
		}
	}

	/// <summary>
	/// Removes members of players who left during the monster turn. After a player turn, any enemy
	/// flagged with a dead sign but not marked dead is made to die and logged.
	/// </summary>
	public void OnTurnEnd(JsonData data, BattleTurnTypes turnType)
	{
		BattleStateTool.Log("서버에서 턴 종료 - " + turnType.ToString() + " END");
		ExitUserProcess();
		if (turnType == BattleTurnTypes.PLAYER_TURN)
		{
			foreach (BattleMember member in m_EnemyGroup.m_BattleMembers)
			{
				if (member.Actor.IsDeadSign && !member.Actor.Status.IsDie)
				{
					member.Actor.TurnOnHitDie();
					A2X.LogError("왜 안죽니...? " + member.Actor.Status.NAME + " " + member.BattleObjectId);
				}
			}
		}
	}

	/// <summary>
	/// Each player turn adds one to TurnCount and becomes the local turn before listeners and the
	/// turn process run.
	/// </summary>
	protected void PlayerTurnStart()
	{
		TurnCount++;
		TurnType_Local = BattleTurnTypes.PLAYER_TURN;
		IsFirstTurnStart = false;
		if (BattleHP.Root != null)
		{
			BattleHP.Root.ZOrderSorting();
		}
		BattleStateTool.DrawSeprate(Color.cyan, string.Empty);
		BattleStateTool.Log(Color.cyan, "PlayerTurnStart - {0}", TurnCount);
		if (On_PlayerTurnStart != null)
		{
			On_PlayerTurnStart(TurnCount);
		}
		StartCoroutine(PlayerTurnStartProcess());
		EventManager.dispatchEvent("PlayerTurnStart");
	}

	/// <summary>
	/// Waiting intruders enter first, then pending turn_end HP updates of enemies play out. If
	/// m_PlayerGroup.Ready() returns true, an intrude or helper battle whose leader already ended
	/// attacking auto-attacks each local member able to act. Otherwise a pending revive is sent,
	/// or, when all members have ended, the player side's actions end at once, after one extra
	/// second in a solo battle.
	/// </summary>
	private IEnumerator PlayerTurnStartProcess()
	{
		if (m_IntrudeUsers.Count > 0)
		{
			yield return ProcessIntrudeWaitUsers();
		}
		yield return StartCoroutine(Wait_TickDamageAnimation(m_EnemyGroup));
		BattleUser localUser = m_BattleUsers[PlayerHeros.Player.BattleObjectId];
		if (m_PlayerGroup.Ready())
		{
			if (IsIntrudeBattle)
			{
				bool IsBattleMainPlayerAttackEnd = m_BattleUsers.ContainsKey(m_BattleMainObjectId) && m_BattleUsers[m_BattleMainObjectId].IsAttackEnd;
				if (IsBattleMainPlayerAttackEnd)
				{
					BattleStateTool.Log(Color.blue, "리더가 AttackEnd를 한 상태니까 자동으로 공격한다. ");
					foreach (BattleMember playerMemeber in localUser.Members)
					{
						if (playerMemeber.IsCanAction)
						{
							m_PlayerGroup.AutoPlayAttack(playerMemeber);
						}
					}
				}
			}
		}
		else if (localUser.IsReviveWait)
		{
			localUser.IsReviveWait = false;
			SendRevive();
		}
		else if (m_PlayerGroup.IsAllMemberActionEnd(true))
		{
			BattleStateTool.Log(Color.blue, "m_PlayerGroup.Ready() == false");
			m_PlayerGroup.Log_IsAllPlayerActionEnd();
			if (IsSoloBattle)
			{
				yield return new WaitForSeconds(1f);
			}
			OnEndPlayerAction();
		}
	}

	/// <summary>
	/// In a solo battle the attack end is sent after 0.5 seconds, and only if the battle is still
	/// in the Battle sequence. With other players, input checks stop, the waiting display starts
	/// when any other user has not ended, and the attack end is sent at once.
	/// </summary>
	private void OnEndPlayerAction()
	{
		BattleStateTool.Log(Color.cyan, "EndPlayerAction - {0}", TurnCount);
		BattleStateTool.DrawSeprate(Color.cyan, string.Empty);
		if (IsBattleEnd)
		{
			return;
		}
		if (IsSoloBattle)
		{
			DelayedCall.delayCall(0.5f, delegate
			{
				if (m_BattleSequence == BattleSequence.Battle)
				{
					ClientNet.webSocket.Req_AttackEnd(BattleTurnTypes.PLAYER_TURN);
				}
			});
			return;
		}
		BattlePanel.Instance.StopInputCheck();
		// The local user is skipped; for example with three users where one other has ended and
		// one has not, the result is false and the waiting cells are shown.
		bool isAllAttackEnd = m_BattleUsers.Values.All((BattleUser user) => user.LeaderObjectId == PlayerHeros.Player.BattleObjectId || user.IsAttackEnd);
		if (!isAllAttackEnd)
		{
			SetWaitOtherPlayerAttack(isWait: true);
		}
		ClientNet.webSocket.Req_AttackEnd(BattleTurnTypes.PLAYER_TURN);
	}

	/// <summary>
	/// Server notice that some user ended attacking. A failure code is only logged, and nothing
	/// happens before the duel-ready response. The user with that object id is marked ended; if it
	/// is the leader of an intrude or helper battle during a running player turn, each local member
	/// that is battle-ready but neither turn-ready nor started is auto-attacked.
	/// </summary>
	public void OnPlayerAttackEnd(int rcode, JsonData data)
	{
		if (rcode != 0)
		{
			BattleStateTool.Log(Color.red, "OnPlayerAttackEnd - Failed : " + rcode);
			A2X.LogError("OnPlayerAttackEnd - Failed : " + rcode);
		}
		else
		{
			if (!IsBattleReadyComplete)
			{
				return;
			}
			BattleUser battleUser = null;
			if (m_BattleUsers.ContainsKey(PlayerHeros.Player.BattleObjectId))
			{
				battleUser = m_BattleUsers[PlayerHeros.Player.BattleObjectId];
			}
			if (battleUser != null)
			{
				int objectId = data.GetInt("object_id");
				BattleStateTool.Log(Color.red, "AttackEnd - {0} {1}", objectId, ((BattleTurnTypes)JsonDataExtension.TryValue<int>(data, "turn_type", 0)).ToString());
				if (m_BattleUsers.ContainsKey(objectId))
				{
					m_BattleUsers[objectId].IsAttackEnd = true;
				}
				if (objectId == m_BattleMainObjectId && IsIntrudeBattle && TurnType_Local == BattleTurnTypes.PLAYER_TURN && m_BattleSequence == BattleSequence.Battle)
				{
					foreach (BattleMember playerMember in battleUser.Members)
					{
						if (playerMember.BattleReady && !playerMember.TurnReady && !playerMember.StartTurn)
						{
							m_PlayerGroup.AutoPlayAttack(playerMember);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts the enemy turn only when the server already announced it and the client is still in
	/// the player turn, clearing the finished group's turn state first.
	/// </summary>
	public void OnAllMemberAttackEnd(BattleGroup group)
	{
		if (TurnType_Server == BattleTurnTypes.MONSTER_TURN && TurnType_Local == BattleTurnTypes.PLAYER_TURN)
		{
			PrevTurnStateClear(group);
			EnemyTurnStart();
		}
	}

	/// <summary>
	/// Ends the group's turn and resets every user's attack-ended flag, so those flags describe
	/// only the turn that follows.
	/// </summary>
	public void PrevTurnStateClear(BattleGroup group)
	{
		BattleStateTool.Log("PrevTurnStateClear - " + group.GetType());
		group.OnEndTurn();
		foreach (BattleUser value in m_BattleUsers.Values)
		{
			value.IsAttackEnd = false;
		}
	}

	public void EnemyTurnStart()
	{
		TurnType_Local = BattleTurnTypes.MONSTER_TURN;
		IsFirstTurnStart = false;
		BattleStateTool.DrawSeprate(Color.red, string.Empty);
		BattleStateTool.Log(Color.blue, "EnemyTurnStart - {0}", TurnCount);
		EventManager.dispatchEvent("EnemyTurnStart");
		if (On_EnemyTurnStart != null)
		{
			On_EnemyTurnStart(TurnCount);
		}
		StartCoroutine(EnemyTurnStartProcess());
	}

	/// <summary>
	/// Monster attacks are enabled only after the player group's turn_end HP updates finish;
	/// packets queued during that wait are then replayed starting with PlayNextAttack.
	/// </summary>
	private IEnumerator EnemyTurnStartProcess()
	{
		yield return StartCoroutine(Wait_TickDamageAnimation(m_PlayerGroup));
		IsEnableMonsterAttack = true;
		m_EnemyGroup.Ready();
		if (m_AttackPacketQueue.Count > 0)
		{
			PlayNextAttack();
		}
	}

	/// <summary>
	/// All coroutines start together and are then awaited in order, so the wait lasts about as long
	/// as the slowest member; dead members are skipped.
	/// </summary>
	private IEnumerator Wait_TickDamageAnimation(BattleGroup group)
	{
		List<Coroutine> coroutines = new List<Coroutine>();
		foreach (BattleMember member in group.m_BattleMembers)
		{
			if (!member.IsDied)
			{
				Coroutine co = StartCoroutine(member.Actor.AcceptHPUpdateCoroutine("turn_end"));
				coroutines.Add(co);
			}
		}
		foreach (Coroutine co in coroutines)
		{
			yield return co;
		}
	}

	/// <summary>
	/// The server's end of monster actions is ignored before the duel-ready response.
	/// </summary>
	public void RECV_EndMonsterAction()
	{
		if (IsBattleReadyComplete)
		{
			BattleStateTool.Log(Color.red, "RECV_EndMonsterAction");
			StartCoroutine(WaitMonsterActionEnd());
		}
	}

	/// <summary>
	/// Polls every 0.1 seconds: first until monster attacks are enabled, then until the queue is
	/// empty and no enemy has started without ending its turn. Leaving battle mode stops the wait
	/// without calling OnEndEnemyAction.
	/// </summary>
	private IEnumerator WaitMonsterActionEnd()
	{
		while (!IsEnableMonsterAttack)
		{
			yield return new WaitForSeconds(0.1f);
		}
		while (true)
		{
			if (!IsBattleMode)
			{
				break;
			}
			if (m_AttackPacketQueue.Count == 0)
			{
				bool isActionEnd = true;
				foreach (BattleMember member in m_EnemyGroup.m_BattleMembers)
				{
					if (member.StartTurn && !member.EndTurn)
					{
						isActionEnd = false;
						break;
					}
				}
				if (isActionEnd)
				{
					break;
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
		if (IsBattleMode)
		{
			OnEndEnemyAction();
		}
	}

	/// <summary>
	/// Removes and destroys the deferred actors of players who left, then empties the list.
	/// </summary>
	private void ExitUserProcess()
	{
		if (m_ExitWaitActor.Count <= 0)
		{
			return;
		}
		foreach (CActor actor in m_ExitWaitActor)
		{
			BattleStateTool.Log("<{0}>[EnemyTurnEnd] - 전투중 나간 유저 삭제 : {1}", actor.BattleObjectId, actor.Status.NAME);
			m_PlayerGroup.RemoveMember(actor.BattleObjectId, isDestroy: true);
		}
		m_ExitWaitActor.Clear();
	}

	/// <summary>
	/// Disables monster attacks, then sends the monster turn's attack end unless the battle ended,
	/// after 0.5 seconds in a solo battle and only if still in the Battle sequence.
	/// </summary>
	protected void OnEndEnemyAction()
	{
		IsEnableMonsterAttack = false;
		BattleStateTool.Log(Color.blue, "EnemyTurnEnd - {0}", TurnCount);
		BattleStateTool.DrawSeprate(Color.red, string.Empty);
		if (IsBattleEnd)
		{
			return;
		}
		if (IsSoloBattle)
		{
			DelayedCall.delayCall(0.5f, delegate
			{
				if (m_BattleSequence == BattleSequence.Battle)
				{
					ClientNet.webSocket.Req_AttackEnd(BattleTurnTypes.MONSTER_TURN);
				}
			});
		}
		else
		{
			ClientNet.webSocket.Req_AttackEnd(BattleTurnTypes.MONSTER_TURN);
		}
	}

	/// <summary>
	/// Before the battle, the stored entry and its ally mobs get hp 0 and dead. During it, the user
	/// is flagged, and team-skill auto turns back into normal auto. For the local player, once
	/// every member has a tomb, an intrude battle leaves with CriticalDamage and others show a
	/// retry panel after one second. For another player, members are killed with tombs when the
	/// battle has not finished starting and the leader is wiped out, and the leader's wipe-out
	/// shows the wait-for-revive message once its tombs exist.
	/// </summary>
	public void OnWipeOut(int object_id)
	{
		if (!IsBattle)
		{
			if (m_DuelRequestData == null)
			{
				return;
			}
			JsonData jsonData = m_DuelRequestData.GetArray("plrs");
			foreach (JsonData listDatum in jsonData.ListData)
			{
				if (object_id != listDatum.GetInt("object_id"))
				{
					continue;
				}
				listDatum["hp"] = 0;
				listDatum["is_died"] = true;
				listDatum["is_wipeout"] = true;
				JsonData jsonData2 = listDatum.GetArray("ally_mobs");
				foreach (JsonData listDatum2 in jsonData2.ListData)
				{
					listDatum2["hp"] = 0;
					listDatum2["is_died"] = true;
				}
			}
			return;
		}
		BattleUser user = GetBattleUser(object_id);
		if (user == null)
		{
			return;
		}
		user.IsWipeOut = true;
		if (BattlePanel.Instance != null && BattlePanel.Instance.isTeamskillInAuto)
		{
			BattlePanel.Instance.SetTeamSKillInAuto(isSet: false);
			GameSetting.Battle_Auto = true;
		}
		// True once every member's actor has a Tomb parent; a user without members passes at once.
		Func<bool> func = () => user.Members.All((BattleMember member) => HasParent<CActor, Tomb>.Find(member.Actor));
		if (object_id == PlayerHeros.Player.BattleObjectId)
		{
			Action onComplete = delegate
			{
				if (IsIntrudeBattle)
				{
					ClientNet.webSocket.REQ_Duel_Leave(BattleLeaveTypes.CriticalDamage);
				}
				else
				{
					DelayedCall.delayCall(1f, delegate
					{
						// In a party battle the retry panel is skipped when the battle has ended
						// by then.
						if (IsPartyBattle)
						{
							if (!IsBattleEnd)
							{
								RetryPanelInPartyField.Create();
							}
						}
						else
						{
							RetryPanel.Create();
						}
					});
				}
			};
			WaitCallback.Subscribe(func, onComplete);
		}
		else
		{
			BattleUser mainUser = GetBattleUser(m_BattleMainObjectId);
			if (mainUser == null)
			{
				return;
			}
			if (!IsBattleReadyComplete && mainUser.IsWipeOut)
			{
				foreach (BattleMember member2 in user.Members)
				{
					if (!member2.IsDied)
					{
						member2.Actor.SetDieState();
						Tomb.CreateTomb(member2.Actor);
					}
				}
			}
			if (object_id == m_BattleMainObjectId)
			{
				WaitCallback.Subscribe(func, delegate
				{
					if (BattlePanel.Instance != null)
					{
						BattlePanel.Instance.ShowWaitOtherPlayerAttack(LM.Tr("KEY_WaitLeaderRevive"));
					}
				});
			}
		}
	}

	/// <summary>
	/// Ignored during a plain leave, leave type None. The result is stored and, when the local
	/// player is listed as helper, the helper gacha data is kept for OnSelectHelperGacha. After the
	/// duel-ready response the end sequence waits for death animations; during preparation the
	/// battle ends at once; otherwise only the sequence is set, and steps such as PrepareBattle's
	/// setup or SEQ_StartBattle_Step1 end it when they check IsBattleEnd.
	/// </summary>
	public void Res_BattleEnd(JsonData data)
	{
		if (m_BattleSequence == BattleSequence.BattleLeave && m_BattleLeaveType == BattleLeaveTypes.None)
		{
			return;
		}
		bool isPlayerWin = data.GetBool("is_player_win");
		m_BattleResult = ((!isPlayerWin) ? BattleResult.Lose : BattleResult.Win);
		BattleStateTool.Log(Color.magenta, "Res_BattleEnd : {0}", m_BattleResult.ToString());
		if (!IsSoloBattle)
		{
			BattlePanel.Instance.StopInputCheck();
		}
		if (data.ContainsKey("plrs"))
		{
			JsonData jsonData = data.GetArray("plrs");
			foreach (JsonData listDatum in jsonData.ListData)
			{
				string usn = listDatum.GetString("usn");
				bool isHelper = listDatum.GetBool("is_helper");
				if (usn == UserAccount.USN && isHelper)
				{
					m_HelpGachaData = listDatum.GetObject("helper_gacha");
					break;
				}
			}
		}
		if (IsBattleReadyComplete)
		{
			m_BattleSequence = BattleSequence.BattleEnd;
			Start_BattleEndSequence();
		}
		else if (m_BattleSequence == BattleSequence.BattlePrepare)
		{
			A2X.LogError("배들 준비중에 종료!!!!");
			m_BattleSequence = BattleSequence.BattleEnd;
			OnBattleEnd();
		}
		else
		{
			m_BattleSequence = BattleSequence.BattleEnd;
		}
	}

	/// <summary>
	/// A win waits for the enemies' death animations and a party loss for the player side's; any
	/// other loss ends at once.
	/// </summary>
	private void Start_BattleEndSequence()
	{
		A2X.Log("Start_BattleEndSequence");
		if (m_BattleResult == BattleResult.Win)
		{
			StartCoroutine(Wait_DieAnimation(m_EnemyGroup, OnBattleEnd));
		}
		else if (IsPartyBattle)
		{
			StartCoroutine(Wait_DieAnimation(m_PlayerGroup, OnBattleEnd));
		}
		else
		{
			OnBattleEnd();
		}
	}

	/// <summary>
	/// Each frame it checks the group's active members until none is still in its death reaction
	/// and, for the player group, each has a tomb; only the local player's members count there. The
	/// wait gives up after 10 seconds of unscaled time, so battle speed does not change it, and the
	/// player group gets one more second before the callback.
	/// </summary>
	public IEnumerator Wait_DieAnimation(BattleGroup dieGroup, Action onEndDAnimation)
	{
		BattleStateTool.Log("Wait_DieAnimation - {0} : {1} ", onEndDAnimation.Method.ToString(), m_BattleResult.ToString());
		bool isPlayerGroup = dieGroup is PlayerGroup;
		float currWaitTime = 0f;
		bool wait = false;
		// wait is reset on each pass, and the scan stops at the first member that still needs
		// waiting.
		do
		{
			wait = false;
			currWaitTime += Time.unscaledDeltaTime;
			if (currWaitTime >= 10f)
			{
				break;
			}
			foreach (BattleMember member in dieGroup.m_BattleMembers)
			{
				CActor actor = member.Actor;
				if (isPlayerGroup && !member.IsPlayerMember)
				{
					continue;
				}
				if (!actor.gameObject.activeSelf)
				{
					continue;
				}
				if (!actor.IsDeadReactionEnd())
				{
					wait = true;
				}
				else if (isPlayerGroup && HasParent<CActor, Tomb>.Find(actor) == null)
				{
					wait = true;
				}
				if (wait)
				{
					break;
				}
			}
			yield return null;
		}
		while (wait);
		if (isPlayerGroup)
		{
			yield return new WaitForSeconds(1f);
		}
		if (onEndDAnimation != null)
		{
			onEndDAnimation();
		}
	}

	/// <summary>
	/// Runs once per battle. The speed returns to 1, and a continuous battle won before its last
	/// challenge moves on to the next stage instead of ending. A win applies battle_end HP updates
	/// to living players before On_BattleEnd; a loss in an intrude or helper battle whose leader
	/// left shows a notice whose button raises On_BattleEnd; any other loss raises it directly.
	/// </summary>
	private void OnBattleEnd()
	{
		A2X.Log("OnBattleEnd " + IsBattleEndProcess);
		if (IsBattleEndProcess)
		{
			return;
		}
		IsBattleEndProcess = true;
		BattleStateTool.DrawSeprate(Color.magenta, "Battle End");
		BattleSpeed = 1f;
		bool isWin = m_BattleResult == BattleResult.Win;
		// For example challenge 2 of 5 continues to the next battle, while challenge 5 of 5, the
		// boss stage, ends normally.
		if (isWin && m_BattleType == BattleType.Continuous && ContinuousBattleCount < ContinuousBattleCountMax)
		{
			StartCoroutine(WaitContinuousNextBattle());
			return;
		}
		if (isWin)
		{
			foreach (BattleMember playerMember in m_PlayerGroup.m_BattleMembers)
			{
				if (!playerMember.IsDied)
				{
					playerMember.Actor.AcceptHPUpdate("battle_end");
				}
			}
			if (On_BattleEnd != null)
			{
				On_BattleEnd(isWin);
			}
			else
			{
				A2X.Log("On_BattleEnd handler = null");
			}
		}
		else if (!isWin && IsIntrudeBattle && !m_BattleUsers.ContainsKey(m_BattleMainObjectId))
		{
			string nt = LocalizeManager.Translate("KEY_RoomLeaderExitMsg");
			Action<object> onButtonCallback = delegate
			{
				if (On_BattleEnd != null)
				{
					On_BattleEnd(isWin);
				}
			};
			PopTitleMsgBox.Pop(string.Empty, nt, "MT_OK", onButtonCallback);
		}
		else if (On_BattleEnd != null)
		{
			On_BattleEnd(isWin);
		}
	}

	/// <summary>
	/// Tears the battle down in order: background effect, sequence and result, player members,
	/// cells and lists, the waiting coroutine, then every remaining coroutine, the panel and the
	/// player. A changed speed option is sent to the server before battle mode turns off.
	/// </summary>
	public void ReleaseBattle()
	{
		if (m_BGEffect != null)
		{
			m_BGEffect.Reset();
		}
		m_BattleSequence = BattleSequence.None;
		m_BattleResult = BattleResult.None;
		FinishPlayerMembers();
		CleanEndBattle();
		SetWaitOtherPlayerAttack(isWait: false);
		// SetWaitOtherPlayerAttack runs first so its stored coroutine handle is set to null rather
		// than left pointing at a stopped coroutine.
		StopAllCoroutines();
		BattlePanel.Instance.ReleaseBattle();
		PlayerHeros.Player.OnBattleEnd();
		EventManager.dispatchEvent("BattleEnd");
		if (PlayerHeros.Account.option.IsModified)
		{
			A2X.Log($"저장되어 있는 배속과 현재 배속이 달라서 서버에 보낸다. BattleSpeed : {PlayerHeros.Account.option.battle_speed}");
			ClientNet.webServer.REQ_OptionUpdate();
		}
		m_IsBattleMode = false;
	}

	/// <summary>
	/// Restores the field camera and ends the players' battle state. The local hero is revived,
	/// except in a party game where its user is missing or wiped out; it then stays dead.
	/// </summary>
	private void FinishPlayerMembers()
	{
		A2X.Log("@@@@@ FINISHPLAYERMEMBERS()");
		PlayerControlManager.ResetSkillZoom();
		PlayerControlManager.ChangeCamera(CameraMode.Field);
		PlayerHeros.EndBattle();
		if (!PartyGameManager.IsPartyGame)
		{
			PlayerHeros.Player.Status.IsDie = false;
		}
		else
		{
			BattleUser battleUser = GetBattleUser(PlayerHeros.Player.BattleObjectId);
			if (battleUser != null && !battleUser.IsWipeOut)
			{
				PlayerHeros.Player.Status.IsDie = false;
			}
		}
		m_PlayerGroup.EndBattle();
	}

	public void ClearBattleCell(Dictionary<int, BattleCell> cells)
	{
		foreach (BattleCell value in cells.Values)
		{
			value.Close();
		}
	}

	/// <summary>
	/// Clears everything tied to one battle: speed, turn types, groups, both cell maps after
	/// closing their cells, users, queued packets, HP records, waiting intruders, floating values,
	/// tombs and HP bars. Cached state effects are cleared by InitValue at the next preparation.
	/// </summary>
	public void CleanEndBattle()
	{
		A2X.Log("CleanEndBattle");
		BattleSpeed = 1f;
		m_BattleMonsterObjectId = 0;
		TurnType_Local = (TurnType_Server = BattleTurnTypes.NONE);
		IsBattleReadyComplete = false;
		ReleaseBattleGroup();
		ClearBattleCell(m_AllyCells);
		m_AllyCells.Clear();
		ClearBattleCell(m_EnemyCells);
		m_EnemyCells.Clear();
		m_BattleUsers.Clear();
		m_AttackPacketQueue.Clear();
		m_HPUpdateLists.Clear();
		m_IntrudeUsers.Clear();
		BattleValueParent.Clear();
		Tomb.ClearBattleTomb();
		HasParent<CActor, BattleHP>.Clear();
		WebSocket.ResetPacketWaiting();
	}

	private void ReleaseBattleGroup()
	{
		if ((bool)m_PlayerGroup)
		{
			m_PlayerGroup.Finish();
		}
		if ((bool)m_EnemyGroup)
		{
			m_EnemyGroup.Finish();
		}
	}

	/// <summary>
	/// Sends a plain leave request only during preparation or battle, and only while
	/// WebSocket.IsSendedPacket reports false for id 9225. Outside a party game, the leading player
	/// cannot leave while wiped out, getting error string 13401, nor once the battle has ended.
	/// </summary>
	public void OnClickLeave()
	{
		if (WebSocket.IsSendedPacket((PacketIds)9225))
		{
			return;
		}
		if (m_BattleSequence != BattleSequence.BattlePrepare && m_BattleSequence != BattleSequence.Battle)
		{
			return;
		}
		if (!PartyGameManager.IsPartyGame && IsBattleMainPlayer)
		{
			BattleUser battleUser = GetBattleUser(PlayerHeros.Player.BattleObjectId);
			if (battleUser.IsWipeOut)
			{
				string msg = LocalizeManager.GetErrorString(13401);
				popSmallNotice.Pop(msg, 2f, isDarkBG: true, isSlideEffect: false);
				return;
			}
			if (IsBattleEnd)
			{
				return;
			}
		}
		ClientNet.webSocket.REQ_Duel_Leave(BattleLeaveTypes.None);
	}

	/// <summary>
	/// A disconnect ends the battle as a loss. Any other leave marks the local user out and enters
	/// BattleLeave; a plain leave clears queued packets and waits for running attacks before
	/// On_BattleLeave, while CriticalDamage raises it at once.
	/// </summary>
	public void OnDuelLeave(JsonData data)
	{
		BattleLeaveTypes leaveType = (BattleLeaveTypes)data.GetInt("leave_type");
		if (leaveType == BattleLeaveTypes.Disconnect)
		{
			m_BattleSequence = BattleSequence.BattleEnd;
			m_BattleResult = BattleResult.Lose;
			OnBattleEnd();
			return;
		}
		BattleUser battleUser = m_BattleUsers[PlayerHeros.Player.BattleObjectId];
		battleUser.IsBattleOut = true;
		m_BattleSequence = BattleSequence.BattleLeave;
		m_BattleLeaveType = leaveType;
		if (leaveType == BattleLeaveTypes.None)
		{
			m_AttackPacketQueue.Clear();
			StartCoroutine(Wait_DuelLeave(leaveType));
		}
		else if (leaveType == BattleLeaveTypes.CriticalDamage && On_BattleLeave != null)
		{
			On_BattleLeave(leaveType);
		}
	}

	/// <summary>
	/// Takes the members of the current side that have started but not ended their turn, polls
	/// every 0.5 seconds until each has ended, then waits frame by frame while a TeamSkillScript
	/// exists before raising On_BattleLeave.
	/// </summary>
	private IEnumerator Wait_DuelLeave(BattleLeaveTypes leaveType)
	{
		List<BattleMember> attackMembers = new List<BattleMember>();
		BattleGroup group = ((TurnType_Local != BattleTurnTypes.PLAYER_TURN) ? ((BattleGroup)m_EnemyGroup) : ((BattleGroup)m_PlayerGroup));
		foreach (BattleMember member in group.m_BattleMembers)
		{
			if (member.StartTurn && !member.EndTurn)
			{
				attackMembers.Add(member);
			}
		}
		while (true)
		{
			bool isAttackEnd = true;
			foreach (BattleMember member in attackMembers)
			{
				// Same as not both started and ended: a member counts as finished only once both
				// flags are set.
				if (!member.StartTurn || (member.StartTurn && !member.EndTurn))
				{
					isAttackEnd = false;
					break;
				}
			}
			if (isAttackEnd)
			{
				break;
			}
			yield return new WaitForSeconds(0.5f);
		}
		TeamSkillScript teamSkillScript = FindObjectOfType<TeamSkillScript>();
		if (teamSkillScript != null)
		{
			while (teamSkillScript != null)
			{
				yield return null;
			}
		}
		if (On_BattleLeave != null)
		{
			On_BattleLeave(leaveType);
		}
	}

	/// <summary>
	/// Polls every 0.5 seconds until the local hero's member is dead and its death reaction has
	/// ended, then waits one more second before raising On_BattleLeave.
	/// </summary>
	private IEnumerator Wait_DuelLeave_Die(BattleLeaveTypes leaveType)
	{
		BattleMember member = m_PlayerGroup.GetMember(PlayerHeros.Player.BattleObjectId);
		while (true)
		{
			if (member.IsDied && member.Actor.IsDeadReactionEnd())
			{
				break;
			}
			yield return new WaitForSeconds(0.5f);
		}
		yield return new WaitForSeconds(1f);
		if (On_BattleLeave != null)
		{
			On_BattleLeave(leaveType);
		}
	}

	/// <summary>
	/// Before the battle the intruder is appended to the stored plrs array and built with the other
	/// players; during it, the intruder waits in m_IntrudeUsers for its ready data. Adding an
	/// object id that is already waiting throws.
	/// </summary>
	public void OnUserIntrude(JsonData data)
	{
		if (!IsBattle)
		{
			JsonData jsonData = m_DuelRequestData.GetArray("plrs");
			jsonData.Add(data);
			BattleStateTool.Log("배틀전에 난입 했다. 시작할때 처리할 수 있게 m_DuelRequestData에 넣어주자");
		}
		else
		{
			m_IntrudeUsers.Add(data.GetInt("object_id"), data);
		}
	}

	private IEnumerator ProcessIntrudeWaitUsers()
	{
		// Intruders whose ready packet has not arrived stay waiting. Only ready intruders enter, one
		// per frame; a copy is walked, as packets can change the dictionary during the yields.
		foreach (JsonData intrudeData in new List<JsonData>(m_IntrudeUsers.Values))
		{
			int intrudeObjectId = intrudeData.GetInt("object_id");
			if (!m_IntrudeUsers.ContainsKey(intrudeObjectId))
			{
				continue;
			}
			if (!intrudeData.ContainsKey("ready_data"))
			{
				continue;
			}
			m_IntrudeUsers.Remove(intrudeObjectId);
			EnterIntrudeUser(intrudeData);
			yield return null;
		}
	}

	/// <summary>
	/// Builds a BattleUser from intrude data carrying ready data: the hero, then each ally mob with
	/// the cell listed for it in the ready data, each placed through OnDuelReay_BattleMember with a
	/// spawn effect and cached state effects replayed. The user joins m_BattleUsers only after all
	/// members exist, the panel switches to cooperation mode, and On_EnterIntruder receives the
	/// hero.
	/// </summary>
	private void EnterIntrudeUser(JsonData intrudeData)
	{
		int objectId = intrudeData.GetInt("object_id");
		BattleStateTool.Log(Color.green, "<0>[EnterIntrudeUser] - {1}", objectId, JsonDataExtension.ToNiceString(intrudeData));
		JsonData jsonData = intrudeData.GetObject("data");
		string nickName = jsonData.GetString("nick_name");
		string usn = jsonData.GetString("usn");
		BattleUser battleUser = new BattleUser();
		battleUser.LeaderObjectId = objectId;
		battleUser.USN = usn;
		JsonData jsonData2 = null;
		if (intrudeData.ContainsKey("ready_data"))
		{
			jsonData2 = intrudeData.GetObject("ready_data");
			battleUser.IsBattleReady = true;
		}
		BattleMember battleMember = null;
		COtherHero cOtherHero = OtherPlayerManager.CreatePlayer_battleServer(intrudeData);
		cOtherHero.BattleObjectId = intrudeData.GetInt("object_id");
		cOtherHero.name += "_battle";
		battleMember = m_PlayerGroup.AddIntrudeUser(cOtherHero);
		battleUser.UserName = (battleMember.UserName = nickName);
		cOtherHero.Status.RANK = JsonDataExtension.TryValue<int>(intrudeData, "rank_level", 1);
		PopNewMeetHero.Add(cOtherHero);
		// The ready cell is copied into the intrude data because OnDuelReay_BattleMember reads
		// cell_index from the data it is given.
		intrudeData.Add("cell_index", jsonData2.GetInt("cell_index"));
		battleUser.Members.Add(battleMember);
		OnDuelReay_BattleMember(intrudeData, battleMember, isPlayerTeam: true);
		cOtherHero.PlaySpawnEffect(isShowEffect: true);
		battleMember.Actor.PlayVoice("BattleHelp");
		if (m_CacheStateEffects.ContainsKey(cOtherHero.BattleObjectId))
		{
			List<JsonData> list = m_CacheStateEffects[cOtherHero.BattleObjectId];
			for (int i = 0; i < list.Count; i++)
			{
				JsonData data = list[i];
				OnPlayerAddEffect(data);
			}
			m_CacheStateEffects.Remove(cOtherHero.BattleObjectId);
		}
		JsonData jsonData3 = intrudeData.GetArray("ally_mobs");
		JsonData jsonData4 = jsonData2.GetArray("ally_mobs");
		foreach (JsonData listDatum in jsonData3.ListData)
		{
			CAlly cAlly = PlayerHeros.JsonToOtherAllyCharacter(listDatum);
			cAlly.BattleObjectId = listDatum.GetInt("object_id");
			cAlly.name += "_battle";
			cAlly.Status.USN = usn;
			foreach (JsonData listDatum2 in jsonData4.ListData)
			{
				if (listDatum2.GetInt("object_id") == cAlly.BattleObjectId)
				{
					listDatum.Add("cell_index", listDatum2.GetInt("cell_index"));
					break;
				}
			}
			BattleMember battleMember2 = m_PlayerGroup.AddIntrudeUser(cAlly);
			battleUser.Members.Add(battleMember2);
			battleMember2.UserName = nickName;
			OnDuelReay_BattleMember(listDatum, battleMember2, isPlayerTeam: true);
			cAlly.PlaySpawnEffect(isShowEffect: true);
			if (m_CacheStateEffects.ContainsKey(cAlly.BattleObjectId))
			{
				List<JsonData> list2 = m_CacheStateEffects[cAlly.BattleObjectId];
				for (int j = 0; j < list2.Count; j++)
				{
					JsonData data2 = list2[j];
					OnPlayerAddEffect(data2);
				}
				m_CacheStateEffects.Remove(cAlly.BattleObjectId);
			}
		}
		m_BattleUsers.Add(battleUser.LeaderObjectId, battleUser);
		BattlePanel.Instance.SetCooperationBattle(isCoop: true);
		if (On_EnterIntruder != null)
		{
			On_EnterIntruder(battleMember.Actor);
		}
	}

	public void LeaveUser(int object_id)
	{
		OnUserExit(object_id);
	}

	public void SelectBaseAttack()
	{
		m_PlayerGroup.SelectBaseAttack();
	}

	/// <summary>
	/// Plays the attack and then records, on each hit target, the attacker and the damage result
	/// taken from the packet.
	/// </summary>
	public void OnAttackPacket(ZSP_BASIC_ATTACK packet)
	{
		BattleStateTool.Log("<{0}>[OnAttackPacket]", ((ZP_BASIC_ATTACK)packet).ActorObjectId);
		AttackPacketProcess(packet);
		SetAttackerToTarget(((ZP_BASIC_ATTACK)packet).ActorObjectId, packet.SkillId, packet.SkillLevel, packet.Targets);
	}

	/// <summary>
	/// Packets with TurnType 1 are played at once by the player group when the actor is known. Any
	/// other TurnType is an enemy action: it is queued while another enemy action plays or monster
	/// attacks are off; otherwise it plays, and the next queued packet follows after a fixed 0.5
	/// seconds.
	/// </summary>
	private void AttackPacketProcess(ZSP_BASIC_ATTACK packet)
	{
		int actorObjectId = ((ZP_BASIC_ATTACK)packet).ActorObjectId;
		if (packet.TurnType == 1)
		{
			BattleMember member = m_PlayerGroup.GetMember(actorObjectId);
			if (member == null)
			{
				A2X.LogWarning("다른 유저 공격 패킷 왔는데 해당 유저 없다.!!!!" + actorObjectId);
				return;
			}
			BattleStateTool.Log(Color.cyan, "<{0}>[Attack] {1} ", actorObjectId, packet.ToString());
			m_PlayerGroup.Attack_Action(member, packet);
		}
		else
		{
			BattleMember member2 = m_EnemyGroup.GetMember(actorObjectId);
			if (IsDoingActorAttack || !IsEnableMonsterAttack)
			{
				BattleStateTool.Log("<{0}>[AttackPacketProcess] - CachePacket", actorObjectId);
				m_AttackPacketQueue.Enqueue(packet);
			}
			else
			{
				BattleStateTool.Log(Color.blue, "<{0}>[Attack] {1} ", actorObjectId, packet.ToString());
				m_EnemyGroup.Attack_Action(member2, packet);
				IsDoingActorAttack = true;
				DelayedCall.delayCall(0.5f, PlayNextAttack);
			}
		}
	}

	/// <summary>
	/// Looks up the skill and the effect list for its level, logging and stopping when either is
	/// missing. Each target that is a known member and whose effect is not ally-targeted is told
	/// the attacker; when the effect deals damage, the target also stores the hp and is_died from
	/// its ExtJson, for example hp 0 and is_died true.
	/// </summary>
	public void SetAttackerToTarget(int attker, string skillID, int skillLevel, List<PB_TARGET_RESULT> targets)
	{
		SkillInfo data = GameData_EX<SkillData, SkillInfo>.GetData(skillID);
		if (data == null)
		{
			A2X.LogError("왜 스킬을 썼는데 스킬정보가 없냐? : " + skillID);
			return;
		}
		SkillLevelEffect levelEffect = data.GetLevelEffect(skillLevel);
		if (levelEffect == null)
		{
			A2X.LogError("왜 스킬을 썼는데 스킬레벨정보가 없냐? : " + skillID + " , " + skillLevel);
			return;
		}
		for (int i = 0; i < targets.Count; i++)
		{
			PB_TARGET_RESULT targetResult = targets[i];
			JsonData jsonData = targetResult.ExtJson.ParseJson();
			BattleMember battleMember = GetBattleMember(targetResult.ObjectId);
			if (battleMember != null)
			{
				TargetEffect effect = levelEffect.GetEffect(targetResult.EffectIndex);
				if (effect.IsAllyTarget)
				{
					continue;
				}
				battleMember.Actor.SetHitMeAttacker(attker);
				SkillEffectInfo data2 = GameData_EX<SkillEffectData, SkillEffectInfo>.GetData(effect.EffectId);
				if (data2.IsDamageSkill)
				{
					battleMember.Actor.SetRegistHitDamage(jsonData.GetInt("hp"), jsonData.GetBool("is_died"));
				}
			}
		}
	}

	public void AttackHitEnd(CActor attacker)
	{
		PlayNextAttack();
	}

	/// <summary>
	/// Clears the busy flag and plays the oldest queued packet according to its type. A packet
	/// played while monster attacks are still off goes back to the end of the queue.
	/// </summary>
	public void PlayNextAttack()
	{
		IsDoingActorAttack = false;
		if (m_AttackPacketQueue.Count <= 0)
		{
			return;
		}
		object obj = m_AttackPacketQueue.Dequeue();
		if (obj is ZSP_BASIC_ATTACK)
		{
			AttackPacketProcess(obj as ZSP_BASIC_ATTACK);
		}
		else if (obj is ZSP_CAST_SKILL)
		{
			SkillPacketProcess(obj as ZSP_CAST_SKILL);
		}
		else if (obj is ZSP_CAST_TEAM_SKILL)
		{
			TeamSkillPacketProcess(obj as ZSP_CAST_TEAM_SKILL);
		}
	}

	public void SelectSkill(string skillID)
	{
		m_PlayerGroup.SelectSkill(skillID);
	}

	public void OnCastSkill(ZSP_CAST_SKILL packet)
	{
		BattleStateTool.Log("<{0}>[OnCastSkill]", ((ZP_CAST_SKILL)packet).ActorObjectId);
		SkillPacketProcess(packet);
		SetAttackerToTarget(((ZP_CAST_SKILL)packet).ActorObjectId, ((ZP_CAST_SKILL)packet).SkillId, packet.SkillLevel, packet.Targets);
	}

	/// <summary>
	/// Same routing as AttackPacketProcess, except that a played enemy skill releases the next
	/// packet when the caster's On_HitEnd event calls AttackHitEnd rather than after a fixed delay.
	/// </summary>
	private void SkillPacketProcess(ZSP_CAST_SKILL packet)
	{
		int actorObjectId = ((ZP_CAST_SKILL)packet).ActorObjectId;
		if (packet.TurnType == 1)
		{
			BattleMember member = m_PlayerGroup.GetMember(actorObjectId);
			if (member == null)
			{
				A2X.LogWarning("다른 유저 스킬 패킷 왔는데 해당 유저 없다.!!!!" + actorObjectId);
				return;
			}
			BattleStateTool.Log(Color.cyan, "<{0}>[Skill] {1} ", actorObjectId, packet.ToString());
			m_PlayerGroup.CastSkill(member, packet);
		}
		else
		{
			BattleMember member2 = m_EnemyGroup.GetMember(actorObjectId);
			if (IsDoingActorAttack || !IsEnableMonsterAttack)
			{
				BattleStateTool.Log("<{0}>[SkillPacketProcess] - Cache Packet", actorObjectId);
				m_AttackPacketQueue.Enqueue(packet);
			}
			else
			{
				BattleStateTool.Log(Color.blue, "<{0}>[Skill] {1} ", actorObjectId, packet.ToString());
				m_EnemyGroup.CastSkill(member2, packet);
				IsDoingActorAttack = true;
				member2.Actor.On_HitEnd += AttackHitEnd;
			}
		}
	}

	/// <summary>
	/// Only packets with effect_count at most 1 are applied; for example an effect_count of 2 is
	/// ignored. When no member has the effected object id yet, the packet is cached for replay when
	/// that member appears.
	/// </summary>
	public void OnPlayerAddEffect(JsonData data)
	{
		int effectCount = data.GetInt("effect_count");
		if (effectCount > 1)
		{
			return;
		}
		int effectedId = data.GetInt("effected");
		BattleMember battleMember = GetBattleMember(effectedId);
		if (battleMember == null)
		{
			CacheStateEffect(data);
		}
		else
		{
			battleMember.Actor.AddStateEffect(data);
		}
	}

	/// <summary>
	/// Acts only when effect_count is 0. The effect is removed from a present member, and the first
	/// cached entry with the same effect id is removed too, dropping the id's list once it is
	/// empty.
	/// </summary>
	public void OnPlayerRemoveEffect(JsonData data)
	{
		int effectCount = data.GetInt("effect_count");
		if (effectCount != 0)
		{
			return;
		}
		int effectedId = data.GetInt("effected");
		JsonData jsonData = data.GetObject("effect");
		string effectId = jsonData.GetString("id");
		BattleMember battleMember = GetBattleMember(effectedId);
		if (battleMember != null)
		{
			battleMember.Actor.RemoveStateEffect(data);
		}
		if (!m_CacheStateEffects.ContainsKey(effectedId))
		{
			return;
		}
		List<JsonData> list = m_CacheStateEffects[effectedId];
		for (int i = 0; i < list.Count; i++)
		{
			JsonData jsonData2 = list[i];
			JsonData jsonData3 = jsonData2.GetObject("effect");
			if (jsonData3.GetString("id") == effectId)
			{
				list.Remove(jsonData2);
				break;
			}
		}
		if (list.Count <= 0)
		{
			m_CacheStateEffects.Remove(effectedId);
		}
	}

	/// <summary>
	/// Appends to the list for the effected id, creating the list on first use.
	/// </summary>
	private void CacheStateEffect(JsonData data)
	{
		int effectedId = data.GetInt("effected");
		if (m_CacheStateEffects.ContainsKey(effectedId))
		{
			m_CacheStateEffects[effectedId].Add(data);
			return;
		}
		List<JsonData> list = new List<JsonData>();
		list.Add(data);
		m_CacheStateEffects.Add(effectedId, list);
	}

	public void UseTeamSkill()
	{
		m_PlayerGroup.SelectTeamSkill();
	}

	public void OnCastTeamSkill(ZSP_CAST_TEAM_SKILL packet)
	{
		TeamSkillPacketProcess(packet);
	}

	public void TeamSkillPacketProcess(ZSP_CAST_TEAM_SKILL packet)
	{
		BattleStateTool.Log("[TeamSkill] {0}", packet.ToString());
		m_PlayerGroup.CastTeamSkill(packet);
	}

	/// <summary>
	/// Frees an enemy's cell when it dies. When the dead enemy is a Boss or SuperBoss monster,
	/// every living enemy with a KILL_ONESELF HP record is made to die, that record is marked
	/// isEffected, and the marked records are then removed.
	/// </summary>
	public void OnDieActor(CActor actor)
	{
		BattleMember battleMember = GetBattleMember(actor.BattleObjectId);
		if (battleMember == null)
		{
			return;
		}
		BattleCell battleCell = battleMember.GetBattleCell();
		if (battleCell == null)
		{
			return;
		}
		if (actor.Status.IFF == IFFType.Enemy)
		{
			battleCell.Hide();
			battleCell.Member = null;
			CMonster cMonster = actor as CMonster;
			if (cMonster != null && (cMonster.Type == MonsterTypes.Boss || cMonster.Type == MonsterTypes.SuperBoss))
			{
				foreach (BattleMember member in m_EnemyGroup.m_BattleMembers)
				{
					if (member.IsDied)
					{
						continue;
					}
					List<JsonData> updateHpState = GetUpdateHpState(member.BattleObjectId);
					if (updateHpState == null)
					{
						continue;
					}
					foreach (JsonData item in updateHpState)
					{
						AttackLogTypes logType = (AttackLogTypes)item.GetInt("type");
						if (logType == AttackLogTypes.KILL_ONESELF)
						{
							member.Actor.Status.IsDie = true;
							member.Actor.TurnOnHitDie();
							item.Add("isEffected", true);
							break;
						}
					}
					RemoveUpdateHpState(member.BattleObjectId);
				}
			}
		}
	}

	/// <summary>
	/// Returns null when the touch is over NGUI, hits no cell collider, or hits a cell of the other
	/// team; the BattleCell sits on the collider's parent object.
	/// </summary>
	public static BattleCell GetTouchCell(BattleCell.TeamTypes cellType, Vector3 mousePos)
	{
		if (NGUIScene.IsTouchHoverNGUI(mousePos))
		{
			return null;
		}
		GameObject gameObject = PickObject(mousePos, ms_CellLayerMask);
		if (gameObject == null)
		{
			return null;
		}
		BattleCell component = gameObject.transform.parent.GetComponent<BattleCell>();
		if (component != null && component.m_TeamType == cellType)
		{
			return component;
		}
		return null;
	}

	/// <summary>
	/// Casts a ray from the battle camera through the screen point with unlimited distance and the
	/// given layer mask, returning the first hit collider's object or null.
	/// </summary>
	public static GameObject PickObject(Vector3 pos, int layer)
	{
		Ray ray = PlayerControlManager.BattleCamera.GetComponent<Camera>().ScreenPointToRay(pos);
		RaycastHit hit;
		if (UnityEngine.Physics.Raycast(ray, out hit, float.PositiveInfinity, layer))
		{
			return hit.collider.gameObject;
		}
		return null;
	}

	/// <summary>
	/// In a party battle during a monster turn, the revive is postponed: a notice appears and
	/// IsReviveWait makes PlayerTurnStartProcess call this again at the next player turn. Otherwise
	/// a revive request is sent; code 12101 postpones the same way, other failures show an error
	/// box that opens the retry panel, and success sends an analytics event.
	/// </summary>
	public void SendRevive()
	{
		Action OnWaitRevive = delegate
		{
			string msg = LocalizeManager.Translate("KEY_TryReviveNextPlayerTurn");
			popSmallNotice.Pop(msg, 2f, isDarkBG: true, isSlideEffect: false);
			BattleUser battleUser = m_BattleUsers[PlayerHeros.Player.BattleObjectId];
			battleUser.IsReviveWait = true;
		};
		if (IsPartyBattle && TurnType_Server == BattleTurnTypes.MONSTER_TURN)
		{
			OnWaitRevive();
		}
		else
		{
			ClientNet.webSocket.REQ_Revive_All(delegate(int rcode, JsonData data)
			{
				if (rcode != 0)
				{
					ClientNet.popErrorMsgBox(rcode);
					if (rcode == 12101)
					{
						OnWaitRevive();
					}
					else
					{
						Action<object> onClick = delegate
						{
							if (IsPartyBattle)
							{
								RetryPanelInPartyField.Create();
							}
							else
							{
								RetryPanel.Create();
							}
						};
						ClientNet.popErrorMsgBox(rcode, string.Empty, onClick);
					}
				}
				else
				{
					AnalyticsTJ.TrackEvent("CyrtalUse", "Revival", null, GameVarData.ALL_REVIVE_CRYSTAL_CHARGE);
				}
			});
		}
	}

	/// <summary>
	/// Finds the user owning the member with this object id. For a local-player member, once its
	/// tomb is gone, the party retry panel closes if the user was wiped out, a user that had ended
	/// attacking stops waiting and gets ready again, and both flags reset. For other members the
	/// flags reset at once.
	/// </summary>
	public void Revive(int object_id)
	{
		BattleUser reviveUser = null;
		BattleMember reviveMember = null;
		foreach (BattleUser value in m_BattleUsers.Values)
		{
			foreach (BattleMember member in value.Members)
			{
				if (member.BattleObjectId == object_id)
				{
					reviveUser = value;
					reviveMember = member;
					break;
				}
			}
		}
		if (reviveUser == null || reviveMember == null)
		{
			A2X.LogError("reviveUser == null || reviveMember == null");
			return;
		}
		if (reviveMember.IsPlayerMember)
		{
			// True once the member or its actor is gone or the actor no longer has a Tomb parent.
			Func<bool> func = () => reviveMember == null || reviveMember.Actor == null || HasParent<CActor, Tomb>.Find(reviveMember.Actor) == null;
			Action onComplete = delegate
			{
				if (reviveMember != null && reviveUser != null)
				{
					if (IsPartyBattle && reviveUser.IsWipeOut)
					{
						UI_Utill.Destroy<RetryPanelInPartyField>(instantly: false);
					}
					if (reviveUser.IsAttackEnd)
					{
						SetWaitOtherPlayerAttack(isWait: false);
						m_PlayerGroup.AttackReady();
					}
					reviveUser.IsWipeOut = false;
					reviveUser.IsAttackEnd = false;
				}
			};
			WaitCallback.Subscribe(func, onComplete);
		}
		else
		{
			reviveUser.IsWipeOut = false;
			reviveUser.IsAttackEnd = false;
		}
	}

	/// <summary>
	/// Returns whether the retry applied to a known player. Before the battle, the stored entry and
	/// its ally mobs get full hp and living flags. In a party battle only that user's members are
	/// restored and, for the local user, made ready again. Otherwise the whole battle restarts: HP
	/// records and the current turn are cleared, and the sequence returns to BattlePrepare with a
	/// player turn, handed again to SEQ_StartBattle_Step2 through the BattleStart panel.
	/// </summary>
	public bool RetryBattle(JsonData data)
	{
		int objectId = data.GetInt("object_id");
		if (!IsBattle)
		{
			if (m_DuelRequestData == null)
			{
				return false;
			}
			JsonData jsonData = m_DuelRequestData.GetArray("plrs");
			foreach (JsonData listDatum in jsonData.ListData)
			{
				if (objectId == listDatum.GetInt("object_id"))
				{
					listDatum["hp"] = listDatum["max_hp"];
					listDatum["is_died"] = false;
					listDatum["is_wipeout"] = false;
					JsonData jsonData2 = listDatum.GetArray("ally_mobs");
					foreach (JsonData listDatum2 in jsonData2.ListData)
					{
						listDatum2["hp"] = listDatum2["max_hp"];
						listDatum2["is_died"] = false;
					}
					return true;
				}
			}
			return false;
		}
		if (!m_BattleUsers.ContainsKey(objectId))
		{
			return false;
		}
		BattleUser battleUser = m_BattleUsers[objectId];
		battleUser.IsWipeOut = false;
		if (IsPartyBattle)
		{
			for (int i = 0; i < battleUser.Members.Count; i++)
			{
				battleUser.Members[i].RetryBattle(battleUser.Members[i].Actor.Stats.MaxHP);
			}
			if (objectId == PlayerHeros.Player.BattleObjectId)
			{
				m_PlayerGroup.Ready();
				SetWaitOtherPlayerAttack(isWait: false);
			}
			battleUser.IsAttackEnd = false;
		}
		else
		{
			SetWaitOtherPlayerAttack(isWait: false);
			for (int j = 0; j < battleUser.Members.Count; j++)
			{
				battleUser.Members[j].RetryBattle(battleUser.Members[j].Actor.Stats.MaxHP);
			}
			m_HPUpdateLists.Clear();
			BattleGroup battleGroup = ((TurnType_Local == BattleTurnTypes.MONSTER_TURN) ? ((BattleGroup)m_EnemyGroup) : ((BattleGroup)m_PlayerGroup));
			PrevTurnStateClear(battleGroup);
			m_BattleSequence = BattleSequence.BattlePrepare;
			TurnType_Local = (TurnType_Server = BattleTurnTypes.PLAYER_TURN);
			BattleStart battleStart = (BattleStart)NGUIScene.GetPanel("BattleStart");
			battleStart.Show(SEQ_StartBattle_Step2);
		}
		BattleStateTool.Log(Color.cyan, "<{0}> RetryBattle - {1}", objectId, battleUser.UserName);
		BattleStateTool.DrawSeprate(Color.black, string.Empty);
		return true;
	}

	private void FixedUpdate()
	{
	}

	/// <summary>
	/// Changes auto battle only during the Battle sequence and not while the panel holds team-skill
	/// auto.
	/// </summary>
	public void SetAutoBattle(bool isAuto)
	{
		if (m_BattleSequence == BattleSequence.Battle && (!BattlePanel.Instance || !BattlePanel.Instance.isTeamskillInAuto))
		{
			m_PlayerGroup.SetAutoBattle(isAuto);
		}
	}

	/// <summary>
	/// Allies and PvP enemies stand on their own cell. A monster uses its scope pattern: a
	/// single-target pattern stands on the cell, a wider one at the center of all covered cells,
	/// and every covered cell records the monster as its member.
	/// </summary>
	private void SetBattleBatch(BattleMember member, BattleCell cell)
	{
		CActor actor = member.Actor;
		if (actor.Status.IFF == IFFType.Enemy)
		{
			if (IsPvp())
			{
				actor.BattleReady(cell.transform.position, cell.transform.rotation);
				cell.Member = member;
			}
			else
			{
				MonsterEnemyInfo data = GameData_EX<MonsterEnemyData, MonsterEnemyInfo>.GetData(actor.Status.ID);
				ScopePatternInfo data2 = GameData_EX<ScopePatternData, ScopePatternInfo>.GetData(data.ScopeId);
				if (data2.IsSingleTarget)
				{
					actor.BattleReady(cell.transform.position, cell.transform.rotation);
				}
				else
				{
					Vector3 position = CalcScopePosition(data2, cell.m_CellIndex);
					actor.BattleReady(position, cell.transform.rotation);
				}
				List<BattleCell> hitCells = GetHitCells(BattleCell.TeamTypes.Enemy, cell.m_CellIndex, data2.Id);
				for (int i = 0; i < hitCells.Count; i++)
				{
					hitCells[i].Member = member;
				}
			}
		}
		else
		{
			actor.BattleReady(cell.transform.position, cell.transform.rotation);
			cell.Member = member;
		}
		actor.BattleStand();
	}

	/// <summary>
	/// Returns the center of the x-z bounding box of the covered cells, at height 0; the Rect's y
	/// fields hold z values. For cells at x 0 and 2 and z 1 and 3, the result is (1, 0, 2).
	/// </summary>
	public Vector3 CalcScopePosition(ScopePatternInfo scopeInfo, int cellIndex)
	{
		List<BattleCell> hitCells = GetHitCells(BattleCell.TeamTypes.Enemy, cellIndex, scopeInfo.Id);
		Rect bounds = default(Rect);
		bounds.yMin = float.MaxValue;
		bounds.xMin = float.MaxValue;
		bounds.yMax = float.MinValue;
		bounds.xMax = float.MinValue;
		for (int i = 0; i < hitCells.Count; i++)
		{
			BattleCell battleCell = hitCells[i];
			float x = battleCell.transform.position.x;
			bounds.xMin = Mathf.Min(bounds.xMin, x);
			bounds.xMax = Mathf.Max(bounds.xMax, x);
			float z = battleCell.transform.position.z;
			bounds.yMin = Mathf.Min(bounds.yMin, z);
			bounds.yMax = Mathf.Max(bounds.yMax, z);
		}
		return new Vector3(bounds.center.x, 0f, bounds.center.y);
	}

	/// <summary>
	/// Searches the player group before the enemy group and returns null when neither has the id.
	/// </summary>
	public BattleMember GetBattleMember(int objectID)
	{
		BattleMember member = null;
		if ((bool)m_PlayerGroup)
		{
			member = m_PlayerGroup.GetMember(objectID);
			if (member != null)
			{
				return member;
			}
		}
		if ((bool)m_EnemyGroup)
		{
			member = m_EnemyGroup.GetMember(objectID);
			if (member != null)
			{
				return member;
			}
		}
		return null;
	}

	public BattleUser GetBattleUser(int object_id)
	{
		if (m_BattleUsers.ContainsKey(object_id))
		{
			return m_BattleUsers[object_id];
		}
		return null;
	}

	/// <summary>
	/// A waiting intruder is simply dropped, and before the battle the player's stored entry is
	/// removed. During the battle the user is removed, cooperation mode ends if one user remains,
	/// and each member is marked out. In a monster turn living members wait in m_ExitWaitActor; in
	/// a player turn dead members and members not mid-action are removed and destroyed at once; in
	/// any other case, including dead members in a monster turn, they are removed immediately.
	/// </summary>
	public void OnUserExit(int leave_object_id)
	{
		if (m_IntrudeUsers.ContainsKey(leave_object_id))
		{
			m_IntrudeUsers.Remove(leave_object_id);
			return;
		}
		if (!IsBattle)
		{
			JsonData jsonData = m_DuelRequestData.GetArray("plrs");
			foreach (JsonData listDatum in jsonData.ListData)
			{
				int objectId = listDatum.GetInt("object_id");
				if (leave_object_id == objectId)
				{
					jsonData.ListData.Remove(listDatum);
					break;
				}
			}
			return;
		}
		if (!m_BattleUsers.ContainsKey(leave_object_id))
		{
			return;
		}
		BattleUser battleUser = m_BattleUsers[leave_object_id];
		m_BattleUsers.Remove(leave_object_id);
		if (IsSoloBattle)
		{
			BattlePanel.Instance.SetCooperationBattle(isCoop: false);
		}
		for (int i = 0; i < battleUser.Members.Count; i++)
		{
			BattleMember battleMember = battleUser.Members[i];
			battleMember.IsBattleOut = true;
			if (TurnType_Local == BattleTurnTypes.MONSTER_TURN && !battleMember.IsDied)
			{
				m_ExitWaitActor.Add(battleMember.Actor);
			}
			else if (TurnType_Local == BattleTurnTypes.PLAYER_TURN)
			{
				if (battleMember.IsDied)
				{
					m_PlayerGroup.RemoveMember(battleMember.BattleObjectId, isDestroy: true);
				}
				else if (!battleMember.TurnReady && (!battleMember.StartTurn || (battleMember.StartTurn && battleMember.EndTurn)))
				{
					m_PlayerGroup.RemoveMember(battleMember.BattleObjectId, isDestroy: true);
				}
			}
			else
			{
				m_PlayerGroup.RemoveMember(battleMember.BattleObjectId, isDestroy: true);
			}
		}
	}

	/// <summary>
	/// Matches the exact group type only; any other BattleGroup type returns null.
	/// </summary>
	public BattleGroup GetGroup<T>() where T : BattleGroup
	{
		if (typeof(T) == typeof(PlayerGroup))
		{
			return m_PlayerGroup;
		}
		if (typeof(T) == typeof(MonsterGroup))
		{
			return m_EnemyGroup;
		}
		return null;
	}

	/// <summary>
	/// RANDOM_MOVED records are dropped; others are appended to the list of their object id in
	/// arrival order.
	/// </summary>
	public void OnUpdateHP(JsonData data)
	{
		AttackLogTypes logType = (AttackLogTypes)data.GetInt("type");
		if (logType == AttackLogTypes.RANDOM_MOVED)
		{
			return;
		}
		int objectId = data.GetInt("object_id");
		BattleStateTool.Log(Color.yellow, "[OnUpdateHP] {0} {1}", logType.ToString(), JsonDataExtension.ToDecodeString(data));
		if (m_HPUpdateLists.ContainsKey(objectId))
		{
			m_HPUpdateLists[objectId].Add(data);
			return;
		}
		List<JsonData> list = new List<JsonData>();
		list.Add(data);
		m_HPUpdateLists.Add(objectId, list);
	}

	public List<JsonData> GetUpdateHpState(int object_id)
	{
		if (!m_HPUpdateLists.ContainsKey(object_id))
		{
			return null;
		}
		return m_HPUpdateLists[object_id];
	}

	/// <summary>
	/// Removes only records marked isEffected true, collected first so the list is not changed
	/// while it is enumerated, and drops the id when nothing is left.
	/// </summary>
	public void RemoveUpdateHpState(int object_id)
	{
		if (!m_HPUpdateLists.ContainsKey(object_id))
		{
			return;
		}
		List<JsonData> list = new List<JsonData>();
		List<JsonData> list2 = m_HPUpdateLists[object_id];
		foreach (JsonData item in list2)
		{
			if (item.ContainsKey("isEffected") && item.GetBool("isEffected"))
			{
				list.Add(item);
			}
		}
		foreach (JsonData item2 in list)
		{
			list2.Remove(item2);
		}
		if (list2.Count <= 0)
		{
			m_HPUpdateLists.Remove(object_id);
		}
		else
		{
			m_HPUpdateLists[object_id] = list2;
		}
	}

	/// <summary>
	/// Applies every stored HP record to the member of this group or, failing that, its match
	/// group, skipping dead or unknown members. A positive effect_hp heals; otherwise its absolute
	/// value is shown as damage, so effect_hp -30 with hp 0 shows 30 damage and kills. Only damaged
	/// members are returned, each once.
	/// </summary>
	private List<BattleMember> TickDamageProcess(BattleGroup group)
	{
		List<BattleMember> list = new List<BattleMember>();
		foreach (KeyValuePair<int, List<JsonData>> hpUpdatePair in m_HPUpdateLists)
		{
			int key = hpUpdatePair.Key;
			foreach (JsonData item in hpUpdatePair.Value)
			{
				int hp = item.GetInt("hp");
				int effectHp = item.GetInt("effect_hp");
				AttackLogTypes logType = (AttackLogTypes)item.GetInt("type");
				BattleMember battleMember = group.GetMember(key);
				if (battleMember == null)
				{
					battleMember = group.GetMatchMember(key);
				}
				if (battleMember == null || battleMember.IsDied)
				{
					continue;
				}
				if (effectHp > 0)
				{
					battleMember.Actor.HealEffect(effectHp);
					battleMember.Actor.SetHP(hp);
					continue;
				}
				battleMember.Actor.HitDamage(Mathf.Abs(effectHp));
				battleMember.Actor.SetHP(hp);
				if (hp <= 0)
				{
					battleMember.Actor.Status.IsDie = true;
					battleMember.Actor.TurnOnHitDie();
				}
				else
				{
					battleMember.Actor.HitReaction();
				}
				if (!list.Contains(battleMember))
				{
					list.Add(battleMember);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Gold is added to the field inventory at once; the effect and drop entry wait for the
	/// monster's death, or appear at once when no enemy has that id.
	/// </summary>
	public void DropGold(int object_id, int gold)
	{
		PlayerOpenFieldInventory.Gold += gold;
		BattleMember member = m_EnemyGroup.GetMember(object_id);
		if (member == null)
		{
			DungeonPanel.Instance.DropItemAdd(BattleGainItemUI.ItemTypes.Gold, gold);
			return;
		}
		Action onComplete = delegate
		{
			DungeonScene.PlayGolldEffect(member.Actor.Position);
			DungeonPanel.Instance.DropItemAdd(BattleGainItemUI.ItemTypes.Gold, gold);
		};
		WaitCallback.Subscribe(() => member.IsDied == true, onComplete);
	}

	public void DropElitePoint(int elitePoint)
	{
		PlayerOpenFieldInventory.ElitePoint += elitePoint;
		if (IsPartyBattle)
		{
			PlayerHeros.ElitePoint += elitePoint;
		}
		DungeonPanel.Instance.DropItemAdd(BattleGainItemUI.ItemTypes.ElitePoint, elitePoint);
	}

	/// <summary>
	/// The position is taken when the drop arrives, or zero for an unknown monster, and the
	/// animation starts once the monster is dead, or immediately when unknown.
	/// </summary>
	public void OnDropItems(int object_id, List<JsonData> items)
	{
		Vector3 pos = Vector3.zero;
		BattleMember member = m_EnemyGroup.GetMember(object_id);
		if (member != null)
		{
			pos = member.Actor.Position;
		}
		Action onComplete = delegate
		{
			StartCoroutine(DropItemAnimation(pos, items));
		};
		WaitCallback.Subscribe(() => member == null || member.IsDied == true, onComplete);
	}

	/// <summary>
	/// For each item it shows a notice, 2 seconds for the last item and 0.3 for the others, and
	/// flings an icon, highlighting Rare or Legend materials. After one more second each icon still
	/// present goes to the bag, and a hoe, box key or pickax refreshes dig items.
	/// </summary>
	private IEnumerator DropItemAnimation(Vector3 pos, List<JsonData> items)
	{
		bool isUpdateDigItem = false;
		List<DropItemIcon> icons = new List<DropItemIcon>();
		for (int i = 0; i < items.Count; i++)
		{
			JsonData itemData = items[i];
			string id = itemData.GetString("id");
			string type = itemData.GetString("type");
			int amount = itemData.GetInt("amount");
			int quality = -1;
			if (itemData.ContainsKey("quality"))
			{
				quality = itemData.GetInt("quality");
			}
			ItemBase staticInfo = ItemBase.GetStaticInfo(type, id);
			float noticeTime = ((items.Count - 1 != i) ? 0.3f : 2f);
			string smallNoticeStr = string.Empty;
			if (type == "Material")
			{
				if (id == "hoe" || id == "box_key" || id == "pickax")
				{
					isUpdateDigItem = true;
				}
				smallNoticeStr = staticInfo.Name + "x" + amount;
			}
			else
			{
				smallNoticeStr = staticInfo.Name;
			}
			popSmallNotice.Pop(smallNoticeStr, noticeTime, isDarkBG: false, isSlideEffect: true);
			DropItemIcon icon = DropItemIcon.Create(id, type, amount, pos, quality);
			MaterialInfo materialInfo = staticInfo as MaterialInfo;
			if (materialInfo != null)
			{
				if (materialInfo.Quality == "Rare" || materialInfo.Quality == "Legend")
				{
					icon.ShowEffect(isShow: true);
				}
				else
				{
					icon.ShowEffect(isShow: false);
				}
			}
			// Icons alternate right and left at distances growing with the index, then rotate
			// randomly by up to 60 degrees. For 3 items the width 125 gives 41.7, 83.3 and 125;
			// for 2 items integer halving gives 62, so 31 and 62.
			int iconPlacementWidth = 125;
			if (items.Count <= 2)
			{
				iconPlacementWidth /= 2;
			}
			Vector3 dir = ((i % 2 == 0) ? Vector3.right : Vector3.left);
			dir *= (float)iconPlacementWidth * ((float)(i + 1) / (float)items.Count);
			dir = Quaternion.AngleAxis(UnityEngine.Random.Range(-60f, 60f), Vector3.forward) * dir;
			icon.PlayAnimation(dir);
			icons.Add(icon);
			if (i < items.Count - 1)
			{
				yield return new WaitForSeconds(0.1f);
			}
		}
		yield return new WaitForSeconds(1f);
		foreach (DropItemIcon icon in icons)
		{
			if (!UI_Utill.IsDestroyed(icon))
			{
				icon.GoToItemBag();
			}
		}
		if (isUpdateDigItem && (bool)DungeonPanel.Instance)
		{
			DungeonPanel.Instance.UpdateDigItem();
		}
	}

	/// <summary>
	/// Returns null when the team's map has no cell at that index.
	/// </summary>
	public BattleCell GetCell(BattleCell.TeamTypes type, int index)
	{
		Dictionary<int, BattleCell> cellList = GetCellList(type);
		if (cellList.ContainsKey(index))
		{
			return cellList[index];
		}
		return null;
	}

	public Dictionary<int, BattleCell> GetCellList(BattleCell.TeamTypes type)
	{
		Dictionary<int, BattleCell> result = null;
		switch (type)
		{
		case BattleCell.TeamTypes.Ally:
			result = m_AllyCells;
			break;
		case BattleCell.TeamTypes.Enemy:
			result = m_EnemyCells;
			break;
		}
		return result;
	}

	public void HideAllCell(BattleCell.TeamTypes type)
	{
		Dictionary<int, BattleCell> cellList = GetCellList(type);
		Dictionary<int, BattleCell>.Enumerator enumerator = cellList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			BattleCell value = enumerator.Current.Value;
			value.Hide();
		}
	}

	/// <summary>
	/// Converts the scope pattern's index list for the target index into cells of that team, in the
	/// pattern's order; an index without a cell adds null.
	/// </summary>
	public List<BattleCell> GetHitCells(BattleCell.TeamTypes type, int targetIndex, string scopeId)
	{
		List<BattleCell> list = new List<BattleCell>();
		List<int> targetRange = ScopePatternData.GetTargetRange(targetIndex, scopeId);
		List<int>.Enumerator enumerator = targetRange.GetEnumerator();
		while (enumerator.MoveNext())
		{
			list.Add(GetCell(type, enumerator.Current));
		}
		return list;
	}

	/// <summary>
	/// Tries target indices 0 through 14 and returns the one whose pattern covers the most occupied
	/// cells. The strict comparison keeps the lowest index on ties: if 3 and 7 both cover two
	/// members, 3 wins.
	/// </summary>
	public int GetBestCell(BattleCell.TeamTypes type, string scopeId)
	{
		int result = -1;
		int bestCount = -1;
		for (int i = 0; i < 15; i++)
		{
			List<int> targetRange = ScopePatternData.GetTargetRange(i, scopeId);
			int count = 0;
			for (int j = 0; j < targetRange.Count; j++)
			{
				BattleCell cell = GetCell(type, targetRange[j]);
				if (cell.Member != null)
				{
					count++;
				}
			}
			if (count > bestCount)
			{
				bestCount = count;
				result = i;
			}
		}
		return result;
	}

	/// <summary>
	/// Fades in each covered cell as Other for ally-targeted skills or Hit otherwise, at the usable
	/// alpha when a member stands on it and the unusable alpha when it is empty.
	/// </summary>
	public void ShowHitRangeCell(BattleCell.TeamTypes teamType, int cellID, SkillLevelEffect skill)
	{
		List<BattleCell> hitCells = GetHitCells(teamType, cellID, skill.MainScope);
		List<BattleCell>.Enumerator enumerator = hitCells.GetEnumerator();
		while (enumerator.MoveNext())
		{
			BattleCell current = enumerator.Current;
			BattleCell.ShowTypes show = (skill.GetMainEffect().IsAllyTarget ? BattleCell.ShowTypes.Other : BattleCell.ShowTypes.Hit);
			float alpha = (current.IsOnTheMember ? BattleCell.UsableAlpha : BattleCell.UnusableAlpha);
			current.FadeInShow(show, alpha);
		}
	}

	public void HitSplashCells(BattleCell.TeamTypes teamType, int cellID, SkillLevelEffect skill)
	{
		List<BattleCell> hitCells = GetHitCells(teamType, cellID, skill.MainScope);
		HitSplashCells(hitCells);
	}

	public void HitSplashCells(List<BattleCell> cells)
	{
		List<BattleCell>.Enumerator enumerator = cells.GetEnumerator();
		while (enumerator.MoveNext())
		{
			BattleCell current = enumerator.Current;
			current.SplashHide();
		}
	}

	/// <summary>
	/// Returns a new list with player members first, then enemy members; changing it does not
	/// change the groups' lists.
	/// </summary>
	public List<BattleMember> GetAllBattlMembers()
	{
		List<BattleMember> list = new List<BattleMember>();
		m_PlayerGroup.m_BattleMembers.ForEach(delegate(BattleMember member)
		{
			list.Add(member);
		});
		m_EnemyGroup.m_BattleMembers.ForEach(delegate(BattleMember member)
		{
			list.Add(member);
		});
		return list;
	}

	/// <summary>
	/// Waits frame by frame until no player member is mid-action, then plays all members'
	/// battle_end HP updates together and waits for each before moving to the next stage.
	/// </summary>
	private IEnumerator WaitContinuousNextBattle()
	{
		while (true)
		{
			bool isEnd = true;
			foreach (BattleMember member in m_PlayerGroup.m_BattleMembers)
			{
				if (member.StartTurn && !member.EndTurn)
				{
					isEnd = false;
					break;
				}
			}
			if (isEnd)
			{
				break;
			}
			yield return null;
		}
		List<Coroutine> coroutines = new List<Coroutine>();
		foreach (BattleMember member2 in m_PlayerGroup.m_BattleMembers)
		{
			Coroutine co = StartCoroutine(member2.Actor.AcceptHPUpdateCoroutine("battle_end"));
			coroutines.Add(co);
		}
		foreach (Coroutine co in coroutines)
		{
			yield return co;
		}
		ContinuousNextBattle();
	}

	/// <summary>
	/// Tells the server the field player is ready, subscribes for the next battle's data, stops
	/// members still acting and starts a fade. In the fade callback the battle state is cleaned and
	/// the cells collected again; if the next data has already arrived PrepareBattle runs,
	/// otherwise fadeingStop is set so OnRecvNextBattleData starts it.
	/// </summary>
	private void ContinuousNextBattle()
	{
		ClientNet.webSocket.Req_FieldPlayerReady();
		WebSocket.SubscribeHandler((PacketIds)9218, OnRecvNextBattleData);
		foreach (BattleMember member in m_PlayerGroup.m_BattleMembers)
		{
			if (!member.IsDied)
			{
				if (member.StartTurn && !member.EndTurn)
				{
					string msg = LocalizeManager.Translate("KEY_TakeMeAway");
					SpeechBubble.CreateSpeech(member.Actor, msg, 1f);
					member.Actor.ResetExecuteState();
				}
				member.Actor.NextBattle();
			}
		}
		AutoFade.StartFade(0.2f, 0.5f, 0.5f, Color.black, delegate
		{
			foreach (BattleMember member2 in m_PlayerGroup.m_BattleMembers)
			{
				if (member2.IsDied)
				{
					member2.Actor.SetActive(isActive: false);
				}
				BattleHP battleHP = HasParent<CActor, BattleHP>.Find(member2.Actor);
				if ((bool)battleHP)
				{
					battleHP.gameObject.SetActive(false);
				}
			}
			m_PlayerGroup.EndBattle();
			ReleaseBattleGroup();
			TurnType_Local = (TurnType_Server = BattleTurnTypes.NONE);
			m_BattleSequence = BattleSequence.None;
			IsBattleReadyComplete = false;
			ClearBattleCell(m_EnemyCells);
			m_EnemyCells.Clear();
			ClearBattleCell(m_AllyCells);
			m_AllyCells.Clear();
			SetBattleBatchDummy(m_BattleField);
			m_BattleUsers.Clear();
			m_AttackPacketQueue.Clear();
			m_CacheStateEffects.Clear();
			Tomb.ClearBattleTomb();
			BattleValueParent.Clear();
			if (m_DuelRequestData != null)
			{
				PrepareBattle(BattleType.Continuous);
			}
			else
			{
				AutoFade.fadeingStop = true;
			}
		});
	}

	/// <summary>
	/// Unsubscribes first so only one next-battle packet is handled, stores it through
	/// BattleRequest with its mob_object_id, and starts the battle itself only when the fade
	/// callback already ran and set fadeingStop.
	/// </summary>
	private void OnRecvNextBattleData(A2XClientMessage msg)
	{
		WebSocket.UnsubscribeHandler((PacketIds)9218, OnRecvNextBattleData);
		BattleRequest(msg.Data, msg.Data.GetInt("mob_object_id"));
		A2X.Log("OnRecvNextBattleData");
		if (AutoFade.fadeingStop)
		{
			AutoFade.fadeingStop = false;
			if (m_DuelRequestData != null)
			{
				PrepareBattle(BattleType.Continuous);
			}
			else
			{
				A2X.LogError("m_DuelRequestData != null");
			}
		}
	}

	/// <summary>
	/// Ignores the local user's own messages and shows the others above the player-group member
	/// with the same USN and name.
	/// </summary>
	public void RecvBattleChat(ZSP_CHAT_EVENT packet)
	{
		if (((ZP_CHAT_EVENT)packet).SourceUSN == UserAccount.USN)
		{
			return;
		}
		BattleMember battleMember = m_PlayerGroup.m_BattleMembers.Find((BattleMember member) => member.Actor.Status.USN == ((ZP_CHAT_EVENT)packet).SourceUSN && member.Actor.Status.NAME == ((ZP_CHAT_EVENT)packet).SourceName);
		if (battleMember != null)
		{
			ShowBattleChat(battleMember.Actor, ((ZP_CHAT_EVENT)packet).Message);
		}
	}

	/// <summary>
	/// A dead member's speech bubble is attached to its tomb, otherwise to the actor, for 5
	/// seconds.
	/// </summary>
	public void ShowBattleChat(CActor actor, string message)
	{
		Tomb tomb = HasParent<CActor, Tomb>.Find(actor);
		if (tomb != null)
		{
			SpeechBubble.CreateSpeech(tomb.transform, message, 5f);
		}
		else
		{
			SpeechBubble.CreateSpeech(actor, message, 5f);
		}
	}

	/// <summary>
	/// Uses the code from the helper gacha data kept by Res_BattleEnd; on the response, the
	/// account's free and cash crystal totals are taken over before the callback runs.
	/// </summary>
	public void OnSelectHelperGacha(string product_id, Action callback)
	{
		string code = m_HelpGachaData.GetString("code");
		ClientNet.webServer.REQ_HelperSelectCard(code, product_id, delegate(int rcode, JsonData data)
		{
			JsonData jsonData = data.GetObject("account");
			PlayerHeros.FreeCrystal = jsonData.GetInt("free_crystal");
			PlayerHeros.CashCrystal = jsonData.GetInt("cash_crystal");
			if (callback != null)
			{
				callback();
			}
		});
	}

	/// <summary>
	/// Turning on starts the WaitOtherPlayerAttack coroutine only if none runs and shows the panel
	/// message; turning off stops it, clears the handle and hides the message.
	/// </summary>
	public void SetWaitOtherPlayerAttack(bool isWait)
	{
		if (isWait)
		{
			if (m_CoroutineWaitOtherPlayerAttack == null)
			{
				m_CoroutineWaitOtherPlayerAttack = StartCoroutine(WaitOtherPlayerAttack());
			}
			BattlePanel.Instance.ShowWaitOtherPlayerAttack(null);
			return;
		}
		if (m_CoroutineWaitOtherPlayerAttack != null)
		{
			StopCoroutine(m_CoroutineWaitOtherPlayerAttack);
			m_CoroutineWaitOtherPlayerAttack = null;
		}
		BattlePanel.Instance.HideWaitOtherPlayerAttack();
	}

	/// <summary>
	/// Each frame, ally cells whose member has not ended its action are shown flickering and other
	/// shown cells fade out. It stops once all have ended, a monster turn starts or the battle
	/// ends, and then clears its handle.
	/// </summary>
	private IEnumerator WaitOtherPlayerAttack()
	{
		while (TurnType_Local != BattleTurnTypes.MONSTER_TURN && !IsBattleEnd)
		{
			bool isEnd = true;
			foreach (BattleCell cell in m_AllyCells.Values)
			{
				if (cell.IsOnTheMember && !cell.Member.IsEndAction)
				{
					isEnd = false;
					if (!cell.IsShow)
					{
						cell.FadeInShow(BattleCell.ShowTypes.Other, 1f);
						cell.PlayFlicker(BattleCell.UnusableAlpha, BattleCell.UsableAlpha);
					}
				}
				else if (cell.IsShow)
				{
					cell.FadeOutHide();
				}
			}
			if (isEnd)
			{
				break;
			}
			yield return null;
		}
		m_CoroutineWaitOtherPlayerAttack = null;
	}

	/// <summary>
	/// Ignored outside battle mode. The notice shows the speed cut to an integer, so 2.0 shows 2
	/// and 1.5 shows 1.
	/// </summary>
	public void OnChangeBattleSpeed(float battle_speed, bool showMessage = true)
	{
		if (IsBattleMode)
		{
			BattleSpeed = battle_speed;
			BattlePanel.Instance.SetBattleSpeed(battle_speed);
			if (showMessage)
			{
				string msg = LocalizeManager.Translate("KEY_ChangeBattleSpeed", (int)battle_speed);
				popSmallNotice.Pop(msg, 2f, isDarkBG: false, isSlideEffect: false);
			}
		}
	}

	/// <summary>
	/// Before the battle, the new host's entry receives the packet's ally mobs and becomes the
	/// dueler. During it, the host id changes and the new ally mobs join the player group with
	/// hidden models and cached effects replayed. Their placement waits for a player turn: each
	/// gets its snapshot and, if alive and placed, is shown with its entry animation, while a local
	/// new host switches to a Normal battle and unlocks its controls.
	/// </summary>
	public void BattleHostMigrate(JsonData data)
	{
		if (!IsBattle)
		{
			BattleStateTool.Log("배틀 시작전에 호스트가 변경되었다");
			int objectId = data.GetInt("object_id");
			JsonData jsonData = m_DuelRequestData.GetArray("plrs");
			foreach (JsonData listDatum in jsonData.ListData)
			{
				int plrObjectId = listDatum.GetInt("object_id");
				if (objectId != plrObjectId)
				{
					continue;
				}
				JsonData jsonData2 = listDatum.GetArray("ally_mobs");
				JsonData jsonData3 = data.GetArray("ally_mobs");
				foreach (JsonData listDatum2 in jsonData3.ListData)
				{
					jsonData2.Add(listDatum2);
				}
				m_DuelRequestData["dueler"] = listDatum.GetObject("data").GetString("usn");
				break;
			}
			return;
		}
		int host_object_id = data.GetInt("object_id");
		BattleStateTool.Log("호스트가 변경되었다 : " + host_object_id);
		BattleUser battleUser = GetBattleUser(host_object_id);
		if (battleUser == null)
		{
			A2X.LogError("battleUser == null BattleHostMigrate : " + host_object_id);
			return;
		}
		JsonData ally_mobs = data.GetArray("ally_mobs");
		bool isLocalUser = host_object_id == PlayerHeros.Player.BattleObjectId;
		m_BattleMainObjectId = host_object_id;
		foreach (JsonData item in ally_mobs.ListData)
		{
			CAlly cAlly = null;
			if (isLocalUser)
			{
				string id = item.GetString("item_id");
				cAlly = PlayerAllyCharacterList.Find(id);
				cAlly.SetActive(active: true);
			}
			else
			{
				cAlly = PlayerHeros.JsonToOtherAllyCharacter(item);
				cAlly.name += "_battle";
			}
			cAlly.BattleObjectId = item.GetInt("object_id");
			cAlly.Status.USN = battleUser.USN;
			cAlly.ModelObject.SetActive(false);
			BattleMember battleMember = m_PlayerGroup.AddMember(cAlly, isLocalUser);
			battleUser.Members.Add(battleMember);
			battleMember.UserName = battleUser.UserName;
			if (m_CacheStateEffects.ContainsKey(cAlly.BattleObjectId))
			{
				List<JsonData> list = m_CacheStateEffects[cAlly.BattleObjectId];
				for (int i = 0; i < list.Count; i++)
				{
					JsonData effectData = list[i];
					OnPlayerAddEffect(effectData);
				}
				m_CacheStateEffects.Remove(cAlly.BattleObjectId);
			}
		}
		// The placement action checks IsBattleEnd itself, since this condition also holds once the
		// battle has ended.
		Func<bool> func = () => TurnType_Local == BattleTurnTypes.PLAYER_TURN || IsBattleEnd;
		Action HostMigratePlayerSet = delegate
		{
			if (!IsBattleEnd)
			{
				BattleStateTool.Log("호스트가 변경되었다 - 플레이어 배치!!: " + host_object_id);
				bool flag = false;
				List<CActor> newPlayers = new List<CActor>();
				foreach (JsonData item2 in ally_mobs.ListData)
				{
					int memberObjectId = item2.GetInt("object_id");
					BattleMember member = m_PlayerGroup.GetMember(memberObjectId);
					OnDuelReay_BattleMember(item2, member, isPlayerTeam: true);
					if (!member.IsDied && member.Cell_Index != -1)
					{
						member.Actor.ModelObject.SetActive(true);
						BattleHP.Create(member.Actor);
						member.Actor.BattleEnter();
						newPlayers.Add(member.Actor);
						flag = true;
						BattleCell battleCell = member.GetBattleCell();
						if (member.IsPlayerMember)
						{
							battleCell.Show(BattleCell.ShowTypes.Select);
							battleCell.SetAlpha(BattleCell.UsableAlpha);
						}
					}
				}
				if (isLocalUser)
				{
					BattlePanel.Instance.ShowTeamSkill(true);
					m_BattleType = BattleType.Normal;
					string msg = LocalizeManager.Translate("KEY_BattleHostChangeMsg");
					popSmallNotice.Pop(msg, 2f, isDarkBG: false, isSlideEffect: false);
					BattlePanel.Instance.SetToggleUnlock();
				}
				if (flag)
				{
					// When the local player is the new host and m_PlayerGroup.OrderMember is null,
					// waiting cells are hidden and the next member is started once every new actor
					// stands in battle pose, unless the battle ends first.
					if (isLocalUser && m_PlayerGroup.OrderMember == null)
					{
						SetWaitOtherPlayerAttack(isWait: false);
						WaitCallback.Subscribe(delegate
						{
							if (IsBattleEnd)
							{
								return true;
							}
							foreach (CActor item3 in newPlayers)
							{
								if (!item3.IsBattleStand())
								{
									return false;
								}
							}
							return true;
						}, delegate
						{
							if (!IsBattleEnd)
							{
								m_PlayerGroup.NextMemberProcess();
							}
						});
					}
					battleUser.IsAttackEnd = false;
				}
			}
		};
		if (TurnType_Local == BattleTurnTypes.MONSTER_TURN)
		{
			BattleStateTool.Log("호스트가 변경되었다 - 몬스터 턴에 변경되어서 플레이어턴이 될때까지 기다린다.: " + host_object_id);
			WaitCallback.Subscribe(func, HostMigratePlayerSet);
		}
		else
		{
			HostMigratePlayerSet();
		}
	}
}
