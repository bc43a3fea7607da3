using System ;
using System.Collections.Generic ;

//
//	What the gacha screen shows off: rows of Type Ally, Collabo, Weapon or Armor naming an ItemId
//
public class GachaRecommandInfo : GameInfo
{
	public string	Type ;
	public string	ItemId ;
}

public class GachaRecommandData : GameData_EX<GachaRecommandData, GachaRecommandInfo>
{
	/// <summary>
	/// The ItemId of a random row of the type; null when there is none.
	/// </summary>
	static string GetRandomId ( string type )
	{
		if ( InfoList == null )
			return null ;
		List<GachaRecommandInfo> list = InfoList.FindAll ( ( GachaRecommandInfo t ) => { return t.Type == type ; } ) ;
		if ( list.Count == 0 )
			return null ;
		return list[UnityEngine.Random.Range ( 0, list.Count )].ItemId ;
	}

	public static AllyCharacterInfo GetRandomCharInfo ( bool isCollabo )
	{
		return AllyCharacterData.GetData ( GetRandomId ( isCollabo ? "Collabo" : "Ally" ) ) ;
	}

	public static WeaponInfo GetRandomWeaponInfo ()
	{
		return WeaponData.GetData ( GetRandomId ( "Weapon" ) ) ;
	}

	public static ArmorInfo GetRandomArmorInfo ()
	{
		return ArmorData.GetData ( GetRandomId ( "Armor" ) ) ;
	}
}
