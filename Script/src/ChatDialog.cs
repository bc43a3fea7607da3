/*
 * Runs the chat window: it turns Enter in the input field into a server chat or whisper request
 * and adds incoming messages that pass the current list filter to the message list. The current
 * input type and the selected list are static, so they outlast a destroyed and recreated dialog.
 * The instance sits in the static _instance from Awake until OnDestroy, and it listens for channel
 * name changes for that same span. Input starting with "/dbg" goes to OnCheatKey, and input
 * starting with "/d " is sent as a whisper.
 */
using System;
using UnityEngine;



public partial class ChatDialog : MonoBehaviour
{
	/// <summary>
	/// Cleared in OnDestroy, so static callers must check it for null.
	/// </summary>
	public static ChatDialog _instance;

	// UI
	public ChatMessageList	m_ChatLists;
	public SimpleChat		m_SimpleChat;
	public GameObject  		m_ChatDialog;
	public UIInput			m_Input;
	public UIToggle			m_ToggleAll;
	public UIToggle			m_ToggleNormal;
	public UIToggle			m_ToggleGuild;
	public UIToggle			m_ToggleParty;
	public UIToggle			m_ToggleWhisper;
	public TweenPosition	m_TwPos;

	public UILabel			m_NoticeLabel;
	public UILabel			m_ChannelLabel;
	public GameObject		m_ChannelListDummy;

	public GameObject		m_InputChatTypeButton;

// State
	static Dalsanex.Net.Constants.ChatTypes m_CurrentInputChatType = Dalsanex.Net.Constants.ChatTypes.CHAT_TALK;
	static ChatListType ms_CurrentChatList = ChatListType.All;
	/// <summary>
	/// Whisper target that ChangeInputChatType puts into the input as "/d &lt;name&gt; " the next
	/// time the whisper type is chosen.
	/// </summary>
	float m_ChatMaxHeight;
	string m_LastWhisper = string.Empty;
	/// <summary>
	/// Holds the last one-line message; it is set by DisplayOneLineChat.
	/// </summary>
	string m_SavedOneLineChatMessage = string.Empty;

/// 로직
	
	public static ChatDialog Create()
	{
		const string prefab = "Prefabs/In_Asset/UI/lobby/Chat/ChatDialog";
		GameObject go = NGUIScene.AddChild(prefab);
		return go.GetComponent<ChatDialog>();
	}

	void Awake()
	{
		_instance = this;
		
		// Starts on the All tab and keeps the full dialog hidden until ShowChatDialog opens it.
		m_ToggleAll.value = true;

		m_ChatDialog.gameObject.SetActive(false);

		if (!m_SavedOneLineChatMessage.IsNullOrEmpty())
		{
			m_SimpleChat.SetText(m_SavedOneLineChatMessage);
		}

		// Unsubscribed in OnDestroy; the direct call that follows fills in the label at once,
		// before any change event arrives.
		WebSocket.On_ChangeChannelName += UpdateChannelName;
		UpdateChannelName(WebSocket.channelName);
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
		BackKeyManager.Unsubscribe(BackKeyManager.BackKeyAction.ClosePopup, OnBtnClose);
	}

	void OnDestroy()
	{
		WebSocket.On_ChangeChannelName -= UpdateChannelName;
		_instance = null;
	}
	
	void AddChatListMessage(ChatListType type)
	{
		m_ChatLists.AddAllChatMessage(type);
	}

	// 인풋 엔트리
	// User가 Enter Key를 누르면
	//  - 커멘트인지 채팅 줄인지 판단한다.
	//     * 커맨드는    서버에 명령어 전송
	//     * 채팅의 경우 서버에 해당 채팅 줄 전송
	public void OnSubmit_ChatInput()
	{
		// Deselecting the input first means the field loses focus even when the text turns out to
		// be empty.
		string str = NGUIText.StripSymbols(m_Input.value);
		m_Input.isSelected = false;

		if(string.IsNullOrEmpty(str)) return;

		// 공백 체크
		string strTrim = str.Replace(" ", string.Empty);
		// Only spaces are removed for this check, so a line made only of spaces is dropped, but
		// the text that is sent keeps its spaces.
		if (strTrim.IsNullOrEmpty()) return;

		// A bare "/d" with no target or text is dropped.
		if (strTrim == "/d")
		{
			return;
		}

		// 전송할땐 무조건 원래 채팅 타입으로 전환한다.	
		ChangeInputChatType(m_CurrentInputChatType);

		// The slang filter runs before the "/dbg" prefix check, so debug commands pass through it
		// too.
		str = SlangFilter.CheckChatSlang( str, "●");

		if (str.StartsWith("/dbg"))
		{
			OnCheatKey(str);
		}
		else
		{
			On_SendChatMsg(str);
		}
	}

	public void On_SendChatMsg(string chatMsg)
	{
		// Whisper form is "/d <nick> <text...>". For example, "/d Bob hi there" splits into
		// ["/d","Bob","hi","there"]; tokens 2 and on are joined back into "hi there" and sent to
		// Bob. With fewer than three tokens nothing is sent.
		if (chatMsg.StartsWith("/d "))
		{
			string[] ret = chatMsg.Split(' ');
			string ChatText = string.Empty;
			if (ret.Length >= 3)
			{
				for (int i = 2; i < ret.Length; i++)
				{
					ChatText += ret[i] + " ";
				}
				ChatText = ChatText.Trim();

				if (ClientNet.webSocket)
				{
					ClientNet.webSocket.REQ_Whisper(ret[1], ChatText);
				}
				// The target is remembered even when no socket exists, so the next whisper prefill
				// still uses it.
				m_LastWhisper = ret[1];
			}
		}
		else
		{
			Dalsanex.Net.Constants.ChatTypes chatType = m_CurrentInputChatType;
			A2X.Log("Chat - Send to Server : " + chatMsg);

			// Normal chat is sent only while the socket reports it is connected; otherwise the
			// line is dropped silently.
			if (ClientNet.webSocket && ClientNet.webSocket.IsConnectSocket)
			{
				ClientNet.webSocket.REQ_Chat(chatMsg, chatType);
			}
		}
	}

	// 하나의 채팅 줄이 왔을 때
	// 실제 채팅 리스트에 메시지를 추가한다.
	public void DisplayChatMsg(ChatData chatData)
	{
		ChatListType msgType = ChatManager.ConvertChatType(chatData.chatType);

		// With the All list every message is shown; otherwise ChatManager decides whether the
		// message type belongs to the selected list.
		if (ms_CurrentChatList == ChatListType.All ||
			ChatManager.IsValidChat(ms_CurrentChatList, msgType))
		{
			m_ChatLists.AddChatMessage(chatData);
			// The view scrolls back only for the local user's own messages, so reading older lines
			// is not interrupted by other players' chat.
			if (chatData.usn == UserAccount.USN)
			{
				m_ChatLists.ResetScrollPosition();
			}
		}
	}

	/// @brief 프로필 창에서 귓 보내기.
	public void ChangeWisperMode(string nick_name)
	{
		if (!m_ChatDialog.activeSelf)
		{
			m_SimpleChat.OnBtnOpenChat();
		}

		m_LastWhisper = nick_name;
		// Setting a toggle that is already true does not raise its change event, so the handler is
		// called directly here.
		if (m_ToggleWhisper.value)
		{
			// OnChange 가 불려 주질 않으므로.
			OnToggleWhisper();
		}
		else
		{
			m_ToggleWhisper.startsActive = true;
			m_ToggleWhisper.value = true; // OnChange 콜.
		}
	}

	/// <summary>
	/// A disabled input also loses its BoxCollider so it can't be tapped, and its text turns gray.
	/// </summary>
	void EnableInput(bool enable, string msg = "")
	{
		m_Input.value = msg;
		m_Input.label.text = msg;
		m_Input.enabled = enable;
		m_Input.GetComponent<BoxCollider>().enabled = enable;
		if (!enable)
		{
			m_Input.label.color = Color.gray;
		}
		else
		{
			m_Input.label.color = Color.black;
		}
	}
	
	public void ShowInput()
	{
		m_Input.isSelected = true;
	}
}
