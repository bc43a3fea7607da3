/*
 * Lets the player pick the ally for the party's ally slot from a sorted, filtered list, and sends
 * that choice to the server. The filter control rebuilds m_Allys from the ally list, then the sort
 * control reorders it, and the list view draws rows from it through OnGetItemCount and
 * OnUpdateItem. Clicking a row records m_SelectAlly and moves the m_SelectUI marker over that
 * row's icon. SendAllySelect writes the choice into the party group before the requests run, and
 * puts m_DefaultAlly back in the slot if either request fails.
 */
using fastJSON;
using System;
using System.Collections.Generic;

public class PartyAllySelectDialog : UnityEngine.MonoBehaviour
{
    public UnityEngine.GameObject m_SelectUI;
    public CUIListView m_ListView;
    public CharSortUI m_CharSort;
    public CharFilterUI m_CharFilter;

    private List<CActor> m_Allys = new List<CActor>();
    private CActor m_SelectAlly;
    /// <summary>
    /// The ally that is confirmed in the party slot; the slot is restored to it when a change
    /// request fails.
    /// </summary>
    private CActor m_DefaultAlly;

    public CActor SelectAlly { get { return m_SelectAlly; } }
    public CActor DefaultAlly { get { return m_DefaultAlly; } }


    private void Awake()
    {
        m_SelectUI.SetActive(false);

        // The list callbacks and the sort and filter hooks are set before OnFilter runs, so the
        // first build of m_Allys uses the controls' current filter and sort types.
        m_ListView.OnGetItemCount = OnGetItemCount;
        m_ListView.OnUpdateItem = OnUpdateItem;
        m_CharSort.On_ChangeSort = OnSort;
        m_CharFilter.On_ChangeFilter = OnFilter;

        // This runs before Init, so OnSort sees IsInit false and skips Reset; Init then draws the
        // freshly built list.
        OnFilter(m_CharFilter.FilterType);
        m_ListView.Init();

        // Preselects the ally already in the party's ally slot, when there is one, and remembers
        // it as the fallback.
        var actor = PlayerPartyManager.PartyGameGroup.Members[(int)EntryUsnIndex.Ally];
        if (actor != null)
        {
            m_DefaultAlly = actor;
            SelectActor(actor);
        }
        
    }

    public void SelectActor(CActor actor)
    {
        OnClickIcon(actor);
    }

    #region sort/filter

    public void OnSort(CharSortUI.SortTypes type)
    {
        m_Allys = CharSortUI.Sort(type, m_Allys);
        // A reorder moves rows, so the marker is hidden here and OnUpdateItem shows it again when
        // the selected ally's row is redrawn.
        m_SelectUI.SetActive(false);

        if (m_ListView.IsInit)
        {
            m_ListView.Reset();
        }
    }

    public void OnFilter(CharFilterUI.FilterTypes type)
    {
        // Each filter change starts again from the full ally list, so earlier filters never narrow
        // the result further.
        m_Allys = PlayerAllyCharacterList.AllyCharacterList.ConvertAll(ally => (CActor)ally);
        m_Allys = CharFilterUI.Filter(type, m_Allys);
        OnSort(m_CharSort.SortType);
    }

    #endregion
    
    #region list

    void OnUpdateItem(int index, UnityEngine.GameObject go)
    {
        // The cast holds because m_Allys is only filled from AllyCharacterList.
        var data = (CAlly)m_Allys[index];
        var charIcon = go.GetComponent<CharIcon>();

        charIcon.SetActor(data);
        charIcon.On_ClickIcon = OnClickIcon;

        var dragScrollView = go.GetComponent<UIDragScrollView>();
        dragScrollView.enabled = true;

        // Rows are reused as the list scrolls, so the marker is put back whenever the selected
        // ally's row is drawn.
        if (data == m_SelectAlly)
        {
            ShowSelectUI(charIcon);
        }
    }

    int OnGetItemCount()
    {
        return m_Allys.Count;
    }

    private void OnClickIcon(CActor clickActor)
    {
        // Only visible rows are searched for the marker; OnUpdateItem places it when the row is drawn.
        m_SelectAlly = clickActor;
        foreach (var item in m_ListView.CurList)
        {
            if (item.m_GameObject == null || item.m_GameObject.activeSelf == false)
                continue;
            var charIcon = item.m_GameObject.GetComponent<CharIcon>();
            if (charIcon.GetActor() == clickActor)
            {
                this.ShowSelectUI(charIcon);
                m_SelectAlly = clickActor;
                break;
            }
        }        
    }

    /// <summary>
    /// The marker is placed at the icon's world position, so it covers whichever row is clicked or
    /// redrawn.
    /// </summary>
    public void ShowSelectUI(CharIcon icon)
    {
        m_SelectUI.SetActive(true);
        m_SelectUI.transform.position = icon.transform.position;
    }

    #endregion

    public void SendAllySelect(Action<bool> callback)
    {
        // The party group is changed before the request is sent; the failure branches below write
        // m_DefaultAlly back so the client copy matches the server. The callback may be null.
        PlayerPartyManager.PartyGameGroup.Members[(int)EntryUsnIndex.Ally] = (CAlly)m_SelectAlly;
        ClientNet.webServer.REQ_GroupChange(PlayerPartyManager.PartyGameGroup, (rcode, data) =>
        {
            if (rcode == 0)
            {
                // The party ally change is sent only after the group change succeeds, so on
                // success both requests have gone through in this order.
                MonoSingleton<PartyGameManager>.instance.REQ_PartyAllyChange((rcode2, data2) =>
                {
                    if (rcode2 == 0)
                    {
                        // Once the change is confirmed, later failures revert to this newly
                        // confirmed ally.
                        m_DefaultAlly = m_SelectAlly;
                        if (callback != null)
                        {
                            callback(true);
                        }
                    }
                    else
                    {
                        PlayerPartyManager.PartyGameGroup.Members[(int)EntryUsnIndex.Ally] = (CAlly)m_DefaultAlly;
                        ClientNet.popErrorMsgBox(rcode2, string.Empty);
                        if (callback != null)
                        {
                            callback(false);
                        }
                    }
                });                
            }
            else
            {
                if (callback != null)
                {
                    callback(false);
                }
                PlayerPartyManager.PartyGameGroup.Members[(int)EntryUsnIndex.Ally] = (CAlly)m_DefaultAlly;
                ClientNet.popErrorMsgBox(rcode, string.Empty);
            }
        });
    }
}
