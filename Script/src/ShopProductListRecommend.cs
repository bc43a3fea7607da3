/*
 * Shows recommended shop packages: products from the Package list with RecommendProbability above
 * zero, sorted by OrderId, each drawn as a package card.
 */
using UnityEngine;
using System;
using fastJSON;

public class ShopProductListRecommend : ShopProductList 
{
	public override void OnUpdateItem(int index, GameObject go)
	{
		if(m_List.Count == 0) return;
		
		ShopProductCardPackage productCard = go.GetComponent<ShopProductCardPackage>();
		
		ShopPropertyInfo info = (ShopPropertyInfo)m_List[index];
		
		productCard.SetData(info);
	}

	public void SetJsonData(bool isRenew, JsonData data)
	{
		m_List.Clear();

		JsonData jdata_list = null;
		// A renew response carries the list directly; otherwise the data is an array of
		// categories, and the list of the first "Package" category is used.
		if(isRenew)
		{
			jdata_list =  data.GetObject("list");
		}
		else
		{
			for(int i = 0; i < data.Count; ++i)
			{
				JsonData cgorys = (JsonData)data[i];
				if(cgorys.GetString("category_id") == "Package")
				{
					jdata_list = cgorys.GetObject("list");
					break;
				}
			}
		}

		for(int i = 0; i < jdata_list.Count; ++i)
		{
			ShopPropertyInfo info = new ShopPropertyInfo();
			((JsonData)jdata_list[i]).FillObject(info);

			CashProductInfo cashinfo = CashProductData.GetData(info.product_id);
			if(cashinfo.RecommendProbability > 0)
				m_List.Add (info);
		}

		m_List.Sort(delegate(object a, object b)
		{
			CashProductInfo info1 = CashProductData.GetData(((ShopPropertyInfo)a).product_id);
			CashProductInfo info2 = CashProductData.GetData(((ShopPropertyInfo)b).product_id);
			return info1.OrderId.CompareTo(info2.OrderId);
		});

		gameObject.SetActive(true);
		m_ListView.Reset();
		m_ListView.RefreshInitPanelPos();
	}
	
	protected override void OnRecv(bool isRenew, string type, int rcode, JsonData data)
	{
		// Non-zero result codes leave the current list as it is.
		if (rcode!=0) return;

		SetJsonData(isRenew, data);
	}

}
