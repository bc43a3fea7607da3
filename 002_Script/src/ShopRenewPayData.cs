using System ;
using System.Collections.Generic ;

public class ShopRenewPayInfo : GameInfo
{
}

public class ShopRenewPayData : GameData_EX<ShopRenewPayData, ShopRenewPayInfo>
{
}
