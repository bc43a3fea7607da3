using System ;
using System.Collections.Generic ;

public class TipSubInfo : GameInfo
{
}

public class GameTipSubData : GameData_EX<GameTipSubData, TipSubInfo>
{
}
