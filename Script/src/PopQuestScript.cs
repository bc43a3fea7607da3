/*
 * Opens a popup titled with the quest's name whose list is filled from that quest.
 */
using UnityEngine;

public class PopQuestScript : A2X_PopupBase
{
    public UILabel m_lblTitle;
    public QuestScriptList m_scrList;

    public static PopQuestScript Pop(QuestInfo qInfo)
    {
        PopQuestScript ret = AddUI<PopQuestScript>("Prefabs/In_Asset/NGUI/Quest/PopQuestScript");
        ret.SetData(qInfo);
        return ret;
    }

    // Use this for initialization
    void Start()
    {

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// The title uses OriginalName, and the list fills itself from the same QuestInfo.
    /// </summary>
    public void SetData(QuestInfo qInfo)
    {
        m_lblTitle.text = qInfo.OriginalName;
        m_scrList.SetData(qInfo);
    }
}
