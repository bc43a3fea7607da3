using System ;
using System.Collections.Generic ;
using Dalsanex.Net.Constants ;

//
//	Common part of every item row (equipment, material, costume)
//
public class ItemBase : GameInfo
{
	public string	Name ;
	public string	Type ;
	public string	JobId ;
	public string	Icon ;
	public int		Grade ;
	public int		SalePrice ;
	public bool		IsSaleable ;

	/// <summary>
	/// Position of the row in its table's JSON, set when the table is built.
	/// </summary>
	public int		JsonIndex ;

	/// <summary>
	/// Equipment sells for its base price times the ratio of its quality (ItemUpgradeConst
	/// "ItemQualitys"), truncated.
	/// </summary>
	public static int GetPrice ( ItemQualitys quality, int salePrice )
	{
		return (int)( salePrice * ItemUpgradeConstData.GetValue ( "ItemQualitys", quality.ToString () ) ) ;
	}

	/// <summary>
	/// The item type the row's table holds: Weapon, Armor, Accessory, Material or Costume; empty
	/// for others.
	/// </summary>
	public static string GetType ( ItemBase info )
	{
		if ( info is WeaponInfo )		return "Weapon" ;
		if ( info is ArmorInfo )		return "Armor" ;
		if ( info is AccessoryInfo )	return "Accessory" ;
		if ( info is MaterialInfo )		return "Material" ;
		if ( info is CostumeInfo )		return "Costume" ;
		return string.Empty ;
	}

	/// <summary>
	/// The row of the item table named by type (Weapon, Armor, Accessory, Material, Costume);
	/// null for other types or unknown ids.
	/// </summary>
	public static ItemBase GetStaticInfo ( string type, string id )
	{
		switch ( type )
		{
		case "Weapon":		return WeaponData.GetData ( id ) ;
		case "Armor":		return ArmorData.GetData ( id ) ;
		case "Accessory":	return AccessoryData.GetData ( id ) ;
		case "Material":	return MaterialData.GetData ( id ) ;
		case "Costume":		return CostumeData.GetData ( id ) ;
		}
		return null ;
	}
}
