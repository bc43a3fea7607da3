using System;
using System.Collections.Generic;
using UnityEngine;
using fastJSON;

/// <summary>
/// Equipment tab of the character detail: the owned equipment list (EquipInvenIcon rows) and
/// equipping or taking off an item of the shown character through the server.
/// </summary>
public class DetailInfo_EquipInfo : MonoBehaviour
{
	public CUIListView m_ListView;
	public EquipInventory m_EquipInventory;
	public List<EquipInvenItem> m_ItemList = new List<EquipInvenItem>();

	private CAlly m_Actor;

	public void Initialize(CAlly actor)
	{
		m_Actor = actor;
		List<EquipInvenItem> list = new List<EquipInvenItem>();
		list.AddRange(PlayerInventory.MakeWeaponList());
		list.AddRange(PlayerInventory.MakeArmorList());
		list.AddRange(PlayerInventory.MakeAccessoryList());
		SetList(list);
	}

	public void SetList(List<EquipInvenItem> list)
	{
		m_ItemList = list ?? new List<EquipInvenItem>();
		if (m_ListView == null)
			return;
		m_ListView.OnGetItemCount = () => m_ItemList.Count;
		m_ListView.OnUpdateItem = (index, go) => go.GetComponent<EquipInvenIcon>().SetData(m_ItemList[index]);
		if (!m_ListView.IsInit)
			m_ListView.Init(-1);
		m_ListView.Reset();
		m_ListView.RefreshInitPanelPos();
	}

	/// <summary>
	/// Fills the rows again; with reposition the list goes back to its start.
	/// </summary>
	public void Refresh(bool reposition)
	{
		if (m_ListView != null && m_ListView.IsInit)
			m_ListView.Refresh(reposition);
	}

	/// <summary>
	/// A row pressed: the item's popup on the left, and the one the shown character wears in its
	/// slot on the right.
	/// </summary>
	public void OnClickItem()
	{
		EquipInvenItem item = UIButton.current.GetComponent<EquipInvenIcon>().Item;
		EquipInvenItem worn = m_Actor.GetEquipedItem(CAlly.GetEquipSlot(item));
		A2X_UI_Base under = UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject);
		UI_Utill.Destroy<PopEquipItemInfo>(false);
		PopEquipItemInfo.Pop(item, "MyInfo_Left", under);
		if (worn != null && worn != item)
			PopEquipItemInfo.Pop(worn, "MyInfo_Right", under);
	}

	public void EquipItem(EquipInvenItem item, Action<int, JsonData> onEnd = null)
	{
		ChangeItem(item, true, onEnd);
	}

	public void UnEquipItem(EquipInvenItem item, Action<int, JsonData> onEnd = null)
	{
		ChangeItem(item, false, onEnd);
	}

	private void ChangeItem(EquipInvenItem item, bool isEquip, Action<int, JsonData> onEnd)
	{
		if (m_Actor == null || item == null)
			return;
		EquipInvenItem worn = m_Actor.GetEquipedItem(CAlly.GetEquipSlot(item));
		ClientNet.webServer.REQ_ItemChange(m_Actor, item, isEquip, (rcode, data) =>
		{
			if (rcode == 0)
			{
				if (worn != null)
					worn.is_equip = false;
				// The reply holds the character as the server now dresses it.
				if (m_Actor == PlayerHeros.Player)
					PlayerHeros.UpdatePlayer(data);
				else
				{
					if (!isEquip)
						m_Actor.UnEquipItem(CAlly.GetEquipSlot(item));
					PlayerHeros.JsonToAllyCharacter(data.GetObject("ally"), true, m_Actor);
				}
				item.is_equip = isEquip;
				if (m_ListView != null && m_ListView.IsInit)
					m_ListView.Refresh(false);
			}
			else
				PopTitleMsgBox.Pop(string.Empty, LocalizeManager.GetErrorString(rcode), PopTitleMsgBox.MT_OK);
			if (onEnd != null)
				onEnd(rcode, data);
		});
	}
}
