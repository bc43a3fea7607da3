using System ;
using System.Collections.Generic ;

//
//	A skill a monster uses, at a level
//
public class EnemySkillInfo
{
	public string	SkillId ;
	public int		SkillLevel ;
}
