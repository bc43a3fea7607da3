/*
 * Runs the inventory popup's sell modes: a filtered item list where items are sold one at a time,
 * and a bulk mode where items are chosen and sold in one server request. The static Instance is
 * set by Pop and cleared in OnDestroy. m_type holds the category filter, which OnClickToggle sets
 * from the clicked tab and SetData passes to InvenItemList. Bulk selection lives in
 * m_itemList.SelectList, filled either by hand or by the grade and quality toggles in
 * OnClickSelectToggle. OnClickSellAll turns the selection into a sale request and, on success,
 * removes the sold items locally.
 */
using System;
using UnityEngine;
using fastJSON;
using System.Collections.Generic;
using Dalsanex.Net.Constants;


public class PopInvenItemList : A2X_PopupBase 
{
	public static PopInvenItemList Instance;

	public InvenItemList m_itemList;
	public GameObject m_normalStateRoot;
	public GameObject m_sellAllStateRoot;
	public GameObject m_selectPanel;

	public UIToggle m_tog1Grade;
	public UIToggle m_tog2Grade;
	public UIToggle m_tog1Quality;
	public UIToggle m_tog2Quality;

	/// <summary>
	/// Category filter passed to InvenItemList; one of "all", "mat_item", "soul_stone" or
	/// "equipment".
	/// </summary>
	string m_type = "all";

	public static PopInvenItemList Pop()
	{
		Instance = AddUI<PopInvenItemList>("Prefabs/In_Asset/NGUI/Lobby/PopInvenItemList", true);

		return Instance;
	}

	void Awake()
	{
		if(m_selectPanel != null)
			m_selectPanel.gameObject.SetActive(false);
	}

	void Start()
	{
		// Opens the gold-sell popup on top of this one as soon as the list starts.
		PopSellGoldItem.Pop(this);
	}

	override protected void OnDestroy()
	{
		base.OnDestroy();

		// New-item markers are cleared when the inventory closes, and the static reference is
		// dropped.
		RedDotMgr.ClearNewItem();

		Instance = null;
	}

	public void SetData()
	{
		// Reloads the list for the current category and resets the view to single-sell mode with
		// the bulk selection panel hidden.
		m_itemList.SetData(m_type, true);

		m_itemList.SetType("sell_single");
		m_normalStateRoot.gameObject.SetActive(true);
		m_sellAllStateRoot.gameObject.SetActive(false);
		if (m_selectPanel != null)
			m_selectPanel.gameObject.SetActive(false);
	}

	public void OnClickSellAllChange()
	{
		A2X.Log("OnClickSellAllChange");

		m_itemList.SetType("sell_all");

		m_normalStateRoot.gameObject.SetActive(false);
		m_sellAllStateRoot.gameObject.SetActive(true);
		if (m_selectPanel != null)
			m_selectPanel.gameObject.SetActive(true);
	}

	public void OnClickExchange()
	{
		A2X.Log("OnClickExchange");
		PopExchangeShop.Pop(this, true);
		// A random float between 2 and 12 is picked and passed as the last argument to MoveToNpc.
		float rand = UnityEngine.Random.RandomRange(2f, 12f);
		PlayerHeros.Player.MoveToNpc("npc_leata", null, rand);
	}

	public void OnClickSellAll()
	{
		A2X.Log("OnClickSellAll");

		if (m_itemList.SelectList.Count == 0)
		{
			return;
		}

		// Set when any selected equipment is grade 4 or above or of Legend quality or better; it
		// makes the sale ask for confirmation first.
		bool isHightEquip = false;
		JsonData sale_list = new JsonData();

		for (int i = 0; i < m_itemList.SelectList.Count; ++i)
		{
			// UIDs that no longer resolve to an inventory item are skipped, so they are neither
			// sent nor counted.
			InvenItem item = PlayerInventory.GetItemByUID(m_itemList.SelectList[i]);

			if (item == null)
				continue;

			if (item is EquipInvenItem)
			{
				EquipInvenItem et = (item as EquipInvenItem);
				EquipItemBase scriptEquip = (EquipItemBase)et.GetStaticInfo();
				if (scriptEquip.Grade >= 4 || et.Quality >= ItemQualitys.Legend)
					isHightEquip = true;
			}

			JsonData t = new JsonData();

			t.Add("type", InvenItem.GetType(item));
			t.Add("item_id", item.UID);

			// Material items are sold as their whole stack count, while every other item counts as
			// 1.
			if (item is MaterialItem)
				t.Add("count", item.Count);
			else
				t.Add("count", 1);

			sale_list.Add(t);
		}

		System.Action Sellfunc = delegate()
		{
			ClientNet.webServer.REQ_ItemSell(sale_list, delegate(int rcode, JsonData data)
			{
				if (rcode == 0)
				{
					// On success the selection is resolved again from SelectList, not from
					// sale_list, and each item that still exists is removed from the local
					// inventory.
					for (int i = 0; i < m_itemList.SelectList.Count; ++i)
					{
						InvenItem item = PlayerInventory.GetItemByUID(m_itemList.SelectList[i]);

						if (item == null)
							continue;

						if (item is MaterialItem)
							PlayerInventory.RemoveMaterialItem(item.UID, item.Count);
						else
							PlayerInventory.RemoveItem(item.UID);
					}
					m_itemList.SelectList.Clear();
					m_itemList.SetData(m_type, false);

					// Earned gold is measured as the change in PlayerHeros.Gold across
					// SetDataAndRecv and is reported to analytics.
					int originalValue = PlayerHeros.Gold;
					PopItemGetList.pop(LM.Tr("KEY_SellComplete"), this.gameObject, false).SetDataAndRecv(data, null);
					int earnGold = PlayerHeros.Gold - originalValue;
					AnalyticsTJ.TrackEvent("GoldEarn", "Sell", null, earnGold);

					RedDotMgr.UpdateAllList();
				}
			});

		};//end delegate;

		// Without a high-grade item the sale is sent at once; otherwise it is sent only when the
		// confirmation box invokes its callback. A non-zero result code leaves the inventory and
		// selection unchanged.
		if(isHightEquip)
		{
			PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_SellConfirm"), PopTitleMsgBox.MT_OK_CANCEL, delegate(object o)
			{
				Sellfunc();
			}, null);
		}
		else
		{
			Sellfunc();
		}	
	}

	public void OnClickSellAllCancel()
	{
		A2X.Log("OnClickSellAllCancel");

		m_itemList.SetType("sell_single");

		m_normalStateRoot.gameObject.SetActive(true);
		m_sellAllStateRoot.gameObject.SetActive(false);
		if (m_selectPanel != null)
		{
			// Clearing the four filter toggles keeps them from carrying over into the next
			// bulk-sell session.
			m_tog1Quality.value = false;
			m_tog2Quality.value = false;
			m_tog1Grade.value = false;
			m_tog2Grade.value = false;
			m_selectPanel.gameObject.SetActive(false);
		}
	}

	public void OnClickToggle()
	{
		// Only the toggle that becomes checked is handled, so each tab switch runs once.
		if (!UIToggle.current.value) return;

		UILabel lb = UI_Utill.GetComponentRecursively<UILabel>(UIToggle.current.gameObject);
		string name = lb.text;

		// The category is found by comparing the tab label with localized strings; a label that
		// matches none keeps the previous m_type, but the list is still reloaded.
		if (name == LM.Tr("KEY_All"))
			m_type = "all";
		else if (name == LM.Tr("KEY_MatItem"))
			m_type = "mat_item";
		else if (name == LM.Tr("KEY_SoulStone"))
			m_type = "soul_stone";
		else if (name == LM.Tr("KEY_Equipment"))
			m_type = "equipment";

		SetData();
	}

	public void OnClickSelectToggle()
	{
		if (UIToggle.current.value)
		{
            if (UIToggle.current == m_tog1Grade || UIToggle.current == m_tog2Grade)
			{
				// Keeps the grade and quality groups coupled: checking a grade while no quality is
				// checked also checks quality 1, and the reverse for quality.
				if (!m_tog1Quality.value && !m_tog2Quality.value)
				{
					m_tog1Quality.value = true;
				}
			}
            else if (UIToggle.current == m_tog1Quality || UIToggle.current == m_tog2Quality)
			{
				if (!m_tog1Grade.value && !m_tog2Grade.value)
				{
					m_tog1Grade.value = true;
				}
			}
		}
		else 
		{
			// When an uncheck leaves one group empty, the other group is cleared as well, so no
			// half-filled filter stays set.
			if (!m_tog1Grade.value && !m_tog2Grade.value)
			{
				m_tog1Quality.value = false;
				m_tog2Quality.value = false;
			}
			else if (!m_tog1Quality.value && !m_tog2Quality.value)
			{
				m_tog1Grade.value = false;
				m_tog2Grade.value = false;
			}
		}

		for (int i = 0; i < m_itemList.InvenItems.Count; ++i)
		{
			if (m_itemList.InvenItems[i] is EquipInvenItem)
			{
				EquipInvenItem equip = m_itemList.InvenItems[i] as EquipInvenItem;
                EquipItemBase script = equip.GetStaticInfo() as EquipItemBase;

				// Only unequipped, unlocked, level-0, grade 1 or 2 items that are neither Lock nor
				// Legend quality can be auto-selected; all other equipment keeps its manual
				// selection state.
				if (equip.is_equip)
					continue;

				if (equip.is_lock)
					continue;

				if (equip.ItemLv > 0)
					continue;

				if (equip.Quality == ItemQualitys.Lock || equip.Quality == ItemQualitys.Legend)
					continue;

				if (script.Grade > 2)
					continue;

                // Each grade and quality pair maps to one toggle pair. For example, with tog2Grade
                // and tog1Quality checked, grade 2 Normal items are added and grade 1 Normal items
                // are removed.
                if (script.Grade == 1 && equip.Quality == ItemQualitys.Normal)
				{
					if (m_tog1Grade.value && m_tog1Quality.value)
					{
						if (!m_itemList.SelectList.Contains(equip.UID))
							m_itemList.SelectList.Add(equip.UID);
					}
					else
					{
						if (m_itemList.SelectList.Contains(equip.UID))
							m_itemList.SelectList.Remove(equip.UID);
					}
				}
				else if (script.Grade == 1 && equip.Quality == ItemQualitys.Magic)
				{
					if (m_tog1Grade.value && m_tog2Quality.value)
					{
						if (!m_itemList.SelectList.Contains(equip.UID))
							m_itemList.SelectList.Add(equip.UID);
					}
					else
					{
						if (m_itemList.SelectList.Contains(equip.UID))
							m_itemList.SelectList.Remove(equip.UID);
					}
				}
				else if (script.Grade == 2 && equip.Quality == ItemQualitys.Normal)
				{
					if (m_tog2Grade.value && m_tog1Quality.value)
					{
						if (!m_itemList.SelectList.Contains(equip.UID))
							m_itemList.SelectList.Add(equip.UID);
					}
					else
					{
						if (m_itemList.SelectList.Contains(equip.UID))
							m_itemList.SelectList.Remove(equip.UID);
					}
				}
				else if (script.Grade == 2 && equip.Quality == ItemQualitys.Magic)
				{
					if (m_tog2Grade.value && m_tog2Quality.value)
					{
						if (!m_itemList.SelectList.Contains(equip.UID))
							m_itemList.SelectList.Add(equip.UID);
					}
					else
					{
						if (m_itemList.SelectList.Contains(equip.UID))
							m_itemList.SelectList.Remove(equip.UID);
					}
				}
			}
		}

		// The list is re-sorted, redrawn and repriced after the selection changes, and it is
		// focused back on its first entry after a short delay.
		m_itemList.SortSelected();
		m_itemList.Refresh(true);
		m_itemList.UpdatePrice();

		DelayedCall.delayCall(0.1f, delegate() 
		{
			m_itemList.SetFocus(0, false);
		});
	}
}
