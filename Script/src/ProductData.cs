using System ;
using System.Collections.Generic ;
using Dalsanex.Net.Constants ;

//
//	Shop products bought with game currencies
//
public class ProductInfo : GameInfo
{
	public string	Name ;
	public string	Desc ;
	public string	Icon ;
	public string	CategoryId ;
	public int		Order ;
	public string	LimitedSale ;
	public List<ProductItemInfo> Items = new List<ProductItemInfo> () ;
	public List<ProductPriceInfo> Prices = new List<ProductPriceInfo> () ;

	/// <summary>
	/// The price in the currency (case ignored); null when the product has none.
	/// </summary>
	public ProductPriceInfo GetPriceInfo ( string payType )
	{
		return Prices.Find ( ( ProductPriceInfo p ) => { return string.Equals ( p.Type, payType, StringComparison.OrdinalIgnoreCase ) ; } ) ;
	}

	/// <summary>
	/// The price in the currency, times the quality's ratio (ItemUpgradeConst "ItemQualitys")
	/// for items of a quality; 0 when the product has no such price.
	/// </summary>
	public static int GetPrice ( ProductInfo info, string payType, ItemQualitys quality )
	{
		ProductPriceInfo pp = info.GetPriceInfo ( payType ) ;
		if ( pp == null )
			return 0 ;
		if ( quality == ItemQualitys.None )
			return pp.Price ;
		return (int)( pp.Price * ItemUpgradeConstData.GetValue ( "ItemQualitys", quality.ToString () ) ) ;
	}
}

public class ProductData : GameData_EX<ProductData, ProductInfo>
{
}
