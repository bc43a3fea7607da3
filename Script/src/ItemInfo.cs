using System ;
using System.Collections.Generic ;

//
//	An amount of an item (entry items, pending drops ...)
//
public class ItemInfo
{
	public string	Type ;
	public string	Id ;
	public int		Amount ;
}
