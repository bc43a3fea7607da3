/// <summary>
/// One objective of the quest in progress, as the game server reports it.
/// </summary>
public class RecvQuesObjective
{
    public int idx;
    public int count;
    public bool is_clear;
}
