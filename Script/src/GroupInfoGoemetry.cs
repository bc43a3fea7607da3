using System ;
using System.Collections.Generic ;

//
//	Where a map's monster group stands
//
public class GroupInfoGoemetry
{
	public int		Id ;
	public float	X ;
	public float	Y ;
	public float	Z ;
}
