using System ;
using System.Collections.Generic ;

//
//	A suggestion the guide character makes (Type: Field, Town, Result)
//
public class GuideInfo : GameInfo
{
	public string	Title ;
	public string	Type ;
	public string	Desc ;
	public string	Sound ;
	public int		Priority ;
	public int		ActionTime ;
	public int		CancelTime ;
	public int		RankMin ;
	public int		RankMax ;

	/// <summary>
	/// Seconds left before the guide may show again; -1 when it may now.
	/// </summary>
	public int		TimeCounter = -1 ;
}
