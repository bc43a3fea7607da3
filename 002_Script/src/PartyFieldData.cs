using System ;
using System.Collections.Generic ;

public class PartyFieldInfo : GameInfo
{
}

public class PartyFieldData : GameData_EX<PartyFieldData, PartyFieldInfo>
{
}
