using System ;
using System.Collections.Generic ;

//
//	A quest objective (Type MonsterKill, NewItem ...; Id the monster or item)
//
public class ObjectiveInfo
{
	public int		Index ;
	public string	Type ;
	public string	SubType ;
	public string	Id ;
	public int		Count ;
	public string	Desc ;
}
