using System ;
using System.Collections.Generic ;

//
//	Hero (the player's leader character), one row per job
//
public class HeroInfo : GameInfo
{
	public string	Name ;
	public string	JobId ;
	public string	Icon ;
	public string	ActorNameMan ;
	public string	ActorNameWoman ;
	public string	BasicSkillId ;
	public string	BasicSkillAni ;
	public List<HeroBaseEquip> BaseEquipment = new List<HeroBaseEquip> () ;
	public List<HeroSkillInfo> SkillActives = new List<HeroSkillInfo> () ;
	public List<HeroSkillInfo> SkillPassives = new List<HeroSkillInfo> () ;
	public List<string> SceneAni = new List<string> () ;
	public List<VoiceInfo> Voice = new List<VoiceInfo> () ;

	/// <summary>
	/// The clip of the kind at the index (the first when out of range); null when there is none.
	/// </summary>
	public string GetVoice ( string type, int index )
	{
		VoiceInfo voice = Voice.Find ( ( VoiceInfo v ) => { return v.Type == type ; } ) ;
		if ( voice == null || voice.Data.Count == 0 )
			return null ;
		if ( index < 0 || index >= voice.Data.Count )
			index = 0 ;
		return voice.Data[index] ;
	}

	/// <summary>
	/// A random clip of the kind; null when there is none.
	/// </summary>
	public string GetRandomVoice ( string type )
	{
		VoiceInfo voice = Voice.Find ( ( VoiceInfo v ) => { return v.Type == type ; } ) ;
		if ( voice == null || voice.Data.Count == 0 )
			return null ;
		return voice.Data[UnityEngine.Random.Range ( 0, voice.Data.Count )] ;
	}

	/// <summary>
	/// The default item for a slot: "Weapon", or an armour slot named as the armour's Type
	/// (Body, Pants ...). Null when the hero has none there.
	/// </summary>
	public EquipItemBase GetBaseModel ( string slot )
	{
		for ( int i = 0 ; i < BaseEquipment.Count ; i++ )
		{
			EquipItemBase item = BaseEquipment[i].ItemInfo as EquipItemBase ;
			if ( item == null )
				continue ;

			if ( slot == "Weapon" ? BaseEquipment[i].Type == "Weapon" : ( BaseEquipment[i].Type != "Weapon" && item.Type == slot ) )
				return item ;
		}
		return null ;
	}
}

public class HeroData : GameData_EX<HeroData, HeroInfo>
{
	/// <summary>
	/// Null when no hero has the job.
	/// </summary>
	public static HeroInfo GetDataByJob ( string jobId )
	{
		return InfoList.Find ( ( HeroInfo h ) => { return h.JobId == jobId ; } ) ;
	}

	/// <summary>
	/// Links the heroes' and allies' default equipment to the item rows; run once every table
	/// is loaded.
	/// </summary>
	public static void AllLoadAfterPrepareData ()
	{
		if ( InfoList != null )
		{
			for ( int i = 0 ; i < InfoList.Count ; i++ )
				InfoList[i].BaseEquipment.ForEach ( ( HeroBaseEquip e ) => { e.PrepareData () ; } ) ;
		}

		if ( AllyCharacterData.InfoList != null )
		{
			for ( int i = 0 ; i < AllyCharacterData.InfoList.Count ; i++ )
				AllyCharacterData.InfoList[i].BaseEquipment.ForEach ( ( HeroBaseEquip e ) => { e.PrepareData () ; } ) ;
		}
	}
}
