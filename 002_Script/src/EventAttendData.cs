using System ;
using System.Collections.Generic ;

public class EventAttendInfo : GameInfo
{
}

public class EventAttendData : GameData_EX<EventAttendData, EventAttendInfo>
{
}
