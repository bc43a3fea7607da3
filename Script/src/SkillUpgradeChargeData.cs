using System ;
using System.Collections.Generic ;

//
//	Cost of raising a skill to a level
//
public class SkillUpgradeChargeInfo : GameInfo
{
	public int		Level ;
	public int		Gold ;
	public List<MaterialValue> Materials = new List<MaterialValue> () ;
}

public class SkillUpgradeChargeData : GameData_EX<SkillUpgradeChargeData, SkillUpgradeChargeInfo>
{
	/// <summary>
	/// The cost of reaching the level; null past the last level.
	/// </summary>
	public static new SkillUpgradeChargeInfo GetData ( int level )
	{
		return InfoList.Find ( ( SkillUpgradeChargeInfo t ) => { return t.Level == level ; } ) ;
	}
}
