using System ;
using System.Collections.Generic ;

//
//	A monster's skill cast on a condition (Type: MonsterSkillCastTypes name; ValueInt1: its turn
//	or HP percent)
//
public class EnemyTermSkillInfo : EnemySkillInfo
{
	public string	Type ;
	public int		ValueInt1 ;
}
