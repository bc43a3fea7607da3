/*
 * One chat bubble variant. SetChatMsg fills the message label and, for player chat, the name,
 * relative time, bubble sprite, character icon and channel. The CheckTime coroutine keeps the
 * relative time current by sleeping until the next unit boundary. That coroutine is stopped for
 * non-chat data and restarted from OnEnable, because Unity stops coroutines when an object is
 * deactivated.
 */
using UnityEngine;
using System.Collections;

// 채팅 하나를 표시

public class ChatMessagePiece : MonoBehaviour
{
    ChatData m_Data;
    public UILabel m_ChatMsgLabel;
    public UILabel m_IDLabel;
    public UISprite m_BallonSprite;
    public UILabel m_ChatTypeLabel;
    public UILabel m_TimeLabel;
    public UISprite m_CharFace;

    public UILabel m_Channel;

    /// <summary>
    /// Captured in Awake before any text is set, and used as the wrap width and the minimum height.
    /// </summary>
    private float m_defalutWidth;
    private float m_defalutHeight;

    private Coroutine m_CoroutineTimeCheck;

    public int Height
    {
        // Player chat measures the name label plus the bubble, other messages the message label
        // alone, and the result never drops below the default height: with a name of 20, a bubble
        // of 60 and a default of 70 it returns 80.
        get
        {
            int height = 0;
            if (m_Data.IsChatMessage)
            {
                height = (m_IDLabel.height + m_BallonSprite.height);
            }
            else
            {
                height = m_ChatMsgLabel.height;
            }

            return height > (int)m_defalutHeight ? height : (int)m_defalutHeight;
        }
    }

    void Awake()
    {
        m_defalutWidth = m_ChatMsgLabel.width;
        m_defalutHeight = GetComponent<UIWidget>().height;
    }

    void OnEnable()
    {
        if (m_Data != null)
        {
            if (m_Data.IsChatMessage)
            {
                CheckMsgTime();
            }
        }
    }

    public void SetChatMsg(ChatData data)
    {
        m_Data = data;

        SetChatMsg(m_Data.msg);

        // Non-chat messages skip the name, time, icon and channel, and any time coroutine left
        // over from earlier data is stopped.
        if (data.IsChatMessage == false)
        {
            if (m_CoroutineTimeCheck != null)
            {
                StopCoroutine(m_CoroutineTimeCheck);
                m_CoroutineTimeCheck = null;
            }

            return;
        }

        // A whisper sent by the local user shows the recipient through the localized whisper key
        // instead of the sender's nickname.
        if ((data.chatType == Dalsanex.Net.Constants.ChatTypes.CHAT_WHISPER) && (data.usn == UserAccount.USN))
        {
            string name = LocalizeManager.Translate("KEY_WhisperName", data.target_name);
            SetID(name);
        }
        else
        {
            SetID(m_Data.nick_name);
        }
        SetTimeLabel(m_Data.messageTime);
        CheckMsgTime();
        SetChatTypeColor(m_Data.chatType);

        SetIcon(data);

        m_Channel.text = "CH:" + m_Data.channel;
    }

    private void SetChatMsg(string msg)
    {
        // Measures the text on one unbounded line first. If it is wider than the default width,
        // the label switches to wrapping at that width and the text is assigned again so it is
        // laid out in the new mode.
        m_ChatMsgLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        m_ChatMsgLabel.text = msg;

        if (m_ChatMsgLabel.printedSize.x > m_defalutWidth)
        {
            m_ChatMsgLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
            m_ChatMsgLabel.width = (int)m_defalutWidth;
            m_ChatMsgLabel.text = msg;
        }

        m_ChatMsgLabel.UpdateNGUIText();

        if (m_BallonSprite != null)
        {
            m_BallonSprite.Update();
        }
    }

    private void SetID(string id)
    {
        m_IDLabel.text = id;        
    }

    private void SetTimeLabel(System.DateTime time)
    {
        // Compares against local time and truncates each unit, so 90 minutes reads as 1 hour and
        // 47 hours as 1 day.
        System.TimeSpan diffTime = (System.DateTime.Now - time);
        string message;

        if (diffTime.TotalSeconds < 60)
        {
            message = LocalizeManager.Translate("KEY_JustBefore");
        }
        else if (diffTime.TotalMinutes < 60)
        {
            message = LocalizeManager.Translate("KEY_MinutesSgo", (int)diffTime.TotalMinutes);
        }
        else if (diffTime.TotalHours < 24)
        {
            message = LocalizeManager.Translate("KEY_HoursAgo", (int)diffTime.TotalHours);
        }
        else
        {
            message = LocalizeManager.Translate("KEY_DaysAgo", (int)diffTime.TotalDays);
        }

        m_TimeLabel.text = message.ToString();
    }

    private void CheckMsgTime()
    {
        // A coroutine cannot start on an inactive object, so an inactive piece leaves the timer to
        // OnEnable.
        if (gameObject.activeInHierarchy == true)
        {
            if (m_CoroutineTimeCheck != null)
            {
                StopCoroutine(m_CoroutineTimeCheck);
            }

            m_CoroutineTimeCheck = StartCoroutine(CheckTime());
        }
    }

    private IEnumerator CheckTime()
    {
        while (true)
        {
            System.TimeSpan diffTime = (System.DateTime.Now - m_Data.messageTime);
            float wait = 0.0f;
            if (diffTime.TotalSeconds < 60)
            {
                // Waits only until the label's current unit changes: 30 s old waits 30 s, 5 min 20
                // s waits 40 s, 3 h 15 min waits 45 min, and 2 d 5 h waits 19 h.
                wait = 60 - (float)diffTime.TotalSeconds;
            }
            else if (diffTime.TotalMinutes < 60)
            {
                int waitSec = 60 - diffTime.Seconds;
                wait = waitSec;
            }
            else if (diffTime.TotalHours < 24)
            {
                int waitMin = 60 - diffTime.Minutes;
                wait = waitMin * 60;
            }
            else
            {
                int waitHour = 24 - diffTime.Hours;
                wait = waitHour * 60 * 60;
            }

            SetTimeLabel(m_Data.messageTime);

            yield return new WaitForSeconds(wait);
        }
    }

    private void SetChatTypeColor(Dalsanex.Net.Constants.ChatTypes type)
    {
        // Chat types not listed keep the sprite name the bubble already has.
        switch (type)
        {
            case Dalsanex.Net.Constants.ChatTypes.CHAT_TALK:
                m_BallonSprite.spriteName = "bg_chat_talk_all";
                break;
            case Dalsanex.Net.Constants.ChatTypes.CHAT_TALK_PARTY:
                m_BallonSprite.spriteName = "bg_chat_talk_party";
                break;
            case Dalsanex.Net.Constants.ChatTypes.CHAT_WHISPER:
                m_BallonSprite.spriteName = "bg_chat_talk_direct";
                break;
        }
    }

    private void SetIcon(ChatData data)
    {
        //캐릭터(아군 UI, Dead_Screen.cs 참고)
        if (data.char_type == Dalsanex.Net.Constants.CharacterTypes.Hero)
        {
            var heroInfo = HeroData.GetDataByJob(data.id);
            if (heroInfo != null)
            {
                // Hero icons append the lower-cased first letter of the gender name, so Icon
                // "knight" with a gender named Male gives "icon_knight_m".
                string iconName = "icon_" + heroInfo.Icon + "_" + data.gender_type.ToString().ToLower()[0];
                UI_Utill.setTexture(m_CharFace, "iconJob", iconName, true);
            }
        }
        else if (data.char_type == Dalsanex.Net.Constants.CharacterTypes.Ally)
        {
            var heroLobbyCharInfo = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(data.id);
            if (heroLobbyCharInfo != null)
            {
                string iconName = "icon_" + heroLobbyCharInfo.Icon;
                UI_Utill.setTexture(m_CharFace, "iconJob", iconName, true);
            }
        }
    }
}
