using System ;
using System.Collections.Generic ;
using Dalsanex.Net.Constants ;

public class SkillInfo : BaseSkillInfo
{
	public int		NeedGauge ;
	public int		DefaultLv ;

	/// <summary>
	/// The level a skill starts at; at least 1.
	/// </summary>
	public int GetDefaultLv ( CActor actor )
	{
		return Math.Max ( 1, DefaultLv ) ;
	}
}

public class SkillData : GameData_EX<SkillData, SkillInfo>
{
	/// <summary>
	/// The element the given one beats (Water over Fire over Tree over Water); None for others.
	/// </summary>
	public static ElementIds GetWeekAttr ( ElementIds attr )
	{
		switch ( attr )
		{
		case ElementIds.Water:	return ElementIds.Fire ;
		case ElementIds.Fire:	return ElementIds.Tree ;
		case ElementIds.Tree:	return ElementIds.Water ;
		}
		return ElementIds.None ;
	}

	/// <summary>
	/// The element that beats the given one; None for others.
	/// </summary>
	public static ElementIds GetStrongAttr ( ElementIds attr )
	{
		switch ( attr )
		{
		case ElementIds.Water:	return ElementIds.Tree ;
		case ElementIds.Fire:	return ElementIds.Water ;
		case ElementIds.Tree:	return ElementIds.Fire ;
		}
		return ElementIds.None ;
	}

	public static ElementIds GetWeekAttr ( string attr ) { return GetWeekAttr ( attr.ParseEnum<ElementIds> () ) ; }
	public static ElementIds GetStrongAttr ( string attr ) { return GetStrongAttr ( attr.ParseEnum<ElementIds> () ) ; }
}
