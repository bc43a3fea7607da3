/// <summary>
/// Slots of a player's entry in the party game team: the hero at 0, the ally it brings at 1.
/// </summary>
public enum EntryUsnIndex
{
    Ally = 1,
}
