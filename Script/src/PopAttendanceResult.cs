/*
 * Shows the stamp result for today's attendance: a today slot and, if a later day exists, the next
 * day's slot. Both are drawn with PopAttendanceEvent's shared slot renderer. Pop decides whether
 * to open the popup at all, and SetData fills the slots.
 */
using fastJSON;

using UnityEngine;


public class PopAttendanceResult : A2X_PopupBase
{
	public GameObject m_slotToday;
	public GameObject m_slotNext;
	public UIGrid m_gridSlots;

	GameEventManager.DailyAttendMeta	m_Info;
	RecvEvData							m_recvData;
	EventAttendInfo						m_sInfo;

	/// <summary>
	/// Returns null and opens nothing when no server day in the first card is marked today,
	/// including when the reply has no cards.
	/// </summary>
	public static PopAttendanceResult Pop(GameEventManager.DailyAttendMeta meta, RecvEvData recvData)
	{
		var sInfo = EventAttendData.GetData(meta.AttendId);
		var r_cardEvent = recvData.cards.Count > 0 ? recvData.cards[0] : null;

		bool startpop = false;

		var card = sInfo.Cards[0];
		for (int i = 0; i < card.Rewards.Count; i++)
		{
			if (r_cardEvent != null)
			{
				var r_cardDaily = r_cardEvent.dailys.Find(a => a.daily == card.Rewards[i].Daily);
				if (r_cardDaily != null && r_cardDaily.is_today)
				{
					startpop = true;
					break;
				}
			}
		}

		if (startpop == false)
			return null;

		var rStampObj = AddUI<PopAttendanceResult>("Prefabs/In_Asset/NGUI/Lobby/PopAttendanceResult", true);
		UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, rStampObj.gameObject, 1, true);
		rStampObj.SetData(meta, recvData);

		return rStampObj;
	}

	void Awake()
	{

	}

	protected override void	OnDestroy()
	{
		base.OnDestroy();
		EventManager.dispatchEvent("PopAttendanceResult_Destroy", null);
	}

	public void SetData(GameEventManager.DailyAttendMeta meta, RecvEvData recvData)
	{
		// On bad input the popup destroys itself.
		if (meta == null || recvData == null)
		{
			A2X.LogError("meta == null || recvData == null");
			Destroy(gameObject);
			return;
		}

		m_Info = meta;
		m_recvData = recvData;

		m_sInfo = EventAttendData.GetData(meta.AttendId);

		if (m_sInfo == null)
		{
			A2X.LogError("error : EventAttendData.GetData(m_Info.AttendId) " + m_Info.AttendId);
			Destroy(gameObject);
			return;
		}

		PopAttendanceEvent.AttendanceInf AttendanceFirst = null;					// 오늘 출석 Slot .
		PopAttendanceEvent.AttendanceInf AttendanceNext = null;						// 다음 날짜 Slot

		// Indexes cards[0] directly, relying on Pop having found a today entry.
		var r_cardEvent = m_recvData.cards[0];
		var card = m_sInfo.Cards[0];
		// Example: rewards for days 1-7 with today on day 3 give today = day 3 and next = day 4;
		// the next slot gets a null daily, so it draws unstamped.
		for (int i = 0; i < card.Rewards.Count; i++)
		{
			var r_cardDaily = r_cardEvent.dailys.Find(a => a.daily == card.Rewards[i].Daily);
			if (r_cardDaily != null && r_cardDaily.is_today)
			{
				// 그 날짜가 오늘이면 today 에 넣어준다.
				AttendanceFirst = new PopAttendanceEvent.AttendanceInf(r_cardDaily, card.Rewards[i]);
			}
			else if (AttendanceFirst != null)
			{
				// 오늘 날짜일 때는 다음 날짜 setting 준비를 한다. 다음 날짜를 설정한다.
				AttendanceNext = new PopAttendanceEvent.AttendanceInf(null, card.Rewards[i]);
				break;
			}
		}

		PopAttendanceEvent.OnUpdateItem(AttendanceFirst, m_slotToday);

		// When today is the last reward, next stays null, so the slot is hidden and the grid is
		// re-laid out.
		if (AttendanceNext != null)
			PopAttendanceEvent.OnUpdateItem(AttendanceNext, m_slotNext);
		else
		{
			// 마지막 날 도장을 찍었을 때는 오늘과 다음 돌장 설정이 한 번씩밖에 실행 안 되므로 다음 날짜에 아이템을 삭제한다.
			m_slotNext.SetActive(false);
			m_gridSlots.Reposition();
		}
	}
}
