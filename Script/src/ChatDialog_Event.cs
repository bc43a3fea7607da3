/*
 * Tab toggle handlers that change the displayed chat list. Each handler acts only when its toggle
 * turns on, because the change event also fires when a toggle turns off. SwitchChatList refills
 * the list, sets the matching input type and records the selection in the static field.
 */
using System.Linq;
using UnityEngine;


public partial class ChatDialog : MonoBehaviour
{
	void SwitchChatList(ChatListType type)
	{
		// Refills the list before ms_CurrentChatList is updated.
		AddChatListMessage(type);
		ChangeInputChatType(ChatManager.ConvertChatType(type));
		ms_CurrentChatList = type;
	}

	public void OnToggleAll()
	{
		if (m_ToggleAll.value)
		{
			SwitchChatList(ChatListType.All);
		}
	}

	public void OnToggleNormal()
	{
		if (m_ToggleNormal.value)
		{
			SwitchChatList(ChatListType.Near);
		}
	}

	public void OnToggleGuild()
	{
		if (m_ToggleGuild.value)
		{
		}
	}

	public void OnToggleParty()
	{
		if (m_ToggleParty.value)
		{
			SwitchChatList(ChatListType.Party);
		}
	}

	public void OnToggleWhisper()
	{
		if (m_ToggleWhisper.value)
		{
			SwitchChatList(ChatListType.Whisper);
		}
	}

	/// <summary>
	/// Changes only the filter used by DisplayChatMsg; the list contents and toggles stay as they
	/// are.
	/// </summary>
	public void ChangeChatList(ChatListType chatListType)
	{
		ms_CurrentChatList = chatListType;
	}

	public void DisplayOneLineChat(Dalsanex.Net.Constants.ChatTypes chatType,  string name, string text)
	{
		m_SimpleChat.SetText(name, text);
		// Keeps the text SimpleChat formatted, not the raw name and text.
		m_SavedOneLineChatMessage = m_SimpleChat.m_Msg.text;
	}
}
