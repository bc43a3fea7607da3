using System;
using System.Collections.Generic;
using fastJSON;

/// <summary>
/// The player's friend lists (follows, followers, recent helpers, recommendations, search), fetched
/// from the web API, and the players who newly followed (NewFollowerUSN) or followed back
/// (NewFriendUSN) since the friends popup was last closed.
/// </summary>
public class FriendManager : MonoSingleton<FriendManager>
{
    const int FOLLOWER_PAGE_LIMIT = 20;
    const int RECOMMEND_LIMIT = 10;

    public static Dictionary<FriendListType, List<FriendCharInfo>> m_FriendList = MakeLists();
    public static List<string> NewFriendUSN = new List<string>();
    public static List<string> NewFollowerUSN = new List<string>();

    static int ms_RecommendPage = 1;

    static Dictionary<FriendListType, List<FriendCharInfo>> MakeLists()
    {
        var lists = new Dictionary<FriendListType, List<FriendCharInfo>>();
        foreach (FriendListType type in Enum.GetValues(typeof(FriendListType)))
            lists.Add(type, new List<FriendCharInfo>());
        return lists;
    }

    /// <summary>
    /// A new player session starts with empty lists.
    /// </summary>
    public void Init()
    {
        foreach (var pair in m_FriendList)
            Clear(pair.Value);
        NewFriendUSN.Clear();
        NewFollowerUSN.Clear();
        ms_RecommendPage = 1;
    }

    public static List<FriendCharInfo> GetList(FriendListType type)
    {
        return m_FriendList[type];
    }

    public static bool isFollow(string usn)
    {
        return m_FriendList[FriendListType.Follow].Exists(f => f.account.usn == usn);
    }

    public static bool isFollow(CActor actor)
    {
        return actor != null && isFollow(actor.Status.USN);
    }

    public static bool isFollower(string usn)
    {
        return m_FriendList[FriendListType.Follower].Exists(f => f.account.usn == usn)
            || m_FriendList[FriendListType.Follow].Exists(f => f.account.usn == usn && f.friend.is_follower);
    }

    public static bool isFollower(CActor actor)
    {
        return actor != null && isFollower(actor.Status.USN);
    }

    public static void Follow(string usn, Action onSuccess)
    {
        ClientNet.webServer.REQ_FriendFollow(usn, (rcode, data) =>
        {
            if (rcode == 0 && onSuccess != null)
                onSuccess();
        });
    }

    public static void Unfollow(string usn, Action onSuccess)
    {
        ClientNet.webServer.REQ_FriendUnfollow(usn, (rcode, data) =>
        {
            if (rcode == 0 && onSuccess != null)
                onSuccess();
        });
    }

    /// <summary>
    /// isCheckNew marks the entries the server flags is_new as new friends (the lobby's first
    /// fetch).
    /// </summary>
    public static void RequestFollowList(int sort, bool isShowPrgs, Action onRecv, bool isCheckNew = false)
    {
        ClientNet.webServer.REQ_FollowingList(sort, (rcode, data) =>
        {
            if (rcode != 0)
                return;
            SetList(FriendListType.Follow, data, isCheckNew ? NewFriendUSN : null);
            if (onRecv != null)
                onRecv();
        }, isShowPrgs);
    }

    /// <summary>
    /// Followers come in pages: isStart fetches the first page anew, else the next page is added.
    /// onRecv gets true once the last page has arrived.
    /// </summary>
    public static void RequestFollowerList(bool isStart, int sort, Action<bool> onRecv, bool isCheckNew = false)
    {
        List<FriendCharInfo> list = m_FriendList[FriendListType.Follower];
        int offset = isStart ? 0 : list.Count;
        ClientNet.webServer.REQ_FollowerList(offset, FOLLOWER_PAGE_LIMIT, sort, !isCheckNew, (rcode, data) =>
        {
            if (rcode != 0)
                return;
            List<FriendCharInfo> page = Parse(data, isCheckNew ? NewFollowerUSN : null);
            if (isStart)
                Clear(list);
            list.AddRange(page);
            if (onRecv != null)
                onRecv(page.Count < FOLLOWER_PAGE_LIMIT);
        });
    }

    /// <summary>
    /// helpType "Normal" or "Party": the players who helped recently in that kind of battle.
    /// </summary>
    public static void RequestHelpersList(string helpType, Action onRecv)
    {
        FriendListType type = helpType == "Party" ? FriendListType.Helper_Party : FriendListType.Helper_Normal;
        ClientNet.webServer.REQ_HelperList(helpType, (rcode, data) =>
        {
            if (rcode != 0)
                return;
            SetList(type, data, null);
            if (onRecv != null)
                onRecv();
        });
    }

    /// <summary>
    /// isFirst starts from the first page; a refresh asks for the next one.
    /// </summary>
    public static void RequestFriendRecommendList(bool isFirst, Action onRecv)
    {
        ms_RecommendPage = isFirst ? 1 : ms_RecommendPage + 1;
        ClientNet.webServer.REQ_FriendsRecommendList(ms_RecommendPage, RECOMMEND_LIMIT, (rcode, data) =>
        {
            if (rcode != 0)
                return;
            // Past the last page the recommendations start over.
            if ((data == null || data.Count == 0) && ms_RecommendPage > 1)
            {
                RequestFriendRecommendList(true, onRecv);
                return;
            }
            SetList(FriendListType.Recommand, data, null);
            if (onRecv != null)
                onRecv();
        });
    }

    public static void UserSearching(string nickName, Action onRecv)
    {
        ClientNet.webServer.REQ_CharacterSearch(nickName, (rcode, data) =>
        {
            if (rcode != 0)
                return;
            SetList(FriendListType.Search, data, null);
            if (onRecv != null)
                onRecv();
        });
    }

    public static void RemoveNewUser(string usn)
    {
        NewFriendUSN.Remove(usn);
        NewFollowerUSN.Remove(usn);
        RedDotMgr.UpdateAllList();
    }

    /// <summary>
    /// ZSP_FOLLOW_EVENT: usn started following me.
    /// </summary>
    public static void RecvFromGameServerFollow(string usn)
    {
        if (!NewFollowerUSN.Contains(usn))
            NewFollowerUSN.Add(usn);
        RedDotMgr.UpdateAllList();
    }

    /// <summary>
    /// ZSP_FOLLOW_BACK_EVENT: usn followed me back, so we are friends.
    /// </summary>
    public static void RecvFromGameServerFollowBack(string usn)
    {
        if (!NewFriendUSN.Contains(usn))
            NewFriendUSN.Add(usn);
        RedDotMgr.UpdateAllList();
    }

    static void SetList(FriendListType type, JsonData data, List<string> newUSN)
    {
        List<FriendCharInfo> list = m_FriendList[type];
        Clear(list);
        list.AddRange(Parse(data, newUSN));
    }

    static void Clear(List<FriendCharInfo> list)
    {
        list.ForEach(f => f.Release());
        list.Clear();
    }

    /// <summary>
    /// The answer's data is an array of entries (a single entry object is taken as one).
    /// </summary>
    static List<FriendCharInfo> Parse(JsonData data, List<string> newUSN)
    {
        List<FriendCharInfo> result = new List<FriendCharInfo>();
        if (data == null)
            return result;
        if (data.ContainsKey("account"))
        {
            result.Add(FriendCharInfo.Create(data));
            return result;
        }
        for (int i = 0; i < data.Count; i++)
        {
            JsonData entry = data[i] as JsonData;
            if (entry == null)
                continue;
            FriendCharInfo info = FriendCharInfo.Create(entry);
            if (newUSN != null && info.friend.is_new && !newUSN.Contains(info.account.usn))
                newUSN.Add(info.account.usn);
            result.Add(info);
        }
        return result;
    }
}
