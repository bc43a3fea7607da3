using System ;
using System.Collections.Generic ;

//
//	Lines spoken around a quest (Type: when, e.g. List when picked from the list)
//
public class QuestDialogueInfo : GameInfo
{
	public string	QuestId ;
	public string	Type ;
	public List<string> Scripts = new List<string> () ;
}

public class QuestDialogueData : GameData_EX<QuestDialogueData, QuestDialogueInfo>
{
}
