using System ;
using System.Collections.Generic ;

public class ShopCategoryInfo : GameInfo
{
}

public class ShopCategoryData : GameData_EX<ShopCategoryData, ShopCategoryInfo>
{
}
