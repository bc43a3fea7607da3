using System ;
using System.Collections.Generic ;

public class NPC_Info : GameInfo
{
}

public class NPC_Data : GameData_EX<NPC_Data, NPC_Info>
{
}
