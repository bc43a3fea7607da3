using System ;
using System.Collections.Generic ;

public class QuestChapterInfo : GameInfo
{
}

public class QuestChapterData : GameData_EX<QuestChapterData, QuestChapterInfo>
{
}
