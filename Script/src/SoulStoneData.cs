using System ;
using System.Collections.Generic ;

//
//	Soulstones an ally of a grade needs to be summoned or to evolve
//
public class SoulStoneInfo : GameInfo
{
	public int		Grade ;
	public int		SummonSoulstone ;
	public int		EvolveSoulstone ;
	public int		EvolveGold ;
}

public class SoulStoneData : GameData_EX<SoulStoneData, SoulStoneInfo>
{
	/// <summary>
	/// The row of the grade; null when the table has none.
	/// </summary>
	public static new SoulStoneInfo GetData ( int grade )
	{
		return InfoList.Find ( ( SoulStoneInfo t ) => { return t.Grade == grade ; } ) ;
	}

	/// <summary>
	/// The soulstone material of a character: a material of SubType AllySoulstone or
	/// LeaderSoulstone whose SubTypeTwo is the character's id. Null when it has none.
	/// </summary>
	public static MaterialInfo GetMaterialInfo ( string charId )
	{
		if ( MaterialData.InfoList == null )
			return null ;
		return MaterialData.InfoList.Find ( ( MaterialInfo m ) =>
		{
			return ( m.SubType == "AllySoulstone" || m.SubType == "LeaderSoulstone" ) && m.SubTypeTwo == charId ;
		});
	}

	public static MaterialInfo GetMaterialInfo ( CActor actor ) { return GetMaterialInfo ( actor.Status.ID ) ; }
	public static MaterialInfo GetMaterialInfo ( AllyCharacterInfo info ) { return GetMaterialInfo ( info.Id ) ; }

	/// <summary>
	/// The player's stack of the character's soulstone; null when none is held.
	/// </summary>
	public static MaterialItem GetMaterial ( string charId )
	{
		MaterialInfo info = GetMaterialInfo ( charId ) ;
		if ( info == null )
			return null ;
		return PlayerInventory.GetItemByID ( info.Id ) as MaterialItem ;
	}

	public static MaterialItem GetMaterial ( CActor actor ) { return GetMaterial ( actor.Status.ID ) ; }
	public static MaterialItem GetMaterial ( AllyCharacterInfo info ) { return GetMaterial ( info.Id ) ; }
}
