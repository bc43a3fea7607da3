using System ;
using System.Collections.Generic ;
using Dalsanex.Net.Constants ;

public class MapInfo : GameInfo
{
	public string	Name ;
	public string	SceneName ;
	public string	BattleSceneName ;
	public string	BattleType ;
	public string	Bgm ;
	public List<M_GroupInfo> Groups = new List<M_GroupInfo> () ;
	public List<GroupInfoGoemetry> CustomData = new List<GroupInfoGoemetry> () ;

	/// <summary>
	/// Null when the map has no such group.
	/// </summary>
	public M_GroupInfo GetGroupInfo ( int groupId )
	{
		return Groups.Find ( ( M_GroupInfo g ) => { return g.Id == groupId ; } ) ;
	}

	/// <summary>
	/// The id of the first battle monster of the type on the map; null when there is none.
	/// </summary>
	public string FindBossId ( MonsterTypes type )
	{
		for ( int i = 0 ; i < Groups.Count ; i++ )
			for ( int j = 0 ; j < Groups[i].Monsters.Count ; j++ )
				for ( int k = 0 ; k < Groups[i].Monsters[j].BattleMonsters.Count ; k++ )
				{
					M_BattleMonsterInfo mon = Groups[i].Monsters[j].BattleMonsters[k] ;
					if ( mon.Type == type.ToString () )
						return mon.Id ;
				}
		return null ;
	}
}

public class MapData : GameData_EX<MapData, MapInfo>
{
	/// <summary>
	/// Null when the map or the group is unknown.
	/// </summary>
	public static M_GroupInfo GetGroupInfo ( string mapId, int groupId )
	{
		MapInfo info = GetData ( mapId ) ;
		return info == null ? null : info.GetGroupInfo ( groupId ) ;
	}

	/// <summary>
	/// Where the group stands on the map; null when unknown.
	/// </summary>
	public static GroupInfoGoemetry GetCustomDataGroupInfo ( string mapId, int groupId )
	{
		MapInfo info = GetData ( mapId ) ;
		return info == null ? null : info.CustomData.Find ( ( GroupInfoGoemetry g ) => { return g.Id == groupId ; } ) ;
	}
}
