using System ;
using System.Collections.Generic ;

public class TradeInfo : GameInfo
{
}

public class TradeData : GameData_EX<TradeData, TradeInfo>
{
}
