using System ;
using System.Collections.Generic ;

//
//	A reward: Type Item (SubType Material, Weapon, Armor, Accessory), Gold, Crystal, AccountExp ...
//
public class RewardInfo
{
	public string	Type ;
	public string	SubType ;
	public string	Id ;
	public int		Count ;
	public string	Quality ;
}
