/*
 * Accessory rows and their table; neither adds to its base.
 */
using System ;
using System.Collections.Generic ;

public class AccessoryInfo : EquipItemBase
{
}

public class AccessoryData : GameData_EX<AccessoryData, AccessoryInfo>
{
}
