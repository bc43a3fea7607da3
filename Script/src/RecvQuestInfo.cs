/// <summary>
/// A quest's record as the web API answers it (/quest/list, /quest/start, /quest/complete ...):
/// filled from its JSON keys.
/// </summary>
public class RecvQuestInfo
{
    public string quest_id;
    public int success_count;       // wins so far; 0 before the first clear
    public int dead_prog_count;     // allies lost in the current run
    public bool is_completed;
    public bool is_new;
}
