/*
 * Shows and hides the full chat dialog with a position tween and swaps it with the one-line
 * SimpleChat view. It keeps the tab toggles in line with the static current list and registers the
 * back key only while the dialog is open. It also cycles the input chat type and prefills the
 * input for whispers.
 */
using System;
using UnityEngine;

public partial class ChatDialog : MonoBehaviour
{
	public void OnBtnClose()
	{
		ShowChatDialog(false, false);
	}

	public static bool IsChatting()
	{
		// True when the input field's GameObject is active; false when no dialog exists.
		bool result = true;

		if (_instance == null)
			return false;

		if (_instance.m_Input.gameObject.activeSelf == result)
		{
			return true;
		}

		return false;
	}

	public void ShowChatDialog(bool isShow, bool isImmediately = false)
	{
		if (isShow)
		{
			if (isImmediately)
			{
				// tweenFactor 1 makes the forward play start at its end position, so the dialog
				// appears with no visible slide.
				m_TwPos.tweenFactor = 1f;
			}
			m_TwPos.PlayForward(false);
			m_ChatDialog.SetActive(isShow);
			m_SimpleChat.gameObject.SetActive(!isShow);


			// Resets the scroll view when the dialog opens.
			m_ChatLists.m_ScrollView.ResetPosition();

			// 클린
			m_TwPos.onFinished.Clear();

			// ms_CurrentChatList is static, so a recreated dialog turns its matching toggle back
			// on here; that toggle's handler then refills the list.
			switch (ms_CurrentChatList)
			{
				case ChatListType.All:
					if (!m_ToggleAll.value)
					{
						m_ToggleAll.value = true;
					}
					break;

				case ChatListType.Near:
					if (!m_ToggleNormal.value)
					{
						m_ToggleNormal.value = true;
					}
					break;

				case ChatListType.Party:
					if (!m_ToggleParty.value)
					{
						m_ToggleParty.value = true;
					}
					break;

				case ChatListType.Whisper:
					if (!m_ToggleWhisper.value)
					{
						m_ToggleWhisper.value = true;
					}
					break;
			}

			BackKeyManager.Subscribe(BackKeyManager.BackKeyAction.ClosePopup, OnBtnClose);
		}
		else
		{
			if (isImmediately)
			{
				// tweenFactor 0 makes the reverse play finish at once.
				m_TwPos.tweenFactor = 0f;
			}
			m_TwPos.PlayReverse(false);

			// The dialog is swapped back to SimpleChat only when the reverse tween ends, so the
			// slide-out stays visible.
			m_TwPos.SetOnFinished(
				delegate
				{
					m_ChatDialog.SetActive(false);
					m_SimpleChat.gameObject.SetActive(true);
					
					PopChannelList channelList = GameObject.FindObjectOfType<PopChannelList>();
					if (channelList)
						channelList.OnClosePopup();
					
					//clean up
					m_TwPos.onFinished.Clear();
				}
			);

			BackKeyManager.Unsubscribe(BackKeyManager.BackKeyAction.ClosePopup, OnBtnClose);
		}
	}

	void UpdateChannelName(string channelName)
	{
		// Shows WebSocket.channelId, not the channelName passed in.
		m_ChannelLabel.text = "CH : " + WebSocket.channelId;
	}

    void SetNotice(string str)
	{
		m_NoticeLabel.text = str;
	}

	public void OnBtnChannel()
	{
		PopChannelList.pop(null, m_ChannelListDummy);
	}

	public void OnBtnChangeChatType()
	{
		// 전체 채팅 방에서만 , 타입 변경 가능
		if (ms_CurrentChatList != ChatListType.All)
		{
			return;
		}

		// Cycle: TALK → PARTY in a party game or WHISPER otherwise, PARTY → WHISPER, WHISPER →
		// TALK. Any other type is left as is.
		switch (m_CurrentInputChatType)
		{
			case Dalsanex.Net.Constants.ChatTypes.CHAT_TALK:
					if( PartyGameManager.IsPartyGame )
					{
						m_CurrentInputChatType = Dalsanex.Net.Constants.ChatTypes.CHAT_TALK_PARTY;
					}
					else
					{
						m_CurrentInputChatType = Dalsanex.Net.Constants.ChatTypes.CHAT_WHISPER;
					}

				break;

			case Dalsanex.Net.Constants.ChatTypes.CHAT_TALK_PARTY:
				m_CurrentInputChatType = Dalsanex.Net.Constants.ChatTypes.CHAT_WHISPER;
				break;

			case Dalsanex.Net.Constants.ChatTypes.CHAT_WHISPER:
				m_CurrentInputChatType = Dalsanex.Net.Constants.ChatTypes.CHAT_TALK;
				break;
		}
		
		ChangeInputChatType(m_CurrentInputChatType);
	}

	void ChangeInputChatType(Dalsanex.Net.Constants.ChatTypes chatType)
	{
		UILabel label = m_InputChatTypeButton.GetComponentInChildren<UILabel>();

		switch (chatType)
		{
			case Dalsanex.Net.Constants.ChatTypes.CHAT_TALK:
				label.text = LocalizeManager.Translate("KEY_World");
				m_Input.value = string.Empty;
				break;

			case Dalsanex.Net.Constants.ChatTypes.CHAT_TALK_PARTY:
				label.text = LocalizeManager.Translate("KEY_Party");
				m_Input.value = string.Empty;
				break;

			case Dalsanex.Net.Constants.ChatTypes.CHAT_WHISPER:
				label.text = LocalizeManager.Translate("KEY_Whisper");

				// With no known target, the input gets a bare "/d " and the friends popup opens to
				// pick one.
				if (m_LastWhisper.IsNullOrEmpty())
				{
					m_Input.value = "/d ";
					PopFriends.pop(this);
				}
				else
				{
					m_Input.value = "/d " + m_LastWhisper + " ";
				}
				break;
		}

		// Stored even for types with no case above; for those the label and input stay unchanged.
		m_CurrentInputChatType = chatType;
	}

	public static bool IsOpened()
	{
		if (_instance == null)
			return false;

		return _instance.m_ChatDialog.activeSelf;
	}
}
