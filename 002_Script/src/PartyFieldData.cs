using System ;
using System.Collections.Generic ;
using Dalsanex.Net.Constants ;

//
//	Party dungeons, one step (map, entry cost, drops) per difficulty
//
public class PartyFieldInfo : GameInfo
{
	public class FieldStep
	{
		public string	MapId ;
		public int		RecommendLevel ;
		public ItemInfo	EntryItem = new ItemInfo () ;
		public List<string> DropEquipItems = new List<string> () ;
		public int		DropEquipCount ;
		public string	DropEquipMaxQuality ;

		/// <summary>
		/// The equipment ids the step may drop, with how many drop and their best quality.
		/// </summary>
		public List<string> GetDropEquipItems ( out int count, out ItemQualitys maxQuality )
		{
			count = DropEquipCount ;
			maxQuality = string.IsNullOrEmpty ( DropEquipMaxQuality ) ? ItemQualitys.None : DropEquipMaxQuality.ParseEnum<ItemQualitys> () ;
			return DropEquipItems ;
		}
	}

	public string	Name ;
	public List<FieldStep> Steps = new List<FieldStep> () ;

	/// <summary>
	/// The step of the difficulty (1 for the first); null out of range.
	/// </summary>
	public FieldStep GetStep ( int difficulty )
	{
		if ( difficulty < 1 || difficulty > Steps.Count )
			return null ;
		return Steps[difficulty - 1] ;
	}
}

public class PartyFieldData : GameData_EX<PartyFieldData, PartyFieldInfo>
{
}
