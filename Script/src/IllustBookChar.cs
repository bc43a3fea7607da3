/*
 * Builds the ally character collection grid from AllyCharacterData. SetData rebuilds m_List
 * synchronously and resets the list view, which then fills cells through OnGetItemCount and
 * OnUpdateItem. Allies are grouped by ClassId, each group starting on a new row with a header cell
 * and "empty" fillers, and ordered by Grade from high to low within a group. OnSummon redraws
 * cells without rebuilding the list.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

//도감
public class IllustBookChar : MonoBehaviour
{
    public CUIListView m_ListView;

	/// <summary>
	/// Flat list of cells read by index. String cells are headers or fillers, and the rest are
	/// AllyCharacterInfo.
	/// </summary>
	IList<object> m_List = new List<object>();

    void Awake()
    {
        m_ListView.OnGetItemCount += OnGetItemCount;
        m_ListView.OnUpdateItem += OnUpdateItem;
        m_ListView.Init( 8 );
    }

    private void SetDataAlly()
    {
        List<AllyCharacterInfo> infoList = GameData<AllyCharacterData, AllyCharacterInfo>.InfoList;
        if (infoList == null) return;
        List<AllyCharacterInfo> list = new List<AllyCharacterInfo>();
        for (int i = 0; i < infoList.Count; i++)
        {
            list.Add(infoList[i]);
        }
        // Sorted by ClassId, then Grade from high to low, so each ClassId forms one contiguous
        // group.
        list = (from a in list
                orderby a.ClassId, a.Grade descending
                select a).ToList();

        AllyCharacterInfo last_allyInfo = null;
        for (int i = 0; i < list.Count; i++)
        {
            // Unusable allies are skipped and never become last_allyInfo.
            if (list[i].IsUsable == false) continue;

            if (last_allyInfo == null)
            {
                m_List.Add(list[i].ClassId);
                for (int inst = 1; inst < m_ListView.ColumnCount; inst++)
                {
                    m_List.Add("empty");
                }
                m_List.Add(list[i]);
            }
            else if (last_allyInfo.ClassId != list[i].ClassId)
            {
                // Pads the unfinished row with "empty" before the new header. For example,
                // ColumnCount 4 and 7 cells give div 3, so one filler is added and the header
                // starts index 8.
                int div = m_List.Count % m_ListView.ColumnCount;

                if (div == 0)
                {
                    m_List.Add(list[i].ClassId);
                    for (int inst = 1; inst < m_ListView.ColumnCount; inst++)
                    {
                        m_List.Add("empty");
                    }
                    m_List.Add(list[i]);
                }
                else
                {
                    for (int inst = (m_ListView.ColumnCount - div); inst > 0; inst--)
                    {
                        m_List.Add("empty");
                    }
                    m_List.Add(list[i].ClassId);
                    for (int inst = 1; inst < m_ListView.ColumnCount; inst++)
                    {
                        m_List.Add("empty");
                    }
                    m_List.Add(list[i]);
                }
            }
            else
            {
                m_List.Add(list[i]);
            }
            last_allyInfo = list[i];
        }
    }

	public void SetData()
	{
		m_List.Clear();
		SetDataAlly();
		
		m_ListView.Reset();
        m_ListView.RefreshInitPanelPos();
	}

    public void OnUpdateItem(int index, GameObject go)
	{
        CharBookIcon icon = go.GetComponent<CharBookIcon>();
        // Cells without a CharBookIcon are left untouched. Cells with one are expected to have a
        // child named "RedDot".
        if ( icon )
        {
            RedDot redDot = icon.transform.Find("RedDot").GetComponent<RedDot>();
            if (m_List[index] is string)
            {
                string type = m_List[index] as string;

                if (type == "empty")
                {
                    icon.SetEmpty();
                }
                else
                {
                    icon.SetType(type);
                }

                // Header and filler cells hide the red dot and clear grayscale. Ally cells get
                // SetAlly and a red-dot refresh, with no grayscale call here.
                redDot.gameObject.SetActive(false);
                UI_Utill.SetGrayScale(icon.gameObject, false);

            }
            else
            {
                AllyCharacterInfo aInfo = (AllyCharacterInfo)m_List[ index ];

                icon.SetAlly( aInfo );

                redDot.UpdateData();
                
            }
        }
	}

    public int OnGetItemCount()
	{
		if( m_List == null )
            return 0;

		return m_List.Count;
	}

    /// <summary>
    /// Calls Refresh(true) on the list view without rebuilding m_List.
    /// </summary>
    public void OnSummon()
    {
        m_ListView.Refresh(true);
    }
}
