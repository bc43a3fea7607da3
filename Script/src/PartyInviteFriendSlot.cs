/*
 * Shows one friend row in a party invite list. Online friends can be toggled between invite and
 * selected, while offline friends show how long ago they last connected. SetData fills the row
 * through the base class, then grays out and disables the invite button for offline friends. A
 * button press flips the selection through SetInvtieState and reports the friend's usn and the new
 * state to whoever set On_Select.
 */
using UnityEngine;
using System;
using fastJSON;

public class PartyInviteFriendSlot : FriendSimpleInfo
{
    public UIButton m_InviteButton;
    public UILabel m_InviteLabel;

    bool m_IsSelect = false;
    public bool IsSelect { get { return m_IsSelect; } }

    /// <summary>
    /// Receives the friend's account usn and whether the row is now selected; if it is left null,
    /// the selection still changes but nobody is told.
    /// </summary>
    public Action<string, bool> On_Select;

    public override void SetData(FriendCharInfo info, FriendListType listType, bool isAllRecv = false)
    {
        base.SetData(info, listType, isAllRecv);

        if(info.account.is_online == true)
        {
            UI_Utill.SetGrayScale(m_InviteButton.gameObject, false);
            m_InviteButton.enabled = true;
        }
        else
        {
            UI_Utill.SetGrayScale(m_InviteButton.gameObject, true);
            m_InviteButton.enabled = false;
        }
    }

    public void OnBtnSelect()
    {
        SetInvtieState(!m_IsSelect);

        if(On_Select != null)
            On_Select(GetFriendInfo.account.usn, m_IsSelect);
    }
    public void SetInvtieState(bool isSelect)
    {
        m_IsSelect = isSelect;
        if (m_IsSelect == true)
        {
            m_InviteButton.normalSprite = "btn_shop_green";
            m_InviteLabel.text = LocalizeManager.Translate("KEY_Select");
        }
        else
        {
            m_InviteButton.normalSprite = "btn_square_01";
            m_InviteLabel.text = LocalizeManager.Translate("KEY_Invite");
        }
    }

    protected override void SetInfoLabel(FriendCharInfo info)
    {
        if (info.account.is_online)
        {
            m_InfoLabel.text = LM.Tr("KEY_Connected");
            m_InfoLabel.color = Utils.ColorInt(254, 241, 110);
        }
        else
        {
            //최종 접속 시간
            float time = info.last_login;

            // last_login is split as a count of seconds: 90000 gives day 1 and the day text; 5400
            // gives day 0, hour 1, min 30 and the hour-minute text; 1800 gives hour 0 and the
            // 30-minute text.
            int day = (int)(time / 24 / 3600);
            if (day > 0)
            {
                m_InfoLabel.text = LM.Tr("KEY_LastConnect_Day", day);
            }
            else
            {
                int hour = (int)((int)(time / 3600) % 24);
                int min = (int)((int)(time / 60) % 60);

                if (hour > 0)
                    m_InfoLabel.text = LM.Tr("KEY_LastConnect_HourMinute", hour, min);
                else
                    m_InfoLabel.text = LM.Tr("KEY_LastConnect_Minute", min);
            }

            m_InfoLabel.color = Color.white;
        }
    }
}
