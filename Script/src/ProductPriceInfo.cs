using System ;
using System.Collections.Generic ;

//
//	A price of a shop product in one currency (Gold, Crystal, FriendPoint, ElitePoint, Cash)
//
public class ProductPriceInfo
{
	public string	Type ;
	public int		Price ;
}
