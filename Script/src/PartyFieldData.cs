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
		public int		Step ;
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
	/// The step of the difficulty (its Step, 1 for the first); null when there is none.
	/// </summary>
	public FieldStep GetStep ( int difficulty )
	{
		return Steps.Find ( ( FieldStep s ) => { return s.Step == difficulty ; } ) ;
	}
}

public class PartyFieldData : GameData_EX<PartyFieldData, PartyFieldInfo>
{
}
