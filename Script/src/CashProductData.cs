/*
 * Defines cash shop products with per-platform prices and a table that prepares and searches them.
 * CashProductData.PrepareData calls each product's PrepareData, which turns literal \n escapes in
 * Name, Desc and Desc2 into line breaks. GetDataFromSku and GetCategory scan the table in list
 * order.
 */
using System;
using System.Collections.Generic;

public class CashProductPriceInfo
{
	public string	Type ;
	public float	IOSPrice ;
	public float	ANDPrice ;
	
	public ProductInfo Parent ;
	
	/// <summary>
	/// Price reports IOSPrice whatever ANDPrice holds.
	/// </summary>
	public float Price { get { return IOSPrice ; } }
	public static string CurrencySymbol { get { return "\xFF04" ; } }
	/// <summary>
	/// N2 formats with two decimals and group separators for the current culture, so 1234.5 gives
	/// 1,234.50 in an English culture.
	/// </summary>
	public static string GetPriceStr ( float price ) { return CurrencySymbol + " " + price.ToString("N2") ; }
}

public class CashProductInfo : GameInfo
{
	public int 		OrderId ;
	public string 	Name ;
	public string	CategoryId ;
	public int 		RecommendProbability ;
	public string 	AStoreCode ;
	public string 	GStoreCode ;
	public string 	StoreCode { get { return GStoreCode ; } }
	public string 	Desc ;
	public string 	Desc2 ;
	public string 	Type ;
	public string 	LimitedSale ;
	public int 		LimitedValue ;
	public int 		LimitedValue2 ;
	public int 		Quantity ;
	public string 	Status ;
	public string 	PRDate ;
	public string 	StartDate ;
	public string 	EndDate ;
	public bool		IsDisplay ;
	public int 		DisplayProbability ;
	public string 	RegDate ;
	public string 	Icon ;
	
	public int				LevelMin ;
	public int				LevelMax ;
	
	public List<QualityProbabilityInfo>	QualityProbabilitys = new List<QualityProbabilityInfo>() ;
	
	public List<ProductItemInfo> Items = new List<ProductItemInfo> () ;
	
	public List<CashProductPriceInfo> Prices = new List<CashProductPriceInfo> () ;
	
	public void PrepareData ()
	{
		// The text is converted only when the product has at least one price entry.
		for ( int i = 0 ; i < Prices.Count ; i++ )
		{
			Desc	= Desc.Replace ( "\\n", "\n" ) ;
			Desc2	= Desc2.Replace ( "\\n", "\n" ) ;
			Name	= Name.Replace ( "\\n", "\n" ) ;
		}
	}
}

public class CashProductData : GameData_EX<CashProductData,CashProductInfo> 
{
	protected override void PrepareData ()
	{
		for ( int i = 0 ; i < InfoList.Count ; i++ )
		{
			InfoList[i].PrepareData () ;	
		}
	}
	
	public static CashProductInfo GetDataFromSku ( string StoreCode )
	{
		for ( int i = 0 ; i < InfoList.Count ; i++ )
		{
			// Either store code matches; the first product in list order wins, and null means no
			// match.
			if ( InfoList[i].AStoreCode == StoreCode || InfoList[i].GStoreCode == StoreCode )
				return InfoList[i] ;
		}
		
		return null ;
	}
	
	public static List<CashProductInfo> GetCategory ( string CategoryId )
	{
		// This is always a new list, which is empty when no product has that category.
		List<CashProductInfo> ret = new List<CashProductInfo> () ;
		
		for ( int i = 0 ; i < InfoList.Count ; i++ )
		{
			if ( InfoList[i].CategoryId == CategoryId ) 
				ret.Add ( InfoList[i] ) ;
		}
		return ret ;
	}
}
