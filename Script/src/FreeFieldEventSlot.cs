/*
 * Fills one field entry from server field data. The title comes from the static field table, up to
 * five event icons are shown, a no-event label appears when the event list is empty, and an
 * overlay covers closed fields. Tapping the entry opens that field in the open-field popup.
 */
using UnityEngine;

public class FreeFieldEventSlot : MonoBehaviour
{
	public UILabel m_lblTitle;
	public UILabel m_lblNoEvent;
	public FreeFieldEventIcon[] m_sprEvent;
	public UISprite m_sprDisable;

	[HideInInspector]
	public RecvFreeFieldinfo m_recvInfo;

	void Start()
	{
	}

	void OnDestroy()
	{

	}

	public void SetData(RecvFreeFieldinfo info)
	{
		m_recvInfo = info;

		FreeFieldInfo ffInfo = FreeFieldData.GetData(m_recvInfo.free_field_id);
		if(m_lblTitle != null)
			m_lblTitle.text = ffInfo.Name;

		// Every icon is hidden first, so icons left over from an earlier SetData don't stay
		// visible.
		for(int i = 0; i < m_sprEvent.Length; i++)
		{
			m_sprEvent[i].gameObject.SetActive(false);
		}

		if(m_recvInfo.events.Count == 0)
		{
			m_lblNoEvent.gameObject.SetActive(true);
		}
		else
		{
			m_lblNoEvent.gameObject.SetActive(false);

			for(int i = 0; i < m_recvInfo.events.Count; i++)
			{
				// Only indices 0 to 4 get an icon; a sixth event logs an error and ends the loop.
				if(i > 4)
				{
					A2X.LogError("m_recvInfo.events.Count " + i);
					break;
				}

				m_sprEvent[i].gameObject.SetActive(true);
				m_sprEvent[i].SetData(m_recvInfo.events[i]);
			}
		}

		if(m_sprDisable != null)
		{
			if(m_recvInfo.is_open == false) 
			{
				m_sprDisable.gameObject.SetActive(true);
			}
			else
			{
				m_sprDisable.gameObject.SetActive(false);
			}
		}
	}

	public void OnClickEnter()
	{
		// Closed fields ignore taps.
		if(m_recvInfo.is_open == false) 
			return;	

		PopOpenField pop = 
			UI_Utill.GetA2XComponent<PopOpenField>();
		pop.SelectField(m_recvInfo.free_field_id);
	}
}
