using System ;
using System.Collections.Generic ;
using Dalsanex.Net.Constants ;

//
//	Common part of the skill rows (ally/monster skills and team skills)
//
public class BaseSkillInfo : GameInfo
{
	public string	Type ;
	public string	ActivationType ;
	public string	ElementId ;
	public bool		IsBasicAttack ;
	public List<SkillLevelEffect> LevelEffects = new List<SkillLevelEffect> () ;

	public SkillTypes eType { get { return Type.ParseEnum<SkillTypes> () ; } }
	public ActivationTypes eActivationType { get { return ActivationType.ParseEnum<ActivationTypes> () ; } }
	public ElementIds eElementId { get { return ElementId.ParseEnum<ElementIds> () ; } }

	/// <summary>
	/// Levels start at 1; a level past the last gives the last, below 1 the first. Null when the
	/// skill has no levels.
	/// </summary>
	public SkillLevelEffect GetLevelEffect ( int level )
	{
		if ( LevelEffects.Count == 0 )
			return null ;
		int index = Math.Max ( 0, Math.Min ( level, LevelEffects.Count ) - 1 ) ;
		return LevelEffects[index] ;
	}

	public bool isMaxLv ( int level )
	{
		return level >= LevelEffects.Count ;
	}
}
