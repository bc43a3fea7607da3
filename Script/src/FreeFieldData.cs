using System ;
using System.Collections.Generic ;

//
//	Open fields: their map, who may enter and the rune each entry costs
//
public class FreeFieldInfo : GameInfo
{
	public string	Name ;
	public string	Desc ;
	public string	MapId ;
	public string	OpenChapterId ;
	public int		OpenRankLevel ;
	public int		RecommendLevelMin ;
	public int		RecommendLevelMax ;
	public ItemInfo	EntryItem = new ItemInfo () ;
}

public class FreeFieldData : GameData_EX<FreeFieldData, FreeFieldInfo>
{
}
