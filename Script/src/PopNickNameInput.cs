using System;
using UnityEngine;

/// <summary>
/// Asks for the player's nickname and sets it on the server; onEnd gets the new name.
/// </summary>
public class PopNickNameInput : A2X_PopupBase
{
	public UIInput m_Input;

	private Action<string> m_onEnd;

	public static PopNickNameInput Pop(MonoBehaviour under, Action<string> onEnd = null)
	{
		PopNickNameInput pop = AddUI<PopNickNameInput>("Prefabs/In_Asset/NGUI/_BaseObj/PopNickNameInput");
		if (pop == null)
			return null;
		pop.name = "PopNickNameInput";
		pop.m_onEnd = onEnd;
		UI_Utill.SetPanelDepthUp(under != null ? under.gameObject : NGUIScene.guiRoot, pop.gameObject, 1, true);
		return pop;
	}

	void Awake()
	{
		// A name must be chosen; the back key does not skip it.
		UseBackKey = false;
	}

	public void OnClickOK()
	{
		string nick = m_Input != null ? m_Input.value.Trim() : string.Empty;
		if (string.IsNullOrEmpty(nick) || SlangFilter.DirtyFilter(nick).Trim() != nick)
		{
			PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_NickNameError"), PopTitleMsgBox.MT_OK);
			return;
		}

		ClientNet.webServer.REQ_AccountNickName(nick, (rcode, data) =>
		{
			if (rcode != 0)
			{
				PopTitleMsgBox.Pop(string.Empty, LocalizeManager.GetErrorString(rcode), PopTitleMsgBox.MT_OK);
				return;
			}
			if (PlayerHeros.Player != null)
				PlayerHeros.Player.Status.NAME = nick;
			if (m_onEnd != null)
				m_onEnd(nick);
			Destroy(gameObject);
		});
	}

	public override void OnClickDimmed(GameObject kBtn)
	{
	}
}
