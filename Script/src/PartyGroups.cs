/// <summary>
/// The player's party groups: GroupCount numbered teams (1..GroupCount) and the party game's own
/// team, kept under PlayerPartyManager.PARTY_INDEX.
/// </summary>
public enum PartyGroups
{
    GroupCount = 5,
    Party_Game_Team = PlayerPartyManager.PARTY_INDEX,
}
