using System ;
using System.Collections.Generic ;

//
//	Gacha draws: per gacha (Ally, Collabo, Weapon, Armor ...) its kinds (Free, Once, Ten ...)
//
public class GachaProductInfo : GameInfo
{
	public string	GachaId ;
	public string	Type ;
	public string	Name ;
	public int		Cost ;
}

public class GachaProductData : GameData_EX<GachaProductData, GachaProductInfo>
{
	/// <summary>
	/// The draw of the kind for the gacha; null when there is none.
	/// </summary>
	public static GachaProductInfo GetData ( string gachaId, string type )
	{
		return InfoList.Find ( ( GachaProductInfo t ) => { return t.GachaId == gachaId && t.Type == type ; } ) ;
	}
}
