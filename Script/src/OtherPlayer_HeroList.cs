/*
 * Fills a list view with another player's hero followed by their non-null allies, and passes the
 * chosen one to the enclosing PopOtherInfo. SetData rebuilds the list and selects its first entry.
 * Item clicks read the actor back from the pressed icon.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Another player's hero and allies in PopOtherInfo; picking one shows it in the popup.
/// </summary>
public class OtherPlayer_HeroList : CUIListViewMono
{
    private List<CAlly> m_HeroList = new List<CAlly>();

    void Awake()
    {
        Init();
    }

    public void SetData(OtherPlayerInfo info)
    {
        m_HeroList.Clear();
        if (info.m_Player != null)
            m_HeroList.Add(info.m_Player);
        // Null ally slots are dropped, so every index UpdateList receives maps to a real actor.
        m_HeroList.AddRange(info.m_allyCharacterList.FindAll(a => a != null));
        base.Refresh(false);

        // The hero is shown first.
        if (m_HeroList.Count > 0)
            Select(m_HeroList[0]);
    }

    protected override void UpdateList(int idx, GameObject listObj)
    {
        listObj.GetComponent<CharInvenIcon>().SetActor(m_HeroList[idx]);
    }

    public override int GetItemCount()
    {
        return m_HeroList.Count;
    }

    public void OnClickItem()
    {
        CharInvenIcon icon = UIButton.current.GetComponent<CharInvenIcon>();
        Select(icon.GetActor() as CAlly);
    }

    void Select(CAlly actor)
    {
        PopOtherInfo pop = GetComponentInParent<PopOtherInfo>();
        // Nothing is shown when the list is not under a PopOtherInfo, or when the icon's actor is
        // not a CAlly.
        if (pop != null && actor != null)
            pop.SetData(actor);
    }
}
