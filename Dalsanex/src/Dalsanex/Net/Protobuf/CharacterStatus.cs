namespace Dalsanex.Net.Protobuf
{
    /// <summary>
    /// Field ids of ZSP_UPDATE_FIELDS.
    /// </summary>
    public enum CharacterStatus : ushort
    {
        LEVEL = 1,
        EXP = 2,
        GOLD = 3,
        TOTAL_DAMAGE = 4
    }
}
