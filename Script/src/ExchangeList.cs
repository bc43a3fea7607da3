/*
 * Copies the TradeData rows once, in Awake, and binds them to the list view. SetSelected stores a
 * trade and refills the rows in place, and each slot marks itself by comparing its trade with that
 * one by reference.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The trades of the exchange shop (TradeData), one ExchangeSlot each, with one selected.
/// </summary>
public class ExchangeList : MonoBehaviour
{
	public CUIListView m_ListView;

	private List<TradeInfo> m_List = new List<TradeInfo>();
	private TradeInfo m_Selected;

	void Awake()
	{
		// When the table is not loaded, the list stays empty.
		if (TradeData.InfoList != null)
			m_List = new List<TradeInfo>(TradeData.InfoList);
		if (m_ListView == null)
			return;
		m_ListView.OnGetItemCount = () => m_List.Count;
		m_ListView.OnUpdateItem = (index, go) =>
		{
			ExchangeSlot slot = go.GetComponent<ExchangeSlot>();
			slot.SetData(m_List[index]);
			slot.SetSelected(m_List[index] == m_Selected);
		};
		m_ListView.Init(-1);
	}

	public void SetSelected(TradeInfo info)
	{
		m_Selected = info;
		if (m_ListView != null && m_ListView.IsInit)
			m_ListView.Refresh(false);
	}
}
