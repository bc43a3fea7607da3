using System ;
using System.Collections.Generic ;

public class FreeFieldInfo : GameInfo
{
}

public class FreeFieldData : GameData_EX<FreeFieldData, FreeFieldInfo>
{
}
