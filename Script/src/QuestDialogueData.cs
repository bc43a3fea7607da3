using System ;
using System.Collections.Generic ;

//
//	Lines spoken around a quest (Type: when, e.g. List when picked from the list; NpcId: who speaks the NPC lines)
//
public class QuestDialogueInfo : GameInfo
{
	public string	QuestId ;
	public string	Type ;
	public string	NpcId ;
	public List<string> Scripts = new List<string> () ;
}

public class QuestDialogueData : GameData_EX<QuestDialogueData, QuestDialogueInfo>
{
}
