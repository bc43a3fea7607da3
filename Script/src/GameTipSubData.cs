/*
 * Short tip texts as a table, each row found by Id or PK.
 */
using System ;
using System.Collections.Generic ;

//
//	Short tips
//
public class TipSubInfo : GameInfo
{
	public string	Desc ;
}

public class GameTipSubData : GameData_EX<GameTipSubData, TipSubInfo>
{
}
