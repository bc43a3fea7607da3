using System ;
using System.Collections.Generic ;

public class TutorialInfo : GameInfo
{
}

public class TutorialData : GameData_EX<TutorialData, TutorialInfo>
{
}
