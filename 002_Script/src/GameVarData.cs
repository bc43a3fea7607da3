using System ;
using System.Collections.Generic ;

public class GameVarInfo : GameInfo
{
}

public class GameVarData : GameData_EX<GameVarData, GameVarInfo>
{
}
