using System ;
using System.Collections.Generic ;

//
//	Cost of raising a team skill to a level (rows as SkillUpgradeChargeData's)
//
public class TeamSkillUpgradeChargeData : GameData_EX<TeamSkillUpgradeChargeData, SkillUpgradeChargeInfo>
{
	/// <summary>
	/// The cost of reaching the level; null past the last level.
	/// </summary>
	public static new SkillUpgradeChargeInfo GetData ( int level )
	{
		return InfoList.Find ( ( SkillUpgradeChargeInfo t ) => { return t.Level == level ; } ) ;
	}
}
