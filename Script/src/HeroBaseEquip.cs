using System ;
using System.Collections.Generic ;

//
//	An item a hero or ally wears by default
//
public class HeroBaseEquip
{
	public string	Type ;
	public string	ItemId ;

	/// <summary>
	/// The item's row; set by PrepareData once the item tables are loaded.
	/// </summary>
	public ItemBase	ItemInfo ;

	public void PrepareData ()
	{
		ItemInfo = ItemBase.GetStaticInfo ( Type, ItemId ) ;
	}
}
