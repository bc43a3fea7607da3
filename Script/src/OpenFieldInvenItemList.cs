/*
 * Shows the open-field inventory as a recycled list view. Its entries are the player's items, then
 * "empty" placeholders up to the selected bag's slot count, then one null entry that stands for
 * the expand button. SetData builds that list; UpdateList draws each row by entry kind; ExpandSlot
 * scrolls to the end, rebuilds the list for a larger bag and plays an effect on the new rows. The
 * expand button is one shared object that is moved under whichever row holds the null entry.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class OpenFieldInvenItemList : CUIListViewMono
{
	public GameObject m_btnExpandRoot = null;
	/// <summary>
	/// Ordered as real items, padding entries whose UID is "empty", and a trailing null; UpdateList
	/// and eExpandSlot depend on this layout.
	/// </summary>
	private List<InvenItem> m_InvenItems = new List<InvenItem>();

	void Awake()
	{
		m_btnExpandRoot.gameObject.SetActive(false);
		base.Init(5);
	}

	protected override void UpdateList(int idx, GameObject listObj)
	{
		GameObject matIconPiece = listObj.transform.FindChild("MaterialIconPiece").gameObject;
		GameObject matIcon = listObj.transform.FindChild("MaterialIcon").gameObject;
		GameObject equipInvenIcon = listObj.transform.FindChild("EquipInvenIcon").gameObject;
		GameObject emptyIcon = listObj.transform.FindChild("Empty").gameObject;

		// The null entry is the expand row: the material icon is shown with all its children
		// hidden and holds the expand button.
		if(m_InvenItems[idx] == null)
		{
			emptyIcon.SetActive(false);
			equipInvenIcon.SetActive(false);
			matIcon.SetActive(true);
			matIconPiece.SetActive(false);
			
			int childCount = matIcon.transform.childCount;
			for(int i = 0; i < childCount; i++)
			{
				matIcon.transform.GetChild(i).gameObject.SetActive(false);
			}
			
			m_btnExpandRoot.SetActive(true);
			m_btnExpandRoot.transform.parent = matIcon.transform;
			m_btnExpandRoot.transform.localPosition = Vector3.zero;
		}
		else if(m_InvenItems[idx].UID == "empty")
		{
			MaterialIcon item = null;

			emptyIcon.SetActive(true);
			equipInvenIcon.SetActive (false);
			matIcon.SetActive(false);
			matIconPiece.SetActive(false);
			
			// Rows are recycled, so a row that held the expand button earlier hides it when it now
			// shows something else.
			if(m_btnExpandRoot.transform.parent == matIcon.transform)
			{
				m_btnExpandRoot.SetActive(false);
			}
		}
		else if(m_InvenItems[idx] is MaterialItem)
		{
			MaterialIcon item = null;

			equipInvenIcon.SetActive (false);

			MaterialItem matItem = m_InvenItems[idx] as MaterialItem;
			if(matItem.GetStaticInfo<MaterialInfo>().SubType == "LeaderSoulstone" ||
			   matItem.GetStaticInfo<MaterialInfo>().SubType == "AllySoulstone")
			{
				matIcon.SetActive(false);
				matIconPiece.SetActive(true);
				// Soul stones use the piece icon; the assignment to a MaterialIcon variable
				// compiles because MaterialIconPiece derives from MaterialIcon.
				item = matIconPiece.GetComponent<MaterialIconPiece>();
			}
			else
			{
				matIcon.SetActive(true);
				matIconPiece.SetActive(false);
				item = matIcon.GetComponent<MaterialIcon>();
			}

			item.SetEmpty();
			item.SetData(matItem);
			
			emptyIcon.SetActive(true);
			
			if(m_btnExpandRoot.transform.parent == matIcon.transform)
			{
				m_btnExpandRoot.SetActive(false);
			}
		}
		else if(m_InvenItems[idx] is EquipInvenItem)
		{
			equipInvenIcon.SetActive (true);
			matIcon.SetActive(false);
			matIconPiece.SetActive(false);
			emptyIcon.SetActive(true);

			EquipInvenItem eqItem = m_InvenItems[idx] as EquipInvenItem;

			EquipInvenIcon icon = equipInvenIcon.GetComponent<EquipInvenIcon> ();
			icon.SetData (eqItem);
		}
		else
		{
			A2X.LogError("!!!!!!!!!!!");
		}
	}

	public override int GetItemCount()
	{
		return m_InvenItems.Count;
	}

	private bool isSoulStone(ItemBase mat)
	{
		MaterialInfo info = (MaterialInfo)(object)mat;
		if(info.SubType == "LeaderSoulstone" ||
		   info.SubType == "AllySoulstone")
		{
			return true;
		}

		return false;
	}

	public void SetData()
	{
		m_InvenItems.Clear();
		// Padding is added only when the bag has more slots than items; with no selected bag the
		// list is the items plus the null entry. Example: a 10-slot bag with 7 items gives 7
		// items, 3 padding entries and the null, 11 entries in all.
		m_InvenItems = new List<InvenItem>(PlayerOpenFieldInventory.ItemList);

		if(PopOpenFieldCharge.selectBag != null)
		{
			if(PopOpenFieldCharge.selectBag.SlotCount > m_InvenItems.Count)
			{
				int emptySlot = PopOpenFieldCharge.selectBag.SlotCount - m_InvenItems.Count;
				for(int i = 0; i < emptySlot; i++)
				{
					InvenItem inv = new InvenItem ();
					inv.UID = "empty";
					m_InvenItems.Add(inv);
				}
			}
		}
		m_InvenItems.Add(null);
        base.Reset();
        base.RefreshInitPanelPos();
	}

	// Item 클릭
	public void OnClickItem()
	{
		// UIButton.current is the button whose click is being handled; a material icon opens
		// material info, otherwise an equipment icon opens equipment info.
		MaterialIcon item = UIButton.current.gameObject.GetComponent<MaterialIcon>();
		
		if(item != null)
		{
			InstantMaterialItemInfo piece = InstantMaterialItemInfo.Pop (item.m_info, item, this);
			return;
		}

		EquipInvenIcon icon = UIButton.current.gameObject.GetComponent<EquipInvenIcon>();
		if(icon != null)
		{
			InstantEquipItemInfoNoStat piece = InstantEquipItemInfoNoStat.Pop (icon.Item, icon, this);
		}
	}

	public void ExpandSlot()
	{
		if(PopOpenFieldCharge.selectBag == null) 
			return;
		
		// The list length counts padding and the trailing null, so the expansion runs only when
		// the bag's slot count is larger than that whole length.
		if(PopOpenFieldCharge.selectBag.SlotCount <= m_InvenItems.Count)
			return;
		
		StartCoroutine(eExpandSlot());
	}
	
	IEnumerator eExpandSlot()
	{
		WaitPrgs.show();
		
		// Scrolls to the last row and waits for the spring to settle before the list is rebuilt,
		// then scrolls again at double strength to show the new rows.
		SpringPanel ret = SetFocus (m_InvenItems.Count - 1);
		if(ret != null)
		{
			ret.strength = 30f;
			
			bool isFinished = false;
			ret.onFinished = () => {
				isFinished = true;
			};
			
			while(isFinished == false)
				yield return null;
		}
		
		// Taken from the old list length, which includes padding and the null entry.
		int addCount = PopOpenFieldCharge.selectBag.SlotCount - m_InvenItems.Count;
		m_InvenItems.Clear();
		
		m_InvenItems = new List<InvenItem>(PlayerOpenFieldInventory.ItemList);

		// 객체가 Null일 수 있는 경우
		if(PopOpenFieldCharge.selectBag != null)
		{
			// 칸이 남는 경우
			if(PopOpenFieldCharge.selectBag.SlotCount > m_InvenItems.Count)
			{
				int emptySlot = PopOpenFieldCharge.selectBag.SlotCount - m_InvenItems.Count;
				for(int i = 0; i < emptySlot; i++)
				{
					InvenItem inv = new InvenItem ();
					inv.UID = "empty";
					m_InvenItems.Add(inv);
				}
			}
		}
		m_InvenItems.Add(null);
		
		Refresh (false);
		yield return null;
		
		ret = SetFocus (m_InvenItems.Count - 1);
		if(ret != null)
		{
			ret.strength = 60f;
			
			bool isFinished = false;
			ret.onFinished = () => {
				isFinished = true;
			};
			
			while(isFinished == false)
				yield return null;
		}
		
		UIPanel effectDepthPanel = UI_Utill.GetTopDepthPanel(gameObject, true);
		WaitPrgs.hide();
		
		// Walks backward from the last real slot, just before the null entry, and plays the icon
		// effect on each row on the top-depth panel found above this object.
		for(int i = m_InvenItems.Count - 2; i >= m_InvenItems.Count - addCount - 2; i--)
		{
			GameObject icon = GetItem(i);
			BaseIcon.AddIconEffect(icon, effectDepthPanel);
		}
		
		WaitPrgs.hide();
	}
}
