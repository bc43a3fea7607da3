/*
 * Runs a popup for selling a chosen quantity of one material item, with a live price,
 * hold-to-repeat count buttons and a lock toggle. Pop creates the prefab and calls SetData, which
 * must run before any handler, because every handler reads m_itm and m_icon. The quantity lives in
 * m_nCount: SetCount keeps it between 1 and the item's count and then refreshes the labels through
 * UpdatePrice. Sell and lock go to the web server, and local state changes only when the reply
 * code is 0.
 */
using UnityEngine;
using System.Collections;
using System;
using fastJSON;

public class PopSellMaterialItem : A2X_PopupBase
{
	public MaterialIcon     m_materialIcon;
	public MaterialIconPiece m_materialIconPiece;
	public UILabel          m_lblTitle;
	public UILabel          m_lblCurCount;
	public UILabel          m_lblGetDesc;
	public UILabel          m_lblDesc;
	public UILabel          m_lblCount;
	public UILabel          m_lblPrice;
	public UIButton         m_btnSell;
	public UIToggle			m_togLock;

	MaterialItem m_itm = null;
	MaterialInfo m_itemInfo = null;
	/// <summary>
	/// Selected quantity to sell. SetCount keeps it in the range 1 to m_icon.m_item.Count.
	/// </summary>
	int         m_nCount = 1;
	MaterialIcon m_icon = null;
	/// <summary>
	/// Handle of the running hold coroutine, or null when none runs, so that only one runs at a
	/// time.
	/// </summary>
	Coroutine    m_UpdateCountCoroutine = null;

	/// <summary>
	/// Loads the prefab and fills it. When under is given, the popup's panel depth is set one above
	/// it.
	/// </summary>
	public static void Pop(MonoBehaviour under, MaterialItem itm)
	{
		PopSellMaterialItem refPop = A2X_UI_Base.AddUI<PopSellMaterialItem>("Prefabs/In_Asset/NGUI/Lobby/PopSellMaterialItem");
		refPop.SetData(itm);

		if (under != null)
			UI_Utill.SetPanelDepthUp(under.gameObject, refPop.gameObject, 1);
	}

	void Start()
	{


	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void SetData(MaterialItem item)
	{
		m_itm = item;
		m_itemInfo = item.GetStaticInfo() as MaterialInfo;

		m_togLock.value = m_itm.is_lock;

		// Soulstone subtypes use the piece icon and hide the other one. m_icon keeps the chosen
		// icon, and later count limits and the sell request read it.
		if( m_itemInfo.SubType == "LeaderSoulstone" || m_itemInfo.SubType == "AllySoulstone"   )
		{
			m_icon = m_materialIconPiece;
			m_materialIcon.gameObject.SetActive(false);
		}
		else
		{
			m_icon = m_materialIcon;
			m_materialIconPiece.gameObject.SetActive(false);
		}

		m_icon.SetData(m_itm);

		m_lblTitle.text = m_itemInfo.Name;
		m_lblDesc.text = m_itemInfo.Desc;
		m_lblGetDesc.text = m_itemInfo.GetDesc;

		// curCount stays 0 when the inventory has no item with this id. A full stack, such as 30
		// of 30, is shown red as " [ff0000]30/30[-]".
		int curCount = 0;
		int maxCount = m_itemInfo.StackCount();
		InvenItem itemfind = PlayerInventory.GetItemByID(m_itemInfo.Id);
		if (itemfind != null)
		{
			curCount = itemfind.Count;
		}

		if (itemfind != null && curCount >= maxCount)
		{
			m_lblCurCount.text = " " + "[ff0000]" + curCount.ToString() + "/" + maxCount + "[-]";
			m_lblCurCount.color = Color.red;
		}
		else
		{
			m_lblCurCount.text = " " + curCount.ToString() + "/" + maxCount;
			m_lblCurCount.color = Color.white;
		}

		m_nCount = 1;
		UpdatePrice();

		// Sell is only disabled here. OnToggleLock is what re-enables it after an unlock.
		if (!item.GetStaticInfo().IsSaleable || item.is_lock)
		{
			UI_Utill.ButtonEnable(m_btnSell, false, Color.gray);
		}
	}

	public void UpdatePrice()
	{
		m_lblCount.text = m_nCount.ToString();
		// For example, a quantity of 3 at a unit price of 50 shows 150.
		int totalPrice = m_nCount * m_itm.GetPrice();
		m_lblPrice.text = totalPrice.ToString();
	}

	public void OnClickSell()
	{
		A2X.Log("PopSellMaterialItem : OnClickSell");

		// Sells m_nCount of the icon's item. On a non-zero rcode nothing changes and the popup
		// stays open.
		ClientNet.webServer.REQ_ItemSellOne(m_icon.m_item, m_nCount, (rcode, data) =>
		{
			if (rcode != 0)
				return;

			PlayerInventory.RemoveMaterialItem(m_icon.m_item.UID, m_nCount);
			PopInvenItemList pop = UI_Utill.GetComponentFromRoot<PopInvenItemList>();
			pop.m_itemList.SetData();

			// Gold is read before the reward popup applies the reply, so the difference afterwards
			// is the gold earned: 1000 before and 1150 after tracks 150.
			int gold = PlayerHeros.Gold;

			PopItemGetList refPop = PopItemGetList.pop(LM.Tr("KEY_SellComplete"), this.gameObject);
			refPop.SetDataAndRecv(data);

			int gotGold = PlayerHeros.Gold - gold;
			AnalyticsTJ.TrackEvent("GoldEarn", "Sell", null, gotGold);

			this.OnClosePopup();
		});
	}

	public void OnClickMinus()
	{
		if (m_nCount <= 1)
			return;

		SetCount(m_nCount - 1);
	}

	public void OnClickMinusLong()
	{
		A2X.Log("PopSellMaterialItem : OnClickMinus");
		StartUpdateCountCoroutine(false);
	}

	public void OnUnClickMinus()
	{
		A2X.Log("PopSellMaterialItem : OnClickMinus");
		StopUpdateCountCoroutine();
	}

	public void OnClickPlus()
	{
		if (m_nCount >= m_icon.m_item.Count)
			return;

		SetCount(m_nCount + 1);
	}

	public void OnClickPlusLong()
	{
		A2X.Log("PopSellMaterialItem : OnClickPlus");

		StartUpdateCountCoroutine(true);
	}

	public void OnUnClickPlus()
	{
		A2X.Log("PopSellMaterialItem : OnClickPlus");
		StopUpdateCountCoroutine();
	}

	/// <summary>
	/// Clamps before storing the value: 0 becomes 1, and 12 with 10 owned becomes 10.
	/// </summary>
	void SetCount(int count)
	{
		if (count > m_icon.m_item.Count)
			count = m_icon.m_item.Count;
		else if (count < 1)
			count = 1;

		m_nCount = count;

		UpdatePrice();
	}

	/// <summary>
	/// Stops any running hold first, so pressing the other button replaces the current repeat.
	/// </summary>
	void StartUpdateCountCoroutine(bool isInc)
	{
		StopUpdateCountCoroutine();

		m_UpdateCountCoroutine = StartCoroutine(onUpdateCount(isInc));
	}

	void StopUpdateCountCoroutine()
	{
		if (m_UpdateCountCoroutine != null)
		{
			StopCoroutine(m_UpdateCountCoroutine);
			m_UpdateCountCoroutine = null;
		}
	}


	/// <summary>
	/// Each pass steps by GetIncCount of the time held, negated for minus, and stops once the count
	/// reaches either bound. An item with a count of 1 stops after the first pass. Held for 4.5 s,
	/// each pass steps by 2 and then waits 0.01 s.
	/// </summary>
	IEnumerator onUpdateCount(bool isInc)
	{
		float startTime = Time.time;

		while (true)
		{
			float clickTime = Time.time - startTime;

			int incCount = GetIncCount(clickTime);
			if (isInc == false)
				incCount = -incCount;

			SetCount(m_nCount + incCount);

			if (m_nCount >= m_icon.m_item.Count || m_nCount <= 1)
				break;

			yield return StartCoroutine(onClickWaitTime(clickTime));
		}
	}

	/// <summary>
	/// The wait shrinks with hold time: 0.08 s under 1 s, 0.04 s under 2 s, 0.02 s under 3 s, and
	/// 0.01 s after that.
	/// </summary>
	IEnumerator onClickWaitTime(float clickTime)
	{
		float defaultTime = 0.08f;
		float waitTime = 0;

		if (clickTime < 1)
			yield return new WaitForSeconds(defaultTime);
		else if (clickTime < 2)
		{
			waitTime = defaultTime / 2;
			yield return new WaitForSeconds(waitTime);
		}
		else if (clickTime < 3)
		{
			waitTime = defaultTime / 4;
			yield return new WaitForSeconds(waitTime);
		}
		else
		{
			waitTime = defaultTime / 8;
			yield return new WaitForSeconds(waitTime);
		}
	}


	/// <summary>
	/// The step is 1 for the first 4 seconds, then 2, then 4, and 8 from 6 seconds on.
	/// </summary>
	int GetIncCount(float clickTime)
	{
		if (clickTime < 4)
			return 1;
		else if (clickTime < 5)
			return 2;
		else if (clickTime < 6)
			return 4;
		else
			return 8;
	}

	/// <summary>
	/// Returns early when the input already shows m_nCount, so a value written back below is not
	/// processed again. Empty or unparsable text becomes 1. Out-of-range values are clamped and
	/// written back: "25" with 10 owned shows "10".
	/// </summary>
	public void OnCountValueChange()
	{
		if (m_nCount.ToString() == UIInput.current.value)
			return;

		if (string.IsNullOrEmpty(UIInput.current.value))
			m_nCount = 1;
		else
		{
			try
			{
				m_nCount = int.Parse(UIInput.current.value);
			}
			catch
			{
				A2X.LogError("UIInput.current.value : " + UIInput.current.value);
				m_nCount = 1;
			}
		}

		if (m_nCount <= 1)
		{
			m_nCount = 1;
			UIInput.current.value = m_nCount.ToString();
		}
		else if (m_nCount >= m_icon.m_item.Count)
		{
			m_nCount = m_icon.m_item.Count;
			UIInput.current.value = m_nCount.ToString();
		}

		SetCount(m_nCount);
	}

	public void OnCountValueSubmit()
	{
	}

	public void OnToggleLock()
	{
		// Returns when the toggle already matches the item, as it does after SetData copies
		// is_lock into it.
		if (m_itm.is_lock == UIToggle.current.value)
			return;

		// Asks the server to flip the lock. The flag, the icon and the sell button change only on
		// rcode 0.
		ClientNet.webServer.REQ_ItemLock("Material", m_itm.UID, !m_itm.is_lock, (rcode, data) =>
		{
			if (rcode != 0)
				return;

			m_itm.is_lock = !m_itm.is_lock;
			m_icon.SetLock(m_itm.is_lock);

			// Sell is enabled only while the item is saleable and unlocked.
			if (!m_itm.GetStaticInfo().IsSaleable || m_itm.is_lock)
			{
				UI_Utill.ButtonEnable(m_btnSell, false, Color.gray);
			}
			else if (m_itm.GetStaticInfo().IsSaleable && !m_itm.is_lock)
			{
				UI_Utill.ButtonEnable(m_btnSell, true, Color.white);
			}

			// Refreshes the inventory list only if that popup is currently open.
			PopInvenItemList pop = UI_Utill.GetA2XComponent<PopInvenItemList>();
			if(pop != null)
			{
				pop.m_itemList.Refresh();
			}
		});
	}
}
