/*
 * Holds collection quests, each with a goal and a reward, and indexes them by Id. Load clears the
 * list and the index and calls json.FillObject<CollectData>(). PrepareData then indexes every
 * quest in CollectQuestInfoLists, so GetData finds only quests listed at the last Load.
 */
using System ;
using System.Collections.Generic ;

//////////////////////////////////////////////////
//	콜렉션 : 채집/퀘스트 (무언가를 모으는 것)
//////////////////////////////////////////////////
public class CollectGoal
{
	public List<string> Id ;
	public int Count ;
	public string Grade ;
	public string Attr ;
	public string Class ;
}

public class CollectReward // 현상금
{
	public string Desc ; // Desc가 그대로 poster reward item의 연출
	public int Count ; // 보상 count
	public string RewardType ; // 보상 아이템 type
	public string Id ;	// 보상 아이템 id
}

//////////////////////////////////////////////////////////////
//	콜렉션 class
//////////////////////////////////////////////////////////////	
public class CollectInfo : object		
{
	public string Id ;
	public string Type ;
	
	public int CollectExp ; // 헌터가치
	public int Gold ; // 금화
	public string Desc ; // reward item poster
	
	public CollectGoal Quest ;	
	public CollectReward Reward ;
	
	public void PrepareData ()
	{
	}
}

public class CollectData
{
	private static Dictionary<string, CollectInfo> InfoContents  = new Dictionary<string, CollectInfo> () ;
	public static List<CollectInfo> CollectQuestInfoLists = new List<CollectInfo> () ;
	
	public static void AddData ( CollectInfo info )
	{
	}
	
	public static CollectInfo GetData ( string id )
	{
		// A null or empty id returns null before the lookup, without logging.
		if ( string.IsNullOrEmpty ( id ) == true ) 
			return null ;
		
		CollectInfo ret = null ;
		InfoContents.TryGetValue ( id, out ret ) ;
		// A missing id is logged and null is returned.
		if ( ret == null )
		{
			A2X.Log ( "CollectInfo not found!  = " + id ) ;
		}
		
		return ret ;
	}
	
	public static void PrepareData ()
	{
		for ( int i = 0 ; i < CollectQuestInfoLists.Count ; i++ )
		{
			CollectQuestInfoLists[i].PrepareData () ;
			
			// Dictionary.Add throws on a duplicate or null Id, so every quest Id must be set and
			// unique.
			InfoContents.Add ( CollectQuestInfoLists[i].Id, CollectQuestInfoLists[i] ) ;
		}
	}
	
	public static void Load ( fastJSON.JsonData json )
	{
		InfoContents.Clear () ;
		CollectQuestInfoLists.Clear () ;

		json.FillObject<CollectData> () ;
		PrepareData () ;
		A2X.Log ( "[ CollectData ] Loaded!" ) ;
	}
}
