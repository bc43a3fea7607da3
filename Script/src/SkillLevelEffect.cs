using System ;
using System.Collections.Generic ;
using Dalsanex.Net.Constants ;

//
//	What a skill does at one level
//
public class SkillLevelEffect
{
	public int		Level ;
	public string	Name ;
	public string	Desc ;
	public string	Icon ;
	public string	IconDesc ;
	public List<TargetEffect> Effects = new List<TargetEffect> () ;

	/// <summary>
	/// The effect marked IsMain, else the first one; null when there are none.
	/// </summary>
	public TargetEffect GetMainEffect ()
	{
		TargetEffect main = Effects.Find ( ( TargetEffect e ) => { return e.IsMain ; } ) ;
		if ( main == null && Effects.Count > 0 )
			main = Effects[0] ;
		return main ;
	}

	/// <summary>
	/// Null when the index is out of range.
	/// </summary>
	public TargetEffect GetEffect ( int index )
	{
		if ( index < 0 || index >= Effects.Count )
			return null ;
		return Effects[index] ;
	}

	public string MainScope { get { TargetEffect e = GetMainEffect () ; return e == null ? null : e.ScopeId ; } }
	public bool IsAllyTarget { get { TargetEffect e = GetMainEffect () ; return e != null && e.IsAllyTarget ; } }
	public bool IsSelfSkill { get { TargetEffect e = GetMainEffect () ; return e != null && e.eTarget == TargetTypes.Self ; } }
}
