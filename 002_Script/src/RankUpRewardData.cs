using System ;
using System.Collections.Generic ;

public class RankUpRewardInfo : GameInfo
{
}

public class RankUpRewardData : GameData_EX<RankUpRewardData, RankUpRewardInfo>
{
}
