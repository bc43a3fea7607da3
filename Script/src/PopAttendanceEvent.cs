/*
 * Shows daily attendance event popups one after another in the lobby. For each event with
 * attendance info it asks the server to record attendance, then opens a popup listing the first
 * card's rewards with per-day stamps, and one second later opens the result popup for today's
 * stamp. SerialPop drives the sequence and uses the static instance to wait until each popup is
 * destroyed before it requests the next; Awake sets that instance and OnDestroy clears it. The
 * static slot renderer is shared with the result popup.
 */
using fastJSON;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PopAttendanceEvent : A2X_PopupBase
{
	public UILabel		m_lblTopDesc;
	public UILabel		m_lblDuration;
	public UILabel		m_lblNPC_Msg;
	public UITexture	m_txtrNPC;
	public CUIListView	m_ListView;

	/// <summary>
	/// State set by SetData: the event meta, the server reply and the static attendance data looked
	/// up by AttendId; the delayed result popup reads the first two.
	/// </summary>
	GameEventManager.DailyAttendMeta	m_Info;
	RecvEvData							m_recvData;
	EventAttendInfo						m_sInfo;

	/// <summary>
	/// One entry per reward of the first static card, in reward order; the list view reads its
	/// count and items from here.
	/// </summary>
	List<AttendanceInf> m_List = new List<AttendanceInf>();

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; SerialPop polls it to know when the current popup has
	/// closed.
	/// </summary>
	static PopAttendanceEvent instance;
	/// <summary>
	/// With no events, onComplete runs at once. Otherwise events are handled in list order, one
	/// popup at a time; a failed attend request ends the coroutine without calling onComplete.
	/// </summary>
	public static IEnumerator SerialPop(Action onComplete = null)
	{
		// 해당 될만한 이벤트가 없거나. 다 출석했으면 넘어간다.
		List<GameEventManager.DailyAttendMeta> infos = GameEventManager.GetEventAttendInfo();
		if (infos == null || infos.Count == 0)
		{
			if (onComplete != null)
				onComplete();
			
			yield break;
		}

		int nC = 0;
		while (true)
		{
			bool isError = false;
			// Stays null until the network callback runs; the callback assigns an object even on
			// error, so the wait loop below ends once a reply arrives.
			var recvData = (RecvEvData)null;
			ClientNet.webServer.REQ_EventAttend(infos[nC].parent.id, (rcode, data) =>
			{
				if (rcode != ErrorCode.None)
				{
					isError = true;
					recvData = new RecvEvData();		// JSON 데이터 파싱 때문에 만들어 놓는다.
				}
				else
				{
					recvData = new RecvEvData();
					data.FillObject(recvData);
				}
			});

			while (recvData == null)
				yield return null;

			if (isError)
				yield break;

			// Only reached on success, so SetData gets parsed reply data.
			var pop = AddUI<PopAttendanceEvent>("Prefabs/In_Asset/NGUI/Lobby/PopAttendanceEvent", true);
			pop.SetData(infos[nC], recvData);
			UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1, true);

			// OnDestroy nulls instance, so this blocks until the popup is closed before the next
			// event is requested.
			while (instance != null)
				yield return null;			// Destroy 되는거 기다린다.

			++nC;
			if (nC >= infos.Count)
				break;
		}

		while (instance != null)
			yield return null;			// Destroy 되는거 기다린다.

		if (onComplete != null)
			onComplete();
	}

	void Awake()
	{
		instance = this;

		// Handlers are attached before Init so the list view can call them as soon as it builds
		// items.
		m_ListView.OnGetItemCount += OnGetItemCount;
		m_ListView.OnUpdateItem += OnUpdateItem;
		m_ListView.Init();
		// The template item is only a source for list entries and stays hidden.
		m_ListView.m_Item.SetActive(false);

		UI_Utill.SetDragRoot(gameObject);
	}

	protected override void	OnDestroy()
	{
		// Cleared before base teardown so SerialPop sees the popup as gone on its next frame.
		instance = null;
		
		base.OnDestroy();
		EventManager.dispatchEvent("PopAttendanceEvent_Destroy", null);
	}

	public void	OnClickNPC()
	{
		
	}

	/// <summary>
	/// Example: a Sunday date gives the localized month/day text followed by "(日)"; every DayOfWeek
	/// value has a branch, so a suffix is always appended.
	/// </summary>
	public static string DateFormater(DateTime date)
	{
		string monthDay = LM.Tr("KEY_MonthDayDate", date.Month, date.Day);					// format : {0}月{1}日

		if (date.DayOfWeek == DayOfWeek.Sunday) monthDay += string.Format("({0})", "日");
		else if (date.DayOfWeek == DayOfWeek.Monday) monthDay += string.Format("({0})", "月");
		else if (date.DayOfWeek == DayOfWeek.Tuesday) monthDay += string.Format("({0})", "火");
		else if (date.DayOfWeek == DayOfWeek.Wednesday) monthDay += string.Format("({0})", "水");
		else if (date.DayOfWeek == DayOfWeek.Thursday) monthDay += string.Format("({0})", "木");
		else if (date.DayOfWeek == DayOfWeek.Friday) monthDay += string.Format("({0})", "金");
		else if (date.DayOfWeek == DayOfWeek.Saturday) monthDay += string.Format("({0})", "土");

		return monthDay;
	}

	public void SetData(GameEventManager.DailyAttendMeta meta, RecvEvData recvData)
	{
		m_Info = meta;
		m_recvData = recvData;

		m_sInfo = EventAttendData.GetData(m_Info.AttendId);
		OnClickNPC();

		// With no static data the popup stays open, but its labels, texture and list keep their
		// prefab state and no result popup is scheduled.
		if (m_sInfo == null)
		{
			A2X.LogError("error : EventAttendData.GetData(m_Info.AttendId) " + m_Info.AttendId);
			return;
		}

		m_lblTopDesc.text = m_sInfo.Desc;
		DateTime StartDate = DateTime.Parse(m_Info.parent.start_date);
		DateTime EndDate = DateTime.Parse(m_Info.parent.end_date);
		// Only the end date is shown, as the formatted date plus the localized "until" text.
		m_lblDuration.text = DateFormater(EndDate) + LM.Tr("KEY_Untill");

		string strTextureName = m_sInfo.NPCId;
		if (strTextureName == "npc_el")			// NPC_DALSANEX 는 스페셜 이펙트도 있어서 이펙트 없는 것을 가져온다.
			strTextureName = "npc_el_basic";

		Texture	texture = ResourceDB.GetResource<Texture>(strTextureName + "_tx", "textures");
		if (texture != null)
		{
			m_txtrNPC.mainTexture = texture;
		}
		else
		{
			// A missing texture leaves the prefab's texture in place and only shows a debug popup.
			PopTitleMsgBox.DebugPop("error", "Textures/NPC/" + m_sInfo.NPCId);
		}

		m_List.Clear();
		// Only the first server card and the first static card are used; a reply with no cards
		// gives every entry a null daily state, which draws all slots unstamped.
		var r_cardEvent = m_recvData.cards.Count > 0 ? m_recvData.cards[0] : null;
		var card = m_sInfo.Cards[0];
		for (int i = 0; i < card.Rewards.Count; i++)
		{
			if (r_cardEvent != null)
			{
				// Pairs by day number; Find returns null when the server has no entry for that
				// day, e.g. reward Daily 5 with server dailys for days 1-4 gives an unstamped
				// slot.
				var r_cardDaily = r_cardEvent.dailys.Find(a => a.daily == card.Rewards[i].Daily);
				m_List.Add(new AttendanceInf(r_cardDaily, card.Rewards[i]));
			}
			else
			{
				m_List.Add(new AttendanceInf(null, card.Rewards[i]));
			}
		}

		m_ListView.Reset();
		m_ListView.RefreshInitPanelPos();

		// The delay lets the list be seen first; PopAttendanceResult.Pop opens nothing unless some
		// day is marked today.
		DelayedCall.delayCall(1.0f, () =>
			{
				PopAttendanceResult.Pop(m_Info, m_recvData);
			}, null);
	}

	/// <summary>
	/// Pairs the server's per-day state with the static reward for that day. The state is null when
	/// the server has no entry for the day, and for the result popup's next-day slot.
	/// </summary>
	public class AttendanceInf
	{
		public RecvEvData.Card.Daily		m_r_cardDaily;
		public EventAttendInfo.Card.Reward	m_cardReward;

		public AttendanceInf(RecvEvData.Card.Daily r_cardDaily, EventAttendInfo.Card.Reward cardReward)
		{
			m_r_cardDaily = r_cardDaily;
			m_cardReward = cardReward;
		}
	}

	/// <summary>
	/// List view callback; index comes from the range given by OnGetItemCount.
	/// </summary>
	public void OnUpdateItem(int index, GameObject go)
	{
		var inf = m_List[index];
		OnUpdateItem(inf, go);
	}

	/// <summary>
	/// Expects go to have children named SpriteIcon, LabelTitle, LabelDesc, SpriteSelected,
	/// SpriteGet and dimmed, each with the fetched component. Returns true only when the slot is
	/// today's.
	/// </summary>
	public static bool OnUpdateItem(AttendanceInf inf, GameObject go)
	{
		var slotIcon		= go.transform.Find("SpriteIcon").GetComponent<UISprite>();
		var lblTitle		= go.transform.Find("LabelTitle").GetComponent<UILabel>();
		var lblDesc			= go.transform.Find("LabelDesc").GetComponent<UILabel>();
		var selectEffect	= go.transform.Find("SpriteSelected").GetComponent<UISprite>();
		var sprGet			= go.transform.Find("SpriteGet").GetComponent<UISprite>();
		var dimmed			= go.transform.Find("dimmed").GetComponent<UISprite>();

		lblTitle.text = LM.Tr("KEY_OrdinalCounting", inf.m_cardReward.Daily);		// format : 출석 {0}일차

		// Rewards whose Type or SubType match none of these branches keep the prefab's icon and
		// description.
		if (inf.m_cardReward.Type == "Crystal")
		{
			UI_Utill.setTexture(slotIcon, "Common_Atlas", "icon_crystal");
			lblDesc.text = inf.m_cardReward.DisplayName;
		}
		else if (inf.m_cardReward.Type == "Gold")
		{
			UI_Utill.setTexture(slotIcon, "Common_Atlas", "icon_gold");
			lblDesc.text = inf.m_cardReward.DisplayName;
		}
		else if (inf.m_cardReward.Type == "Item")
		{
			EquipItemBase item = null;
			if (inf.m_cardReward.SubType == "Accessory")
			{
				item = AccessoryData.GetData(inf.m_cardReward.Id);
				UI_Utill.setItemTexture(slotIcon, item);
				lblDesc.text = inf.m_cardReward.DisplayName;
			}
			else if (inf.m_cardReward.SubType == "Weapon")
			{
				item = WeaponData.GetData(inf.m_cardReward.Id);
				UI_Utill.setItemTexture(slotIcon, item);
				lblDesc.text = inf.m_cardReward.DisplayName;
			}
			else if (inf.m_cardReward.SubType == "Armor")
			{
				item = ArmorData.GetData(inf.m_cardReward.Id);
				UI_Utill.setItemTexture(slotIcon, item);
				lblDesc.text = inf.m_cardReward.DisplayName;
			}
			else if (inf.m_cardReward.SubType == "Material")
			{
				MaterialInfo material = MaterialData.GetData(inf.m_cardReward.Id);
				UI_Utill.setTexture(slotIcon, "iconMaterial", material.Icon);

				// Soulstones hide the plain sprite and show a MaterialIcon child scaled to 0.7 on
				// x and y instead.
				if (material.SubType == "LeaderSoulstone" || material.SubType == "AllySoulstone")
				{
					slotIcon.enabled = false;

					MaterialIcon matIcon = MaterialIcon.Create(material, slotIcon.transform);
					matIcon.SetData(material);
					matIcon.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);

					lblDesc.text = inf.m_cardReward.DisplayName;
				}
				else
				{
					UI_Utill.setTexture(slotIcon, "iconMaterial", material.Icon);
					lblDesc.text = inf.m_cardReward.DisplayName;
				}
			}
			else if (inf.m_cardReward.SubType == "Ally")
			{
				AllyCharacterInfo Info = AllyCharacterData.GetData(inf.m_cardReward.Id);
				UI_Utill.setTexture(slotIcon, "iconJob", "icon_" + Info.Icon);

				// A second sprite on the icon's object, sized like the icon, draws the frame over
				// the job icon.
				UISprite sprFrame = slotIcon.gameObject.AddComponent<UISprite>();
				sprFrame.width = slotIcon.width;
				sprFrame.height = slotIcon.height;
				UI_Utill.setTexture(sprFrame, "Common_Atlas", "icon_frame_normal");
				lblDesc.text = inf.m_cardReward.DisplayName;
			}
		}

		// 해당 날짜에 애니메이션
		if (inf.m_r_cardDaily != null && inf.m_r_cardDaily.is_today)
		{
			selectEffect.gameObject.SetActive(true);

			sprGet.gameObject.SetActive(true);

			// dimmed 된 얼굴 icon 때문에 stamp 가 씌워지지 않아서 panel을 넣어서 맨 위 depth 로 만들어 준다.
			var pnlParent = UI_Utill.GetComponentToParent<UIPanel>(sprGet.transform.parent.gameObject);
			if (pnlParent != null)
			{
				// Temporary panel one depth above the enclosing panel; it is removed again when
				// the tween ends.
				var pnl = sprGet.gameObject.AddComponent<UIPanel>();
				pnl.depth = pnlParent.depth + 1;
			}
			// The stamp shrinks from 3x to normal size over 0.6 seconds; only after it lands is
			// the icon dimmed and the sound played.
			UI_Tweener.TweenScale(sprGet.gameObject, 0.6f, new Vector3(3.0f, 3.0f, 3.0f), Vector3.one, () =>
			{
				Destroy(sprGet.gameObject.GetComponent<UIPanel>());
				dimmed.gameObject.SetActive(true);
				AudioLive.PlayClip("stamp");
			}, UITweener.Method.EaseIn);

			// Tracked each time today's gold slot is drawn.
			if (inf.m_cardReward.Type == "Gold")
				AnalyticsTJ.TrackEvent("GoldEarn", "Attendance", null, inf.m_cardReward.Amount);

			return true;
		}
		else if (inf.m_r_cardDaily != null && inf.m_r_cardDaily.is_reward)
		{
			selectEffect.gameObject.SetActive(false);
			sprGet.gameObject.SetActive(true);
			dimmed.gameObject.SetActive(true);
		}
		else
		{
			selectEffect.gameObject.SetActive(false);
			sprGet.gameObject.SetActive(false);
			dimmed.gameObject.SetActive(false);
		}

		return false;
	}

	public int OnGetItemCount()
	{
		return m_List.Count;
	}

	public void OnClickSlot()
	{
		
	}
}
