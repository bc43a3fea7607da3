using System ;
using System.Collections.Generic ;

public class QuestDialogueInfo : GameInfo
{
}

public class QuestDialogueData : GameData_EX<QuestDialogueData, QuestDialogueInfo>
{
}
