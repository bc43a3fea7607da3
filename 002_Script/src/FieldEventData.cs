using System ;
using System.Collections.Generic ;

public class FieldEventInfo : GameInfo
{
}

public class FieldEventData : GameData_EX<FieldEventData, FieldEventInfo>
{
}
