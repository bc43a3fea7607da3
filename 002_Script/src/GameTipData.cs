using System ;
using System.Collections.Generic ;

public class TipInfo : GameInfo
{
}

public class GameTipData : GameData_EX<GameTipData, TipInfo>
{
}
