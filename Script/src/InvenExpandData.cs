using System ;
using System.Collections.Generic ;

//
//	Inventory expansion steps per inventory type (weapon, armor, material, follow)
//
public class InvenExpandInfo : GameInfo
{
	public string	Type ;
	public List<ExpandInfo> Steps = new List<ExpandInfo> () ;
}

public class InvenExpandData : GameData_EX<InvenExpandData, InvenExpandInfo>
{
	/// <summary>
	/// The step after the account's last expansion of the type; null when none is left.
	/// </summary>
	public static ExpandInfo GetNext ( string type )
	{
		InvenExpandInfo info = InfoList.Find ( ( InvenExpandInfo t ) => { return string.Equals ( t.Type, type, StringComparison.OrdinalIgnoreCase ) ; } ) ;
		if ( info == null )
			return null ;

		int step = 0 ;
		AccountInfo account = PlayerHeros.Account ;
		if ( account != null )
		{
			switch ( type.ToLower () )
			{
			case "weapon":		step = account.inven_weapon.expand_step ; break ;
			case "armor":		step = account.inven_armor.expand_step ; break ;
			case "material":	step = account.inven_material.expand_step ; break ;
			}
		}
		return info.Steps.Find ( ( ExpandInfo e ) => { return e.Step == step + 1 ; } ) ;
	}
}
