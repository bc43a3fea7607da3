using System ;
using System.Collections.Generic ;

public class GachaProductInfo : GameInfo
{
}

public class GachaProductData : GameData_EX<GachaProductData, GachaProductInfo>
{
}
