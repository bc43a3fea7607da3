using System ;
using System.Collections.Generic ;

//
//	The chance (per cent) of an item quality
//
public class QualityProbabilityInfo
{
	public string	Quality ;
	public int		Probability ;
}
