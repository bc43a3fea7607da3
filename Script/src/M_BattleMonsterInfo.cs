using System ;
using System.Collections.Generic ;

//
//	A monster of a map group's battle
//
public class M_BattleMonsterInfo
{
	public string	Id ;
	public string	Type ;
	public int		Level ;
	public int		Grade ;
}
