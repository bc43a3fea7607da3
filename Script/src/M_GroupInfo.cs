using System ;
using System.Collections.Generic ;

//
//	A monster group (spawn spot) of a map: its field monsters, each with the monsters it fights with
//
public class M_GroupInfo
{
	public class Monster
	{
		public string	Id ;
		public List<M_BattleMonsterInfo> BattleMonsters = new List<M_BattleMonsterInfo> () ;
	}

	public int		Id ;
	public int		Grade ;
	public int		MonsterMaxLv ;
	public List<Monster> Monsters = new List<Monster> () ;
	public List<RewardInfo> FieldItemRewards = new List<RewardInfo> () ;
}
