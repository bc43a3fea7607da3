using System ;
using System.Collections.Generic ;

public class QuestInfo : GameInfo
{
	public string	OriginalName ;
	public string	Desc ;
	public string	Type ;
	public string	SceneId ;
	public string	MapId ;
	public int		MapGroupId ;
	public string	MapStartPositionId ;
	public int		Flags ;
	public ItemInfo	EntryItem = new ItemInfo () ;
	public RequireTeamInfo RequireTeam ;
	public List<ObjectiveInfo> Objectives = new List<ObjectiveInfo> () ;
	public List<RewardInfo> Rewards = new List<RewardInfo> () ;
	public List<RewardInfo> FirstRewards = new List<RewardInfo> () ;

	/// <summary>
	/// The objective of the index; null when there is none.
	/// </summary>
	public ObjectiveInfo GetObjective ( int index )
	{
		return Objectives.Find ( ( ObjectiveInfo o ) => { return o.Index == index ; } ) ;
	}

	/// <summary>
	/// This quest's dialogue of the type; null when it has none.
	/// </summary>
	public QuestDialogueInfo GetDialogue ( string type )
	{
		if ( QuestDialogueData.InfoList == null )
			return null ;
		return QuestDialogueData.InfoList.Find ( ( QuestDialogueInfo d ) => { return d.QuestId == Id && d.Type == type ; } ) ;
	}
}

public class QuestData : GameData_EX<QuestData, QuestInfo>
{
	/// <summary>
	/// The quest after the given one in table order; null after the last.
	/// </summary>
	public static QuestInfo GetNextQuest ( string questId )
	{
		int index = InfoList.FindIndex ( ( QuestInfo q ) => { return q.Id == questId ; } ) ;
		if ( index < 0 || index + 1 >= InfoList.Count )
			return null ;
		return InfoList[index + 1] ;
	}

	/// <summary>
	/// True when no quest of the scene comes after the given one in table order.
	/// </summary>
	public static bool isLastQuestOfScene ( string sceneId, string questId )
	{
		QuestInfo last = InfoList.FindLast ( ( QuestInfo q ) => { return q.SceneId == sceneId ; } ) ;
		return last != null && last.Id == questId ;
	}
}
