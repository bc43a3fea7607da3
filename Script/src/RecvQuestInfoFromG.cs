using System.Collections.Generic;

/// <summary>
/// Progress of the quest in play as the game (real-time) server reports it: the "quest" object of
/// ZSP_FIELD_PLAYER_SPAWN's "me" and of ZSP_QUEST_UPDATE.
/// </summary>
public class RecvQuestInfoFromG
{
    public List<RecvQuesObjective> objectives = new List<RecvQuesObjective>();

    public RecvQuesObjective GetObjective(int idx)
    {
        return objectives.Find(o => o.idx == idx);
    }

    /// <summary>
    /// True when every objective is clear.
    /// </summary>
    public bool isComplete()
    {
        if (objectives == null || objectives.Count == 0)
            return false;
        return objectives.TrueForAll(o => o.is_clear);
    }
}
