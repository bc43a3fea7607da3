using System ;
using System.Collections.Generic ;

public class GachaRecommandInfo : GameInfo
{
}

public class GachaRecommandData : GameData_EX<GachaRecommandData, GachaRecommandInfo>
{
}
