using System ;
using System.Collections.Generic ;

//
//	One step of an inventory expansion: slots added and its crystal cost
//
public class ExpandInfo
{
	public int		Step ;
	public int		Add ;
	public int		Cost ;
}
