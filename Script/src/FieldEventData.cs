using System ;
using System.Collections.Generic ;

//
//	Events of the open field (Type: EliteMonster, Portal ...)
//
public class FieldEventInfo : GameInfo
{
	public string	Type ;
	public string	Name ;
	public string	Desc ;
	public string	Icon ;
}

public class FieldEventData : GameData_EX<FieldEventData, FieldEventInfo>
{
}
