/*
 * Holds the world-map field tag and the data model behind it. FreeFieldinfoMgr.Load asks the web
 * server for the field list, and Read fills and sorts the static list and starts counting down
 * each event's remaining seconds on every "SecTimerUnScaled" event. The check methods scan that
 * list to decide whether fields show an event marker or a red dot. OpneFieldTag is built from a
 * prefab and shows the name, the recommended level, the lock reasons and the unique rewards of its
 * field's EliteMonster and Portal events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using fastJSON;

public class OpneFieldTag : MonoBehaviour
{
	public UISprite m_LockIcon;
	public UISprite m_EventIcon;
	public UILabel m_FieldName;
	public UILabel m_Level;
	public UILabel m_Warning;

	public GameObject m_RewardItemList;
	public UIGrid m_gridItem;

	private RecvFreeFieldinfo		m_recvInfo;
	private FreeFieldInfo		m_info;

	/// <summary>
	/// Instantiates the tag prefab under parent and fills it at once, so the returned tag is ready
	/// to show.
	/// </summary>
	public static OpneFieldTag Create(RecvFreeFieldinfo info, Transform parent)
	{
		GameObject obj;
		
		obj = NGUIScene.AddChild("Prefabs/In_Asset/NGUI/OpenField/OpenFieldTag", parent);

		OpneFieldTag pop = obj.GetComponent<OpneFieldTag>();
		pop.SetData (info);
		return pop;
	}

	public void SetData (RecvFreeFieldinfo info)
	{
		m_recvInfo = info;
		m_info			= FreeFieldData.GetData(m_recvInfo.free_field_id);

		if(m_EventIcon != null)
		{
			if(FreeFieldinfoMgr.isHaveEvent(m_recvInfo))
			{
				m_EventIcon.gameObject.SetActive(true);
			}
			else
			{
				m_EventIcon.gameObject.SetActive(false);
			}
		}

		m_FieldName.text = m_info.Name;
		m_Level.text = LM.Tr ("KEY_RecommendLevel", m_info.RecommendLevelMin, m_info.RecommendLevelMax);

		if(m_recvInfo.is_open == false)
		{
			m_LockIcon.gameObject.SetActive(true);
			m_Warning.gameObject.SetActive(true);

			// Lock reasons are joined with a newline: the chapter requirement when OpenChapterId
			// is set, then the rank requirement when OpenRankLevel is above zero; with neither,
			// the warning stays empty.
			if(m_info.OpenChapterId.IsNullOrEmpty())
			{
				m_Warning.text = string.Empty;
			}
			else
			{
				m_Warning.text = LM.Tr("KEY_FreeFieldDesc1", m_info.OpenChapterId);
			}
			if(m_info.OpenRankLevel > 0)
			{
				if(m_Warning.text.Length > 0) m_Warning.text += "\n";
				m_Warning.text += LM.Tr ("KEY_FreeFieldDesc2", m_info.OpenRankLevel);
			}

			if(m_EventIcon != null)
			{
				m_EventIcon.color = new Color(0.4f, 0.4f, 0.4f);
			}

			// Multiplying a Color by a float scales alpha too, so alpha is reset to 1; for a white
			// label the name becomes (0.5, 0.5, 0.5) and the level (0.7, 0.7, 0.7).
			Color color = m_FieldName.color * 0.5f;
			color.a = 1.0f;
			m_FieldName.color = color;
			
			color = m_Level.color * 0.7f;
			color.a = 1.0f;
			m_Level.color = color;
		}
		else
		{
			m_LockIcon.gameObject.SetActive(false);
			m_Warning.gameObject.SetActive(false);
		}

		// 보상 아이템 리스트업
		if(m_gridItem != null)
		{
			List<string> existList = new List<string>();
			
			// Each event whose static type is EliteMonster or Portal adds its drop items; GetEvent
			// returns the first event of that type, so a repeated type walks the same drops again,
			// and existList keeps each reward to one icon.
			for(int i = 0; i < info.events.Count; i++)
			{
				FieldEventInfo eventInfo = FieldEventData.GetData(info.events[i].type);

				if(eventInfo.Type == "EliteMonster")
				{
					RecvFreeFieldEvent evt = info.GetEvent("EliteMonster");
					if(evt == null) continue;

					for(int j = 0; j < evt.drop_items.Count; j++)
					{
						string idStr = string.Empty;
						
						// Drops without an id are keyed by type plus grade, e.g. type "Weapon"
						// with grade 3 gives "Weapon3".
						if(evt.drop_items[j].id.IsNullOrEmpty())
						{
							idStr = evt.drop_items[j].type + evt.drop_items[j].grade.ToString();
						}
						else
						{
							idStr = evt.drop_items[j].id;
						}
						
						if(existList.Contains(idStr)) continue;
						
						PopOpenFieldEventDetail.SetDropItem(evt.drop_items[j], m_gridItem);
						existList.Add(idStr);
					}
				}
				else if(eventInfo.Type == "Portal")
				{
					RecvFreeFieldEvent evt = info.GetEvent("Portal");
					if(evt == null) continue;

					for(int j = 0; j < evt.drop_items.Count; j++)
					{
						string idStr = string.Empty;
						
						if(evt.drop_items[j].id.IsNullOrEmpty())
						{
							idStr = evt.drop_items[j].type + evt.drop_items[j].grade.ToString();
						}
						else
						{
							idStr = evt.drop_items[j].id;
						}
						
						if(existList.Contains(idStr)) continue;
						
						PopOpenFieldEventDetail.SetDropItem(evt.drop_items[j], m_gridItem);
						existList.Add(idStr);
					}
				}
			}

			// With no reward icons in the grid, the whole reward list is hidden; the grid is laid
			// out 0.1 seconds later through DelayedCall.
			if( m_gridItem.transform.childCount == 0 )
			{
				m_RewardItemList.SetActive(false);
			}
			DelayedCall.delayCall(0.1f, m_gridItem.Reposition);
		}
	}	
}

/// <summary>
/// Drop entry filled from server JSON; in hasDropItem a grade of 0, or an element_id or class_id of
/// "None", means no filter on that field.
/// </summary>
public class RrecvFreeFieldDropItemInfo 
{
	public string id;
	public string type;
	public int num;
	public int probability;
	
	public bool has_allys;
	
	public string quality;
	
	public string collabo_id;
	public int grade;
	public string element_id;
	public string class_id;
	
	public List<string> sub_types;

	public RrecvFreeFieldDropItemInfo()
	{}
}

// 이벤트 정보
public class RecvFreeFieldEvent
{
	public string type;
	public int percent;
	/// <summary>
	/// Seconds left for this event, lowered by the timer set up in FreeFieldinfoMgr.Read and held
	/// at zero or above.
	/// </summary>
	public int sec;
	public List<RrecvFreeFieldDropItemInfo> drop_items;

	public RecvFreeFieldEvent() {}
}

// 웹에서 읽는 데이터
public class RecvFreeFieldinfo
{
	public string free_field_id;
	public bool is_open;

	public List<RecvFreeFieldEvent> events = new List<RecvFreeFieldEvent>();

	public RecvFreeFieldinfo() {}

	public RecvFreeFieldEvent GetEvent(string eid)
	{
		// List.Find gives the first event with this type, or null when none matches.
		return events.Find(t => t.type == eid);
	}
}

public class FreeFieldinfoMgr
{
	/// <summary>
	/// Field list shared by the tag, the popup and the check methods, sorted by free_field_id after
	/// each Read.
	/// </summary>
	public static List<RecvFreeFieldinfo> data = new List<RecvFreeFieldinfo>();

	public static void Read(JsonData jdata)
	{
		data.Clear();
		
		for(int i = 0; i < jdata.Count; ++i)
		{
			RecvFreeFieldinfo info = new RecvFreeFieldinfo();
			(jdata[i] as JsonData).FillObject(info);
			data.Add(info);
		}
		
		// string.CompareTo compares by the current culture, so the order follows that culture.
		data.Sort(delegate(RecvFreeFieldinfo c1, RecvFreeFieldinfo c2)
		          {
			return c1.free_field_id.CompareTo(c2.free_field_id);
		});

		// 이벤트가 몇분마다 발동되는가에 대한 타이머
		EventManager.removeEventListenerByTag("SecTimerUnScaled", "FreeFieldinfoMgrTimer");
		EventManager.addEventListener("SecTimerUnScaled", (ZEvent e) =>
		{
			int tick = (int)e._data;
			// 모든 이벤트의 남은 시간을 감소한다.
			for(int i = 0; i < data.Count; i++)
			{
				for(int j = 0; j < data[i].events.Count; j++)
				{
					data[i].events[j].sec -= tick;
					if(data[i].events[j].sec < 0)
						data[i].events[j].sec = 0;
				}
			}
		}, "FreeFieldinfoMgrTimer");
	}
	
	public static RecvFreeFieldinfo Get(string id)
	{
		return data.Find(t => t.free_field_id == id);
	}
	
	public static void Load(Action onRecv = null)
	{
		ClientNet.webServer.REQ_FreeFieldList(
			(int rcode, JsonData data) => {
				// On a non-zero result code the data stays as it was and onRecv is not called.
				if (rcode!=0) return;
				
				Read(data);
				if(onRecv != null) onRecv();
			}
		);
	}

	/// <summary>
	/// Returns the first open field, in sorted order, that has a Portal or EliteMonster event by
	/// its raw type string, or null.
	/// </summary>
	public static RecvFreeFieldinfo CheckForRedDot()
	{
		for(int i = 0; i < data.Count; i++)
		{
			if(data[i].is_open == false) continue;
			if(data[i].events.Count == 0) continue;

			for(int j = 0; j < data[i].events.Count; j++)
			{
				if(data[i].events[j].type == "Portal" ||
				   data[i].events[j].type == "EliteMonster")
				{
					return data[i];
				}
			}
		}

		return null;
	}

	// 이벤트 유무를 확인한다.
	public static bool isHaveEvent()
	{
		for(int i = 0; i < data.Count; i++)
		{
			if(data[i].is_open == false) continue;
			if(data[i].events.Count == 0) continue;

			if(isHaveEvent(data[i])) return true;
		}
		
		return false;
	}

	/// <summary>
	/// EliteMonster and Portal events count only when one of their drops passes hasDropItem; any
	/// other event type makes the field count at once.
	/// </summary>
	public static bool isHaveEvent(RecvFreeFieldinfo info)
	{
		for(int i = 0; i < info.events.Count; i++)
		{
			FieldEventInfo eventInfo = FieldEventData.GetData(info.events[i].type);
			if(eventInfo.Type == "EliteMonster")
			{
				RecvFreeFieldEvent evt = info.GetEvent("EliteMonster");
				if(evt == null) continue;
				
				for(int j = 0; j < evt.drop_items.Count; j++)
				{
					if(hasDropItem(evt.drop_items[j]))
					{
						return true;
					}
				}
			}
			else if(eventInfo.Type == "Portal")
			{
				RecvFreeFieldEvent evt = info.GetEvent("Portal");
				if(evt == null) continue;
				
				for(int j = 0; j < evt.drop_items.Count; j++)
				{				
					if(hasDropItem(evt.drop_items[j]))
					{
						return true;
					}
				}
			}
			else
			{
				// 이벤트 존재.
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// A drop counts when it names an id or is an Accessory, Weapon or Armor. Otherwise it counts
	/// when at least one usable ally matches its filters, checked against the player's own allies
	/// when has_allys is set and against all static ally data otherwise.
	/// </summary>
	static bool hasDropItem(RrecvFreeFieldDropItemInfo info)
	{
		if(info.id.IsNullOrEmpty() == false) 
		{
			return true;
		}
		
		if(info.type == "Accessory" || info.type == "Weapon" || info.type == "Armor")
		{
			return true;
		}

		List<AllyCharacterInfo> tAlly = new List<AllyCharacterInfo>();

		if(info.has_allys)
		{
			for (int i = 0; i < PlayerAllyCharacterList.AllyCharacterList.Count; i++)
			{
				CAlly ally = PlayerAllyCharacterList.AllyCharacterList[i];
				AllyCharacterInfo aInfo = AllyCharacterData.GetData(ally.Status.ID);
				if(aInfo.IsUsable == false) continue;
				
				if(aInfo.CharacterId != "Elchronica") continue;
				if(info.grade != 0)
				{
					if(aInfo.Grade != info.grade) continue;
				}

				if(info.element_id != "None")
				{
					if(aInfo.ElementId != info.element_id) continue;
				}

				if(info.class_id != "None")
				{
					if(aInfo.ClassId != info.class_id) continue;
				}

				if(tAlly.Contains(aInfo) == false)
					tAlly.Add(aInfo);
			}
		}
		else
		{
			for (int i = 0; i < AllyCharacterData.InfoList.Count; i++)
			{
				AllyCharacterInfo aInfo = AllyCharacterData.InfoList[i];
				if(aInfo.IsUsable == false) continue;
				
				// A collabo_id selects allies of that collaboration; without one, only the
				// "Elchronica" character matches.
				if(info.collabo_id.IsNullOrEmpty() == false)
				{
					if(info.collabo_id != aInfo.CollaboId) continue;
				}
				else
				{
					if(aInfo.CharacterId != "Elchronica") continue;
				}

				if(info.grade != 0)
				{
					if(aInfo.Grade != info.grade) continue;
				}
				
				if(info.element_id != "None")
				{
					if(aInfo.ElementId != info.element_id) continue;
				}
				
				if(info.class_id != "None")
				{
					if(aInfo.ClassId != info.class_id) continue;
				}
				
				if(tAlly.Contains(aInfo) == false)
					tAlly.Add(aInfo);
			}
		}

		if(tAlly.Count == 1 && info.probability == 100)
		{
			return true;
		}

		if(tAlly.Count > 0)
		{
			return true;
		}
		
		return false;
	}
}
