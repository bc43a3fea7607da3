/*
 * Friend-invite popup for a party room, built on the friend popup with a PartyInviteFriendList as
 * its list. Start loads the follow list and enables the invite-all button only when at least one
 * listed friend is online. OK sends one invite request for every friend whose selection flag is
 * true, then closes.
 */
using System.Collections.Generic;
using UnityEngine;
using fastJSON;

public class PartyInviteFriendDialog : PopFriends
{
    public GameObject m_SlotPrefab;
    public UIButton m_btnInviteAll;

    public static void pop(MonoBehaviour under = null)
    {
        var dlg = A2X_UI_Base.AddUI<PartyInviteFriendDialog>("Prefabs/In_Asset/UI/Party/PartyInviteFriendDialog", false);
        if (dlg != null && under != null)
        {
            // With a caller given, the popup is drawn one depth step above the caller's panel.
            UI_Utill.SetPanelDepthUp(under.gameObject, dlg.gameObject, 1, true);
        }
    }

    private void Awake()
    {
        m_SlotPrefab.SetActive(false);
    }

    private void Start()
    {
        UI_Utill.ButtonEnable(m_btnInviteAll, false, Color.gray);
        // The invite-all button stays disabled until the follow list has loaded and shows an
        // online friend.
        FriendManager.RequestFollowList(1, false, () =>
        {
            m_FriendList.SetData(FriendListType.Follow);
            var onLineCount = 0;
            foreach (var item in m_FriendList.friendList)
            {
                if (item.account.is_online == false)
                    continue;
                onLineCount++;
            }
            if (onLineCount > 0)
            {
                UI_Utill.ButtonEnable(m_btnInviteAll, true, Color.white);
            }
        }, true);
    }

    public void OnBtnAllInvite()
    {
        ((PartyInviteFriendList)m_FriendList).OnBtnAllInvite();
    }

    public void OnBtnOK()
    {
        List<string> friendUsnList = new List<string>();
        foreach (var item in ((PartyInviteFriendList)m_FriendList).SelectList)
        {
            if (item.Value)
            {
                friendUsnList.Add(item.Key);
            }
        }

        // With nothing selected, no request is sent and the dialog just closes.
        if (friendUsnList.Count > 0)
        {
            ClientNet.webSocket.REQ_InviteParty(friendUsnList, (rcode, data) =>
            {
                if (rcode == 0)
                {
                    // 초대를 보냈습니다.
                    var msg = LocalizeManager.Translate("KEY_SendPartyInviteMessage");
                    popSmallNotice.Pop(msg, 2f);
                }
                else
                {
                    ClientNet.popErrorMsgBox(rcode, string.Empty);
                }
            });
        }
        // The dialog is destroyed without waiting for the reply; the reply later shows only a
        // notice or an error box.
        GameObject.Destroy(this.gameObject);
    }
}
