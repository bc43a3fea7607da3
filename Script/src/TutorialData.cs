using System ;
using System.Collections.Generic ;
using UnityEngine ;
using fastJSON ;

public class TutorialInfo : GameInfo
{
	public List<TutorialAction> Actions = new List<TutorialAction> () ;
}

//
//	Tutorials ship with the client (tutorial_lists), not with the downloaded tables
//
public class TutorialData : GameData_EX<TutorialData, TutorialInfo>
{
	/// <summary>
	/// inAsset reads the table from the asset bundles, else from Resources (GameData/
	/// tutorial_lists). A missing or empty file leaves the table as it was.
	/// </summary>
	public static void CreateFromFile ( bool inAsset )
	{
		string strJson = null ;
		if ( inAsset )
		{
			TextAsset asset = ResourceDB.GetResource<UnityEngine.Object> ( "tutorial_lists", "character_npc" ) as TextAsset ;
			if ( asset != null )
				strJson = asset.text ;
		}
		else
		{
			TextAsset textAsset = Resources.Load ( "GameData/tutorial_lists" ) as TextAsset ;
			if ( textAsset != null )
				strJson = textAsset.text ;
		}

		if ( string.IsNullOrEmpty ( strJson ) )
			return ;

		Create ( "tutorial_lists", JSON.Parse ( strJson ) ) ;
	}

	/// <summary>
	/// The tutorial with the lowest PK above the given one; null when none is.
	/// </summary>
	public static TutorialInfo GetNext ( int pk )
	{
		TutorialInfo next = null ;
		if ( InfoList == null )
			return null ;
		for ( int i = 0 ; i < InfoList.Count ; i++ )
		{
			if ( InfoList[i].PK > pk && ( next == null || InfoList[i].PK < next.PK ) )
				next = InfoList[i] ;
		}
		return next ;
	}
}
