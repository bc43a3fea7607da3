using System ;
using System.Collections.Generic ;

//
//	Target patterns on the 3x5 battle grid (cells 1..15, X = (cell-1)%3, Y = (cell-1)/3)
//
public class ScopePatternInfo : GameInfo
{
	/// <summary>
	/// A cell of the pattern, as an offset from the targeted cell.
	/// </summary>
	public class Scope
	{
		public int X ;
		public int Y ;
	}

	public bool		IsSingleTarget ;
	public string	Icon ;
	public string	IconFlip ;
	public List<Scope> Scopes = new List<Scope> () ;
}

public class ScopePatternData : GameData_EX<ScopePatternData, ScopePatternInfo>
{
	/// <summary>
	/// The cells the pattern covers around the target cell; offsets falling off the grid are
	/// dropped. Empty for an unknown pattern.
	/// </summary>
	public static List<int> GetTargetRange ( int targetIndex, string scopeId )
	{
		List<int> range = new List<int> () ;
		ScopePatternInfo info = GetData ( scopeId ) ;
		if ( info == null )
			return range ;

		int x = ( targetIndex - 1 ) % BattleCell.X ;
		int y = ( targetIndex - 1 ) / BattleCell.X ;
		for ( int i = 0 ; i < info.Scopes.Count ; i++ )
		{
			int sx = x + info.Scopes[i].X ;
			int sy = y + info.Scopes[i].Y ;
			if ( sx < 0 || sx >= BattleCell.X || sy < 0 || sy >= BattleCell.Y )
				continue ;

			int cell = sy * BattleCell.X + sx + 1 ;
			if ( range.Contains ( cell ) == false )
				range.Add ( cell ) ;
		}
		return range ;
	}

	/// <summary>
	/// Sprite of the pattern of the level's main effect; empty when there is none.
	/// </summary>
	public static string GetScopeIcon ( SkillLevelEffect effect )
	{
		ScopePatternInfo info = effect == null ? null : GetData ( effect.MainScope ) ;
		return info == null ? string.Empty : info.Icon ;
	}

	/// <summary>
	/// How the pattern's sprite is mirrored (IconFlip of the pattern; Nothing when unset).
	/// </summary>
	public static UIBasicSprite.Flip GetScopIconFilpState ( SkillLevelEffect effect )
	{
		ScopePatternInfo info = effect == null ? null : GetData ( effect.MainScope ) ;
		if ( info == null || string.IsNullOrEmpty ( info.IconFlip ) )
			return UIBasicSprite.Flip.Nothing ;
		return info.IconFlip.ParseEnum<UIBasicSprite.Flip> () ;
	}
}
