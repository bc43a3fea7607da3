/*
 * Offers to sell all of the player's gold-type material items in one request. Pop gathers them
 * from the inventory and opens the popup only when at least one is found. SetData shows an icon
 * for each and the total sale price. OnClickSell sends the list to the server and, on success,
 * removes the items locally, shows the reward and logs the gold earned.
 */
using UnityEngine;
using System.Collections.Generic;
using fastJSON;
				
public class PopSellGoldItem : A2X_PopupBase {
	
	List<MaterialItem> m_itmList;
	
	public UILabel	m_lblPrice;
	public UIGrid	m_scrollGrid;
	
	/// <summary>
	/// Returns nothing and opens no popup when the player has no gold-type material.
	/// </summary>
	public static void Pop(MonoBehaviour under) {
		var itmList = new List<MaterialItem>();
		
		for (int i = 0; i < PlayerInventory.InvenItemList.Count; i++) 
		{
			// Inventory entries that are not MaterialItem come back null from the cast and are
			// skipped.
			var _item = PlayerInventory.InvenItemList[i] as MaterialItem;
			
			if (_item == null)	continue;
			
			if (_item.GetStaticInfo().Type != "Gold")	continue;
			
			itmList.Add(_item);
		}
		
		if(itmList.Count == 0)	return;
		
		PopSellGoldItem _ui = AddUI<PopSellGoldItem>("Prefabs/In_Asset/NGUI/Lobby/PopSellGoldItem");
		
		_ui.SetData(itmList);
		
		if (under != null) {
			UI_Utill.SetPanelDepthUp(under.gameObject, _ui.gameObject, 1);
		}
		else {
			UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, _ui.gameObject, 1);
		}		
	}

	void Start () {	
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public void SetData(List<MaterialItem> itmList) {		
		m_itmList = itmList;
		
		var totalPrice = 0;
		
		var prefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/MaterialIcon");
        for (int i = 0; i < m_itmList.Count; i++) {
        	var _item = m_itmList[i];
        	
        	// Total is the sum of unit price times count, e.g. 3 items at 50 and 2 at 100 give
        	// 350.
        	totalPrice += (_item.GetStaticInfo().SalePrice * _item.Count);
        	
        	var obj = NGUITools.AddChild(m_scrollGrid.gameObject, prefab);
			obj.SetActive(true);
        	var MaterialIcon = obj.GetComponent<MaterialIcon>();
			
			MaterialIcon.SetData(_item);
        }
		
		// Repositioning after 0.1 seconds lets the new icons exist before the grid lays them out.
		DelayedCall.delayCall(0.1f, m_scrollGrid.Reposition);
		
		m_lblPrice.text = totalPrice.ToString();
	}
	
	public void OnClickSell() {	
		A2X.Log("OnClickSell");
		
		if(m_itmList.Count == 0) {
			return;
        }
		
		var data = new JsonData();
		
		// Builds one JSON object per item with its type, UID and count, all sent in a single
		// array.
		for(int i=0; i<m_itmList.Count; i++)
		{
			MaterialItem matItem = m_itmList[i];
			var item = new JsonData();
			item.Add("type", InvenItem.GetType(matItem));
	        item.Add("item_id", matItem.UID);
	        item.Add("count", matItem.Count);
	        
			data.Add(item);
		}
		
        ClientNet.webServer.REQ_ItemSell(data, (int rcode, JsonData _data) =>
        {
            // On any non-zero code nothing changes locally and the popup stays open.
            if (rcode != 0) { return; }
			
			for (int i = 0; i < m_itmList.Count; i++) {
				PlayerInventory.RemoveMaterialItem(m_itmList[i].UID, m_itmList[i].Count);
			}
			
			m_itmList.Clear();
			
			// Gold is read before and after SetDataAndRecv, and the difference is what gets logged
			// as earned.
			var originPlayerGold = PlayerHeros.Gold;
			
			var _pop = PopItemGetList.pop(LM.Tr("KEY_SellComplete"), gameObject, false);
			_pop.SetDataAndRecv(_data, null);	
			
			var resultPlayerGold = PlayerHeros.Gold;
			var earnedGold = resultPlayerGold - originPlayerGold;
			
			AnalyticsTJ.TrackEvent("GoldEarn", "Sell", null, earnedGold);
			
			// Refreshes the inventory list only if that popup is open.
			if (PopInvenItemList.Instance != null)
			{
				PopInvenItemList.Instance.SetData();
			}
		
			OnClosePopup();			
        });
	}
}
