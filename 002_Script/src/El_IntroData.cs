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
