using System ;
using System.Collections.Generic ;

public class AchievementInfo : GameInfo
{
}

public class AchievementData : GameData_EX<AchievementData, AchievementInfo>
{
}
