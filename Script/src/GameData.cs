using System ;
using System.Collections.Generic ;
using UnityEngine ;
using fastJSON ;

//
//	Static game data table: one row list per table, read from the table's JSON rows
//
public class GameData<TData, TInfo> where TData : GameData<TData, TInfo>, new () where TInfo : GameInfo, new ()
{
	protected static TData ms_Instance ;
	protected static List<TInfo> m_InfoList ;

	/// <summary>
	/// Null until the table is created.
	/// </summary>
	public static List<TInfo> InfoList { get { return m_InfoList ; } }

	/// <summary>
	/// Builds the table from its JSON rows (an array of objects whose keys are the row's field
	/// names), replacing any earlier rows.
	/// </summary>
	public static void Create ( string key, JsonData json )
	{
		m_InfoList = new List<TInfo> () ;
		if ( json != null )
		{
			for ( int i = 0 ; i < json.Count ; i++ )
			{
				JsonData row = json[i] as JsonData ;
				if ( row == null )
					continue ;

				TInfo info = new TInfo () ;
				row.FillObject ( info ) ;
				ItemBase item = info as ItemBase ;
				if ( item != null )
					item.JsonIndex = m_InfoList.Count ;
				m_InfoList.Add ( info ) ;
			}
		}

		ms_Instance = new TData () ;
		ms_Instance.MakeContents () ;
		ms_Instance.PrepareData () ;
	}

	/// <summary>
	/// Builds the table from the rows file shipped in Resources (GameData/key).
	/// </summary>
	public static void CreateFromLocal ( string key )
	{
		TextAsset asset = Resources.Load ( "GameData/" + key ) as TextAsset ;
		if ( asset == null )
			return ;

		Create ( key, JSON.Parse ( asset.text ) ) ;
	}

	protected virtual void MakeContents ()
	{
	}

	protected virtual void PrepareData ()
	{
	}
}
