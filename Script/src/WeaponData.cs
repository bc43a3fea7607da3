using System ;
using System.Collections.Generic ;

public class WeaponInfo : EquipItemBase
{
	public string	LHandPrefab ;
	public string	RHandPrefab ;
}

public class WeaponData : GameData_EX<WeaponData, WeaponInfo>
{
	/// <summary>
	/// A random usable weapon of the grade for the job; onlyUsable false also takes unusable
	/// rows. Null when none matches.
	/// </summary>
	public static WeaponInfo GetRandom ( int grade, string jobId, bool onlyUsable = true )
	{
		List<WeaponInfo> list = InfoList.FindAll ( ( WeaponInfo t ) =>
		{
			return t.Grade == grade && t.JobId == jobId && ( t.IsUsable || onlyUsable == false ) ;
		});

		if ( list.Count == 0 )
			return null ;

		return list[UnityEngine.Random.Range ( 0, list.Count )] ;
	}
}
