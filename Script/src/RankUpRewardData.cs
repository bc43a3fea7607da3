using System ;
using System.Collections.Generic ;

//
//	Rewards mailed on reaching an account level
//
public class RankUpRewardInfo : GameInfo
{
	public int		Level ;
	public List<RewardInfo> Rewards = new List<RewardInfo> () ;
}

public class RankUpRewardData : GameData_EX<RankUpRewardData, RankUpRewardInfo>
{
}
