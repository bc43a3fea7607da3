/*
 * One chat row that holds four background variants and shows only the one GetMessageUI picks for
 * each message. Its reported height is that variant's height plus m_damping, and list layouts use
 * this height to place the next row.
 */
using UnityEngine;
using System.Collections.Generic;

// 채팅 하나를 표시

public class ChatMessage : UIPoolParent
{
    /// <summary>
    /// Gap added to every row height, so a piece height of 80 makes the row report 90.
    /// </summary>
    public int m_damping = 10;
    public ChatMessagePiece m_RightMessage;
    public ChatMessagePiece m_LeftMessage;
    public ChatMessagePiece m_SystemMessage;
    public ChatMessagePiece m_NoticeMessage;

    public ChatMessagePiece m_CurMessage;

    List<ChatMessagePiece> m_Messages = new List<ChatMessagePiece>();

    private string m_USN = string.Empty;
    public int Index { get; set; }

    /// <summary>
    /// Reads m_CurMessage, so the value is valid only after SetChatMsg has picked a piece.
    /// </summary>
    public override int m_Height
    {
        get { return m_CurMessage.Height + m_damping; }
    }

    void Awake()
    {
        m_Messages.Add(m_RightMessage);
        m_Messages.Add(m_LeftMessage);
        m_Messages.Add(m_SystemMessage);
        m_Messages.Add(m_NoticeMessage);
    }

    public void SetChatMsg(ChatData data)
    {
        m_CurMessage = GetMessageUI(data); 

        foreach (var message in m_Messages)
        {
            message.gameObject.SetActive( message == m_CurMessage );
        }

        if (null != m_CurMessage)
        {
            m_CurMessage.SetChatMsg(data);
        }

        // Names the GameObject after the message: text under 10 characters is used whole,
        // otherwise the first 10 characters plus "...".
        if (data.msg.Length < 10)
        {
            name = data.msg;
        }
        else
        {
            name = data.msg.Substring(0, 10) + "...";
        }

        m_USN = data.usn;
        Index = data.Index;
    }

    public void OnBtnCharacter()
    {
        if (m_USN.IsNullOrEmpty()) return;

        PopOtherInfo.Pop(m_USN, false, ChatDialog._instance);
    }

    public void SetNoUseMode()
    {
        // -1 marks a parked row that holds no message.
        Index = -1;
        gameObject.SetActive(false);
    }

    // 채팅 타입에 따른 배경 프레임 선택
    public ChatMessagePiece GetMessageUI(ChatData data)
    {
        // The checks run in order. A system message wins over a broadcast or info type, and only
        // after both is the sender compared with the local user to pick the right (own) or left
        // piece.
        ChatMessagePiece messageUI = null;

        if (data.isSystemMessage)
        {
            messageUI = m_SystemMessage;
        }
        else if ((data.chatType == Dalsanex.Net.Constants.ChatTypes.CHAT_BROADCAST) ||
                 (data.chatType == Dalsanex.Net.Constants.ChatTypes.CHAT_INFO))
        {
            messageUI = m_NoticeMessage;
        }
        else if (data.usn == UserAccount.USN)
        {
            messageUI = m_RightMessage;
        }
        else
        {
            messageUI = m_LeftMessage;
        }
        return messageUI;
    }
}
