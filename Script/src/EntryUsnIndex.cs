//
//	Who sits in which slot of the player's party game entry
//
public enum EntryUsnIndex
{
	Hero,
	Ally,
}
