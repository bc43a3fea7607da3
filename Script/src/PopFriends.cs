/*
 * Shows a friends popup with four tabs: follows, recent helpers, recommendations and search. Each
 * tab handler hides the other sub-panels, records the list type, and asks FriendManager for data;
 * the completion callback then passes that type to m_FriendList.SetData. Follow and follower
 * fetches also refresh the count labels through UpdateToggle. Closing the popup clears the
 * new-friend markers. A shared help bubble can be attached to any clicked button and fades out on
 * a timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopFriends : A2X_PopupBase
{
    public GameObject m_SubToggleMyFriend;
    public GameObject m_SubToggleRecentHelper;
    public GameObject m_SubToggleRecommand;
    public GameObject m_SubToggleSearchFriend;

    public UISprite m_OverlapMessage;
    public UILabel m_SearchFriendLabel;
    public UILabel m_lblFollow;
    public UILabel m_lblFollower;
    public FriendList m_FriendList;

    /// <summary>
    /// Every handler and callback shares this field. Callbacks read it when they run, not when the
    /// request was sent, so it must name the list that should be shown at that moment.
    /// </summary>
    FriendListType m_CurrentFriendListType;

    public static void pop(MonoBehaviour under)
    {
        // Unlike the other popups, under is dereferenced without a null check when the popup is
        // created.
        var popup = A2X_UI_Base.AddUI<PopFriends>("Prefabs/In_Asset/NGUI/Lobby/PopFriends", false);
        // If AddUI returns null, the popup is skipped silently and no depth is set.
        if (popup != null)
        {
            UI_Utill.SetPanelDepthUp(under.gameObject, popup.gameObject);
        }
    }

    void Start()
    {
        // This fills the count labels from whatever FriendManager already has cached, before any
        // request is made.
        UpdateToggle();
    }

    protected override void OnDestroy()
    {
        // The base teardown runs first; the marker clearing afterward does not depend on the
        // popup's objects.
        base.OnDestroy();

        // Closing clears the new-friend and new-follower markers, then refreshes red dots so the
        // badges drop.
        FriendManager.NewFriendUSN.Clear();
        FriendManager.NewFollowerUSN.Clear();
        RedDotMgr.UpdateAllList();
    }


    public void OnToggleMyFriend()
    {
        // NGUI fires toggle handlers on both check and uncheck; only the newly checked toggle
        // loads its list.
        if (UIToggle.current.value == true)
        {
            // The sub-panels are cleared first so that exactly one is active after the switch.
            SubToggleDisable();
            m_SubToggleMyFriend.SetActive(true);
            m_CurrentFriendListType = FriendListType.Follow;

            // This is the only tab whose callback also calls UpdateToggle. The helper and
            // recommendation tabs leave the count labels as they were.
            FriendManager.RequestFollowList(1, true,
                () =>
                {
                    m_FriendList.SetData(m_CurrentFriendListType);
                    UpdateToggle();
                });
        }
    }

    public void OnToggleRecentHelper()
    {
        if (UIToggle.current.value == true)
        {
            SubToggleDisable();
            m_SubToggleRecentHelper.SetActive(true);
            m_CurrentFriendListType = FriendListType.Helper_Normal;


            // This sends the same request as OnClickRecentHelperNormal, so the helper tab opens on
            // the normal sub-list.
            FriendManager.RequestHelpersList("Normal"
                , () =>
                {
                    m_FriendList.SetData(m_CurrentFriendListType);
                });
        }
    }

    public void OnToggleRecommandFriend()
    {
        if (UIToggle.current.value == true)
        {
            SubToggleDisable();
            m_SubToggleRecommand.SetActive(true);
            m_CurrentFriendListType = FriendListType.Recommand;

            FriendManager.RequestFriendRecommendList(true,
            () =>
            {
                m_FriendList.SetData(m_CurrentFriendListType);
            });

        }
    }

    public void OnToggleSearchFriend()
    {
        if (UIToggle.current.value == true)
        {
            SubToggleDisable();
            m_SubToggleSearchFriend.SetActive(true);
            m_CurrentFriendListType = FriendListType.Search;

            // No request is sent here, so the tab shows whatever search results are cached. A new
            // search only starts from OnClickSearchFriend.
            m_FriendList.SetData(m_CurrentFriendListType, false);
        }
    }

    void SubToggleDisable()
    {
        m_SubToggleMyFriend.SetActive(false);
        m_SubToggleRecentHelper.SetActive(false);
        m_SubToggleRecommand.SetActive(false);
        m_SubToggleSearchFriend.SetActive(false);
    }

    /// <summary>
    /// This redraws the current list from cache without contacting the server, then refreshes the
    /// counts. An external caller can use it after changing FriendManager's data.
    /// </summary>
    public void UpdateList()
    {
        m_FriendList.SetData(m_CurrentFriendListType, false);
        UpdateToggle();
    }

    /// <summary>
    /// Counts read from FriendManager's cached lists, so call after a request completes. The
    /// follower cap shown is a fixed 999.
    /// </summary>
    public void UpdateToggle()
    {
        List<FriendCharInfo> friendList;

        friendList = FriendManager.GetList(FriendListType.Follow);
        // The labels are tested with Unity's object truth check, so a missing label is skipped
        // rather than throwing.
        if (m_lblFollow)
        {
            // With 12 cached follows and a max_follow of 50, the label reads as the localized word
            // followed by (12/50).
            m_lblFollow.text = string.Format("{0}({1}/{2})", LM.Tr("KEY_Follow"), friendList.Count.ToString(), PlayerHeros.Account.max_follow);
        }

        friendList = FriendManager.GetList(FriendListType.Follower);

        if (m_lblFollower)
        {
            m_lblFollower.text = string.Format("{0}({1}/{2})", LM.Tr("KEY_Follower"), friendList.Count.ToString(), 999);
        }
    }

    /// <summary>
    /// This switches to the follow sub-list inside the my-friends panel without touching the
    /// sub-panels, unlike OnToggleMyFriend.
    /// </summary>
    public void OnClickFollowCheck()
    {
        if (UIToggle.current.value == true)
        {
            m_CurrentFriendListType = FriendListType.Follow;
            FriendManager.RequestFollowList(1, true,
            () =>
            {
                m_FriendList.SetData(m_CurrentFriendListType);
                UpdateToggle();
            });
        }
    }

    public void OnClickFollowerCheck()
    {
        if (UIToggle.current.value)
        {
            GetFollowers(true);
        }
    }

    /// <summary>
    /// The list type is set before the request, because the callback reads it. OnClickFollowerCheck
    /// passes true for isStart; other callers may pass false.
    /// </summary>
    public void GetFollowers(bool isStart)
    {
        m_CurrentFriendListType = FriendListType.Follower;
        // isAllRecv tells the list whether every follower page has arrived.
        FriendManager.RequestFollowerList(isStart, 1, delegate(bool isAllRecv)
        {
            m_FriendList.SetData(m_CurrentFriendListType, isAllRecv);
            UpdateToggle();
        });
    }

    public void OnClickIncreaseFollowCount()
    {
        A2X.Log("OnClickIncreaseFollowCount");

        PopSlotExpand.Pop("follow", this);
    }

    /// <summary>
    /// The helper sub-tabs only change the list type and request. The recent-helper panel stays
    /// active.
    /// </summary>
    public void OnClickRecentHelperParty()
    {
        if (UIToggle.current.value == true)
        {
            m_CurrentFriendListType = FriendListType.Helper_Party;

            FriendManager.RequestHelpersList("Party"
                , () =>
                {
                    m_FriendList.SetData(m_CurrentFriendListType);
                });
        }
    }

    public void OnClickRecentHelperNormal()
    {
        if (UIToggle.current.value == true)
        {
            m_CurrentFriendListType = FriendListType.Helper_Normal;

            FriendManager.RequestHelpersList("Normal"
                , () =>
                {
                    m_FriendList.SetData(m_CurrentFriendListType);
                });
        }
    }

    /// <summary>
    /// This is a button, not a toggle, so there is no check on the current value. It requests with
    /// false and displays the list with false as well.
    /// </summary>
    public void OnClickRefreshRecommandFriend()
    {
        m_CurrentFriendListType = FriendListType.Recommand;
        FriendManager.RequestFriendRecommendList(false,
            () =>
            {
                m_FriendList.SetData(m_CurrentFriendListType, false);
            });
    }

    public void OnClickSearchFriend()
    {
        m_CurrentFriendListType = FriendListType.Search;

        // The label shows the placeholder text when empty, so that text counts as no input.
        if (m_SearchFriendLabel.text == LM.Tr("KEY_InputNickName")
            || m_SearchFriendLabel.text.IsNullOrEmpty())
        {
            PopTitleMsgBox.Pop(this, string.Empty, LM.Tr("KEY_InputNickName"));
        }
        else
        {
            // Nicknames shorter than 2 characters are rejected before any request.
            int LEN = 2;
            if (m_SearchFriendLabel.text.Length < LEN)
            {
                PopTitleMsgBox.Pop(this, string.Empty, LM.Tr("KEY_NickNameSearchLengthError", new object[] { LEN }));
            }
            else
            {
                FriendManager.UserSearching(m_SearchFriendLabel.text, () =>
                {
                    List<FriendCharInfo> friendList = FriendManager.GetList(m_CurrentFriendListType);


                    // On an empty result, only a message box appears and SetData is not called, so
                    // the list keeps its previous contents.
                    if (friendList.Count == 0) // no search result
                        PopTitleMsgBox.Pop(this, LM.Tr("KEY_SearchResult"), LM.Tr("KEY_SearchResultMessage"));
                    else
                        m_FriendList.SetData(m_CurrentFriendListType, false);
                });
            }
        }
    }

    #region Overlap Message       

    /// <summary>
    /// Reparents the shared message to the clicked button; restarting the coroutine by name resets
    /// the 2s timer on repeat clicks.
    /// </summary>
    public void OverlapHelpMessage(GameObject clickBtn)
    {
        m_OverlapMessage.gameObject.SetActive(true);
        // Because the bubble is reparented, it follows the clicked button and sits at a fixed
        // offset in that button's local space.
        m_OverlapMessage.transform.parent = clickBtn.transform;
        m_OverlapMessage.transform.localPosition = new Vector3(185, -22);

        // Stopping by name only works because the coroutine was started by the same string.
        // Starting it with an IEnumerator would leave the old timer running.
        StopCoroutine("OverlapLifeTime");
        StartCoroutine("OverlapLifeTime");
    }

    IEnumerator OverlapLifeTime()
    {
        yield return new WaitForSeconds(2.0f);

        // Fades from 1 to 0 over 1s, then hides so the next show starts visible.
        UI_Tweener.TweenAlpha(m_OverlapMessage.gameObject, 1.0f, 1.0f, 0.0f, () =>
        {
            m_OverlapMessage.gameObject.SetActive(false);
            m_OverlapMessage.alpha = 1.0f;
        });
    }

    #endregion
}
