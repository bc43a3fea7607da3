/*
 * Runs the field scene: it builds the battle field objects, the battle manager and the random tile
 * map, places the player hero and asks the server to spawn it, then reacts to collisions, server
 * replies and battle callbacks. Touching an item sends a dig request whose reply, OnRecvDig, plays
 * a gathering animation that ends in CollectAnimEnd. Touching a monster sends a duel request, and
 * Res_BattleStart drives BattleStart and BattlePrepare; the BattleManager callbacks BattleEnd or
 * OnBattleLeave then fade back to the field. m_HitObject carries the touched object from a request
 * to its reply, and m_BattleMonster holds the fought monster until the end fade clears it. The
 * static lastPosDic keeps the hero's position and rotation under "battle", "help" or "instance" so
 * the hero can be put back after a battle, a help battle or an instance dungeon, while static
 * methods leave the field or switch scenes by clearing the shared managers first.
 */
using UnityEngine;
using Dalsanex.Net.Constants;
using Dalsanex.Net.Client;
using fastJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class DungeonScene : Scene //동적맵 씬
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the static helpers such as CleanDungeonScene and
	/// GoToBattleHelp reach the live scene through it.
	/// </summary>
	public static DungeonScene Instance = null;

	private Transform m_BattleField;
	public Transform BattleField { get {return m_BattleField;} }

	public BattleManager m_BattleManager = null;
	public RandomTile m_RandomTile = null;
	private DungeonPanel m_DungeonPanel = null;
	private BattlePanel m_BattlePanel = null;

	/// <summary>
	/// The monster in the current battle; set in Res_BattleStart and cleared when the end fade runs
	/// or the player leaves the battle.
	/// </summary>
	private CFieldMonster m_BattleMonster = null;
	public CFieldMonster BattleMonster { get{return m_BattleMonster;} }

	private JsonData m_updatedQuest = null;

	/// <summary>
	/// Object touched by the player while a dig or duel request is pending; the reply handlers read
	/// it and then reset it to null.
	/// </summary>
	private GameObject m_HitObject;
	/// <summary>
	/// Reply of the last successful dig, kept until CollectAnimEnd shows the gained material and
	/// clears it.
	/// </summary>
	private JsonData m_LastDigItemData;

	/// <summary>
	/// Map info of the current field, used for the title popup and the world music; set when
	/// entering or exiting an instance dungeon.
	/// </summary>
	public static MapInfo ms_MapInfo = null;

	/// <summary>
	/// True after EnterInstanceDungeon and false after ExitInstanceDungeon; BattleStart forces the
	/// boss camera while it is true.
	/// </summary>
	public static bool IsInstanceDungeon = false;

	/// <summary>
	/// Open field mode depends only on whether open field info has been received; it selects the
	/// lose path and the auto button popup.
	/// </summary>
	public static bool IsOpenField { get { return (PopOpenFieldCharge.recvOpenFieldInfo != null); } }

	/// <summary>
	/// In the tutorial variant this component swaps itself for TutorialDungeonScene and returns
	/// before Instance is set, so nothing else here runs. On a direct scene load, initialization
	/// starts right away instead of waiting for SceneStart.
	/// </summary>
	void Awake()
	{
		if (DungeonSceneAttacher.DungeonSceneScriptType == DungeonSceneAttacher.Type.TutorialScene)
		{
			gameObject.AddComponent<TutorialDungeonScene>();
			Destroy(this);
			return;
		}

		Instance = this;

		if (IsLoadSceneDirect)
			Initialize();
	}

	/// <summary>
	/// Read from client info on the map data in InitSceneProcess; either flag makes the hero spawn
	/// at a saved position and skips the opening camera.
	/// </summary>
	public bool is_return_from_instance_dungeon = false;
	public bool is_return_from_help = false;

	/// <summary>
	/// Position where the hero is placed; it is also the position reported to the server in
	/// REQ_FieldPlayerSpawn.
	/// </summary>
	public Vector3 m_SpawnPostion = new Vector3();

	public override void SceneStart(Action onInitEnd)
	{
		Initialize(onInitEnd);
	}

	/// <summary>
	/// On a direct load the scene first fades in black over 0.3 s and starts the init coroutine
	/// from the fade callback, with OnOpen also handed to the fade; otherwise the coroutine starts
	/// at once.
	/// </summary>
	protected override void InitScene(Action onInitEnd)
	{
		if (IsLoadSceneDirect)
		{
			AutoFade.StartFade(0f,0f,0.3f, Color.black, null, delegate
			{
				StartCoroutine(InitSceneProcess(onInitEnd));
			}, OnOpen, null);
		}
		else
			StartCoroutine(InitSceneProcess(onInitEnd));
	}

	/// <summary>
	/// The marker registries and auto movement are static and outlive the scene object, so they are
	/// cleared here along with Instance.
	/// </summary>
	void OnDestroy()
	{ 
		HasParent<int, FieldBattleIcon>.Clear();
		Tomb.Clear();
        HasParent<CActor, BattleHP>.Clear();
		HasParent<CActor, Label_Nickname>.Clear();
        HasParent<object, SpeechBubble>.Clear();
		HasParent<int, InstancePortalTag>.Clear();
		HasParent<int, InstanceEliteTag>.Clear();
		HasParent<int, FieldBossArrow>.Clear();
		HasParent<int, PartyMemberArrow>.Clear();
		HasParent<int, FriendsArrow>.Clear();
        BattleValueParent.Clear();
        AutoMoveManager.StopAll();
        Instance = null;
	}

    /// <summary>
    /// Order matters: the battle objects, battle manager and tile map must exist before the hero is
    /// placed, because InitPlayerHero reads start positions from m_RandomTile. Control is started
    /// but paused here and is resumed later by FieldPlayerSpawn.
    /// </summary>
    private IEnumerator InitSceneProcess(Action onInitEnd)
	{
		InitBattleObject();
		InitBattleManager();
		InitRandomTile();

		ResetShader();

		is_return_from_instance_dungeon = RandomTile.GetClientInfoFromMapInfo<bool>("is_return_from_instance_dungeon", false);

		is_return_from_help = RandomTile.GetClientInfoFromMapInfo<bool>("is_return_from_help", false);

		bool is_retry = RandomTile.GetClientInfoFromMapInfo<bool>("is_retry", false);

		bool isSavePositionSpawn = is_return_from_instance_dungeon || is_return_from_help;

		// The type string passed on selects which entry of lastPosDic is restored as the spawn
		// point.
		if (is_return_from_instance_dungeon)
		{
			InitPlayerHero("instance");
		}
		else if (is_return_from_help)
		{
			InitPlayerHero("help");
		}
		else
		{
			InitPlayerHero(string.Empty);
		}
		
		OtherPlayerManager.instance.Initilize();

		PlayerControlManager.StartControl();
		PlayerControlManager.Pause();
		PlayerControlManager.StartCameraView(GetComponent<SceneSetting>());

		// onInitEnd runs before the UIs are created and before the opening camera has played.
		if (onInitEnd != null)
			onInitEnd.Invoke();

		CreateDungeonUIs();

		PlayDungeonSound("World");

        // Only a fresh entry plays the opening camera; a return from help or from an instance
        // skips it.
        if (!is_return_from_help && !is_return_from_instance_dungeon && isSavePositionSpawn == false)
        {
            yield return StartCoroutine(DungeonOpeningCamera());
        }
			// Without map data the field state defaults to PLAY.
			FieldState curFieldState = FieldState.PLAY;
			if (RandomTile.ms_MapDataJson != null)
			{
			    curFieldState = (FieldState)RandomTile.ms_MapDataJson.GetInt("state");
			}
			FieldPlayerSpawn(curFieldState, is_return_from_instance_dungeon);

		// The auto button panel pops only in an open field outside party games.
		if (!PartyGameManager.IsPartyGame && IsOpenField)
			AutoBtnPanel.Pop();

        A2X.Log("DUNGEON ENTER!!! - " + curFieldState);
	}

	/// <summary>
	/// isTest skips the resolution setup on the temporary camera.
	/// </summary>
	public void TestDungeonOpeningCamera()
	{
		StartCoroutine(DungeonOpeningCamera(true));
	}

	/// <summary>
	/// Hides the field panel, markers, portals, hero and main camera, plays the animation of a
	/// temporary camera placed at the map's opening dummy, waits for the clip's length, then shows
	/// them again and destroys the temporary camera. Nicknames come back according to the lobby
	/// option rather than always.
	/// </summary>
	protected IEnumerator DungeonOpeningCamera(bool isTest = false)
	{
		if (DungeonPanel.Instance != null)
			DungeonPanel.Instance.gameObject.SetActive(false);

		HasParent<CActor, Label_Nickname>.Show(false);
		HasParent<int, PartyMemberArrow>.Show(false);
		HasParent<int, FriendsArrow>.Show(false);
		HasParent<int, FieldBossArrow>.Show(false);
		m_RandomTile.ShowPortal(false);
		PlayerHeros.Player.SetActive(false);
		PlayerControlManager.MainCamera.SetActive(false);

		GameObject openingCamObj = null;
		Camera openingCam = null;

		Transform kPos = m_RandomTile.GetOpeningCameraDummy();
		{
			openingCamObj = Instantiate(ResourceDB.GetResource("Prefabs/In_Asset/_Camera/T_Dummy")) as GameObject;
			openingCamObj.transform.position = kPos.position;
			openingCamObj.transform.rotation = kPos.rotation;

			openingCam = openingCamObj.GetComponentInChildren<Camera>();
			if (!isTest) AutoResolution.SetResolution(openingCam);
		}

		Animation camAnim = openingCamObj.GetComponentInChildren<Animation>();

		camAnim.Play();
		float len = camAnim.clip.length;

		yield return new WaitForSeconds(len);

		if (DungeonPanel.Instance != null)
			DungeonPanel.Instance.gameObject.SetActive(true);

		HasParent<CActor, Label_Nickname>.Show(PopGameOptionLobby.showNickName);
		HasParent<int, PartyMemberArrow>.Show(true);
		HasParent<int, FriendsArrow>.Show(true);
		HasParent<int, FieldBossArrow>.Show(true);

		PlayerHeros.Player.SetActive(true);
		PlayerControlManager.MainCamera.SetActive(true);
		m_RandomTile.ShowPortal(true);

		Destroy(openingCamObj);
	}

	/// <summary>
	/// If the battle root is missing, the method logs and returns with m_BattleField left null, and
	/// neither the dummies nor the battle camera are set up.
	/// </summary>
	private void InitBattleObject()
	{
		GameObject fieldObject = GameObject.Find("Battle/Battle");
		if (fieldObject == null)
		{
			A2X.LogError("fieldObject == null");
			return;
		}
		m_BattleField = fieldObject.transform;

		// The camera dummy goes under the battle root's parent, the position prefab under the
		// battle root itself.
		CreateObject("Prefabs/In_Asset/_Camera/P_Dummy", m_BattleField.transform.parent);
		CreateObject("Prefabs/In_Asset/_BattlePos/pos", m_BattleField);

		AssetBundleManager.RefreshShader(m_BattleField.gameObject);

		PlayerControlManager.InitBattleCamera();
	}

	/// <summary>
	/// Instantiates the prefab at local zero under parent and names it after the last path segment,
	/// e.g. "Prefabs/In_Asset/_BattlePos/pos" becomes "pos".
	/// </summary>
	private GameObject CreateObject(string path, Transform parent)
	{
		GameObject battleObject = Instantiate(ResourceDB.GetResource(path)) as GameObject;
		battleObject.transform.parent = parent;
		battleObject.transform.localPosition = Vector3.zero;
		string[] temp = path.Split('/');
		battleObject.name = temp[temp.Length - 1];

		return battleObject;
	}
	
	private void CreateDungeonUIs()
	{
		m_DungeonPanel = DungeonPanel.Create();
		m_BattlePanel = BattlePanel.Create();
		// The battle panel starts hidden and is brought up by the battle flow.
		m_BattlePanel.gameObject.SetActive(false);

		NGUIScene.ResetNGUI();
	}

	/// <summary>
	/// The battle manager reports through these two callbacks: BattleEnd for a win or loss,
	/// OnBattleLeave for give-up and critical damage.
	/// </summary>
	private void InitBattleManager()
	{
		m_BattleManager = gameObject.AddComponent<BattleManager>();
		m_BattleManager.On_BattleEnd = BattleEnd;
		m_BattleManager.On_BattleLeave = OnBattleLeave;
	}

	private void InitRandomTile()
	{
		m_RandomTile = gameObject.AddComponent<RandomTile>();
		// Any previous map is cleared before the tile map is built.
		m_RandomTile.ClearMap();
		m_RandomTile.Init();
	}

	/// <summary>
	/// The hero is set up inactive; the spawn flow activates it later. The start point comes from
	/// the current quest's start position id when that is set and found, otherwise from the default
	/// start position.
	/// </summary>
	private void InitPlayerHero(string fromType)
	{
		HasParent<CActor, Label_Nickname>.Show(PopGameOptionLobby.showNickName);
		Label_Nickname.Create(PlayerHeros.Player);
		PlayerHeros.StartDungeon();
		PlayerHeros.DeactivateMember(true);
		PlayerHeros.Player.SetActive(false);

		Transform spawn = null;
		if (QuestManager.m_curQuestInfo != null && !QuestManager.m_curQuestInfo.MapStartPositionId.IsNullOrEmpty()) {
			spawn = m_RandomTile.GetStartPosition(QuestManager.m_curQuestInfo.MapStartPositionId, "Start_Position");
		}
		if (spawn == null) {
			spawn = m_RandomTile.GetStartPosition(string.Empty, "Start_Position");
		}

		string prevScene = SceneHistoryManager.GetPrevScene();
        
        if (fromType == "help")
		{
			// If no entry was saved under the key, the hero keeps its current position, which then
			// becomes the spawn.
			SetLastDungeonPosition("help");
			m_SpawnPostion = PlayerHeros.Player.Position;
		}
		else if (fromType == "instance")
		{
			SetLastDungeonPosition("instance");
			m_SpawnPostion = PlayerHeros.Player.Position;
		}
		else
		{
			float range = UnityEngine.Random.Range(0.0f, 1.0f);
			// Rotates forward by a random yaw and scales it by range, giving a point on a flat
			// disc of radius 1; e.g. yaw 90 and range 0.5 give an offset of (0.5, 0, 0).
			Vector3 randPos = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * Vector3.forward * range;
			m_SpawnPostion = spawn.position + randPos;
		}

		// A zero spawn is only logged; it is still used.
		if(m_SpawnPostion == Vector3.zero)
		{
			A2X.LogError("m_SpawnPostion is Zero!!");
		}
        
        PlayerHeros.Player.Position = m_SpawnPostion;
		// The rotation always comes from the start transform, even when a saved position was
		// restored.
		PlayerHeros.Player.Rotation = spawn.rotation;
		// Hero collisions are routed into OnCollision for items and monsters.
		PlayerHeros.Player.On_ColliderHit = OnCollision;
	}

	private void ResetShader()
	{
		// Shaders are refreshed on the top-level Field and Battle objects; any that is absent is
		// skipped.
		string[] fieldObjectNames = { "Field", "Battle" };
		foreach (string fieldObjectName in fieldObjectNames)
		{
			GameObject fieldObject = GameObject.Find(fieldObjectName);
			if (fieldObject != null)
				AssetBundleManager.RefreshShader(fieldObject);
		}
	}

	/// <summary>
	/// Reports the spawn to the server and decides when control resumes. The RECV_FieldPlayerSpawn
	/// listener removes itself on first use and shows the guide system after 0.5 s if it exists and
	/// is hidden.
	/// </summary>
	private void FieldPlayerSpawn(FieldState fieldState, bool is_return_from_instance_dungeon = false)
	{
		if (PartyGameManager.IsPartyGame)
			m_DungeonPanel.OnFieldStateChange(fieldState);	

        EventManager.addEventListener("RECV_FieldPlayerSpawn", delegate(ZEvent e)
        {
            EventManager.removeEventListener(e);
            if (ElGuidSystem.instance != null && ElGuidSystem.instance.gameObject.activeSelf == false)
            {
                DelayedCall.delayCall(0.5f, delegate() {
                    
                    ElGuidSystem.instance.Show();
                });
                
            }
        });

		// While the field is ENTERING, control stays paused and the waiting overlay stays up until
		// the server reports PLAY. Any other reply state leaves both in place.
		if (fieldState == FieldState.ENTERING)
		{
			GameObject wait = NGUIScene.AddChild("Prefabs/In_Asset/UI/Dungeon/PlayerEnterWaiting", true);

			// The reply's state overwrites the captured fieldState before it is checked.
			ClientNet.webSocket.REQ_FieldPlayerSpawn(m_SpawnPostion, delegate(int rcode, JsonData data)
			{
				A2X.Log("REQ_FieldPlayerSpawn : " + m_SpawnPostion.ToString());
				fieldState = (FieldState)data.GetInt("state");
				if (fieldState == FieldState.PLAY)
				{
					if (PartyGameManager.IsPartyGame)
						m_DungeonPanel.OnFieldStateChange(fieldState);

					A2X.Log("Res - " + fieldState.ToString());
					PlayerControlManager.Resume();
					Destroy(wait);
				}
			});
		}
		else
		{
			// A return from an instance dungeon asks for field info instead of a spawn and shows
			// the hero at once, with the spawn effect at m_SpawnPostion.
			if (!is_return_from_instance_dungeon)
			{
				ClientNet.webSocket.REQ_FieldPlayerSpawn(m_SpawnPostion);
				A2X.Log("REQ_FieldPlayerSpawn : " + m_SpawnPostion.ToString());
			}
			else
			{
				ClientNet.webSocket.REQ_FieldInfo();

				PlayerHeros.Player.SetActive(true);
				PlayerHeros.Player.FieldStand();
				PlayerHeros.Player.PlaySpawnEffect(DungeonScene.Instance.m_SpawnPostion, false, true);
			}

			// In both non-entering cases control resumes after 0.1 s.
			DelayedCall.delayCall(0.1f, PlayerControlManager.Resume);
		}
	}

	/// <summary>
	/// The title is the map name when map info is set, else the active Unity scene name; the popup
	/// is destroyed after 5 s.
	/// </summary>
	public override void OnOpen()
	{
		string title = string.Empty;
		if(ms_MapInfo != null)
		{
			title = ms_MapInfo.Name;
		}
		else
		{
			title = SceneManager.GetActiveScene().name;
		}

		PopDungeonTitle popDungeonTitle = PopDungeonTitle.Pop(title);
		Destroy(popDungeonTitle.gameObject, 5f);
	}

	/// <summary>
	/// Does nothing while player control is not active. Item colliders sit on a child of the item
	/// object, so the parent is passed on; monster hits are dropped during a fade.
	/// </summary>
	private void OnCollision(GameObject hit)
	{
		if (!PlayerControlManager.IsControl)
			return;

		if (hit.CompareTag("Item"))
		{
			OnHitItem(hit.transform.parent.gameObject);
		}
		else if (hit.CompareTag("Monster"))
		{
			if (AutoFade.isFading)
				return;

			CFieldMonster mob = hit.GetComponent<CFieldMonster>();
			if (mob != null)
				OnHitMonster(mob);
			else
				A2X.LogError("mob != null");
		}
	}

	/// <summary>
	/// An item without drop data is destroyed at once. If digging is not enabled for its index, a
	/// localized shortage message is shown for the tool that matches its type: hoe for herbs,
	/// pickax for stones, key for boxes.
	/// </summary>
	private void OnHitItem(GameObject kObj)
	{
		EventManager.dispatchEvent("Arrive at item");

		RandomTile.FieldItemDropData fieldItemData = m_RandomTile.GetItemField(kObj);

		if (fieldItemData == null)
		{
			DestroyImmediate(kObj);
		}
		else
		{
			if (!m_RandomTile.IsEnableDig(fieldItemData.index))
			{
				string missKeyName = string.Empty;
				switch (fieldItemData.type)
				{
				case FieldObjectTypes.Herb: missKeyName = "KEY_DigItemShortage_Hoe"; break;
				case FieldObjectTypes.Stone: missKeyName = "KEY_DigItemShortage_Pickax"; break;
				case FieldObjectTypes.Box: missKeyName = "KEY_DigItemShortage_Key"; break;
				}
				
				string msg = LocalizeManager.Translate(missKeyName);
				popSmallNotice.Pop(msg, 2.0f, false, false);
			}
			else
			{
				// Otherwise the object is remembered for OnRecvDig and its collider is disabled so
				// it is not hit again, then the hero stands, control pauses and the dig request
				// goes out.
				m_HitObject = kObj;
				Collider coll = kObj.GetComponentInChildren<Collider>();
				if (coll != null)
					coll.enabled = false;

				PlayerHeros.Player.FieldStand();
				PlayerControlManager.Pause();
				ClientNet.webSocket.REQ_Dig(fieldItemData.index, null);
			}
		}
	}

	/// <summary>
	/// On success the reply is stored and the gathering animation plays on the item found by the
	/// reply's index, with CollectAnimEnd as its callback. On failure the error is shown and
	/// control resumes; for code 2201 the item's collider is switched back on, and any other code
	/// removes the item at once.
	/// </summary>
	public void OnRecvDig(int rcode, JsonData data)
	{
		if (rcode == 0)
		{
			m_LastDigItemData = data;

			int index = data.GetInt("index");
			GameObject itemObject = RandomTile.ms_Instance.GetItemByIndex(index);
            PlayerHeros.Player.GettingFieldItem(itemObject, CollectAnimEnd);
        }
		else if (rcode != 0)
		{
			ClientNet.popErrorMsgBox(rcode);
			PlayerControlManager.Resume();
			if (rcode == 2201)
			{
				Collider coll = m_HitObject.GetComponentInChildren<Collider>();
				if (coll != null)
					coll.enabled = true;
			}
			else
			{
				m_RandomTile.DisapearItem(m_HitObject, 0f, false);
			}
		}

		// Cleared in both cases; on success the object travels on through the animation callback
		// instead.
		m_HitObject = null;
	}

    /// <summary>
    /// Shows a notice such as the name followed by ×3 for 3 units, spawns a drop icon that shows an
    /// effect for Rare or Legend quality, and refreshes the dig tools when the item is a hoe, box
    /// key or pickax. A box plays its open animation and disappears after 1.09 s, while other items
    /// disappear at once. Control resumes only if no battle has started meanwhile.
    /// </summary>
    private void CollectAnimEnd(GameObject collectObject)
    {
		if (m_LastDigItemData != null)
		{
			JsonData dropItemData = m_LastDigItemData.GetObject("item");
            if (dropItemData != null)
            {
                string id = dropItemData.GetString("id");
                int num = dropItemData.GetInt("num");

                MaterialInfo mtInfo = GameData_EX<MaterialData, MaterialInfo>.GetData(id);

				popSmallNotice.Pop(mtInfo.Name + "×" + num.ToString(), 2.0f, false, false);

                DropItemIcon dropItemIcon = DropItemIcon.Create(id, "Material", num, collectObject.transform.position, 1);

				if (mtInfo.Quality == "Rare" || mtInfo.Quality == "Legend")
					dropItemIcon.ShowEffect(true);
				else
					dropItemIcon.ShowEffect(false);

				// Direction from the item to the hero, flattened in z and scaled to length 60;
				// e.g. a difference of (3, 4, 2) becomes (3, 4, 0), then (0.6, 0.8, 0), then (36,
				// 48, 0).
				Vector3 targetPos = PlayerHeros.Player.transform.position - collectObject.transform.position;
				targetPos.z = 0f;
				targetPos = targetPos.normalized * 60f;

				dropItemIcon.PlayAnimation(targetPos);
				
				if (id == "hoe" || id == "box_key" || id == "pickax")
				{
					m_DungeonPanel.UpdateDigItem();
				}
            }

			m_LastDigItemData = null;
		}

        if (collectObject.name == "box")
        {
            collectObject.GetComponent<Animation>().Play("open_01");
            m_RandomTile.DisapearItem(collectObject, 1.09f);
        }
        else
        {
            m_RandomTile.DisapearItem(collectObject, 0f);
        }

		AudioLive.PlayClip("UI_ItemGet");

		if (!BattleManager.IsBattle)
			PlayerControlManager.Resume();
	}

	/// <summary>
	/// Spawns a gold coin effect at pos, destroys it after 5 s and plays the gold sound.
	/// </summary>
	public static void PlayGolldEffect(Vector3 pos)
	{
		GameObject coinObj = ResourceDB.CreateInstance("Item_GoldCoin", null);
		coinObj.transform.position = pos;
		Destroy(coinObj, 5f);

        AudioLive.PlayClip("UI_Gold", true);
	}

	/// <summary>
	/// Unknown monsters are ignored. A duel starts when the monster is not in battle or its enter
	/// state is 0; otherwise SetDelayOnOffCollider(2f) is called on the monster and the localized
	/// error for that state is shown.
	/// </summary>
	private void OnHitMonster(CFieldMonster mob)
	{
		if (mob == null)
			return;

		RandomTile.FieldMonsterData monData = m_RandomTile.GetFieldMonsterData(mob.BattleObjectId);

		if (monData == null)
			return;

		if (!monData.IsBattle || monData.BattleEnterState == 0)
		{
			PlayerHeros.Player.LookAtTarget(mob.gameObject);
			Req_BattleRequest(mob);		
		}
		else
		{
			mob.SetDelayOnOffCollider(2f);
			string msg = LocalizeManager.GetErrorString(monData.BattleEnterState);
            popSmallNotice.Pop(msg, 2.0f, true, false);
		}
	}

	/// <summary>
	/// Stops auto movement, pauses control and plays the find sound, then keeps the monster in
	/// m_HitObject for Res_BattleRequest and sends its object id and position.
	/// </summary>
	public void Req_BattleRequest(CFieldMonster battleMob)
	{
        // 특정 Action 과의 충돌문제는 전송 중이라면, 전송 실패시에 적용시키는 것으로 하고,
        // 여기는 중복 전송만 막도록 한다.
        if (WebSocket.IsSendedPacket(PacketIds.ZP_DUEL_REQUEST) == true) return;

        AutoMoveManager.StopAll(true);

		PlayerControlManager.Pause();

		AudioLive.PlayClip("UI_Find", true);

		m_HitObject = battleMob.gameObject;
        ClientNet.webSocket.REQ_DuelRequest(battleMob.BattleObjectId, battleMob.Position);
	}

    /// <summary>
    /// Reply to the duel request. On failure control resumes; besides the two codes handled below,
    /// any other failure code also gets the 2 s collider delay. On success only m_HitObject is
    /// cleared, and the battle itself begins in Res_BattleStart.
    /// </summary>
    public void Res_BattleRequest(int rcode, JsonData data)
	{
		CFieldMonster battleTarget = m_HitObject.GetComponent<CFieldMonster>();
        if (rcode != 0)
        {
            PlayerControlManager.Resume();

            //이미 죽은 몬스터 
            if (rcode == 11902)
            {
                battleTarget.BattleDie(MonsterDieByOtherEvent);
            }
            else
            {
                //이미 전투했던 몬스터
                if (rcode == 12505)
                {
                    RandomTile.FieldMonsterData mon = m_RandomTile.GetFieldMonsterData(battleTarget.BattleObjectId);
                    mon.WasBattled = true;
                }
                battleTarget.SetDelayOnOffCollider(2f);
            }
        }

        m_HitObject = null;
    }
    
    /// <summary>
    /// Starts the battle for the monster named by mob_object_id and ignores unknown ones. The
    /// battle manager receives the data, then the monster's collider is disabled and it is marked
    /// as battled.
    /// </summary>
    public void Res_BattleStart(int rcode, JsonData data)
    {
        m_HitObject = null;

        int objectID = data.GetInt("mob_object_id");
        RandomTile.FieldMonsterData fieldMonData = m_RandomTile.GetFieldMonsterData(objectID);

        if (fieldMonData == null)
        {
            A2X.LogError("Res_BattleStart 왜 몬스터가 없지?");
            return;
        }
        if(fieldMonData.Monster == null)
        {
            A2X.LogError("Res_BattleStart 왜 몬스터가 없지?  fieldMonData.Monster");
            return;
        }

		m_BattleMonster = fieldMonData.Monster;
        
        m_BattleManager.BattleRequest(data, fieldMonData.ObjectId);
        m_BattleMonster.SetEnableCollider(false);
        fieldMonData.WasBattled = true;

        string dueler = data.GetString("dueler");
        CActor battleStartPlayer = null;

        // The hero is stopped and control paused only if control is still active.
        if (PlayerControlManager.IsControl)
        {
            PlayerHeros.Player.FieldStand(false);
            PlayerControlManager.Pause();
        }
        
        // The starting actor is the local hero when dueler matches the account; otherwise it is
        // the other player, falling back to the local hero if that player is not found.
        if (dueler == UserAccount.USN)
        {
            battleStartPlayer = PlayerHeros.Player;
        }
        else
        {
            OtherPlayer other = OtherPlayerManager.instance.FindOtherPlayer(dueler);
            if(other != null)
            {
                battleStartPlayer = other.Actor;
            }
            else
            {
               battleStartPlayer = PlayerHeros.Player;
            }

        }

        string battleType = data.GetString("type");

        // Party battles go straight to BattlePrepare. Others create the field battle icon and, for
        // a monster not yet in battle, call Fight on it (after its pre-emptive attack if it has
        // one) before BattleStart.
        if (battleType == BattleTypes.Party.ToString())
        {
            BattlePrepare();
        }
        else
        {
            FieldBattleIcon.Create(PlayerHeros.Player, fieldMonData.Monster, fieldMonData.BattleEnterState);
            
            if (!fieldMonData.IsBattle)
            {
                if (m_BattleMonster.IsPreemptiveAttack)
                {
                    m_BattleMonster.AttackToPlayer(battleStartPlayer, delegate()
                    {
                        m_BattleMonster.Fight(battleStartPlayer);
                        BattleStart();
                    });
                }
                else
                {
                    m_BattleMonster.Fight(battleStartPlayer);
                    BattleStart();
                }
            }
            else
            {
                BattleStart();
            }
        }
    }
    /// <summary>
    /// Hides the instance tags and moves on to BattlePrepare: for a boss with the boss camera after
    /// the "boss cam end" event, whose listener removes itself, and otherwise after a 0.7 s black
    /// fade.
    /// </summary>
    public void BattleStart()
	{

		HasParent<int, InstanceEliteTag>.Show(false);
		HasParent<int, InstancePortalTag>.Show(false);
		if (m_BattleMonster == null)
		{
			A2X.LogError("m_BattleMonster == null BattleStart");
			return;
		}

		JsonData battleData = m_BattleManager.GetBattleData();

		if (m_BattleMonster.Type == MonsterTypes.Boss)
		{
			// 일반 필드에서는 BattleManager.IsHelper 값이 파티도움 방인 경우 false가 된다.
			// 이로 인해 필드 내부의 boss cam 조건이 어긋나게 된다.
			// 따라서 파티 / 침입 던전의 경우 이 문제를 처리해야한다.
			bool isBossCam = false;
			// Party games and instance dungeons always use the boss camera; elsewhere only a
			// battle whose data is not marked helper does.
			if (PartyGameManager.IsPartyGame || IsInstanceDungeon) isBossCam = true;
			else isBossCam = !battleData.GetBool("is_helper");

			if (isBossCam)
			{
				// During the boss camera the boss's field arrow is removed and the party and
				// friend arrows are hidden.
				m_BattleMonster.SetBossCam();
				HasParent<int, FieldBossArrow>.Remove(m_BattleMonster.BattleObjectId);
				HasParent<int, PartyMemberArrow>.Show(false);
				HasParent<int, FriendsArrow>.Show(false);
				EventManager.addEventListener("boss cam end", delegate(ZEvent e)
				{
					EventManager.removeEventListener(e);
					BattlePrepare();
				});
			}
			else
			{
                AutoFade.StartFade(0f, 0.7f, 0.7f, Color.black, delegate() {
                    BattlePrepare();
                });
			}
		}
		else
		{
            AutoFade.StartFade(0f, 0.7f, 0.7f, Color.black, delegate() {
                BattlePrepare();
            });
		}
	}

	/// <summary>
	/// Saves the field position under "battle" so the end of the battle can restore it, switches to
	/// battle music and hands the battle field to the manager. The type is Party in party games,
	/// Intrude when the battle data is marked helper, else Normal.
	/// </summary>
	void BattlePrepare()
	{
		JsonData battleData = m_BattleManager.GetBattleData();

		SaveLastDungeonPosition("battle");

		PlayDungeonSound("Battle");
		m_BattleManager.SetBattleField(m_BattleField);
		BattleType battleType = BattleType.Normal;
		if (PartyGameManager.IsPartyGame) battleType = BattleType.Party;
		else if (battleData.GetBool("is_helper")) battleType = BattleType.Intrude;
		m_BattleManager.PrepareBattle(battleType);
	}

	/// <summary>
	/// Shows the result toast and voice, and the toast is given the coroutine to run next:
	/// BattleWin on a win, BattleLose on a loss, or the fade-out directly on a lost intrude battle.
	/// </summary>
	private void BattleEnd(bool isWin)
	{
		BattleGroup playerGroup = BattleManager.instance.GetGroup<PlayerGroup>();

		if (isWin)
		{
			m_BattlePanel.ShowToast<ResultWin>(BattleWin);
			PlayerHeros.Player.PlayVoice("BattleWin");
		}
		else
		{
			if (!BattleManager.instance.IsIntrudeBattle)
			{
				m_BattlePanel.ShowToast<ResultLose>(BattleLose);
				
			}
			else
			{
				m_BattlePanel.ShowToast<ResultLose>(BattleEndFadeOut);	
			}

			PlayerHeros.Player.PlayVoice("BattleLose");
		}
	}

	/// <summary>
	/// If a portal was found during the battle, its enter UI is shown instead of fading out.
	/// </summary>
	IEnumerator BattleWin()
	{
		if (DungeonAppearEnterUI.ms_Reservation)
		{
			int fieldId = DungeonAppearEnterUI.ms_PortalData.FieldId;
			string mapName = GameData_EX<MapData, MapInfo>.GetData(DungeonAppearEnterUI.ms_PortalData.MapId).Name;
			string finderName = DungeonAppearEnterUI.ms_PortalData.FinderName;
			
			DungeonAppearEnterUI.Create(finderName, mapName, fieldId);
		}
		else
		{
			yield return StartCoroutine(BattleEndFadeOut());
		}
	}

	/// <summary>
	/// In a party game, losing to a boss or elite leaves the party and shows the retire popup,
	/// while any other loss fades back to the field. In an open field the exit popup is shown;
	/// otherwise the quest ends.
	/// </summary>
	IEnumerator BattleLose()
	{
		if (PartyGameManager.IsPartyGame)
		{
			if (m_BattleMonster.Type == MonsterTypes.Boss || m_BattleMonster.Type == MonsterTypes.Elite)
			{
				ClientNet.webSocket.REQ_LeaveParty();
				PartyGameRetire.Pop();
			}
			else
				yield return StartCoroutine(BattleEndFadeOut());
		}
		else if (IsOpenField)
		{
			PopOpenFieldExit.Pop();
		}
		else
		{
			QuestManager.QuestEnd();
		}

		yield return null;
	}

    public void PlayBattleEndFadeOut()
    {
        StartCoroutine(BattleEndFadeOut());
    }

	/// <summary>
	/// Starts a 0.6 s black fade with On_EndBattleFade and a flag-setting callback, then waits
	/// frame by frame until the flag is set.
	/// </summary>
	IEnumerator BattleEndFadeOut()
    {
		bool isFadeEnd = false;
		AutoFade.StartFade(0f, 0.6f, 0.6f, Color.black, null, On_EndBattleFade, delegate() { isFadeEnd = true; });

		while (!isFadeEnd)
        {
            yield return null;
        }

		// With overflowing open field items and no instance exit timer, the shortage popup is
		// shown and the coroutine waits for its destroy event before showing the instance tags
		// again.
		if (PlayerOpenFieldInventory.OverflowList.Count > 0 && InstanceDungeonExitTimer.Inst == null)
		{
			PopOpenFieldInvenShortage.Pop();
			yield return TutorialManager.WaitEvent("PopOpenFieldInvenShortage destroy");
		}
		HasParent<int, InstancePortalTag>.Show(true);
		HasParent<int, InstanceEliteTag>.Show(true);

        yield return null;
    }

	/// <summary>
	/// Restores the field after a battle: world music and the saved "battle" position come back,
	/// and the monster dies and is destroyed on a win or gets its collider back otherwise. The
	/// battle is then released and the server is told the player is ready.
	/// </summary>
	private void On_EndBattleFade()
    {
		PlayDungeonSound("World");

		SetLastDungeonPosition("battle");

		PlayerHeros.Player.FieldStand(false);

		bool isWin = m_BattleManager.m_BattleResult == BattleResult.Win;
		if (isWin)
			m_BattleMonster.BattleDie(MonsterDieEvent);
		else
			m_BattleMonster.SetEnableCollider(true);

		m_BattleManager.ReleaseBattle();

		ClientNet.webSocket.Req_FieldPlayerReady();

		if (FieldQuestPanel.Inst)
		{
			FieldQuestPanel.Inst.SetData();
		}
		if (PartyGameManager.IsPartyGame)
		{
			// In a party game a boss win shows the result and keeps control paused; otherwise, if
			// the hero and the party member at index 1 are both dead, a tomb is made, else control
			// resumes.
			if (isWin && m_BattleMonster.Type == MonsterTypes.Boss)
			{
				PartyGameResult.Pop();
				PlayerControlManager.Pause();
			}
			else
			{
				if (PlayerHeros.Player.Status.IsDie && PlayerPartyManager.PartyGameGroup.Members[1].Status.IsDie)
				{
					CreateFieldTomb_LocalPlayer();
				}
				else
				{
					PlayerControlManager.Resume();
				}

				m_DungeonPanel.SetBattleMode(false);
			}
		}
		else
		{
			m_DungeonPanel.SetBattleMode(false);
			PlayerControlManager.Resume();
			DungeonPanel.Instance.UpdateReviveBtn();
		}

		m_BattlePanel.Hide();
		// Cleared only after its death or collider has been handled above.
		m_BattleMonster = null;

        if (RandomTile.ms_Instance != null)
        {
            RandomTile.ms_Instance.OnGroundAll(false);
        }
		

        if (DungeonPanel.Instance != null)
        {
            DungeonPanel.Instance.UpdateOpenFieldBag();
        }

        if (BattlePanel.Instance != null)
        {
            BattlePanel.Instance.UpdateOpenFieldBag();
        }
    }

	/// <summary>
	/// Hides the hero and places a tomb. In a party game it marks the player dead in the member
	/// list and checks whether any non-normal field monster is in battle; a retry panel is created
	/// with that flag, and an existing panel is replaced only when such a battle is going on.
	/// </summary>
	public void CreateFieldTomb_LocalPlayer()
	{
		PlayerHeros.Player.SetActive(false);
		Tomb.CreateTomb(PlayerHeros.Player);

		if (PartyGameManager.IsPartyGame)
		{
			PartyMemberList list = UI_Utill.GetComponentFromRoot<PartyMemberList>();
			if (list)
				list.SetDie(UserAccount.USN, true);

			bool isBattle = false;
			foreach (RandomTile.FieldMonsterData fieldMonData in RandomTile.ms_Instance.m_MapInfo.field_monsters)
			{
				if (fieldMonData.Monster.Type == MonsterTypes.Normal)
					continue;
				if (fieldMonData.IsBattle)
				{
					isBattle = true;
					break;
				}
			}

			RetryPanelInPartyField panel = UI_Utill.GetComponentFromRoot<RetryPanelInPartyField>();
			if (panel == null)
				RetryPanelInPartyField.Create(isBattle);
			else if (isBattle)
			{
				DestroyImmediate(panel.gameObject);
				RetryPanelInPartyField.Create(true);
			}
		}
	}

	private void MonsterDieEvent(CActor mob)
	{
		Destroy(mob.gameObject);
	}

	/// <summary>
	/// Both handled leave types fade to black over 0.3 s and run the same restore: collider on,
	/// monster cleared, battle released, panels reset, control resumed, the "battle" position
	/// restored and readiness sent. Critical damage also shows the helper death message afterwards;
	/// other leave types do nothing.
	/// </summary>
	public void OnBattleLeave(BattleLeaveTypes leaveType)
	{
		Action onFade = delegate()
		{
			PlayDungeonSound("World");

			m_BattleMonster.SetEnableCollider(true);
			m_BattleMonster = null;

			m_BattleManager.ReleaseBattle();
			m_DungeonPanel.SetBattleMode(false);
			m_BattlePanel.Hide();

			m_DungeonPanel.UpdateReviveBtn();

			PlayerControlManager.Resume();

			SetLastDungeonPosition("battle");

			PlayerHeros.Player.FieldStand(false);
			
			ClientNet.webSocket.Req_FieldPlayerReady();
		};

		if (leaveType == BattleLeaveTypes.Giveup)
		{
			A2X.Log("I want out of battle");
            AutoFade.StartFade(0f, 0.3f, 0.3f, Color.black, onFade);
		}
		else if (leaveType == BattleLeaveTypes.CriticalDamage)
		{
			AutoFade.StartFade(0f, 0.3f, 0.3f, Color.black, delegate()
			{
				onFade();

				string msg = LocalizeManager.Translate("KEY_HelperDieMsg");
				PopTitleMsgBox.Pop(string.Empty, msg, "MT_OK");

			});
		}
	}
	
	/// <summary>
	/// Shows another player's fight with a field monster. If the monster is not yet in battle, it
	/// attacks, then fights, the player is placed beside it and a battle icon is added; if it is
	/// already in battle, the player is only placed.
	/// </summary>
	public void OtherUserBattleStart(CActor other, int field_mob_objectID)
	{
		if (m_RandomTile == null)
			return;

		RandomTile.FieldMonsterData fieldMonData = m_RandomTile.GetFieldMonsterData(field_mob_objectID);

		if (fieldMonData == null)
		{
			A2X.LogWarning("다른 유저 전투 시작하는데 몬스터가 없음!");
			return;
		}

		CFieldMonster mob = fieldMonData.Monster;
		if (!fieldMonData.IsBattle)
		{
            mob.AttackToPlayer(other, delegate() {
                mob.Fight(other);
                SetFieldBattleActorPostion(other, mob);
                FieldBattleIcon.Create(other, mob, fieldMonData.BattleEnterState);
            } );

			// In a party game, a boss or elite fight while the local player lies in a tomb outside
			// battle mode replaces the retry panel with one in battle state.
			if (PartyGameManager.IsPartyGame)
			{
				if (mob.Type == MonsterTypes.Boss || mob.Type == MonsterTypes.Elite)
				{
					if (!BattleManager.IsBattleMode)
					{
						Tomb tomb = HasParent<CActor, Tomb>.Find(PlayerHeros.Player);
						if (tomb != null)
						{
							UI_Utill.Destroy<RetryPanelInPartyField>(true);
							RetryPanelInPartyField.Create(true);
						}
					}
				}
			}
		}
		else
		{
			SetFieldBattleActorPostion(other, mob);
		}
	}

	/// <summary>
	/// Puts the actor 1 unit from the monster along their current direction; e.g. an actor 4 units
	/// east of it ends 1 unit east, facing the monster.
	/// </summary>
	private void SetFieldBattleActorPostion(CActor actor, CFieldMonster mon)
	{
		Vector3 pos = actor.transform.position - mon.transform.position;
		pos = pos.normalized;
		actor.transform.position = mon.transform.position + pos * 1f;
		actor.LookAtTarget(mon.gameObject);
		actor.FieldBattle();
	}

	/// <summary>
	/// Handles a monster killed elsewhere: it is removed from the tile map and plays its death
	/// unless it is the local battle monster, whose end is handled by On_EndBattleFade. Markers
	/// keyed by the id are removed either way.
	/// </summary>
	public void OnFieldMonsterDead(int objectID)
	{
		if (m_RandomTile == null)
		{
			A2X.LogError("m_RandomTile == null OnFieldMonsterDead");
			return;
		}

		CFieldMonster mon = m_RandomTile.GetMonster(objectID);
		HasParent<int, InstanceEliteTag>.Remove(objectID);
		if (mon != null)
		{
			m_RandomTile.RemoveFieldMonster(mon);
			if (m_BattleMonster != mon)
			{
				mon.BattleDie(MonsterDieByOtherEvent);
                
			}
		}
		else
		{
			A2X.LogWarning("타인이 몬스터 죽였는데 내 화면에는 없음 : " + objectID);
		}

		HasParent<int, FieldBattleIcon>.Remove(objectID);
		HasParent<int, FieldBossArrow>.Remove(objectID);
	}

	private void MonsterDieByOtherEvent(CActor mob)
	{
		Destroy(mob.gameObject);
	}

	/// <summary>
	/// Stores the new enter state, which OnHitMonster checks against 0 for a monster already in
	/// battle, and tells the icon whether the status is 0.
	/// </summary>
	public void OnChangeMonsterStatus(int objectId, int status)
	{
		if (m_RandomTile == null)
			return;
		RandomTile.FieldMonsterData mon = m_RandomTile.GetFieldMonsterData(objectId);
		if (mon != null)
			mon.BattleEnterState = status;

		FieldBattleIcon icon = HasParent<int, FieldBattleIcon>.Find(objectId);
		if (icon != null)
			icon.SetStateChange(status == 0);
	}
	
    #region 던전 특수 처리
    /// <summary>
    /// Saved positions keyed by "battle", "help" or "instance"; static so they survive scene loads,
    /// and cleared when leaving to the lobby.
    /// </summary>
    static public Dictionary<string, LastTrasform> lastPosDic = new Dictionary<string, LastTrasform>();
    public class LastTrasform
    {
        public Vector3 lastDungeonPosition = new Vector3(1f, 1f, 1f);
        public Quaternion lastDungeonRotation;
    }

    /// <summary>
    /// Drops all saved positions, loads the Lobby through the loading scene and cleans this scene
    /// from the fade callback.
    /// </summary>
    public void LeaveDungeon(Action onEnd = null)
	{
		A2X.Log("필드를 떠나서 로비로 돌아갑니다~~");

        lastPosDic.Clear();

		AutoFade.LoadLevelWithLoadingScene("Lobby", 0f, 1f, 0f, Color.black, delegate
		{
			CleanDungeonScene(false, onEnd);
		});
	}

	/// <summary>
	/// Goes through Instance, so the dungeon scene must still be alive. A retry only sends the
	/// leave request and calls onEnd on its reply; a full leave also ends control, unloads clips,
	/// resets the time scale to the debug scale, switches back to the current party when the party
	/// group index is 100, and passes the reply to RECV_LeaveFieldService before onEnd.
	/// </summary>
	public static void CleanDungeonScene(bool isRetry, Action onEnd = null)
	{
		A2X.Log("CleanDungeonScene");

        if (DungeonSceneAttacher.DungeonSceneScriptType != DungeonSceneAttacher.Type.TutorialScene)
		    DungeonDataPreLoading.Clear();
		Instance.m_BattleManager.ReleaseBattle();
		Instance.m_RandomTile.ClearMonster();

		RandomTile.ms_MapDataJson = null;

		PlayerHeros.EndDungeon();
		OtherPlayerManager.instance.ClearOtherUsers();
		BattleGainItemUI.ClearCount();
		PlayerInventory.ClearCacheData();

		// Modified options are sent to the server on the way out.
		if(PlayerHeros.Account.option.IsModified)
        {
            ClientNet.webServer.REQ_OptionUpdate();
        }
        
		if (isRetry)
		{
			ClientNet.webSocket.REQ_Dungeon_Leave(delegate(int rcode, JsonData data)
			{
				if (onEnd != null) onEnd();
			});
		}
		else
		{
			PlayerControlManager.EndControl();
			AudioLive.UnloadClips();
			UnityEngine.Time.timeScale = 1f * PopDebug.DebugTimeScale;

			if (PlayerHeros.partyGroup.Index == 100)
				PlayerHeros.ChangePartyGroup(PlayerPartyManager.CurParty);

			ClientNet.webSocket.REQ_Dungeon_Leave(delegate(int rcode, JsonData data)
            {
                RECV_LeaveFieldService(rcode, data);
				if(onEnd != null) onEnd();
			});
		}
	}

	/// <summary>
	/// On success with a known channel, asks for that channel's info once the lobby wakes; the
	/// listener removes itself after one use.
	/// </summary>
	public static void RECV_LeaveFieldService(int rcode, JsonData data)
    {
        if (rcode == (int)ResultCodes.SUCCESS && !WebSocket.channelId.IsNullOrEmpty())
        {
            EventManager.addEventListener("Lobby_awake", delegate(ZEvent e)
            {
                EventManager.removeEventListener(e);

                ClientNet.webSocket.REQ_ChannelInfo(WebSocket.channelId);
            });
        }
    }

	/// <summary>
	/// World plays the map's music only when map info is set, Daily plays nothing, and any other
	/// state leaves the music unchanged.
	/// </summary>
	public static void PlayDungeonSound(string state)
	{
		switch (state)
		{
		case "World": 
			if (ms_MapInfo != null)
			{
				AudioLive.PlayBgMusic(ms_MapInfo.Bgm);
			}
			break;

		case "Daily":
			A2X.Log("NoSound~");
			break;

		case "Battle":
			AudioLive.PlayBgMusic("bgm_Battle");
			break;

		case "Boss":
			AudioLive.PlayBgMusic("bgm_BossBattle");
			break;
		}
	}
   
	/// <summary>
	/// Switches to the help battle scene: stores the data and request for it, records the current
	/// scene name to return to, queues the map's battle scene as additive and enters the battle
	/// service, then clears the field state, saves the position under "help" and loads
	/// HelpBattleScene.
	/// </summary>
	public static void GoToBattleHelp(JsonData data, BattleHelpRequest helpRequest) 
	{
		HelpBattleScene.ms_MapDataJson = data;

		RandomTile.ms_MapDataJson = null;
		HelpBattleScene.ms_HelpRequest = helpRequest;
	
		HelpBattleScene.ms_PrevSceneName = SceneManager.GetActiveScene().name;
		string mapId = data.GetString("map_id");
		MapInfo mapInfo = GameData_EX<MapData, MapInfo>.GetData(mapId);
		LoadingScene.ms_MapInfo = mapInfo;
		if (!StringExtension.IsNullOrEmpty(mapInfo.BattleSceneName))
			LoadingScene.AddAdditiveScene(mapInfo.BattleSceneName);

		WebSocket.lobbyClient.EnterService(ServiceTypes.SERVICE_TYPE_BATTLE);
		// 도우미 전투 전 보경당에게는 초기화 요청을 보내지 않으므로
		// 이 시점에서의 Instance는 보경당 월드일 것임
		// 다른 월드로 갈 때는 전부 Instance가 만들어진 상태
		if (Instance != null)
		{
			DungeonDataPreLoading.Clear();
		}
		Instance.m_BattleManager.CleanEndBattle();
		Instance.m_RandomTile.ClearMonster();
		PlayerHeros.EndDungeon();
		OtherPlayerManager.instance.ClearOtherUsers();
		PlayerControlManager.EndControl();

		AudioLive.UnloadClips();
		UnityEngine.Time.timeScale = 1f * PopDebug.DebugTimeScale;

        SaveLastDungeonPosition("help");
        AutoFade.LoadLevelWithLoadingScene("HelpBattleScene", 0f, 1f, 0f, Color.black, null);
    }

	/// <summary>
	/// Tiles and other players are both reloaded from the same data, the players from its plrs
	/// object.
	/// </summary>
	public void ReloadMapData(JsonData data)
	{
		m_RandomTile.ReloadMapData(data);

		OtherPlayerManager.instance.ReloadFieldPlayer(data.GetObject("plrs"));
	}

	/// <summary>
	/// Stores the instance map data and map info, queues preloading and other player loading, saves
	/// the position under "instance" and loads the map scene with a twirl; the old field is torn
	/// down in the fade callback. IsInstanceDungeon is set right away, not after loading.
	/// </summary>
	public void EnterInstanceDungeon(JsonData data)
	{
		DungeonDataPreLoading.Clear();

		RandomTile.ms_MapDataJson = data;

		string mapId = data.GetString("map_id");
		MapInfo mapInfo = GameData_EX<MapData, MapInfo>.GetData(mapId);
		LoadingScene.ms_MapInfo = mapInfo;
		ms_MapInfo = mapInfo;

		if (!StringExtension.IsNullOrEmpty(mapInfo.BattleSceneName))
			LoadingScene.AddAdditiveScene(mapInfo.BattleSceneName);

		LoadingScene.AddLoadingInterface(DungeonDataPreLoading.Create());
		LoadingScene.AddLoadingInterface(OtherPlayerManager.instance);

		AudioLive.PlayFxMusic("portal");
		SaveLastDungeonPosition("instance");

		AutoFade.LoadLevelWithLoadingScene(mapInfo.SceneName, 0f, 1f, 0f, Color.black, delegate
		{
			m_BattleManager.ReleaseBattle();
			m_DungeonPanel.SetBattleMode(false);
			OtherPlayerManager.instance.ClearOtherUsers();

			PlayerControlManager.EndControl();
			PlayerHeros.EndDungeon();

			AudioLive.UnloadClips();
			UnityEngine.Time.timeScale = 1f * PopDebug.DebugTimeScale;
		}, "twirl");
		
        IsInstanceDungeon = true;
	}

    /// <summary>
    /// Tears down the instance first, then flags the map data so the next InitSceneProcess restores
    /// the "instance" position and skips the opening camera, and loads the field scene.
    /// </summary>
    public void ExitInstanceDungeon(JsonData data)
	{
		A2X.Log("포탈 던전을 떠나서 필드로 돌아갑니다~~");

		m_BattleManager.CleanEndBattle();
		OtherPlayerManager.instance.ClearOtherUsers();
		DungeonDataPreLoading.Clear();

		PlayerControlManager.EndControl();

		PlayerHeros.EndDungeon();

		AudioLive.UnloadClips();
		UnityEngine.Time.timeScale = 1f * PopDebug.DebugTimeScale;

		RandomTile.ms_MapDataJson = data;

		// RECV_FieldInfo 에서 보내졌을 사용자 정보 변경에 의한 UI에 대한 플레그 세팅
		RandomTile.AddClientInfoToMapInfo<bool>("is_return_from_instance_dungeon", true);

		string mapId = data.GetString("map_id");
		MapInfo mapInfo = GameData_EX<MapData, MapInfo>.GetData(mapId);
		LoadingScene.ms_MapInfo = mapInfo;
		ms_MapInfo = mapInfo;
		if (!StringExtension.IsNullOrEmpty(mapInfo.BattleSceneName))
			LoadingScene.AddAdditiveScene(mapInfo.BattleSceneName);

		LoadingScene.AddLoadingInterface(DungeonDataPreLoading.Create());
		LoadingScene.AddLoadingInterface(OtherPlayerManager.instance);

		AudioLive.PlayFxMusic("portal");
		AutoFade.LoadLevelWithLoadingScene(mapInfo.SceneName, 0f, 1f, 0f, Color.black, null, "twirl");
		
        IsInstanceDungeon = false;
    }

    /// <summary>
    /// Restores and then removes the entry, so each saved position is used once; a missing key
    /// leaves the hero where it is.
    /// </summary>
    public static void SetLastDungeonPosition(string type)
    {
        if (lastPosDic.ContainsKey(type))
        {
            LastTrasform lastInfo = lastPosDic[type];
            PlayerHeros.Player.Position = lastInfo.lastDungeonPosition;
            PlayerHeros.Player.Rotation = lastInfo.lastDungeonRotation;
            lastPosDic.Remove(type);
        }

    }

    /// <summary>
    /// Entering an instance during a battle moves the saved "battle" entry to "instance", so the
    /// position from before the battle is used on return. Otherwise an existing entry is kept, so
    /// the first save under a key holds until it is consumed.
    /// </summary>
    public static void SaveLastDungeonPosition(string type)
    {
        if (type == "instance" && BattleManager.IsBattle)
        {
            LastTrasform data = lastPosDic["battle"];
            lastPosDic.Add("instance", data);
            lastPosDic.Remove("battle");
        }
        else if (!lastPosDic.ContainsKey(type))
        {
            LastTrasform trans = new LastTrasform();
            trans.lastDungeonPosition = PlayerHeros.Player.Position;
            trans.lastDungeonRotation = PlayerHeros.Player.Rotation;
            lastPosDic.Add(type, trans);
        }
    }

    /// <summary>
    /// Adds the portal to the tile map and tags it. When the local player found it, its enter UI is
    /// reserved during a battle for BattleWin to show, else the appear UI shows now; for other
    /// finders the appear UI shows at once.
    /// </summary>
    public void DungeonAppear(JsonData portal)
	{
		RandomTile.FieldPortalData fieldPortalData = m_RandomTile.AddPortal(portal);

		if (fieldPortalData == null)
			return;

		if(fieldPortalData.FinderName == PlayerHeros.Player.Status.NAME)
		{
			if(BattleManager.IsBattle)
			{
				DungeonAppearEnterUI.ms_Reservation = true;
				DungeonAppearEnterUI.ms_PortalData = fieldPortalData;
			}
			else
			{
				string mapName = GameData_EX<MapData, MapInfo>.GetData(fieldPortalData.MapId).Name;
				DungeonAppearUI.Create(fieldPortalData.FinderName, mapName);
			}
			InstancePortalTag.Create(fieldPortalData);
		}
		else
		{
			if (Instance == null || fieldPortalData == null)
				return;
			InstancePortalTag.Create(fieldPortalData);
			string mapName = GameData_EX<MapData, MapInfo>.GetData(fieldPortalData.MapId).Name;
			DungeonAppearUI.Create(fieldPortalData.FinderName, mapName);
		}
	}

	/// <summary>
	/// Removes the portal and its tag by field id.
	/// </summary>
	public void DungeonDisappear(int fieldId)
	{
		m_RandomTile.RemovePortal(fieldId);
		HasParent<int, InstancePortalTag>.Remove(fieldId);
	}
    #endregion
}
