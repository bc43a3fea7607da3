/*
 * Spawns and tracks what is on a field map, working from the static ms_MapDataJson: gatherable
 * objects on ItemSpawnArea dummies, field monsters, NPCs and portals. Init finds the scene roots
 * and the dummies, then ReadJson fills the three lists of m_MapInfo. Every later call reads and
 * edits those lists as the record of the map. Updates arrive through RespawnMob, RespawnItem,
 * UpdateFieldMonster and ReloadMapData, which match incoming entries against the lists by index,
 * object_id or field_id before creating or destroying objects. The static ms_Instance points at
 * the live component.
 */
using UnityEngine;
using System.Collections.Generic;
using fastJSON;
using Dalsanex.Net.Constants;
using Constants = Dalsanex.Net.Constants;

public class RandomTile : MonoBehaviour 
{
	/// <summary>
	/// One gatherable field object. index keys it to a spawn dummy in m_ItemDummy, and go stays
	/// null after CreateFieldItemDropData until a caller attaches the spawned object.
	/// </summary>
	public class FieldItemDropData
	{
		public int index;
		public string Id;
		public Constants.FieldObjectTypes type;
		public GameObject go;
	}

	public class FieldMonsterData
	{
		/// <summary>
		/// ObjectId and IsBattle read through Monster, so Monster must be assigned before either is
		/// used; CreateMob assigns it before returning.
		/// </summary>
		public int ObjectId { get { return Monster.BattleObjectId; } }

		public CFieldMonster Monster;
		public int BattleEnterState;
		public int GroupID;
		public bool IsHelpMe;
		public bool IsBattle { get { return Monster.IsBattle; } }
		public bool WasBattled;
	}

	public class FieldPortalData
	{
		public string MapId;
		public int FieldId;
		public int PlayerCount;
		public string FinderName;
		public GameObject PortalObject;

		/// <summary>
		/// Reads map_id, field_id, num_of_players and finder from the entry; PortalObject stays
		/// null until AddPortal instantiates the prefab.
		/// </summary>
		public FieldPortalData(fastJSON.JsonData portal)
		{
			MapId = portal.GetString("map_id");
			FieldId = portal.GetInt("field_id");
			PlayerCount = portal.GetInt("num_of_players");
			FinderName = portal.GetString("finder");
		}
	}

	//대륙+던전맵에서 사용되는 리스트
	public class FieldObjectList
	{
		/// <summary>
		/// These lists are the live record of the map, and every spawn, reload and removal method
		/// below keeps them in step with the scene objects.
		/// </summary>
		public List<FieldItemDropData>	field_objects = new List<FieldItemDropData>();
		public List<FieldMonsterData>		field_monsters = new List<FieldMonsterData>();
		public List<FieldPortalData>		field_portals = new List<FieldPortalData>();
	}	

	public enum FILED_OBJECT_TYPE : int
	{
		BOX		= 0,
		HERB	= 1,
		ORE		= 2,
		MAX_TYPE 	= 3,
	}

	/// <summary>
	/// Static, so the map JSON outlives this component; Init returns early while it is null, and
	/// ReloadMapData replaces it.
	/// </summary>
	public static JsonData ms_MapDataJson1 = null;
	public static JsonData ms_MapDataJson
	{
		get
		{
			return ms_MapDataJson1;
		}
		set
		{
			A2X.Log("ms_MapDataJson1 " + value);
			ms_MapDataJson1 = value;
		}
	}

	public FieldObjectList m_MapInfo = new FieldObjectList();
	private GameObject m_DungeonField = null;
	private GameObject m_FieldMonParent = null;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null while no RandomTile is alive; a later
	/// instance overwrites an earlier one.
	/// </summary>
	public static RandomTile ms_Instance;
	private Transform m_StartPosition = null;
	private Dictionary<int, Transform> m_ItemDummy = new Dictionary<int, Transform>();
	/// <summary>
	/// Set to true by CreateMob for an elite in an instance dungeon or party game, and nothing in
	/// this class sets it back to false.
	/// </summary>
	private bool m_IsBossSpawn;
	public bool IsBossSpawn
	{
		get { return m_IsBossSpawn; }
	}
	//=========================================================================
	void Awake()
	{
		// 인스턴스 설정
		ms_Instance = this;
	}

	void OnDestroy()
	{
		// 인스턴스 해제
		ms_Instance = null;
	}	

	/// <summary>
	/// Removes the first record whose Monster is this actor, and when isDestroy is false it leaves
	/// the GameObject alive for the caller. Returning right after RemoveAt keeps the cached Length
	/// from running past the shortened list. An actor with no record only logs a warning.
	/// </summary>
	public void RemoveFieldMonster(CActor battleMonster, bool isDestroy = true)
	{
		if ( battleMonster == null )
		{
			A2X. LogError("[RemoveFieldMonster] monster is null");
			return;
		}

		int Length = m_MapInfo.field_monsters.Count;
		for ( int i = 0; i < Length; ++i )
		{
			FieldMonsterData monData = m_MapInfo.field_monsters[i];
			if ( monData.Monster == battleMonster )
			{
				m_MapInfo.field_monsters.RemoveAt(i);
				if ( isDestroy )
				Destroy(battleMonster.gameObject);

				return;
			}
		}

		A2X.LogWarning("필드 몬스터 제거 못함 : " + battleMonster.Status.NAME);
	}

	/// <summary>
	/// Destroys every monster object and empties the list, leaving items and portals as they are.
	/// </summary>
	public void ClearMonster()
	{
		int count = m_MapInfo.field_monsters.Count;
		for( int i = 0; i < count; ++i )
		{
			Destroy( m_MapInfo.field_monsters[i].Monster.gameObject);
		}
		m_MapInfo.field_monsters.Clear();
	}

	/// <summary>
	/// Resolves once and caches, so later calls return m_StartPosition and ignore both arguments.
	/// It needs Init to have set m_DungeonField. A start node with no children is used itself;
	/// otherwise the child named startPosID is chosen, or a random child when the ID is empty or
	/// matches nothing. If the node is missing, the result stays null and the lookup runs again on
	/// the next call.
	/// </summary>
	public Transform GetStartPosition(string startPosID = "", string posName = "Start_Position")
	{
		if( m_StartPosition == null )
		{
			Transform start_pos = m_DungeonField.transform.Find(posName);
			if ( null != start_pos )
			{
				if( start_pos.childCount == 0 )
					m_StartPosition = start_pos;
				else 
				{
					if( startPosID.IsNullOrEmpty() )
					{
						// Integer Random.Range excludes its upper bound, so with 3 children
						// rand_num is 0, 1 or 2.
						int rand_num = Random.Range(0, start_pos.childCount);	
						m_StartPosition = start_pos.GetChild(rand_num);
					}
					else 
					{
						for( int i = 0; i < start_pos.childCount; ++i )
						{
							if( start_pos.GetChild(i).gameObject.name == startPosID )
							{
								m_StartPosition = start_pos.GetChild(i);
								break;
							}
						}
						if( m_StartPosition == null )
						{
							A2X.LogError("m_StartPosition == null : " + startPosID );
							int rand_num = Random.Range(0, start_pos.childCount);	
							m_StartPosition = start_pos.GetChild(rand_num);
						}
					}
				}
			}
		}
		
		return m_StartPosition;
	}

	public Transform GetOpeningCameraDummy()
	{
		
		// Falls back to the start position, which is the cached one if GetStartPosition has
		// already run with other arguments.
		Transform posDummy = m_DungeonField.transform.Find("OpeningCameraDummy");
		if( posDummy == null)
		{
			posDummy = GetStartPosition();
		}
		
		return posDummy;
	}
	
	public void FinishStage(System.Action<string> callback)
	{
	}


	/// <summary>
	/// Unlike ClearMonster, this also destroys the item objects; portals and NPCs stay.
	/// </summary>
	public void ClearMap()
	{
		for( int i = 0; i < m_MapInfo.field_monsters.Count; i++ )
		{
			Destroy( m_MapInfo.field_monsters[i].Monster.gameObject);
		}
		
		for(int i = 0; i < m_MapInfo.field_objects.Count; i++ )
		{
			Destroy( m_MapInfo.field_objects[i].go );
		}
		m_MapInfo.field_monsters.Clear();
		m_MapInfo.field_objects.Clear();
	}

	/// <summary>
	/// Takes the first child of the Field object that is not F_Camera as the dungeon root, which
	/// GetStartPosition searches and AddPortal parents under. Without map JSON it stops there and
	/// skips the NPCs and all spawning.
	/// </summary>
	public void Init()
	{
		var parent = GameObject.Find("Field");
		foreach(Transform trans in parent.transform)
		{
			if ( trans.gameObject.name != "F_Camera" )
			{
				m_DungeonField = trans.gameObject;
				break;
			}
		}

		if ( ms_MapDataJson == null )
		{
			return;
		}

		//매번 와드가 생성되지 않도록 하나의 숫자로 만들어준다.
		if ( m_FieldMonParent == null )
		{
			m_FieldMonParent = new GameObject("FieldMon");
		}

		// Each ItemSpawnArea index must be unique, and Init can run only once per instance,
		// because Dictionary.Add throws on a repeated key.
		var lst = FindObjectsOfType<ItemSpawnArea>();
		foreach (var item in lst)
		{
			m_ItemDummy.Add(item.m_Index, item.transform);
		}

		// ReadJson comes last because CreateMob parents monsters under m_FieldMonParent and
		// CreateObject places items on the dummies gathered above.
		InitNPC();
		ReadJson();
	}

	public List<CNPC> m_NPC_List = new List<CNPC>();
	void InitNPC()
	{
		// Without an NPC_Dummy object the previous NPC list is kept as is; otherwise the list is
		// rebuilt with one NPC and one name label per NPCSpawnArea child.
		GameObject NPC_Dummy = GameObject.Find("NPC_Dummy");
		if(NPC_Dummy == null)
		{
			return;
		}
		
		m_NPC_List.Clear();
		foreach(NPCSpawnArea npcDummy in NPC_Dummy.GetComponentsInChildren<NPCSpawnArea>())
		{
			CNPC npc = ActorManager.CreateNPC(npcDummy.m_Id, npcDummy.transform);
			Label_Nickname.Create(npc, true);
			m_NPC_List.Add(npc);
		}
	}
	
	public FieldItemDropData GetItemField(GameObject kObj)
	{
		return m_MapInfo.field_objects.Find(t => t.go == kObj);
	}

	/// <summary>
	/// Maps the object's type to the tool it needs: Herb to hoe, Stone to pickax, Box to box_key.
	/// Returns true only when the record exists and the player holds at least one of that tool.
	/// </summary>
	public bool IsEnableDig(int index)
	{
		FieldItemDropData data = m_MapInfo.field_objects.Find(t => t.index == index);
		if(data == null)
			return false;

		string itemID = string.Empty; 
		switch(data.type)
		{
		case Constants.FieldObjectTypes.Herb:itemID = "hoe";break;
		case Constants.FieldObjectTypes.Stone:itemID ="pickax";break;
		case Constants.FieldObjectTypes.Box:itemID = "box_key";break;
		}
		
		InvenItem refItem = PlayerInventory.GetItemByID(itemID);
		if ( refItem == null || refItem.Count <= 0 )
		{
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Snaps every field monster to the ground with the same 0.01 value that the spawn paths pass.
	/// </summary>
	public void OnGroundAll(bool checkCam)
	{
		int ListCount = m_MapInfo.field_monsters.Count;
		for ( int i = 0; i < ListCount; i++ )
		{
			CActor.SetGroundY( m_MapInfo.field_monsters[i].Monster, checkCam, (float)0.01f);
		}
	}
	
	/// <summary>
	/// Linear search by BattleObjectId that returns null when no monster has that ID.
	/// </summary>
	public FieldMonsterData GetFieldMonsterData( int objectID )
	{
		FieldMonsterData matchingElement = m_MapInfo.field_monsters.Find(fieldMon => fieldMon.ObjectId == objectID);
		return matchingElement;
	}
	
	public CFieldMonster GetMonster(int objectID)
	{
		FieldMonsterData matchingElement = GetFieldMonsterData(objectID);
		CFieldMonster mon = null;
		if(matchingElement != null)
		{
			mon = matchingElement.Monster;
		}
		
		return mon;
	}
	
	public GameObject GetItemByIndex(int index)
	{
		for ( int i = 0; i < m_MapInfo.field_objects.Count; ++i)
		{
			if ( m_MapInfo.field_objects[i].index == index)
				return m_MapInfo.field_objects[i].go;
		}
		
		return null;
	}

	//없어질때 실존 시간을 끌어준다.
	public void DisapearItem(GameObject item, float delayTime = 0, bool useFadeOut = false)
	{
		FieldItemDropData matchingElement = m_MapInfo.field_objects.Find(t=>t.go == item);
		DisapearItem(matchingElement, delayTime, useFadeOut);
	}

	public void DisapearItem(int index, float delayTime = 0, bool useFadeOut = false)
	{
		FieldItemDropData matchingElement = m_MapInfo.field_objects.Find(t=>t.index == index);
		DisapearItem(matchingElement, delayTime, useFadeOut);
	}

	/// <summary>
	/// The record leaves field_objects at once, even when its object is destroyed later. A fade-out
	/// runs only if it was requested and the effect collider is in the current camera's view; an
	/// object without ItemEffectActivator counts as not visible. In every other case Unity destroys
	/// the object after delayTime seconds.
	/// </summary>
	public void DisapearItem(FieldItemDropData fieldItem, float delayTime = 0, bool useFadeOut = false)
	{
		GameObject item = fieldItem.go;

		//이펙트 활성화
		bool isVisible = false;
		ItemEffectActivator effectActivator = item.GetComponent<ItemEffectActivator>();
		if (effectActivator != null)
		{
			if (UI_Utill.IsVisibleFrom(effectActivator.Collider.bounds, PlayerControlManager.CurCamera.GetComponent<Camera>()))
				isVisible = true;

			effectActivator.ClearForDestroy();
		}

		if (useFadeOut && isVisible)
		{
			// This local named Destroy hides MonoBehaviour.Destroy, which is why the inner call
			// spells out UnityEngine.GameObject.Destroy. The object fades from alpha 1 to 0 and is
			// destroyed in the fade's callback.
			System.Action Destroy = () =>
			{
				System.Action kCallback = () =>
				{
					UnityEngine.GameObject.Destroy(item);
				} ;
				ActorAlphaController.OnceFadeOut(item, 1.0f, 0.0f, kCallback);
			};

			if (delayTime > 0)
				DelayedCall.delayCall(delayTime, Destroy);
			else
				Destroy.Invoke();

		}
		else
		{
			UnityEngine.GameObject.Destroy(item, delayTime);
		}
		m_MapInfo.field_objects.Remove(fieldItem);
	}

	/// <summary>
	/// With firstLoading, the monster is taken from the preloaded set by object_id. Otherwise a new
	/// one is created from its id and cast with as CFieldMonster, so a monster of another kind
	/// yields null and the entry is dropped.
	/// </summary>
	FieldMonsterData CreateMob(JsonData aMob, bool firstLoading = false)
	{
		FieldMonsterData monData = new FieldMonsterData();
		string id = aMob.GetString("id");
		CFieldMonster monster = null;

		int objectID = aMob.GetInt("object_id");
		if ( firstLoading )
		{
			monster = DungeonDataPreLoading.GetMonster(objectID);
		}
		else 
		{
			monster = ActorManager.CreateEnemyMonster(id) as CFieldMonster;
		}

		if ( monster == null )
		{
			A2X.LogError("Can't be created " + objectID );
			return null;
		}
		monData.BattleEnterState = aMob.GetInt("status");
		monData.GroupID = aMob.GetInt("group_id");
		// Its kind (a boss ...), as its map group's line-up names it.
		M_GroupInfo group = DungeonScene.ms_MapInfo == null ? null : DungeonScene.ms_MapInfo.Groups.Find(g => g.Id == monData.GroupID);
		M_GroupInfo.Monster line = group == null ? null : group.Monsters.Find(m => m.Id == id);
		// When the map's group line-up has no entry for this id, the monster keeps the Type it
		// already has. Enum.Parse throws if the listed type string names no MonsterTypes member.
		M_BattleMonsterInfo self = line == null ? null : line.BattleMonsters.Find(b => b.Id == id);
		if (self != null)
			monster.Type = (MonsterTypes)System.Enum.Parse(typeof(MonsterTypes), self.Type);
		monster.IsPreemptiveAttack = aMob.GetBool("is_first_attack");
		monster.BattleObjectId = objectID;
		monster.Status.LV = aMob.GetInt("level");
		// Needs Init to have created m_FieldMonParent.
		monster.transform.parent = this.m_FieldMonParent.transform;
		monster.UpdateWhenOffscreen(false);
		monData.Monster = monster;
		
		//닉넴
		Label_Nickname labelNickname = Label_Nickname.Create(monData.Monster, false);
		string strName = monData.Monster.Status.NAME;
		labelNickname.Text(strName );
		 
		Color kColor = Color.white;
		// Colours the name by player level minus monster level. With the player at level 20, a
		// level 15 monster gives 5, gray; 23 gives -3, white; 26 gives -6, orange; 27 gives -7,
		// red. A difference of exactly 4 is white and exactly -4 is orange.
		int nLevelDiff = PlayerHeros.Player.Status.LV - monster.Status.LV;
		if(nLevelDiff > 4)
		{
			kColor = Color.gray;
		}
		else if(nLevelDiff > -4)
		{
			kColor = Color.white;
		}
		else if(nLevelDiff > -7)
		{
			kColor = new Color(1.0f, 0.5f, 0.0f);
		}
		else
		{
			kColor = Color.red;
		}
		labelNickname.SetColor(kColor);

		// An elite gets a boss arrow and marks the boss as spawned only in an instance dungeon or
		// party game.
		if ( monster.Type == Constants.MonsterTypes.Elite )
		{
			if( DungeonScene.IsInstanceDungeon || PartyGameManager.IsPartyGame)
			{
				FieldBossArrow.Create(monster);
				m_IsBossSpawn = true;
			}
			
		}
		return monData;
	}

	//몬스터만 리스폰한다.
	public void RespawnMob(JsonData aMob)
	{
		// A respawned monster is created fresh instead of taken from the preloaded set. It is
		// placed straight at its navmesh-calibrated pos, without the movement handling of
		// SetSpawnMonsterPosition, and then registered.
		FieldMonsterData monData = CreateMob(aMob);
		if (monData == null)
			return;
	
		Vector3 pos = Utils.JsonToVector3(aMob.GetObject("pos"));
		pos = ActorMoveController.CalibratePositionOnNavMesh(pos);

		monData.Monster.StartSpawn(pos);

		CActor.SetGroundY(monData.Monster, false, (float)0.01f);		
		m_MapInfo.field_monsters.Add(monData);

		if (monData.Monster.Type == Constants.MonsterTypes.Elite )
		{
			if (DungeonScene.IsInstanceDungeon || PartyGameManager.IsPartyGame)
			{
				// During a battle the boss banner waits until BattleManager.IsBattle turns false
				// and then another 0.5 seconds. Outside instance and party play the elite gets a
				// tag instead.
				string path = "Prefabs/In_Asset/UI/Dungeon/BossAppear";
				if (BattleManager.IsBattle)
				{
					WaitCallback.Subscribe(() => BattleManager.IsBattle == false,
						() =>
						{
							DelayedCall.delayCall(0.5f, () => NGUIScene.AddChild(path, true));
						});
				}
				else
					NGUIScene.AddChild(path, true);

			}
			else
			{
				InstanceEliteTag.Create( monData );
			}
		}
	}

	//아이템만 리스폰한당.
	public void RespawnItem(JsonData aData)
	{
		// Entries whose index has no spawn dummy are dropped silently. Unlike CreateObject, this
		// builds a fresh object from the type instead of taking one from the preloaded set.
		FieldItemDropData itemData = CreateFieldItemDropData(aData);
		if (!m_ItemDummy.ContainsKey(itemData.index))
			return;
		Transform itemDummy = m_ItemDummy[itemData.index];
		GameObject obj = CreateItemObject( itemData.type);
		if (obj == null)
			return;
		itemData.go = obj;

		Transform objTr = itemDummy;
		obj.transform.position = objTr.position;
		obj.transform.rotation = objTr.rotation;
		obj.transform.localScale = objTr.localScale;
		// Copies the dummy's world pose first, then parents the object under it and activates the
		// dummy so the child shows.
		obj.transform.parent = itemDummy;
		itemDummy.gameObject.SetActive(true);

		m_MapInfo.field_objects.Add(itemData);
	}

	public static FieldItemDropData CreateFieldItemDropData(JsonData data)
	{
		FieldItemDropData itemData = new FieldItemDropData();
		itemData.index = data.GetInt("index");
		itemData.Id = data.GetString("id");
		
		string typeString = data.GetString("type");
		itemData.type = typeString.ParseEnum<Constants.FieldObjectTypes>();

		return itemData;
	}

	/// <summary>
	/// Returns null for any type other than Box, Herb or Stone, and callers check for that before
	/// use.
	/// </summary>
	public static GameObject CreateItemObject(Dalsanex.Net.Constants.FieldObjectTypes type)
	{
		GameObject obj = null;
		switch(type)
		{
		case Constants.FieldObjectTypes.Box:		//상자
			obj = ResourceDB.CreateInstance("Treasurebox_01", null);
			obj.name = "box";
			break;
		case Constants.FieldObjectTypes.Herb:	//재료(약초) 
			obj = ResourceDB.CreateInstance("Plant", null);
			obj.name = "Herb";
			break;
		case Constants.FieldObjectTypes.Stone:		//재료(광석)
			obj = ResourceDB.CreateInstance("Ore", null);
			obj.name = "Ore";
			break;
		}
		return obj;
	}

	private void ReadJson()
	{
		// json 읽어서 아이템 위치와 몬스터 위치를 가져온다.

		JsonData jsonData = ms_MapDataJson.GetObject("items");
		CreateObject(jsonData);
		JsonData monsterData = ms_MapDataJson.GetObject("monsters");		
		CreateMonster(monsterData);
		JsonData portalData = ms_MapDataJson.GetObject("portals");
		InitPortal(portalData);
	}
	
	private void CreateMonster(JsonData data)
	{
		int ListCount = data.Count;
		
		for(int i=0;i < ListCount;i++)
		{
			JsonData aMob = data[i] as JsonData;
			if(aMob.ContainsKey("del"))
			{
				//리소스를 언로드할때 gameobject를 destroy 했다. 그래서..
				continue;
			}

			// The initial load takes preloaded monsters, and a null result is logged and skipped.
			// An elite adds a tag and a spawn notice, and the BonusMon_01 monster gets its own
			// notice.
			FieldMonsterData mobData = CreateMob(aMob, true);
			if ( mobData == null )
			{
				A2X.LogError("CreateMob return null" );
				continue;
			}
			
			SetSpawnMonsterPosition(mobData, aMob);
			
			CActor.SetGroundY(mobData.Monster, false, (float)0.01f);
			
			m_MapInfo.field_monsters.Add(mobData);
			if( mobData.Monster.Type == Constants.MonsterTypes.Elite )
			{	
				InstanceEliteTag.Create(mobData);

				popSmallNotice.Pop( LM.Tr("KEY_SpawnEliteMonster"), 2);
			}
			else if(mobData.Monster.Status.ID == "BonusMon_01")
			{
				popSmallNotice.Pop( LM.Tr("KEY_SpawnBonusMonster"), 2);
			}
		}
	}
	
	/// <summary>
	/// Picks how the monster enters from the entry. With in_battle it spawns in battle mode with an
	/// icon. With MOVING_TARGET it is placed along its route to tpos at the point
	/// CalcPlayerPosition derives from move_time and a distance of 0.8 for WAIT or 5.0 otherwise,
	/// then strolls on. With MOVING_STOPPED it spawns idle. Any other move_type skips StartSpawn
	/// but still has its type stored.
	/// </summary>
	void SetSpawnMonsterPosition(FieldMonsterData fieldMonData, JsonData aMob)
	{
		Vector3 initPosition = Utils.JsonToVector3(aMob.GetObject("pos"));
		Vector3 calibratePosition = ActorMoveController.CalibratePositionOnNavMesh(initPosition);

		float moveTime = aMob.GetFloat("move_time");
		int nType = aMob.GetInt("move_type");
		bool inBattle = aMob.GetBool("in_battle");
		if ( inBattle )
		{
			fieldMonData.Monster.StartSpawn(calibratePosition);
			fieldMonData.Monster.IsBattle = true;
			fieldMonData.Monster.FieldBattle();
			fieldMonData.IsHelpMe = aMob.GetBool("is_help_me");

			FieldBattleIcon.Create(null, fieldMonData.Monster, fieldMonData.BattleEnterState);
		}
		else if ( nType == (int)MovingTypes.MOVING_TARGET)
		{
			Constants.MoveTowardTypes type = (Constants.MoveTowardTypes)aMob.GetInt("move_toward_type");
			float validDist = type == Constants.MoveTowardTypes.WAIT ? 0.8f : 5.0f;

			Vector3 tPos = Utils.JsonToVector3(aMob.GetObject("tpos"));

			Vector3 spawnPosition = calibratePosition;
			calibratePosition = ActorMoveController.CalcPlayerPosition(spawnPosition, tPos, moveTime, validDist);
			fieldMonData.Monster.StartSpawn(calibratePosition);
			
			fieldMonData.Monster.SetStroll(tPos, type);
		}
		else if (nType == (int)MovingTypes.MOVING_STOPPED)
		{
			fieldMonData.Monster.StartSpawn(calibratePosition);
			fieldMonData.Monster.SetStrollIdle();
		}
		
		fieldMonData.Monster.m_MovingType = (Constants.MovingTypes)(byte) nType;
	}

	/// <summary>
	/// A monster already known by object_id is only repositioned, while an unknown one goes through
	/// the full respawn.
	/// </summary>
	public void UpdateFieldMonster(JsonData monData)
	{
		int objectId = monData.GetInt("object_id");
		FieldMonsterData fieldMon = GetFieldMonsterData(objectId);

		if ( fieldMon == null )
		{
			RespawnMob(monData);
		}
		else
		{
			SetSpawnMonsterPosition(fieldMon, monData);
		}
	}
	
	/// <summary>
	/// Moves preloaded objects, keyed by index, onto the matching spawn dummies. Entries with type
	/// None, a del mark or no dummy are skipped.
	/// </summary>
	private void CreateObject(JsonData data)
	{
		int ListCount = data.Count;
		for ( int i = 0; i < ListCount; i++ )
		{
			// 필드 오브젝트 정보.. : 보물상자, 약초, 채굴
			JsonData aData = data[i] as JsonData;
			string typeString = aData.GetString("type");
			Constants.FieldObjectTypes fieldObjType = typeString.ParseEnum<Constants.FieldObjectTypes>();
			if ( fieldObjType == Constants.FieldObjectTypes.None ) continue;
			
			if(aData.ContainsKey("del"))
			{
				//리소스를 언로드할때 gameobject를 destroy 했다. 그래서..
				continue;
			}

			FieldItemDropData itemData = CreateFieldItemDropData(aData);
			if (!m_ItemDummy.ContainsKey(itemData.index))
			{
				A2X.LogWarning("아이템 더미가 없다. " + itemData.index);
				continue;
			}

			Transform itemDummy = m_ItemDummy[itemData.index];
			
			//박스, 재료를 불러와서 이동.
			GameObject item = DungeonDataPreLoading.GetObject( itemData.index );
			if ( item == null )
			{
				A2X.LogError("CreateObject go == null " + itemData.index );
				return;
			}
			Transform goTr = item.transform;
			goTr.position = itemDummy.position;
			goTr.rotation = itemDummy.rotation;
			goTr.localScale = itemDummy.localScale;
			goTr.parent = itemDummy;
			item.gameObject.SetActive(true);
			itemDummy.gameObject.SetActive(true);
			
			itemData.go = item;
			
			m_MapInfo.field_objects.Add(itemData);
		}
	}
	
	/// <summary>
	/// Replaces the static map JSON, so client_info stored in the old data is lost unless the new
	/// data carries it. Only items and monsters are reconciled; portals are left as they are.
	/// </summary>
	public void ReloadMapData( JsonData data)
	{
		ms_MapDataJson = data;
		JsonData newItems = ms_MapDataJson.GetObject("items");
		ReloadMapData_Item( newItems);
		
		JsonData newMon = ms_MapDataJson.GetObject("monsters");
		ReloadMapData_Monster(newMon);
	}
	
	public void ReloadMapData_Item(JsonData data)
	{
		// FindAll copies the current records into a work list before the live list is cleared.
		// Each new entry reuses the old record with the same index, or builds a new one if a dummy
		// exists, and whatever is left over is destroyed. For example, old indices 1, 2, 3 and new
		// indices 2, 4 keep 2, create 4 and destroy 1 and 3.
		List<FieldItemDropData> OrigList = m_MapInfo.field_objects.FindAll(item => item != null );
		m_MapInfo.field_objects.Clear();
		
		int ListCount = data.Count;

		for ( int i = 0; i < ListCount; i++ )
		{
			JsonData aData = data[i] as JsonData;
			int nIndex = aData.GetInt("index");
			FieldItemDropData itemBB = OrigList.Find( item => item.index == nIndex );
			if ( itemBB == null )
			{
				if ( !m_ItemDummy.ContainsKey(nIndex) )
					continue;
				itemBB = CreateFieldItemDropData(aData);
				
				//박스, 재료를 불러와서 이동.
				GameObject obj = CreateItemObject(itemBB.type);
				if ( obj == null )
					continue;
				
				Transform itemDummy = m_ItemDummy[nIndex];
				Transform objTr = itemDummy;
				obj.transform.position = objTr.position;
				obj.transform.rotation = objTr.rotation;
				obj.transform.localScale = objTr.localScale;
				obj.transform.parent = itemDummy;
				itemDummy.gameObject.SetActive(true);
				
				itemBB.go = obj;
			}
			else 
			{
				// Taking a reused record out of the work list here keeps it from being destroyed
				// in the final loop.
				OrigList.Remove(itemBB);
			}
			
			m_MapInfo.field_objects.Add(itemBB);
		}
		for ( int i = 0; i < OrigList.Count; ++i)
		{
			FieldItemDropData itemBB = OrigList[i];
			Destroy(itemBB.go);
		}
	}
	
	public void ReloadMapData_Monster(JsonData data)
	{
		// Same reconciliation, keyed by object_id. Reused monsters are also repositioned from the
		// new entry, and new ones come from CreateMob without preloading.
		List<FieldMonsterData> OrigList = m_MapInfo.field_monsters.FindAll(mon => mon != null );
		m_MapInfo.field_monsters.Clear();
		
		int ListCount = data.Count;
		
		for ( int i = 0; i < ListCount; i++ )
		{
			JsonData aMob = data[i] as JsonData;
			
			int nObjectID = aMob.GetInt("object_id");
			FieldMonsterData monster = OrigList.Find( mon => mon.ObjectId == nObjectID );
			if ( monster == null )
			{
				//없으면 새로 만든다.				
				monster = CreateMob(aMob);
				if ( monster == null )
					continue;
			}
			else
			{
				OrigList.Remove(monster);
			}
			
			SetSpawnMonsterPosition(monster, aMob);
			CActor.SetGroundY(monster.Monster, false, (float)0.01f);
			
			m_MapInfo.field_monsters.Add(monster);
		}
		
		for ( int i = 0; i < OrigList.Count; ++i)
		{
			FieldMonsterData mon = OrigList[i];
			Destroy(mon.Monster.gameObject);
		}
	}
	
	/// <summary>
	/// A missing portals section is allowed. A portal whose field_id is already listed gets no
	/// second tag, because AddPortal returns null for it.
	/// </summary>
	void InitPortal(JsonData portals)
	{
		if ( portals == null)
			return;

		foreach (JsonData aPortal in portals.ListData)
		{
			var portalData = AddPortal(aPortal);
			if( portalData != null )
			{
				InstancePortalTag.Create(portalData);
			}
		}
	}

	/// <summary>
	/// Returns null and changes nothing when a portal with this field_id already exists, which
	/// keeps one portal per field. The prefab must carry an InstancePortalTrigger, which is given
	/// the field id.
	/// </summary>
	public FieldPortalData AddPortal(JsonData portal)
	{
		int fieldId = portal.GetInt("field_id");
		var pData = this.GetPortalData(fieldId);

		if( pData != null )
		{
			return null;
		}

		pData = new FieldPortalData(portal);
		m_MapInfo.field_portals.Add(pData);

		pData.PortalObject = GameObject.Instantiate( ResourceDB.GetResource("Prefabs/In_Asset/Dungeon/FieldPortal") ) as GameObject;
		pData.PortalObject.transform.position = Utils.JsonToVector3(portal.GetArray("position"));
		pData.PortalObject.transform.parent = m_DungeonField.transform;

		InstancePortalTrigger trigger = pData.PortalObject.GetComponent<InstancePortalTrigger>();
		trigger.m_FieldId = pData.FieldId;

		return pData;
	}

	/// <summary>
	/// Toggles every portal object together with all portal and elite tags.
	/// </summary>
	public void ShowPortal(bool isShow)
	{
		if (m_MapInfo.field_portals == null)
			return;

		for (int i = 0; i < m_MapInfo.field_portals.Count; i++)
		{
			FieldPortalData pData = m_MapInfo.field_portals[i];
			if (pData == null || pData.PortalObject == null)
				continue;

			pData.PortalObject.SetActive(isShow);
		}

		HasParent<int, InstancePortalTag>.Show(isShow);
		HasParent<int, InstanceEliteTag>.Show(isShow);

	}
	public FieldPortalData GetPortalData(int fieldId)
	{
		return m_MapInfo.field_portals.Find(portal => portal.FieldId == fieldId);
	}

	/// <summary>
	/// Linear scan for the portal closest to the player within maxDist. With checkFull, a portal
	/// whose player count equals 5 is skipped. For example, portals at 3 and 8 units with maxDist 5
	/// return the 3-unit one, and none in range gives null.
	/// </summary>
	public FieldPortalData GetNearestPortal(bool checkFull, float maxDist = float.MaxValue) 
	{
		if (m_MapInfo.field_portals == null)
			return null;

		float min = float.MaxValue;

		FieldPortalData result = null;
		for (int i = 0; i < m_MapInfo.field_portals.Count; i++)
		{
			FieldPortalData pData = m_MapInfo.field_portals[i];
			if (pData == null || pData.PortalObject == null)
				continue;

			if (checkFull && pData.PlayerCount == 5)
				continue;

			Vector3 dirVec = (pData.PortalObject.transform.position - PlayerHeros.Player.Position);
			float dirMag = dirVec.magnitude;

			if (dirMag > maxDist)
				continue;

			if (min > dirMag)
			{
				min = dirMag;
				result = pData;
			}
		}

		if (result != null)
		{
			return result;
		}

		return null;
	}

	/// <summary>
	/// Same nearest search over the gather objects of one type; each record's go must be set.
	/// </summary>
	public FieldItemDropData GetNearestGatherObject(Constants.FieldObjectTypes type, float maxDist = float.MaxValue)
	{
		float min = float.MaxValue;

		FieldItemDropData result = null;
		for (int i = 0; i < m_MapInfo.field_objects.Count; i++)
		{
			FieldItemDropData data = m_MapInfo.field_objects[i];
			if (data.type != type)
				continue;

			Vector3 dirVec = (data.go.transform.position - PlayerHeros.Player.Position);
			float dirMag = dirVec.magnitude;

			if (dirMag > maxDist)
				continue;

			if (min > dirMag)
			{
				min = dirMag;
				result = data;
			}
		}

		return result;
	}

	/// <summary>
	/// An unknown field id is ignored, as it is in RemovePortal.
	/// </summary>
	public void UpdatePortal(int fieldId, int playerCount)
	{
		FieldPortalData portal = GetPortalData(fieldId);
		if (portal == null)
			return;

		portal.PlayerCount = playerCount;
	}

	public void RemovePortal(int fieldId)
	{
		FieldPortalData portal = GetPortalData(fieldId);
		if (portal == null) return;

		m_MapInfo.field_portals.Remove(portal);
		GameObject.Destroy(portal.PortalObject);

	}

	/// <summary>
	/// Creates the client_info object on first use and does nothing when no map JSON is loaded.
	/// </summary>
	public static void AddClientInfoToMapInfo<T>(string key, T value)
	{
		if ( ms_MapDataJson == null )
			return;

		JsonData clientInfo = null;
		if ( !ms_MapDataJson.ContainsKey("client_info") )
		{
			clientInfo = new JsonData();
			ms_MapDataJson.Add("client_info", clientInfo);
		}
		else
		{
			clientInfo = ms_MapDataJson.GetObject("client_info");
		}

		clientInfo.Add(key, value);
	}

	/// <summary>
	/// Returns defaultValue when there is no map JSON or no client_info section; otherwise TryValue
	/// decides, with defaultValue passed on.
	/// </summary>
	public static T GetClientInfoFromMapInfo<T>(string key, T defaultValue)
	{
		if ( ms_MapDataJson == null )
			return defaultValue;

		if ( !ms_MapDataJson.ContainsKey("client_info") )
			return defaultValue;

		JsonData clientInfo = ms_MapDataJson.GetObject("client_info");
		return clientInfo.TryValue<T>(key, defaultValue);
	}
}
