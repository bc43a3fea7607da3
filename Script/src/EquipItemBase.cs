using System ;
using System.Collections.Generic ;

//
//	Common part of the equipment rows (weapon, armour, accessory)
//
public class EquipItemBase : ItemBase
{
	public string	Desc ;
	public string	Model ;
	public bool		IsUsable ;
	public int		sortIndex ;
}
