using System ;
using System.Collections.Generic ;

//
//	A monster's skill in its fixed turn rotation
//
public class EnemyFrameSkillInfo : EnemySkillInfo
{
}
