using System ;
using System.Collections.Generic ;

//
//	Goods town NPCs make over time: Amount every GenMinute minutes, up to AmountMax
//
public class ItemProduceInfo : GameInfo
{
	public string	NpcId ;
	public string	BuildType ;
	public string	MaterialId ;
	public int		Amount ;
	public int		AmountMax ;
	public int		GenMinute ;
	public string	Status ;
}

public class ItemProduceData : GameData_EX<ItemProduceData, ItemProduceInfo>
{
}
