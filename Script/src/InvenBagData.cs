using System ;
using System.Collections.Generic ;

//
//	Treasure bags for the open field: slots, rune cost, and extension by slots for a price
//
public class InvenBagInfo : GameInfo
{
	public string	Name ;
	public string	Icon ;
	public string	Desc ;
	public int		SlotCount ;
	public int		RuneValue ;
	public int		ExtendSlot ;
	public int		ExtendPrice ;

	/// <summary>
	/// A copy the caller may change (extended slots) without touching the table.
	/// </summary>
	public InvenBagInfo Clone ()
	{
		return (InvenBagInfo)MemberwiseClone () ;
	}
}

public class InvenBagData : GameData_EX<InvenBagData, InvenBagInfo>
{
}
