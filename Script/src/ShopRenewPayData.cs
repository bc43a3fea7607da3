using System ;
using System.Collections.Generic ;

//
//	Crystal cost of renewing a shop's goods by hand, rising with each renewal (Step)
//
public class ShopRenewPayInfo : GameInfo
{
	public int		Step ;
	public int		Cost ;
}

public class ShopRenewPayData : GameData_EX<ShopRenewPayData, ShopRenewPayInfo>
{
	/// <summary>
	/// The row of the step; past the last step, the last row.
	/// </summary>
	public static ShopRenewPayInfo Get ( int step )
	{
		ShopRenewPayInfo last = null ;
		for ( int i = 0 ; i < InfoList.Count ; i++ )
		{
			if ( InfoList[i].Step == step )
				return InfoList[i] ;
			if ( last == null || InfoList[i].Step > last.Step )
				last = InfoList[i] ;
		}
		return last ;
	}
}
