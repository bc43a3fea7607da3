/*
 * Popup for expanding inventory slots; Start fills the current, after and crystal-cost labels
 * through SetData.
 */
using UnityEngine;

public class PopInvenSlotExpand : A2X_PopupBase
{
	public UILabel m_lblCurrent;
	public UILabel m_lblAfter;

	public UILabel m_lblCrystalCount;

	public static PopInvenSlotExpand Pop()
	{
		return AddUI<PopInvenSlotExpand>("Prefabs/In_Asset/NGUI/Lobby/PopInvenSlotExpand", true);
	}
	
	// Use this for initialization
	void Start()
	{
		SetData();
	}

	override protected void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public void SetData()
	{
		m_lblCurrent.text = "111";
		m_lblAfter.text = "111";
		m_lblCrystalCount.text = "x555";
	}

	public void OnClickBuy()
	{
	}
}
