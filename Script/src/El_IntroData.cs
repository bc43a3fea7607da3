public class ELScript
{
	public string	Desc ;
	public string	Voice ;
}

/// <summary>
/// SetTimeMin and SetTimeMax bound the intro timing; Scripts hold the lines and voices shown.
/// </summary>
public class El_IntroInfo : GameInfo
{
	public string 		Type ;
	public int 			SetTimeMin ;
	public int 			SetTimeMax ;
	public ELScript[]	Scripts ;
}

public class El_IntroData : GameData_EX<El_IntroData, El_IntroInfo>
{
	/// <summary>
	/// A random line of the intro of the type; null when there is none.
	/// </summary>
	public static ELScript GetCustomScript ( string type )
	{
		if ( InfoList == null )
			return null ;
		El_IntroInfo info = InfoList.Find ( ( El_IntroInfo t ) => { return t.Type == type ; } ) ;
		if ( info == null || info.Scripts == null || info.Scripts.Length == 0 )
			return null ;
		return info.Scripts[UnityEngine.Random.Range ( 0, info.Scripts.Length )] ;
	}
}
