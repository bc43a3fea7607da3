/*
 * Defines ally character records and a table that finishes them after loading.
 * AllyCharacterData.PrepareData turns each record's BodyColor and HairColor arrays into Unity
 * colors, then calls the record's own PrepareData, which prepares its base equipment and turns
 * literal \n escapes in Desc and StoryDesc into line breaks. GetRandomVoice keeps per-record
 * state, so repeated calls for one type walk through that type's clips.
 */
using System ;
using System.Collections.Generic ;
using UnityEngine ;
using Constants = Dalsanex.Net.Constants;

//
// Ally
//
public class AllyCharacterInfo :  GameInfo
{
	public string   Name ;
	public string   CharacterId ;
	public string   CollaboId ;
	public string   Desc ;
	public string   Model ;
	public string   Icon ;
	public string   Gender ;
	public int[]    BodyColor ;
	public int[]    HairColor ;
	public bool     IsUsable ;
	
	public string   ClassId ;
	public string   JobId ;
	public string   AttackType ;
	public string   ElementId ;
	public string   ActorName ;
	public string   DmgSound ;
	public string   DeadSound ;
	public int      Grade ;
	public List<string> Speech ;
	public List<string> Illust ;
	
	public string 	BasicSkillAni ;
	public string 	BasicSkillId ;
	
	public List<HeroBaseEquip> BaseEquipment ;
	
	public string   StoryDesc ;
	
	/// <summary>
	/// Each of these enum views parses its string field again on every read; nothing is cached.
	/// </summary>
	public Constants.ClassIds eClassId { get { return ClassId.ParseEnum<Constants.ClassIds> () ; } }
	public Constants.JobIds eJobId { get { return JobId.ParseEnum<Constants.JobIds> () ; } }
	public Constants.AttackTypes eAttackType { get { return AttackType.ParseEnum<Constants.AttackTypes> () ; } }
	public Constants.ElementIds eElementId { get { return ElementId.ParseEnum<Constants.ElementIds> () ; } }
	
	public string GetBaseEquipment ( Constants.ItemTypes type )
	{
		// Each entry's Type is parsed as ItemTypes for the comparison, and the first match in list
		// order is used.
		HeroBaseEquip equip = BaseEquipment.Find (
				( item ) => { return item.Type.ParseEnum<Constants.ItemTypes> () == type ; }
				) ;
		return equip.ItemId ;
	}
	
	public List<HeroSkillInfo> SkillActives = new List<HeroSkillInfo> () ;
	public List<HeroSkillInfo> SkillPassives = new List<HeroSkillInfo> () ;
	
	public List<VoiceInfo> Voice = new List<VoiceInfo> () ;
	public List<string> SceneAni = new List<string> () ;
	
	public Color Body_Color ;
	public Color Hair_Color ;

	public void PrepareData ()
	{
		for ( int nIndex = 0 ; nIndex < BaseEquipment.Count ; nIndex++ )
		{
			BaseEquipment[nIndex].PrepareData () ;
		}

		Desc		= Desc.Replace ( "\\n", "\n" ) ;
		StoryDesc	= StoryDesc.Replace ( "\\n", "\n" ) ;
	}

	/// <summary>
	/// curType and nCurV_indx are shared by every GetRandomVoice call on this record, and asking
	/// for a different type resets the position.
	/// </summary>
	private string curType = string.Empty ;
	private int nCurV_indx = -1 ;
	
	public VoiceInfo GetVoice ( string type )
	{
		VoiceInfo voice = Voice.Find ( (VoiceInfo im)=> { return im.Type == type ; } ) ;
		return voice ;
	}
	
	public string GetRandomVoice ( string type )
	{
		if ( curType != type ) 
		{
			curType = type ;
			nCurV_indx = -1 ;
		}

		VoiceInfo voice = GetVoice( type ) ;
		if ( voice == null || voice.Data.Count == 0 )
			return null ;
		
		// The first call for a type starts at Random.Range(0, Count - 1), whose upper bound is
		// exclusive, so with one clip it starts at 0. Later calls step forward and wrap: with 3
		// clips and a start of 1, the calls return 1, 2, 0, 1.
		if ( nCurV_indx == -1 )
		{
			nCurV_indx = UnityEngine.Random.Range ( 0, voice.Data.Count - 1 ) ;
		}
		else 
		{
			nCurV_indx ++ ;
			if ( nCurV_indx >= voice.Data.Count ) {
				
				nCurV_indx = 0 ;
			}
		}
		
		return voice.Data[nCurV_indx] ;
	}
	
	public string GetVoice ( string type, int index )
	{
		VoiceInfo voice = GetVoice(type) ; 
		if ( voice == null || voice.Data.Count == 0 )
			return null ;
		
		// An out-of-range index falls back to the first clip, so index 5 with 3 clips returns
		// Data[0].
		if ( index >= voice.Data.Count || index < 0 ) {
			
			return voice.Data[0] ;
		}
		
		return voice.Data[index] ;
	}
}

public class AllyCharacterData : GameData_EX<AllyCharacterData,AllyCharacterInfo> 
{
	protected override void PrepareData ()
	{
		for ( int i = 0 ; i < InfoList.Count ; i++ )
		{
			// Each array needs at least three entries. Each value is cast to byte with alpha fixed
			// at 255, and in an unchecked context 300 wraps to 44.
			InfoList[i].Body_Color = new Color32 ( (byte)InfoList[i].BodyColor[0], (byte)InfoList[i].BodyColor[1], (byte)InfoList[i].BodyColor[2], 0xff ) ;
			InfoList[i].Hair_Color = new Color32 ( (byte)InfoList[i].HairColor[0], (byte)InfoList[i].HairColor[1], (byte)InfoList[i].HairColor[2], 0xff ) ;
			InfoList[i].PrepareData () ;
		}
	}
}
