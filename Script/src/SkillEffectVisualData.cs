/*
 * Table rows that each name one effect, loaded through GameData_EX.
 */
using System ;
using System.Collections.Generic ;

public class SkillEffectVisualInfo : GameInfo
{
	public string	Effect ;
}

public class SkillEffectVisualData : GameData_EX<SkillEffectVisualData, SkillEffectVisualInfo>
{
}
