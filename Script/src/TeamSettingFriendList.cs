/*
 * Lists the player's allies on the team setting screen as a recycled list view, filtered by
 * attribute and sorted by a stat. It also hands a drag on an icon over from scrolling to dragging
 * the icon. SetData rebuilds m_List from PlayerAllyCharacterList using the current filter, sorts
 * it and resets the view, and UpdateList then binds each visible row by index. The filter and sort
 * buttons cycle their index and call SetData again. Drag start and finish set and clear
 * m_scrollStartPos, which OnScrollChange reads to decide when a gesture becomes an icon drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TeamSettingFriendList : CUIListViewMono 
{
    public UIWidget m_scrollArea;
    public UILabel m_filterBtnLabel;
    public UILabel m_SortBtnLabel;

    private List<CAlly> m_List = new List<CAlly>();
    private List<string> m_FilterList = new List<string>();

    private int m_nFilterIndex = 0;
    private int m_nSortIndex = 0;

    /// <summary>
    /// Labels are in the order that Sort's switch uses: attack, health, defence, grade.
    /// </summary>
    private string[] m_SortTag = new string[4];

    private Vector3 m_scrollStartPos;

    public LinkedList<CListViewItem> CurList { get { return m_listItem; } }

    void Awake()
    {
        m_SortTag[0] = LM.Tr("KEY_Attack");
        m_SortTag[1] = LM.Tr("KEY_Health");
        m_SortTag[2] = LM.Tr("KEY_Defence");
        m_SortTag[3] = LM.Tr("KEY_Sort_Star");

        // The drag start and finish events feed the gesture tracking that OnScrollChange reads.
        Init(-1);
        m_ScrollView.onDragStarted += OnScrollDragStarted;
        m_ScrollView.onDragFinished += OnScrollDragFinished;
    }    
    #region List

    protected override void UpdateList(int idx, GameObject listObj)
    {
        CAlly ally = m_List[idx];

        IllustIcon icon = listObj.GetComponent<IllustIcon>();
        if (icon == null)
            return;

        icon.SetActor(ally);

        // Usability is marked only when the referenced quest has a team requirement.
        if(PopMyInfoTeamSetting.m_refQuestInfo != null && PopMyInfoTeamSetting.m_refQuestInfo.RequireTeam != null)
        {
            if(PopMyInfoTeamSetting.m_refQuestInfo.RequireTeam.isPlayableActor(ally) == false)
            {
                icon.SetCanUse(false);
            }
            else
            {
                icon.SetCanUse(true);
            }
        }

        // The click handler is attached once per row object, since row objects are reused.
        if (icon.On_ClickIcon == null)
            icon.On_ClickIcon = PopMyInfoTeamSetting.m_Instance.OnClickInvenIcon;        
    }

    public override int GetItemCount()
    {
        return m_List.Count;
    }
    #endregion

    #region 버튼이벤트

    public void OnClickFilter()
    {
        // Wraps to 0 past the end; with All and two attributes, index 2 goes back to 0. The label
        // is the localized KEY_ plus the entry.
        m_nFilterIndex++;

        if (m_nFilterIndex >= m_FilterList.Count)
            m_nFilterIndex = 0;


        string value = LM.Tr("KEY_" + m_FilterList[m_nFilterIndex]);
        m_filterBtnLabel.text = value;

        SetData();
    }

    public void OnClickSort()
    {
        m_nSortIndex++;

        if (m_nSortIndex >= m_SortTag.Length)
            m_nSortIndex = 0;

        m_SortBtnLabel.text = m_SortTag[m_nSortIndex];

        SetData();
    }
    #endregion


    private void MakeFilterList()
    {
        // Built only once, while empty: All first, then each distinct non-empty ally ATTR in list
        // order.
        if (m_FilterList.Count == 0)
        {
            m_FilterList.Add("All");
            for (int i = 0; i < PlayerAllyCharacterList.AllyCharacterList.Count; i++)
            {
                CAlly ally = PlayerAllyCharacterList.AllyCharacterList[i];

                if (ally == null) continue;
                if (string.IsNullOrEmpty(ally.Status.ATTR)) continue;

                string attr = ally.Status.ATTR;

                if (m_FilterList.Contains(attr) == false)
                    m_FilterList.Add(attr);
            }

            m_nFilterIndex = 0;

            m_filterBtnLabel.text = LM.Tr("KEY_" + m_FilterList[m_nFilterIndex]);
        }
    }

    private void Sort()
    {
        // Each case sorts in descending order; OrderByDescending is stable, so ties keep their
        // previous order.
        switch (m_nSortIndex)
        {
            case 0: //ATTACK
                m_List = m_List.OrderByDescending(a => a.Stats[Dalsanex.Net.Constants.StatTypes.Attack]).ToList();
                break;
            case 1: //HEALTH
                m_List = m_List.OrderByDescending(a => a.Stats.MaxHP).ToList();
                break;
            case 2: //DEFENCE
                m_List = m_List.OrderByDescending(a => a.Stats[Dalsanex.Net.Constants.StatTypes.Defence]).ToList();
                break;
            case 3: //GRADE
                m_List = m_List.OrderByDescending(a => a.Status.GRADE).ToList();
                break;
            default:
                break;
        }
    }

    public void SetData()
    {
        m_List.Clear();

        MakeFilterList();

        for (int i = 0; i < PlayerAllyCharacterList.AllyCharacterList.Count; i++)
        {
            CAlly ally = PlayerAllyCharacterList.AllyCharacterList[i];

            if (ally == null) continue;

            string checkFilter = m_FilterList[m_nFilterIndex];

            if (checkFilter == "All" || ally.Status.ATTR == checkFilter)
                m_List.Add(ally);
        }

        Sort();

        Reset();
        RefreshInitPanelPos();

        // Icon dragging on every child is enabled only while the scroll view itself is disabled.
        for (int i = 0; i < m_ScrollView.transform.childCount; i++)
        {
            IllustIconDrag drag = m_ScrollView.transform.GetChild(i).GetComponent<IllustIconDrag>();
            drag.enabled = !m_ScrollView.enabled;
        }
    }

    public void ClearList()
    {
        m_List.Clear();
        Reset();
    }

    public void OnScrollChange()
    {
        // Vector3.zero means no scroll drag is in progress.
        if (m_scrollStartPos == Vector3.zero)
            return;

        Vector3 diff = m_scrollStartPos - UI_Utill.GetMouseScreenPos();

        // Past 60 pixels from the drag start, a mostly vertical move or leaving the scroll area
        // turns the gesture into an icon drag. For example, start (100,200) and now (110,130) give
        // diff (10,-70) as computed, length about 70.7 with |y| > |x|, so the icon drag starts.
        if (diff.magnitude > 60.0f)
        {
            if (Mathf.Abs(diff.y) > Mathf.Abs(diff.x) || UI_Utill.IsHoverWidget(m_scrollArea) == false)
            {
                m_scrollStartPos = Vector3.zero;

                IllustIconDrag drag = UIDragScrollView._current.gameObject.GetComponent<IllustIconDrag>();
                if (drag != null)
                {
                    drag.enabled = true;
                    // When that drag ends, icon dragging is switched off again if the scroll view
                    // is enabled.
                    drag.StartDragging(() => 
                    {     
                        if (m_ScrollView.enabled)
                            drag.enabled = false;
                    });
                }
                else
                {
                    A2X.LogError("drag==null");
                }
            }
        }
    }

    void OnScrollDragStarted()
    {
        m_scrollStartPos = UI_Utill.GetMouseScreenPos();
    }

    void OnScrollDragFinished()
    {
        m_scrollStartPos = Vector3.zero;
    }
}
