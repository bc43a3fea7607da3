/*
 * Lets the player view and switch lobby channels. pop checks the lobby connection, registers a
 * one-shot listener and sends the channel list request. RecvList builds the popup, or an error
 * box, from the reply and raises the event the listener uses to position and layer it. Picking a
 * slot and confirming sends a channel change, and RecvChannelChange closes the popup on success.
 */
using UnityEngine;
using System.Collections.Generic;
using fastJSON;

public class PopChannelList : A2X_PopupBase
{
	/// <summary>
	/// Filled from each entry of the reply's channels array by matching field names.
	/// </summary>
	public class ChannelInfo
	{
		public string 	name;
		public int 		max_count;
		public int 		count;
		public string	ch_id;
	}

	public UIGrid		_scrollGridList;
	public UILabel		m_lblCurState;
	public GameObject	m_slotTemplate;

	ChannelSlot					_selectedSlot;
	List<ChannelSlot>			_ChannelSlotList = new List<ChannelSlot>();
	fastJSON.JsonData			_recvData;
	bool						isClickClose;

	/// <summary>
	/// Does nothing if a channel popup is already open.
	/// </summary>
	public static void pop(MonoBehaviour under, GameObject pos = null)
	{
		if (UI_Utill.GetA2XComponent<PopChannelList>() != null)
			return;

		if (!ClientNet.webSocket.LobbyIsCompleteEntry)
		{
			string msg = LocalizeManager.Translate("KEY_ErrorConnectChannelServer");
			PopTitleMsgBox obj2 = PopTitleMsgBox.Pop(string.Empty, msg, PopTitleMsgBox.MT_NO_BTN, null, null);
			if (under != null)
				UI_Utill.SetPanelDepthUp(under.gameObject, obj2.gameObject, 1, true);
			else
				UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, obj2.gameObject, 1, true);
			return;
		}

		// Removes itself on first call, so each pop call handles one reply.
		EventManager.addEventListener("Recv REQ_ChannelList", (e) =>
		{
			EventManager.removeEventListener(e);

			if (pos != null)
			{
				// For an error reply the object is a message box without PopChannelList, so its
				// position is left alone.
				var pop = (e._data as GameObject).GetComponent<PopChannelList>();
				if (pop != null)
					pop.transform.position = pos.transform.position;
			}

			if (under != null)
				UI_Utill.SetPanelDepthUp(under.gameObject, e._data as GameObject, 1, true);
			else
				UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, e._data as GameObject, 1, true);
		});

		ClientNet.webSocket.REQ_ChannelList();
	}

	/// <summary>
	/// Returns and dispatches the created object in both branches, so the listener from pop
	/// receives something either way.
	/// </summary>
	public static GameObject RecvList(int rcode, fastJSON.JsonData data)
	{
		GameObject obj = null;
		if (rcode == ErrorCode.None)
		{
			PopChannelList pop = AddUI<PopChannelList>("Prefabs/In_Asset/NGUI/Lobby/PopChannelList");
			obj = pop.gameObject;
			pop.setData(data);
		}
		else
		{
			string msg = "rcode : " + rcode.ToString();
			if (data != null && data.ContainsKey("message"))
			{
				msg += "   " + (string)data["message"];
			}
			PopTitleMsgBox pop = PopTitleMsgBox.Pop(string.Empty, msg, "MT_OK", null, null);
			obj = pop.gameObject;
		}

		EventManager.dispatchEvent("Recv REQ_ChannelList", new ZEvent(obj));
		return obj;
	}

	void	Start()
	{

	}

	protected override void	OnDestroy()
	{
		base.OnDestroy();
	}

	public override void OnClickDimmed(GameObject kBtn)
	{
		if (m_goDimmed)
			OnClosePopup();
	}

	public void ChangeChannel()
	{
		// Expects a slot to have been selected through SetSelected.
		if (WebSocket.channelId == _selectedSlot._info.ch_id)		// 현재 채널과 같으면
		{
			var pop = popSmallNotice.Pop(LM.Tr("KEY_CurrentChannel"), 2.0f, this);
			UI_Utill.SetPanelDepthUp(this.gameObject, pop.gameObject, 1);
			return;
		}

		var ch_id = _selectedSlot._info.ch_id;
		var ch_name = _selectedSlot._info.name;
		var msg = LocalizeManager.Translate("KEY_AskMoveChannel", ch_name, ch_id);
		PopTitleMsgBox.Pop(this, string.Empty, msg, PopTitleMsgBox.MT_OK_CANCEL,
		(obj) =>
		{
			// The wait indicator stays up until RecvChannelChange hides it.
			WaitPrgs.show(true, false);
			ClientNet.webSocket.REQ_ChannelChange(ch_id, ch_name);
		});
	}

	public void RecvChannelChange(int rcode, fastJSON.JsonData data)
	{
		WaitPrgs.hide();
		if (rcode != ErrorCode.None)
		{
			AudioLive.PlayClip("UI_Menu_Error_00");

			PopTitleMsgBox pop = PopTitleMsgBox.Pop(string.Empty,
				LocalizeManager.GetErrorString(rcode, string.Empty),
				"MT_OK",
				null,
				null);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public override void OnClosePopup()
	{
		A2X.Log("OnClosePopup");

		isClickClose = true;
		NGUITools.Destroy(gameObject);
	}

	/// <summary>
	/// Deselects the previous slot so at most one slot is highlighted.
	/// </summary>
	public void SetSelected(ChannelSlot slot)
	{
		if (_selectedSlot != null)
		{
			_selectedSlot.setSelect(false);
		}
		_selectedSlot = slot;
		_selectedSlot.setSelect(true);
	}

	public void setData(JsonData data)
	{
		List<ChannelInfo> list = new List<ChannelInfo>();
		_recvData = data.GetObject("channels");
		for (int i = 0; i < _recvData.Count; i++)
		{
			ChannelInfo info = new ChannelInfo();
			(_recvData[i] as JsonData).FillObject(info);
			list.Add(info);
		}

		m_lblCurState.text = string.Empty;
		// If no channel matches the current one, the status label stays empty and nothing is
		// selected.
		for (int i = 0; i < list.Count; i++)
		{
			var slot = setChannelSlot(list[i]);
			if (WebSocket.channelId == list[i].ch_id)
			{
				m_lblCurState.text = LM.Tr("KEY_SelectChannel") +" : " + slot._title.text;
				SetSelected(slot);
			}
		}
		// Grid layout waits 0.2 seconds after the slots are added.
		DelayedCall.delayCall(0.2f, ()=>
			{
				_scrollGridList.Reposition();
			}, null);
	}

	ChannelSlot setChannelSlot(ChannelInfo info)
	{
		GameObject obj = NGUITools.AddChild(_scrollGridList.gameObject, m_slotTemplate);
		ChannelSlot slot = obj.GetComponent<ChannelSlot>();
		slot.setData(info);
		_ChannelSlotList.Add(slot);
		return slot;
	}
}
