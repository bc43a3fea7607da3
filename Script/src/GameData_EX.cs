using System ;
using System.Collections.Generic ;

//
//	Game data table with its rows also kept by Id
//
public class GameData_EX<TData, TInfo> : GameData<TData, TInfo> where TData : GameData_EX<TData, TInfo>, new () where TInfo : GameInfo, new ()
{
	public static Dictionary<string, TInfo> InfoContents = new Dictionary<string, TInfo> () ;

	protected override void MakeContents ()
	{
		InfoContents = new Dictionary<string, TInfo> () ;
		for ( int i = 0 ; i < InfoList.Count ; i++ )
		{
			InfoContents[InfoList[i].Id] = InfoList[i] ;
		}
	}

	/// <summary>
	/// Null when the id is null or unknown.
	/// </summary>
	public static TInfo GetData ( string id )
	{
		TInfo info ;
		if ( id == null || InfoContents.TryGetValue ( id, out info ) == false )
			return null ;
		return info ;
	}

	/// <summary>
	/// Looks a row up by its PK; null when none has it.
	/// </summary>
	public static TInfo GetData ( int pk )
	{
		if ( InfoList == null )
			return null ;
		return InfoList.Find ( ( TInfo info ) => { return info.PK == pk ; } ) ;
	}
}
