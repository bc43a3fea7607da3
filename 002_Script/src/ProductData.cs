using System ;
using System.Collections.Generic ;

public class ProductInfo : GameInfo
{
}

public class ProductData : GameData_EX<ProductData, ProductInfo>
{
}
