using System ;
using System.Collections.Generic ;

//
//	An item a shop product gives (Type Item with SubType Weapon/Armor/Accessory/Material, Gold,
//	Crystal ...); SupplyDays marks one given daily over the product's days
//
public class ProductItemInfo
{
	public string	Type ;
	public string	SubType ;
	public string	Id ;
	public int		Amount ;
	public bool		SupplyDays ;
}
