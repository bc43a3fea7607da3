using System;
using System.Collections.Generic;
using fastJSON;

/// <summary>
/// The player's achievements and daily quests as /achievement/list answers them: an array of
/// { "id", "is_completed", "is_rewarded" }. A completed one waits until its reward is taken.
/// </summary>
public class AchievementManager
{
    static Dictionary<string, bool> ms_Completed = new Dictionary<string, bool>();

    public static void ReqData(bool isBackGround, Action onRecv)
    {
        ClientNet.webServer.REQ_AchievementList(isBackGround, (rcode, data) =>
        {
            if (rcode != 0)
                return;
            ms_Completed.Clear();
            for (int i = 0; data != null && i < data.Count; i++)
            {
                JsonData entry = data[i] as JsonData;
                if (entry != null)
                    ms_Completed[entry.GetString("id")] = entry.GetBool("is_completed") && !entry.GetBool("is_rewarded");
            }
            if (onRecv != null)
                onRecv();
        });
    }

    public static AC_CurType CurState(AchievementInfo info)
    {
        bool completed;
        if (info != null && ms_Completed.TryGetValue(info.Id, out completed) && completed)
            return AC_CurType.COMPLETED;
        return AC_CurType.PROGRESS;
    }

    /// <summary>
    /// True when a reward of this type (Daily, Ally, Item, Normal, Battle; any when null) waits.
    /// </summary>
    public static bool isHaveReward(string type = null)
    {
        List<AchievementInfo> list = AchievementData.InfoList;
        if (list == null)
            return false;
        return list.Exists(a => (type == null || a.Type == type) && CurState(a) == AC_CurType.COMPLETED);
    }
}
