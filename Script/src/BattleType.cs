/// <summary>
/// Kinds of battle, from a normal fight through party battles to pvp.
/// </summary>
public enum BattleType
{
    Normal,
    Continuous,
    Helper,
    Intrude,
    Party,
    Pvp
}
