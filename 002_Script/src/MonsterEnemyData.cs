using System ;
using System.Collections.Generic ;

public class MonsterEnemyInfo : GameInfo
{
}

public class MonsterEnemyData : GameData_EX<MonsterEnemyData, MonsterEnemyInfo>
{
}
