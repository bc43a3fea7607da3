/*
 * Builds the armor and accessory collection grid. SetData waits for the owned-armor list, then
 * SetList rebuilds m_List and resets the list view, which pulls cells through OnGetItemCount and
 * OnUpdateItem. m_List mixes string cells, a type header or "empty" filler, with EquipItemBase
 * entries, laid out so each type group starts on a new row. Owned items show in colour and the
 * rest in grayscale.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//도감
public class IllustBookArmor : MonoBehaviour 
{
	public CUIListView m_ListView;

	/// <summary>
	/// Flat list of cells read by index. Strings are headers or fillers, and anything else is an
	/// item.
	/// </summary>
	IList<object> m_List = new List<object>();

    void Awake()
    {
        m_ListView.OnGetItemCount += OnGetItemCount;
        m_ListView.OnUpdateItem += OnUpdateItem;
        m_ListView.Init( 8 );
    }

	void SetDataArmor()
	{
		List<ArmorInfo> infoList = GameData<ArmorData,ArmorInfo>.InfoList;
		if ( infoList==null ) return;
		
		List<EquipItemBase> itemBaseList = new List<EquipItemBase>();
		for ( int i=0; i<infoList.Count; i++ )
		{
			itemBaseList.Add(infoList[i]);
		}
		
		List<AccessoryInfo> accessList = GameData<AccessoryData,AccessoryInfo>.InfoList;
		if( accessList != null)
		{
			for ( int i=0; i<accessList.Count; i++ )
			{
				itemBaseList.Add(accessList[i]);
			}
		}
		
		for ( int i=0; i<itemBaseList.Count; i++ )
		{
            UI_Utill.SetSortIndex(itemBaseList[i]);
		}

        // Sorted by sortIndex, then Grade from high to low. A new group starts whenever Type
        // differs from the previous usable item, so a Type forms one group only when the sort
        // keeps it together.
        itemBaseList = (from a in itemBaseList
                        orderby a.sortIndex, a.Grade descending
                        select a).ToList();

        EquipItemBase lastItem = null;

        for ( int i=0; i<itemBaseList.Count; i++ )
		{
            // Unusable items are skipped and never become lastItem.
            if (itemBaseList[i].IsUsable == false)
                continue;

			if ( lastItem == null )
			{
				m_List.Add(itemBaseList[ i ].Type);
				for ( int inst=1; inst<m_ListView.ColumnCount; inst++ )
				{
					m_List.Add ("empty");
				}
                m_List.Add(itemBaseList[i]);
			}
			else if ( lastItem.Type != itemBaseList[ i ].Type )
			{
				// Pads the unfinished row with "empty" before the new header. For example,
				// ColumnCount 4 and 6 cells give div 2, so 2 fillers are added and the header
				// lands at index 8, a row start.
				int div = m_List.Count % m_ListView.ColumnCount;
					
				if ( div ==0 )
				{
					m_List.Add(itemBaseList[ i ].Type);
					for ( int inst=1; inst<m_ListView.ColumnCount; inst++ )
					{
						m_List.Add ("empty");
					}
					m_List.Add(itemBaseList[i]);
				}
				else
				{
					for ( int inst=(m_ListView.ColumnCount-div); inst>0; inst-- )
					{
						m_List.Add ("empty");
					}
					m_List.Add(itemBaseList[ i ].Type);
					for ( int inst=1; inst<m_ListView.ColumnCount; inst++ )
					{
						m_List.Add ("empty");
					}
                    m_List.Add(itemBaseList[i]);
				}
			}
			else
			{
                m_List.Add(itemBaseList[i]);
			}
			
			lastItem = itemBaseList[ i ];
		}
	}

	public void SetData()
	{
        // The owned list argument is not used here. Ownership is checked per cell through
        // PlayerInventory.IsOwnedItem.
        PlayerInventory.GetOwnedArmorList( delegate(List<string> ownedLst) 
        {
            SetList();
        });
	}
	

	void SetList()
	{
		m_List.Clear();
		SetDataArmor();
		
		m_ListView.Reset();
		m_ListView.RefreshInitPanelPos();
	}

    public void OnUpdateItem( int index, GameObject go )
	{
        EquipBookIcon icon = go.GetComponent<EquipBookIcon>();

        // Header and filler cells are never grayed.
        if (m_List[index] is string)
        {
			string type = m_List[ index ] as string;

			if (type == "empty")
			{
				icon.SetEmpty();
			}
			else
			{
				icon.SetType(type);
			}

            UI_Utill.SetGrayScale(icon.gameObject, false);
        }
        else
        {
            EquipItemBase equipItemBase = (EquipItemBase)m_List[index];

            icon.SetData( equipItemBase, "Normal" );
            
            // Ownership is looked up under "Armor" or "Accessory" according to the item's runtime
            // type. Anything not found stays gray.
            if( equipItemBase is ArmorInfo && PlayerInventory.IsOwnedItem( "Armor", equipItemBase.Id ) == true )
            {
                UI_Utill.SetGrayScale(icon.gameObject, false);
            }
            else if (equipItemBase is AccessoryInfo && PlayerInventory.IsOwnedItem("Accessory", equipItemBase.Id) == true)
            {
                UI_Utill.SetGrayScale(icon.gameObject, false);
            }
            else
            {
                UI_Utill.SetGrayScale(icon.gameObject, true);
            }
        }
	}

    public int OnGetItemCount()
	{
		if( m_List == null )
			return 0;

		return m_List.Count;
	}
}
