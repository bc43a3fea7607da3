/*
 * Friend list for party invites that keeps a per-friend selection flag keyed by usn. SetData
 * narrows the follow list to invitable friends and resets every flag to false. Row updates and
 * slot clicks read and write the same dictionary, so a selection survives row reuse while
 * scrolling.
 */
using fastJSON;
using System.Collections.Generic;

public class PartyInviteFriendList : FriendList
{
    Dictionary<string, bool> m_SelectLists = new Dictionary<string, bool>();

    public Dictionary<string, bool> SelectList
    {
        get
        {
            return m_SelectLists;
        }
    }

    protected override void UpdateList(int idx, UnityEngine.GameObject listObj)
    {
        base.UpdateList(idx, listObj);

        var slot = listObj.GetComponent<PartyInviteFriendSlot>();
        slot.On_Select = OnSelectInvite;
        bool isInvite;
        // Rows are reused while scrolling, so each row's checkbox is restored from the dictionary;
        // a usn missing from it counts as not invited.
        if (!m_SelectLists.TryGetValue(slot.GetFriendInfo.account.usn, out isInvite))
        {
            isInvite = false;
        }
        slot.SetInvtieState(isInvite);
    }

    public override void SetData(FriendListType type, bool isAllRecv = false)
    {
        m_isAllRecv = isAllRecv;

        m_CurListType = type;
        var partyOpenLevel = GameVarData.PARTY_OPEN_RANK_LEVEL;
        // Keeps friends who follow and are followed back, whose level is at least the party open
        // level, and who are not already in the party room.
        m_FriendList = FriendManager.m_FriendList[type].FindAll(a => a.friend.is_follow
            && a.friend.is_follower && a.account.level >= partyOpenLevel && PartyGameManager.PartyRoomData.GetPlayer(a.account.usn) == null);

        OnSort(m_CharSortUI.SortType);

        // The flags are rebuilt from the filtered list, so earlier selections are cleared; a usn
        // appearing twice would make Add throw.
        m_SelectLists.Clear();
        foreach (var item in m_FriendList)
        {
            m_SelectLists.Add(item.account.usn, false);
        }
    }

    public void OnBtnAllInvite()
    {
        foreach (var item in m_FriendList)
        {
            if (item.account.is_online == false)
                continue;
            // Only online friends are marked; offline friends keep their current flag.
            m_SelectLists[item.account.usn] = true;
        }
        m_ListView.Refresh(false);
    }

    public void OnSelectInvite(string usn, bool isSelect)
    {
        // The indexer adds the usn when it is not already present, so this never throws on an
        // unknown key.
        m_SelectLists[usn] = isSelect;
    }
}
