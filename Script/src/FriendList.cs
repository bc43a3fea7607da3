/*
 * Shows a sortable list of friend entries in a recycling list view. SetData takes the list for a
 * type from FriendManager, then OnSort replaces it with a sorted copy and resets the view. The
 * view calls GetItemCount and UpdateList to fill each row, and UpdateRedDot marks rows whose usn
 * is in the new-friend or new-follower sets. Awake hooks the view and sort callbacks, and
 * OnDestroy unhooks the view ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dalsanex.Net.Constants;

public class FriendList : MonoBehaviour
{
    protected List<FriendCharInfo> m_FriendList = new List<FriendCharInfo>();					//친구 목록

    public CUIListView m_ListView;                                                              //리스트 뷰
    public GameObject m_SearchEmptyObj;                                                         //검색이 비어 있는 오브젝트
    public CharSortUI m_CharSortUI;                                                             //정렬

    protected FriendListType m_CurListType = FriendListType.List;                               //현재 타입
    public bool m_isAllRecv = false;                                                            //모두 받기 했는가

    public List<FriendCharInfo> friendList { get { return m_FriendList; } }

    private void Awake()
    {
        m_ListView.OnUpdateItem += UpdateList;
        m_ListView.OnGetItemCount += GetItemCount;
        m_ListView.Init();

        m_CharSortUI.On_ChangeSort = OnSort;
    }

    private void OnDestroy()
    {
        m_FriendList.Clear();

        m_ListView.OnUpdateItem -= UpdateList;
        m_ListView.OnGetItemCount -= GetItemCount;
    }

    //아이템 개수 가지고 오기
    private int GetItemCount()
    {
        // Follower mode adds one extra trailing row after the friends, so 5 followers give 6 rows.
        if (m_CurListType == FriendListType.Follower)
            return m_FriendList.Count + 1;
        else
            return m_FriendList.Count;
    }

    protected virtual void UpdateList(int idx, GameObject listObj)
    {
        var frinedSimple = listObj.GetComponent<FriendSimpleInfo>();

        // Only that extra row reaches this branch: with 5 followers it is idx 5. It gets null data
        // plus the all-received flag when that flag is set.
        if (m_CurListType == FriendListType.Follower && idx >= m_FriendList.Count)
        {
            if (m_isAllRecv)
            {
                frinedSimple.SetData(null, m_CurListType, m_isAllRecv);
            }
            else
            {
                frinedSimple.SetData(null, m_CurListType);
            }
        }
        else
        {
            FriendCharInfo fInfo = m_FriendList[idx];
            frinedSimple.SetData(fInfo, m_CurListType);
        }

        UpdateRedDot(idx, listObj);
    }

    private void UpdateRedDot(int idx, GameObject listObj)
    {
        var redDotTr = listObj.transform.Find("RedDot");
        if (redDotTr == null)
            return;
        var redDot = redDotTr.GetComponent<RedDot>();
        if (redDot == null)
            return;

        redDot.m_EventType = "FriendSlot";

        // Hides the dot before any check, so a reused row object does not keep a dot from its
        // earlier entry.
        redDot.gameObject.SetActive(false);
        // The extra follower row has no friend, so its dot stays hidden.
        if (idx < m_FriendList.Count)
        {
            var friend = m_FriendList[idx];
            if (FriendManager.NewFriendUSN.Contains(friend.account.usn) || FriendManager.NewFollowerUSN.Contains(friend.account.usn))
                redDot.gameObject.SetActive(true);

            redDot.UpdateData();
        }
        
    }

    //친구 데이터 세팅
    public virtual void SetData(FriendListType type, bool isAllRecv = false)
    {
        m_isAllRecv = isAllRecv;

        m_CurListType = type;
        //초기 세팅
        m_FriendList = FriendManager.m_FriendList[type];

        // Applies the currently selected sort order, which also resets the view and its scroll
        // position.
        OnSort(m_CharSortUI.SortType);
    }

    //정렬
    protected void OnSort(CharSortUI.SortTypes type)
    {
        // Sort builds a new list rather than sorting in place.
        m_FriendList = Sort(type, m_FriendList);
        
        m_ListView.Reset();
        m_ListView.RefreshInitPanelPos();    //스크롤 초기화 한거 적용 시켜...
    }

    /// <summary>
    /// Every order is descending. Star puts grade 5 level 10 before grade 5 level 3, and both
    /// before grade 4 level 50. Any unmatched type falls back to the Star order. Attack, HP and
    /// Defence have no second key, so equal values keep their input order, because LINQ ordering is
    /// stable.
    /// </summary>
    public static List<FriendCharInfo> Sort(CharSortUI.SortTypes type, List<FriendCharInfo> lst)
    {
        if (type == CharSortUI.SortTypes.Star)
            return lst.OrderByDescending(a => a.Actor.Status.GRADE).ThenByDescending(a => a.account.level).ToList();
        else if (type == CharSortUI.SortTypes.Level)
            return lst.OrderByDescending(a => a.account.level).ThenByDescending(a => a.Actor.Status.GRADE).ToList();
        else if (type == CharSortUI.SortTypes.Attack)
            return lst.OrderByDescending(a => a.Actor.Stats[StatTypes.Attack]).ToList();
        else if (type == CharSortUI.SortTypes.HP)
            return lst.OrderByDescending(a => a.Actor.Stats[StatTypes.Health]).ToList();
        else if (type == CharSortUI.SortTypes.Defence)
            return lst.OrderByDescending(a => a.Actor.Stats[StatTypes.Defence]).ToList();
        else if (type == CharSortUI.SortTypes.Attribute)
            return lst.OrderByDescending(a => a.Actor.Status.ATTR).ThenByDescending(a => a.Actor.Status.GRADE).ToList();
        else
            return lst.OrderByDescending(a => a.Actor.Status.GRADE).ThenByDescending(a => a.account.level).ToList();

    }

}
