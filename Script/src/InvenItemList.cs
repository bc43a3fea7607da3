using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The inventory grid of the item popups. SetData picks the items of a kind, SetType how a click
/// acts: "sell_all" marks items for a sale (SelectList holds their UIDs), "sell_single" and
/// "info" show the item.
/// </summary>
public class InvenItemList : CUIListViewMono
{
	public UILabel m_lblTotalPrice;

	public List<InvenItem> InvenItems = new List<InvenItem>();
	public List<string> SelectList = new List<string>();

	string m_clickType = "sell_single";
	string m_dataType = "all";

	void Awake()
	{
		base.Init(5);
	}

	static bool IsSoulStone(InvenItem item)
	{
		MaterialInfo info = item.GetStaticInfo() as MaterialInfo;
		return info != null && (info.SubType == "LeaderSoulstone" || info.SubType == "AllySoulstone");
	}

	/// <summary>
	/// type: all, mat_item, soul_stone, equipment, or fieldOverInven (what the open field bag
	/// could not hold); none keeps the last. reset scrolls back to the top.
	/// </summary>
	public void SetData(string type = null, bool reset = false)
	{
		if (type == null)
			type = m_dataType;
		m_dataType = type;
		List<InvenItem> source = type == "fieldOverInven" ? PlayerOpenFieldInventory.OverflowList : PlayerInventory.InvenItemList;
		InvenItems = source.FindAll(item =>
		{
			switch (type)
			{
			case "mat_item":	return item is MaterialItem && !IsSoulStone(item);
			case "soul_stone":	return item is MaterialItem && IsSoulStone(item);
			case "equipment":	return item is EquipInvenItem;
			}
			return true;
		});
		// Items no longer listed cannot stay selected.
		SelectList.RemoveAll(uid => InvenItems.Find(item => item.UID == uid) == null);

		if (reset)
		{
			base.Reset();
			base.RefreshInitPanelPos();
		}
		else
			Refresh(true);
		UpdatePrice();
	}

	/// <summary>
	/// Leaving the sell-all mode drops the marks.
	/// </summary>
	public void SetType(string type)
	{
		m_clickType = type;
		if (type != "sell_all")
			SelectList.Clear();
		Refresh(false);
		UpdatePrice();
	}

	/// <summary>
	/// Puts the marked items first, the others keeping their order.
	/// </summary>
	public void SortSelected()
	{
		List<InvenItem> selected = InvenItems.FindAll(item => SelectList.Contains(item.UID));
		List<InvenItem> others = InvenItems.FindAll(item => !SelectList.Contains(item.UID));
		InvenItems = selected;
		InvenItems.AddRange(others);
	}

	/// <summary>
	/// Shows what the marked items sell for.
	/// </summary>
	public void UpdatePrice()
	{
		int total = 0;
		for (int i = 0; i < SelectList.Count; i++)
		{
			InvenItem item = InvenItems.Find(it => it.UID == SelectList[i]);
			if (item != null)
				total += item.GetPrice() * item.Count;
		}
		if (m_lblTotalPrice != null)
			m_lblTotalPrice.text = total.ToString();
	}

	public override int GetItemCount()
	{
		return InvenItems.Count;
	}

	protected override void UpdateList(int idx, GameObject listObj)
	{
		InvenItem item = InvenItems[idx];
		GameObject matIcon = listObj.transform.FindChild("MaterialIcon").gameObject;
		GameObject matIconPiece = listObj.transform.FindChild("MaterialIconPiece").gameObject;
		GameObject equipIcon = listObj.transform.FindChild("EquipInvenIcon").gameObject;
		Transform select = listObj.transform.FindChild("Select");

		if (item is EquipInvenItem)
		{
			equipIcon.SetActive(true);
			matIcon.SetActive(false);
			matIconPiece.SetActive(false);
			equipIcon.GetComponent<EquipInvenIcon>().SetData(item as EquipInvenItem);
		}
		else
		{
			bool soul = IsSoulStone(item);
			equipIcon.SetActive(false);
			matIcon.SetActive(!soul);
			matIconPiece.SetActive(soul);
			MaterialIcon icon = soul ? matIconPiece.GetComponent<MaterialIconPiece>() : matIcon.GetComponent<MaterialIcon>();
			icon.SetEmpty();
			icon.SetData(item as MaterialItem);
		}

		if (select != null)
			select.gameObject.SetActive(SelectList.Contains(item.UID));
	}

	/// <summary>
	/// In sell-all mode a click marks or unmarks the item; otherwise it opens the item's popup (lock,
	/// sale).
	/// </summary>
	public void OnClickItem()
	{
		EquipInvenIcon equip = UIButton.current.gameObject.GetComponent<EquipInvenIcon>();
		MaterialIcon mat = UIButton.current.gameObject.GetComponent<MaterialIcon>();

		if (m_clickType == "sell_all")
		{
			string uid = equip != null ? equip.Item.UID : (mat != null && mat.m_item != null ? mat.m_item.UID : null);
			if (uid == null)
				return;
			if (SelectList.Contains(uid))
				SelectList.Remove(uid);
			else
				SelectList.Add(uid);
			Refresh(false);
			UpdatePrice();
			return;
		}

		A2X_UI_Base under = UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject);
		if (equip != null)
			PopEquipItemInfo.Pop(equip.Item, "inven", under);
		else if (mat != null && mat.m_item != null)
			PopSellMaterialItem.Pop(under, mat.m_item);
	}
}
