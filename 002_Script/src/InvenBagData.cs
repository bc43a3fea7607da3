using System ;
using System.Collections.Generic ;

public class InvenBagInfo : GameInfo
{
}

public class InvenBagData : GameData_EX<InvenBagData, InvenBagInfo>
{
}
