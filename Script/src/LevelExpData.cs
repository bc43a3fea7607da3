using System ;
using System.Collections.Generic ;

//
//	Ally/hero level table: a level spans total exp MinExp (inclusive) to Exp (exclusive)
//
public class LevelExpInfo : GameInfo
{
	public int		Level ;
	public int		MinExp ;
	public int		Exp ;
}

public class LevelExpData : GameData_EX<LevelExpData, LevelExpInfo>
{
	/// <summary>
	/// The row of the level; null when the table has none.
	/// </summary>
	public static new LevelExpInfo GetData ( int level )
	{
		return InfoList.Find ( ( LevelExpInfo t ) => { return t.Level == level ; } ) ;
	}

	/// <summary>
	/// The row whose span holds the exp; exp past the table gives the last row.
	/// </summary>
	public static LevelExpInfo GetLvFromExpInfo ( int exp )
	{
		LevelExpInfo last = null ;
		for ( int i = 0 ; i < InfoList.Count ; i++ )
		{
			if ( exp >= InfoList[i].MinExp && exp < InfoList[i].Exp )
				return InfoList[i] ;
			if ( last == null || InfoList[i].Level > last.Level )
				last = InfoList[i] ;
		}
		return last ;
	}

	public static int GetLvFromExp ( int exp )
	{
		LevelExpInfo info = GetLvFromExpInfo ( exp ) ;
		return info == null ? 1 : info.Level ;
	}

	public static int GetMaxLv ()
	{
		int max = 0 ;
		for ( int i = 0 ; i < InfoList.Count ; i++ )
			max = Math.Max ( max, InfoList[i].Level ) ;
		return max ;
	}

	public static bool isMaxLv ( int level )
	{
		return level >= GetMaxLv () ;
	}

	/// <summary>
	/// True when the exp reaches the end of the highest level the actor may reach: the account
	/// level caps an ally's level, and the table's last level caps both.
	/// </summary>
	public static bool isFullEXP ( CActor actor, int exp )
	{
		LevelExpInfo cap = GetData ( Math.Min ( PlayerHeros.Level, GetMaxLv () ) ) ;
		return cap != null && exp >= cap.Exp ;
	}
}
