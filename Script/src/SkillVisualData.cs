/*
 * Table rows describing how a skill is shown: its animation, hit count, sound, projectile and
 * keyed effects.
 */
using System ;
using System.Collections.Generic ;

public class SkillVisualInfo : GameInfo
{
	public string	AnimClip ;
	public int		HitCount ;
	public string	Sound ;
	public string	Projectile ;
	public float	ProjectileSpeed ;
	public List<KeyEffectInfo> KeyList = new List<KeyEffectInfo> () ;

	/// <summary>
	/// Null when no key has the name.
	/// </summary>
	public KeyEffectInfo GetKey ( string key )
	{
		// A linear search; with duplicate keys the first one in the list wins.
		return KeyList.Find ( ( KeyEffectInfo k ) => { return k.Key == key ; } ) ;
	}
}

public class SkillVisualData : GameData_EX<SkillVisualData, SkillVisualInfo>
{
}
