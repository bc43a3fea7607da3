using System ;
using System.Collections.Generic ;

public class InvenExpandInfo : GameInfo
{
}

public class InvenExpandData : GameData_EX<InvenExpandData, InvenExpandInfo>
{
}
