/// <summary>
/// Phases of a battle, in order.
/// </summary>
public enum BattleSequence
{
    None,
    BattleWait,
    BattlePrepare,
    Battle,
    BattleEnd,
    BattleLeave
}
