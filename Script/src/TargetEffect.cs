using System ;
using System.Collections.Generic ;
using Dalsanex.Net.Constants ;

//
//	One effect of a skill level: what it applies, to whom, over which cells
//
public class TargetEffect
{
	public string	EffectId ;
	public string	ScopeId ;
	public string	Target ;
	public bool		IsMain ;
	public bool		IsAllyTarget ;
	public int		IntValue1 ;

	public TargetTypes eTarget { get { return Target.ParseEnum<TargetTypes> ( true ) ; } }
}
