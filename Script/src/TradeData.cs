using System ;
using System.Collections.Generic ;

//
//	Exchange recipes: give gold and materials, take a material
//
public class TradeInfo : GameInfo
{
	public string	TakeItemId ;
	public int		GiveGold ;
	public List<ItemInfo> GiveMaterials = new List<ItemInfo> () ;
}

public class TradeData : GameData_EX<TradeData, TradeInfo>
{
	/// <summary>
	/// The recipe that makes the material; null when none does.
	/// </summary>
	public static TradeInfo GetMakeInfo ( string materialId )
	{
		return InfoList.Find ( ( TradeInfo t ) => { return t.TakeItemId == materialId ; } ) ;
	}
}
