using System ;
using System.Collections.Generic ;

//
//	Materials: runes, soulstones, exp potions, quest items ...
//
public class MaterialInfo : ItemBase
{
	public string	SubType ;
	public string	SubTypeTwo ;
	public string	Desc ;
	public string	GetDesc ;
	public string	Quality ;
	public int		GrowExp ;
	public bool		IsStackable ;
	public int		MaxStackCount ;

	/// <summary>
	/// How many fit in one stack: MaxStackCount for stackable materials, else 1.
	/// </summary>
	public int StackCount ()
	{
		return IsStackable ? MaxStackCount : 1 ;
	}
}

public class MaterialData : GameData_EX<MaterialData, MaterialInfo>
{
}
