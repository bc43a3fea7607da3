using System ;
using System.Collections.Generic ;

//
//	Account (rank) level table: a level spans total exp MinExp (inclusive) to Exp (exclusive)
//
public class AccountLevelExpInfo : GameInfo
{
	public int		Level ;
	public int		MinExp ;
	public int		Exp ;
	public int		DailyHelpCount ;
}

public class AccountLevelExpData : GameData_EX<AccountLevelExpData, AccountLevelExpInfo>
{
	/// <summary>
	/// The row of the level; null when the table has none.
	/// </summary>
	public static new AccountLevelExpInfo GetData ( int level )
	{
		return InfoList.Find ( ( AccountLevelExpInfo t ) => { return t.Level == level ; } ) ;
	}

	/// <summary>
	/// The level whose span holds the exp; exp past the table gives the last level.
	/// </summary>
	public static int GetLvFromExp ( int exp )
	{
		int level = 1 ;
		for ( int i = 0 ; i < InfoList.Count ; i++ )
		{
			if ( exp >= InfoList[i].MinExp && exp < InfoList[i].Exp )
				return InfoList[i].Level ;
			level = Math.Max ( level, InfoList[i].Level ) ;
		}
		return level ;
	}

	public static int GetMaxLv ()
	{
		int max = 0 ;
		for ( int i = 0 ; i < InfoList.Count ; i++ )
			max = Math.Max ( max, InfoList[i].Level ) ;
		return max ;
	}
}
