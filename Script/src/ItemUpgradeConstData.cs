using System ;
using System.Collections.Generic ;

//
//	Ratios applied to item prices and upgrade costs, by kind (Type: ItemQualitys, Grade) and key
//
public class ItemUpgradeConstInfo : GameInfo
{
	public string	Type ;
	public string	Key ;
	public float	Value ;
}

public class ItemUpgradeConstData : GameData_EX<ItemUpgradeConstData, ItemUpgradeConstInfo>
{
	/// <summary>
	/// The ratio for the key of the kind; 1 when the table has none.
	/// </summary>
	public static float GetValue ( string type, string key )
	{
		if ( InfoList == null )
			return 1f ;
		ItemUpgradeConstInfo info = InfoList.Find ( ( ItemUpgradeConstInfo t ) => { return t.Type == type && t.Key == key ; } ) ;
		return info == null ? 1f : info.Value ;
	}
}
