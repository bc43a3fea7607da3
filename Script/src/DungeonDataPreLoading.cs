/*
 * Preloads what a dungeon will need before play: the monsters and field objects listed in the map
 * data, then the visual effects of the party's and those monsters' attacks and skills. Create
 * builds a persistent host object far above the scene. Loading runs the steps as a chain of
 * coroutines: Collect gathers party effect ids, then CollectMonster, CollectItem and CollectEffect
 * instantiate under the host across frames. When they finish, the host is deactivated and
 * IsComplete is set. All state is static, so GetMonster and GetObject hand out the instances
 * later, and Clear releases them and resets progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Dalsanex.Net.Constants;
using fastJSON;

/// <summary>
/// 던전에서 필요한 데이터를 미리 로딩하자.
/// </summary>
public class DungeonDataPreLoading : MonoBehaviour, LoadingInterface
{
	/// <summary>
	/// Parent of every preloaded instance; DontDestroyOnLoad keeps it across scene loads until
	/// Clear destroys it.
	/// </summary>
	static private GameObject ms_PreLoadingParent = null;

	static private List<string> ms_effectIDs = new List<string>();
	static private Dictionary<string , GameObject> ms_BattleEffects = new Dictionary<string, GameObject>();
	static private Dictionary<int , GameObject> ms_Monsters = new Dictionary<int, GameObject>();
	static private Dictionary<int , GameObject> ms_DungeonObject = new Dictionary<int, GameObject>();

	/// <summary>
	/// Filled by Initialize on each Loading call and emptied only by Clear.
	/// </summary>
	static private List < Func<float> > ms_RateFunctions = new List<Func<float>>();	

	static public bool IsComplete = false;
	/// <summary>
	/// Expected object total; it is lowered for monsters that fail to create and for items that
	/// produce no instance, so GetRate_Object can still reach 1.
	/// </summary>
	static private int ObjectCount = 0; // 로딩해야할 오브젝트

	static public float LoadingRate
	{
		get
		{
			float rate = 0;

			for(int i=0;i < ms_RateFunctions.Count ; i++)
				rate += ms_RateFunctions[i].Invoke();

			// With no functions registered the sum stays 0 and the division is skipped; object
			// progress 1.0 and effect progress 0.5 give 0.75.
			if(rate != 0)
				rate /= ms_RateFunctions.Count;

			return rate;
		}
	}	

	static public DungeonDataPreLoading Create()
	{
		IsComplete = false;

		ms_PreLoadingParent = new GameObject("PreLoading");
		ms_PreLoadingParent.transform.localPosition = Vector3.up * 10000.0f; // 어따 보관할꼬..

		GameObject.DontDestroyOnLoad(ms_PreLoadingParent);

		DungeonDataPreLoading ddp = ms_PreLoadingParent.AddComponent< DungeonDataPreLoading >();

		return ddp;
	}

	private void Initialize()
	{
		// The count must be taken before collection starts, because CollectMonster and CollectItem
		// adjust it as they go.
		ObjectCount = CalcObjectCount();

		ms_RateFunctions.Add( GetRate_Object );
		ms_RateFunctions.Add( GetRate_Effect );
	}	

	static public void Clear()
	{
		A2X.Log("DungeonDataPreLoading Clear!");
		
		ms_RateFunctions.Clear();

		ms_BattleEffects.Clear();
		ms_Monsters.Clear();
		ms_DungeonObject.Clear();

		ms_effectIDs.Clear();

		ResourceDB.ClearAssetCache();

		if(ms_PreLoadingParent != null)
		{
			GameObject.Destroy ( ms_PreLoadingParent );
			ms_PreLoadingParent = null;
		}
	}

	/// <summary>
	/// The total counts both items and monsters; items of type Rift, Monster or an unhandled
	/// type are skipped and removed from the total by CollectItem.
	/// </summary>
	static private int CalcObjectCount()
	{
		int count = 0;

		if(RandomTile.ms_MapDataJson == null)
		{
			A2X.LogError("RandomTile.ms_MapDataJson == null");
			return count;
		}

		JsonData itemsData = RandomTile.ms_MapDataJson.GetArray("items");
		if(itemsData !=null)
		{
			count += itemsData.Count;
		}

		JsonData mobData = RandomTile.ms_MapDataJson.GetArray("monsters");
		if (mobData !=null)
		{
			count += mobData.Count;
		}
		return count;
	}

	/// <summary>
	/// 던전에서 필요한 데이터를 로딩중이다.
	/// </summary>
	/// <returns>The loading.</returns>
	public IEnumerator Loading()
	{
		Initialize();

		yield return StartCoroutine(Collect()); // Collect Effect ids
	}	

	public float GetRate()
	{
		return LoadingRate;
	}
	
	public float GetRate_Object()
	{
		if(ObjectCount > 0)
		{
			// For example, 10 expected objects with 4 monsters and 3 field objects created gives
			// 0.7.
			return (float)(ms_Monsters.Count + ms_DungeonObject.Count) / (float)ObjectCount;
		}
		return 0;
	}
	
	public float GetRate_Effect()
	{
		// 오브젝트를 다 불러온 후에 이펙트를 모은다.
		if(GetRate_Object() < 1)
		{
			return 0;
		}

		// With no effect ids to load, effect progress jumps to 1 as soon as object progress is
		// complete.
		if(ms_effectIDs.Count > 0) 
		{
			return (float)ms_BattleEffects.Count / (float)ms_effectIDs.Count;
		}
		
		return 1;
	}

	/// <summary>
	/// 이펙트 수집
	/// </summary>
	/// <returns>The collect.</returns>
	public IEnumerator Collect()
	{
		// 이펙트 아이디 모으기
		CActor[] members = PlayerHeros.PlayMember;
		
		for (int memberIndex = 0; memberIndex < members.Length; memberIndex++)
		{
			CActor member = members[memberIndex];

			if(member == null) continue;

			// 기법
			if(member.Skill.BaseAttack.VisualInfo != null)
				CollectEffectID(member.Skill.BaseAttack.VisualInfo.Id);

			// 스킬
			CollectSkillEffectID( member.Skill.ActiveSkills );
		}

		yield return StartCoroutine(CollectMonster());
		yield return StartCoroutine(CollectItem());
		yield return StartCoroutine(CollectEffect());
		
		// Deactivating the host also hides every preloaded child under it.
		ms_PreLoadingParent.SetActive(false);
		IsComplete = true;
	}	

	/// <summary>
	/// 몬스터정보 수집
	/// </summary>
	/// <returns>The monster.</returns>
	private IEnumerator CollectMonster()
	{
		JsonData mobData = RandomTile.ms_MapDataJson.GetArray("monsters");
		
		// A map without a "monsters" array skips this step, and CalcObjectCount added nothing for
		// it.
		if(mobData == null) yield break;
		
		foreach( JsonData aMob in mobData.m_ListData )
		{
			CFieldMonster monster = ActorManager.CreateEnemyMonster(aMob.GetString("id")) as CFieldMonster;			

			if(monster == null) 
			{
				ObjectCount--; // 몬스터 생성에 실패했으니 총 갯수에서 제거해준다.
				A2X.LogError(aMob.GetString("id") + " Can't be created");
				yield return null;
			}
			else
			{
				monster.transform.parent = ms_PreLoadingParent.transform;
				// Keyed by the map's object_id, the same key GetMonster takes.
				ms_Monsters.Add(aMob.GetInt("object_id"), monster.gameObject);
				
				// 기법
				if(monster.Skill.BaseAttack.VisualInfo != null)
					CollectEffectID(monster.Skill.BaseAttack.VisualInfo.Id);
				
				// 스킬
				CollectSkillEffectID(monster.Skill.ActiveSkills);
				
				yield return null;				
			}
		}

	}

	/// <summary>
	/// 아이템 오브젝트 수집
	/// </summary>
	/// <returns>The item.</returns>
	private IEnumerator CollectItem()
	{
		JsonData itemsData = RandomTile.ms_MapDataJson.GetArray("items");
		
		if(itemsData == null) yield break;
		
		foreach( JsonData aItem in itemsData.m_ListData )
		{
			int itemObjectId = aItem.GetInt("object_id");
			FieldObjectTypes objType = (FieldObjectTypes)aItem.GetInt("type");
			GameObject gameObject = null;
			ObjectCount--; // 생성되지 않는 아이템은 총 갯수에서 빠진다.
			
			if(objType == FieldObjectTypes.Rift) // 균열 넘어가자 
				continue;
			
			// 몬스터인 경우
			else if(objType == FieldObjectTypes.Monster)
			{
				// 여기선 안함
				continue;
			}
			// 포션인경우
			else if(objType == FieldObjectTypes.Potion)
			{
				gameObject = ResourceDB.CreateInstance("Tile_Potion", ms_PreLoadingParent);
			}
			// 풀아이템인경우
			else if(objType == FieldObjectTypes.PrismaCrate)
			{
				gameObject = ResourceDB.CreateInstance("Tile_Prisma_Crate", ms_PreLoadingParent);
			}
			// 보물상자인경우
			else if(objType == FieldObjectTypes.TreasureBox || 
			        objType == FieldObjectTypes.TreasureBoss )
			{
				gameObject = ResourceDB.CreateInstance("Tile_Treasure", ms_PreLoadingParent);
			}
			
			// 계단인경우
			else if(objType == FieldObjectTypes.Stair)
			{
				gameObject = ResourceDB.CreateInstance("Tile_Portal_Dungeon", ms_PreLoadingParent);
			}
			// 선택인경우
			else if(objType == FieldObjectTypes.Select)
			{
				gameObject = ResourceDB.CreateInstance("Tile_Choice", ms_PreLoadingParent);
			}
			// 찐문
			else if(objType == FieldObjectTypes.True || 
			        objType == FieldObjectTypes.False)
			{
				gameObject = ResourceDB.CreateInstance("Tile_Gimmick_Block", ms_PreLoadingParent);
			}
			// 비석
			else if(objType == FieldObjectTypes.Tomb)
			{
				gameObject = ResourceDB.CreateInstance("Tile_Tombstone", ms_PreLoadingParent);
			}
			else if(objType == FieldObjectTypes.Shop)
			{
				gameObject = ResourceDB.CreateInstance("Tile_Gimmick_Shop", ms_PreLoadingParent);
			}
			if(gameObject == null) continue;
			
			// Keyed by the map's object_id, the same key GetObject takes.
			ms_DungeonObject.Add(itemObjectId, gameObject);
			// Undoes the earlier decrement, so only items without an instance lower the total; 5
			// items of which 2 are Rift leave ObjectCount lowered by 2.
			ObjectCount++;
			yield return null;
		}		
	}	

	/// <summary>
	/// 스킬 비주얼에서 이펙트 수집
	/// </summary>
	/// <param name="skills">Skills.</param>
	private void CollectSkillEffectID( Dictionary<int,CSkill> skills)
	{
		foreach(KeyValuePair<int,CSkill> pair in skills)
		{
			CSkill skill = pair.Value;

			if(skill.VisualInfo != null)
				CollectEffectID(skill.VisualInfo.Id);				
		}
	}

	/// <summary>
	/// 이펙트 아이디수집
	/// </summary>
	/// <param name="id">Identifier.</param>
	private void CollectEffectID(string id)
	{
		SkillVisualInfo svi = GameData_EX<SkillVisualData,SkillVisualInfo>.GetData(id);
		
		foreach( KeyInfo ki in svi.KeyList)
		{
			KeyEffectInfo kei = ki as KeyEffectInfo;			

			string effectId = kei.Effect;
			
			// Empty ids, ids ResourceDB already preloads and ids already listed are skipped, so
			// ms_effectIDs holds each id once.
			if( effectId.IsNullOrEmpty() ) continue;
			
			// 이미 미리 로딩된다면 패스.
			if( ResourceDB.IsPreLoadingPrefab(effectId)) continue;
			
			if( ms_effectIDs.Contains(effectId) ) continue;
			
			ms_effectIDs.Add(effectId);
		}
	}

	/// <summary>
	/// 이펙트 수집
	/// </summary>
	/// <returns>The effect.</returns>
	private IEnumerator CollectEffect()
	{
		// Effects are created 20 per frame while more than 20 remain, then one per frame; 45 ids
		// take two frames of 20 and then five single frames.
		int count = 20;
		int index = 0;
		while(ms_effectIDs.Count - index > count)
		{												
			for(int i=0 ; i < count ; i ++)
			{
				// Takes the next id in order, so the batch loop walks the list from the front and
				// keeps it whole.
				string head = ms_effectIDs[index];

				// An id already created is skipped but still advances index, so each batch moves
				// exactly 20 places.
				if(ms_BattleEffects.ContainsKey(head) == false)
				{
					GameObject effect = ResourceDB.CreateInstance(head , ms_PreLoadingParent);
					ms_BattleEffects.Add(head , effect);										
				}
					
				index++;
			}
			
			yield return null;
		}
		
		// 나머지는 마저 생성해준다.
		for( ; index < ms_effectIDs.Count ; index++ )
		{
			string head = ms_effectIDs[index];
			if(ms_BattleEffects.ContainsKey(head) == false)
			{
				GameObject effect = ResourceDB.CreateInstance(head, ms_PreLoadingParent);
				ms_BattleEffects.Add(head , effect);				
			}
			
			yield return null;
		}
	}

	/// <summary>
	/// 몬스터게임오브젝트를 가져온다.
	/// </summary>
	/// <returns>The monster.</returns>
	/// <param name="index">Index.</param>
	static public CFieldMonster GetMonster(int index)
	{
		// An object_id that was never preloaded logs an error and returns null.
		if(ms_Monsters.ContainsKey(index))
		{
			return ms_Monsters[index].GetComponent<CFieldMonster>();
		}
		
		A2X.LogError(string.Format("CFieldMonster GetMonster : {0} count{1}", index, ms_Monsters.Count));
		return null;
	}

	static public GameObject GetObject(int index)
	{
		// Unlike GetMonster, an unknown id makes the dictionary indexer throw
		// KeyNotFoundException.
		return ms_DungeonObject[index];
	}
}
