/// <summary>
/// Outcome of a battle: a win, a loss, or None when no outcome is set.
/// </summary>
public enum BattleResult
{
    None,
    Win,
    Lose
}
