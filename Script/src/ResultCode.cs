/// <summary>
/// Result codes the client raises itself before asking the server; the values are the server's
/// codes for the same failure.
/// </summary>
public enum ResultCode
{
    // Not enough runes (the party dungeon's entry item): the server's material-lack code.
    REQUIRE_MORE_QUEST_ITEM = 0x1131,
}
