/*
 * Shows the player's characters as a list of icons: an optional hero in row 0, then every non-null
 * ally from the player's ally list. SetData fills and sorts that list, remembers the selected
 * actor's ID, redraws without repositioning and then focuses the selected actor. Each row binding
 * in UpdateList highlights the icon whose actor ID matches the remembered ID. A click makes that
 * icon the selection and asks the open detail popup to show its actor.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Dalsanex.Net.Constants;

public class DetailInfo_HeroList : CUIListViewMono
{
    private const float m_fFocusScaleValue = 1.15f;
    private CHero m_Hero;

    private List<CAlly> m_HeroList = new List<CAlly>();
    private CharInvenIcon m_selected;
    private string m_selectedId;

	public LinkedList<CListViewItem> CurList
	{
		get {
            return m_listItem;
		}
	}

    /// <summary>
    /// Reads the template item's scale at call time, so selected and unselected icons both follow
    /// the prefab; UpScale turns (1,1,1) into (1.15,1.15,1.15).
    /// </summary>
    private Vector3 DefaultScale { get { return m_Item.transform.localScale; } }
    private Vector3 UpScale { get { return DefaultScale * m_fFocusScaleValue; } }

    void Awake()
    {
        Init();
    }

	public void SetFocus(CActor actor)
	{
		// Ally index is shifted by one when row 0 belongs to the hero; an actor not in the list
		// leaves focus unchanged.
		for (int idx = 0; idx < m_HeroList.Count; ++idx) {
			if(m_HeroList[idx] == actor)
			{
                SetFocus(m_Hero != null ? idx + 1 : idx);
				return;
			}
		}
	}

    protected override void UpdateList(int idx, GameObject listObj)
    {
        CharInvenIcon icon = listObj.GetComponent<CharInvenIcon>();
        // Row 0 shows m_Hero only when one is set, matching GetItemCount which only adds that row
        // for a hero.
        if (m_Hero != null && idx == 0)
        {
            icon.SetActor(m_Hero);
        }
        else
        {
            CAlly ally = m_HeroList[m_Hero != null ? idx - 1 : idx];
            icon.SetActor(ally);
        }

        if(icon.GetActor().Status.ID == m_selectedId)
        {
            SetSelected(icon, true);
            // Keeps the first icon bound with the selected ID, so a later rebind does not replace
            // an existing reference.
            if(m_selected == null)
                m_selected = icon;
        }
        else
            SetSelected(icon, false);

        RedDot redDot = icon.transform.Find("RedDot").GetComponent<RedDot>();
        redDot.UpdateData();
    }

    public override int GetItemCount()
    {
        if (m_Hero != null)
        {
            return m_HeroList.Count + 1;
        }
        return m_HeroList.Count;
    }
    public bool isHaveTeam(CActor actor)
    {
        List<int> parties = PlayerPartyManager.GetPartyIndex(actor);
        if (parties == null)
            return false;
        // Checks party slots 1 to 4 only; for example party indices [5] give false, while [2] or
        // [5,3] give true.
        for (int apos = 0; apos < 4; apos++)
        {
            if (parties.Contains(apos + 1))
                return true;
        }
        return false;
    }
    public override void Refresh(bool reposition = true)
    {
        // Re-sorts before every redraw so party members come first, and within each group allies
        // with higher total Attack come first.
        m_HeroList = m_HeroList.OrderByDescending(a => isHaveTeam(a)).ThenByDescending(a => DetailInfo_StatusInfo.TotalStats(a).GetStat(StatTypes.Attack)).ToList();
        base.Refresh(reposition);
    }

	public void SetData(CHero hero, CActor selected)
	{
        m_HeroList.Clear();
		m_Hero = hero;
		for (int idx = 0; idx < PlayerAllyCharacterList.AllyCharacterList.Count; ++idx)
		{
			CAlly ally = PlayerAllyCharacterList.AllyCharacterList[idx];
			if( ally != null )
			{
				m_HeroList.Add(ally);
			}
		}
        m_HeroList = m_HeroList.OrderByDescending(a => isHaveTeam(a)).ThenByDescending(a => DetailInfo_StatusInfo.TotalStats(a).GetStat(StatTypes.Attack)).ToList();

        m_selectedId = selected != null ? selected.Status.ID : null;
        base.Refresh(false);
		if(selected != null)
			SetFocus(selected);
	}

    public void OnClickItem()
    {
        SetSelectedItem(UIButton.current.GetComponent<CharInvenIcon>());
    }
    public void SetSelectedItem(CharInvenIcon icon)
    {
        if (PopMyDetailInfo.m_Instance)
        {
            // Resets the old icon only while it still shows the selected ID, since UpdateList can
            // rebind the same icon to another actor.
            if (m_selected != null && m_selectedId == m_selected.GetActor().Status.ID)
                SetSelected(m_selected, false);
            m_selected = icon;
            m_selectedId = m_selected.GetActor().Status.ID;

            // A leader icon refreshes the popup with the player's hero; every other icon is cast
            // to CAlly.
            if (m_selected.m_IsLeader)
                PopMyDetailInfo.m_Instance.RefreshActor(PlayerHeros.Player);
            else
                PopMyDetailInfo.m_Instance.RefreshActor((CAlly)m_selected.GetActor());
            SetSelected(m_selected, true);

            RedDotMgr.UpdateRedDot(PopMyDetailInfo.m_Instance);
        }
    }

    private void SetSelected(CharInvenIcon icon, bool isSelect)
    {
        icon.SetSelected(isSelect);
        if (isSelect)
            icon.transform.localScale = UpScale;
        else
            icon.transform.localScale = DefaultScale;
    }
}
