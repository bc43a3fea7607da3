using System ;
using System.Collections.Generic ;

//
//	The team a quest asks for: only AllowAllyId may join (all when empty), IncludeAllyId must;
//	Ment are the lines telling the player so
//
public class RequireTeamInfo
{
	public List<string> Ment ;
	public List<string> AllowAllyId ;
	public List<string> IncludeAllyId ;

	/// <summary>
	/// The hero always may join; allies only when allowed. No requirement allows everyone.
	/// </summary>
	public static bool isPlayableActor ( RequireTeamInfo info, CAlly actor )
	{
		if ( info == null || actor == null || actor is CHero )
			return true ;
		if ( info.AllowAllyId == null || info.AllowAllyId.Count == 0 )
			return true ;
		return info.AllowAllyId.Contains ( actor.Status.ID ) ;
	}

	public bool isPlayableActor ( CAlly actor )
	{
		return isPlayableActor ( this, actor ) ;
	}

	/// <summary>
	/// True when every member may join and every included ally is in the party.
	/// </summary>
	public static bool isPlayableGroup ( RequireTeamInfo info, PartyGroup party )
	{
		if ( info == null )
			return true ;

		List<string> ids = new List<string> () ;
		for ( int i = 0 ; i < party.Members.Length ; i++ )
		{
			CAlly member = party.Members[i] ;
			if ( member == null )
				continue ;
			if ( isPlayableActor ( info, member ) == false )
				return false ;
			ids.Add ( member.Status.ID ) ;
		}

		if ( info.IncludeAllyId != null )
		{
			for ( int i = 0 ; i < info.IncludeAllyId.Count ; i++ )
			{
				if ( ids.Contains ( info.IncludeAllyId[i] ) == false )
					return false ;
			}
		}
		return true ;
	}
}
