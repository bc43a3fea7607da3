using System ;
using System.Collections.Generic ;

//
//	Tips shown while loading
//
public class TipInfo : GameInfo
{
	public string	Desc ;
}

public class GameTipData : GameData_EX<GameTipData, TipInfo>
{
}
