/*
 * Scrolling list of style icons. SetData stores the category, replaces the items with the result
 * of S_ItemList.GetItems and resets the scroll position. The list-view base then calls UpdateList
 * to fill each row object and GetItemCount for the list length.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreateItemList : CUIListViewMono {

	List<S_Item> m_List = new List<S_Item>();
	[HideInInspector]
	public string m_type = "hair";

	void Awake()
	{
		Init(-1);
	}

	// Use this for initialization
	void Start () {
	
	}

	#region CUIListViewMono
	protected override void UpdateList (int idx, GameObject listObj)
	{
		S_Item item = m_List[idx];

		StyleIcon itmIcon = listObj.GetComponent<StyleIcon>();
		// The row keeps the raw id, so Create3Page.OnClickItem reads it back from the clicked
		// icon.
		itmIcon.SetData(item.id);
	}

	public override int GetItemCount() {
		return m_List.Count;
	}
	#endregion
	public void SetData(string type, string gender)
	{
		m_type = type;
		m_List.Clear();
		m_List = S_ItemList.GetItems (type, gender);
		//스크롤뷰 기초값 세팅 
		Reset();
		
		RefreshInitPanelPos();
	}
}
