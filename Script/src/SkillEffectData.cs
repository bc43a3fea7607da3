/*
 * Holds the table rows of state effects that skills apply; the e-prefixed properties turn their
 * string columns into enums.
 */
using System ;
using System.Collections.Generic ;
using Dalsanex.Net.Constants ;

//
//	State effects that skills put on their targets (buffs, debuffs, damage ...)
//
public class SkillEffectInfo : GameInfo
{
	public string	Name ;
	public string	ViewName ;
	public string	IconId ;
	public string	EffectType ;
	public string	SubType ;
	public string	EndCondition ;
	public bool		IsDamageSkill ;

	/// <summary>
	/// Parsed again on each read; a value naming no member gives the enum's default.
	/// </summary>
	public SkillEffectTypes eEffectType { get { return EffectType.ParseEnum<SkillEffectTypes> () ; } }
	public SkillEffectBuffTypes eSubType { get { return SubType.ParseEnum<SkillEffectBuffTypes> () ; } }
	public EndConditions eEndCondition { get { return EndCondition.ParseEnum<EndConditions> () ; } }
}

public class SkillEffectData : GameData_EX<SkillEffectData, SkillEffectInfo>
{
}
