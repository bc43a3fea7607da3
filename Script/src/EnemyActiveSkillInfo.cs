using System ;
using System.Collections.Generic ;

//
//	A monster's regular skill; only monsters of Grade or above use it
//
public class EnemyActiveSkillInfo : EnemySkillInfo
{
	public int		Grade ;
}
