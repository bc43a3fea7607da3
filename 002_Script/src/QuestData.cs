using System ;
using System.Collections.Generic ;

public class QuestInfo : GameInfo
{
}

public class QuestData : GameData_EX<QuestData, QuestInfo>
{
}
