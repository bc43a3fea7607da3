/*
 * Named game constants are kept as text and parsed on every read, using the invariant culture so a
 * decimal point reads the same on any device. Each typed property of GameVarData looks its
 * constant up by Id again whenever it is read.
 */
using System ;
using System.Collections.Generic ;
using System.Globalization ;

//
//	Named game constants; each row holds its value as text
//
public class GameVarInfo : GameInfo
{
	public string	Value ;

	public string String { get { return Value ; } }
	/// <summary>
	/// Throws when Value is not a whole number, for example "1.5".
	/// </summary>
	public int Int32 { get { return int.Parse ( Value, CultureInfo.InvariantCulture ) ; } }
	public float Float { get { return float.Parse ( Value, CultureInfo.InvariantCulture ) ; } }
}

public class GameVarData : GameData_EX<GameVarData, GameVarInfo>
{
	/// <summary>
	/// Throws a NullReferenceException when the table has no row with this Id, since GetData then
	/// returns null.
	/// </summary>
	public static int REVIVE_CRYSTAL_CHARGE { get { return GetData ( "REVIVE_CRYSTAL_CHARGE" ).Int32 ; } }
	public static int ALL_REVIVE_CRYSTAL_CHARGE { get { return GetData ( "ALL_REVIVE_CRYSTAL_CHARGE" ).Int32 ; } }
	public static int EXP_GROW_CHARGE_CONST { get { return GetData ( "EXP_GROW_CHARGE_CONST" ).Int32 ; } }
	public static int PARTY_OPEN_RANK_LEVEL { get { return GetData ( "PARTY_OPEN_RANK_LEVEL" ).Int32 ; } }
	public static int RECOMMEND_PRODUCT_NORMAL { get { return GetData ( "RECOMMEND_PRODUCT_NORMAL" ).Int32 ; } }
	public static int RECOMMEND_PRODUCT_LOSE { get { return GetData ( "RECOMMEND_PRODUCT_LOSE" ).Int32 ; } }
	public static float MONSTER_SPAWN_INVINCIBLE_TIME { get { return GetData ( "MONSTER_SPAWN_INVINCIBLE_TIME" ).Float ; } }
}
