using System ;
using System.Collections.Generic ;

//
//	A skill slot of a hero or ally
//
public class HeroSkillInfo
{
	public int		Index ;
	public string	SkillId ;
}
