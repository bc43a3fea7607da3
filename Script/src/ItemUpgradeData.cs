using System ;
using System.Collections.Generic ;

//
//	Item upgrade: the base gold for reaching a level, and the materials per item grade
//
public class ItemUpgradeInfo : GameInfo
{
	public int		Level ;
	public int		Gold ;
	public List<ItemUpgradeGradeInfo> Grades = new List<ItemUpgradeGradeInfo> () ;
}

public class ItemUpgradeData : GameData_EX<ItemUpgradeData, ItemUpgradeInfo>
{
	protected override void PrepareData ()
	{
		for ( int i = 0 ; i < InfoList.Count ; i++ )
		{
			for ( int j = 0 ; j < InfoList[i].Grades.Count ; j++ )
				InfoList[i].Grades[j].parent = InfoList[i] ;
		}
	}

	/// <summary>
	/// What reaching the level costs an item of the grade; null when the table has no such row.
	/// </summary>
	public static ItemUpgradeGradeInfo GetData ( int level, int grade )
	{
		ItemUpgradeInfo info = InfoList.Find ( ( ItemUpgradeInfo t ) => { return t.Level == level ; } ) ;
		if ( info == null )
			return null ;
		return info.Grades.Find ( ( ItemUpgradeGradeInfo g ) => { return g.Grade == grade ; } ) ;
	}

	/// <summary>
	/// The highest level an item can be upgraded to.
	/// </summary>
	public static int MaxLv ()
	{
		int max = 0 ;
		for ( int i = 0 ; i < InfoList.Count ; i++ )
			max = Math.Max ( max, InfoList[i].Level ) ;
		return max ;
	}
}
