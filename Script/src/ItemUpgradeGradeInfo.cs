using System ;
using System.Collections.Generic ;

//
//	Materials for upgrading an item of one grade to a level
//
public class ItemUpgradeGradeInfo
{
	public int		Grade ;
	public List<MaterialValue> Materials = new List<MaterialValue> () ;

	/// <summary>
	/// The level's row; set when the table is prepared.
	/// </summary>
	public ItemUpgradeInfo parent ;
}
