using System ;
using System.Collections.Generic ;

//
//	Achievements and daily quests (Type: Daily, Ally, Item, Normal, Battle)
//
public class AchievementInfo : GameInfo
{
	public string	Type ;
	public string	Name ;
	public string	Desc ;
}

public class AchievementData : GameData_EX<AchievementData, AchievementInfo>
{
	/// <summary>
	/// True while some daily quest is still in progress.
	/// </summary>
	public static bool isHaveAnyDailyQuest ()
	{
		if ( InfoList == null )
			return false ;
		return InfoList.Exists ( ( AchievementInfo a ) =>
		{
			return a.Type == "Daily" && AchievementManager.CurState ( a ) == AC_CurType.PROGRESS ;
		});
	}
}
