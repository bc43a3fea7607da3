//
//	Slots of a party group; MonsterCount is how many there are
//
public enum AllyPosition
{
	Slot1,
	Slot2,
	Slot3,
	Slot4,
	Slot5,
	MonsterCount,
}
