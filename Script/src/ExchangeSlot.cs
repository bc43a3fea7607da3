using UnityEngine;

/// <summary>
/// One trade of the exchange shop: the item it gives, and the selected mark.
/// </summary>
public class ExchangeSlot : MonoBehaviour
{
	public TradeInfo m_matInfo;
	public MaterialIcon m_icon;
	public GameObject m_selected;

	public void SetData(TradeInfo info)
	{
		m_matInfo = info;
		if (m_icon != null)
			m_icon.SetData(info.TakeItemId, 1);
	}

	public void SetSelected(bool isSelected)
	{
		if (m_selected != null)
			m_selected.SetActive(isSelected);
	}
}
