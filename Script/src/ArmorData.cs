/*
 * Picks a random armor record by type and, when grade is positive, also by grade. A grade of zero
 * or below matches every grade of that type. It returns null when the table is empty or nothing
 * matches.
 */
using System ;
using System.Collections.Generic ;
using UnityEngine ;

public class ArmorInfo : EquipItemBase
{
}

public class ArmorData :  GameData_EX<ArmorData, ArmorInfo>
{
	public static ArmorInfo GetRandom ( string type, int grade )
	{
		if ( InfoList == null || InfoList.Count == 0 ) 
		{
			return null ;
		}
		
		if ( InfoList == null || InfoList.Count == 0 ) 
			return null ;
		
		List<ArmorInfo> equip = null ;
		if ( grade > 0 ) 
		{
			equip = InfoList.FindAll ( ( ArmorInfo t ) =>
			{
				return ( t.Type == type && t.Grade == grade ) ;
			});
		}
		else 
		{
			equip = InfoList.FindAll ( ( ArmorInfo t ) =>
			{
				return ( t.Type == type ) ;
			});
		}

		if ( equip.Count == 0 )
			return null ;

		return equip[UnityEngine.Random.Range(0, equip.Count)] ;
	}
	
	public static ArmorInfo GetRandom ( string[] types, int grade )
	{
		// types must be non-empty, and each entry is equally likely to be chosen.
		string type = types[UnityEngine.Random.Range(0, types.Length)] ;
		return GetRandom ( type, grade ) ;
	}
}
