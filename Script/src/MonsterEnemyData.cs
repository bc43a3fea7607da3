/*
 * Enemy monster records. MonsterEnemyInfo holds a monster's name, icon, element, scope and its
 * skills, split into basic, active, frame, term and passive lists. MonsterEnemyData serves the
 * records through GameData_EX.
 */
using System ;
using System.Collections.Generic ;

public class MonsterEnemyInfo : GameInfo
{
	public string	Name ;
	public string	Desc ;
	public string	Icon ;
	public string	ElementId ;
	public string	ScopeId ;
	public string	BasicSkillId ;
	public List<EnemyActiveSkillInfo> ActiveSkills = new List<EnemyActiveSkillInfo> () ;
	public List<EnemyFrameSkillInfo> FrameSkills = new List<EnemyFrameSkillInfo> () ;
	public List<EnemyTermSkillInfo> TermsSkills = new List<EnemyTermSkillInfo> () ;
	public List<EnemySkillInfo> PassiveSkills = new List<EnemySkillInfo> () ;
}

public class MonsterEnemyData : GameData_EX<MonsterEnemyData, MonsterEnemyInfo>
{
}
