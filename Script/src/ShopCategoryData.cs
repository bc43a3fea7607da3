using System ;
using System.Collections.Generic ;
using UnityEngine ;

//
//	Shop categories and the hours of the day their goods are renewed
//
public class ShopCategoryInfo : GameInfo
{
	public string	Name ;
	public List<int> RenewHours = new List<int> () ;
}

public class ShopCategoryData : GameData_EX<ShopCategoryData, ShopCategoryInfo>
{
	/// <summary>
	/// Whether the shop was opened since start, and when (kept in PlayerPrefs
	/// "shop_renewal_checkTime").
	/// </summary>
	public static bool isChecked ;
	public static DateTime checkTime ;

	/// <summary>
	/// True when some category was renewed after the shop was last opened. loadSaved first reads
	/// the time saved by an earlier run.
	/// </summary>
	public static bool CheckData ( bool loadSaved )
	{
		if ( loadSaved )
		{
			DateTime saved ;
			if ( DateTime.TryParse ( PlayerPrefs.GetString ( "shop_renewal_checkTime", string.Empty ), out saved ) )
			{
				checkTime = saved ;
				isChecked = true ;
			}
		}

		if ( InfoList == null )
			return false ;

		DateTime now = DateTime.Now ;
		for ( int i = 0 ; i < InfoList.Count ; i++ )
		{
			for ( int j = 0 ; j < InfoList[i].RenewHours.Count ; j++ )
			{
				// The last time this hour came round.
				DateTime renew = now.Date.AddHours ( InfoList[i].RenewHours[j] ) ;
				if ( renew > now )
					renew = renew.AddDays ( -1 ) ;
				if ( renew > checkTime )
					return true ;
			}
		}
		return false ;
	}
}
