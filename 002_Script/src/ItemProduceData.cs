using System ;
using System.Collections.Generic ;

public class ItemProduceInfo : GameInfo
{
}

public class ItemProduceData : GameData_EX<ItemProduceData, ItemProduceInfo>
{
}
