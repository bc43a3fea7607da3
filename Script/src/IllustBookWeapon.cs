/*
 * Builds the weapon collection grid. SetData waits for the owned-weapon list, then SetList
 * rebuilds m_List and resets the list view, which pulls cells through OnGetItemCount and
 * OnUpdateItem. Weapons are grouped by JobId, each group starting on a new row with a header cell
 * and "empty" fillers, and ordered by Grade from high to low within a group. Owned weapons show in
 * colour and the rest in grayscale.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//도감
public class IllustBookWeapon : MonoBehaviour 
{
    public CUIListView m_ListView;

	/// <summary>
	/// Flat list of cells read by index. String cells are headers or fillers, and the rest are
	/// weapon infos.
	/// </summary>
	IList<object> m_List = new List<object>();

    void Awake()
    {
        m_ListView.OnGetItemCount += OnGetItemCount;
        m_ListView.OnUpdateItem += OnUpdateItem;
        m_ListView.Init( 8 );
    }

	void SetDataWeapon()
	{
		List<WeaponInfo> weaponList = GameData<WeaponData,WeaponInfo>.InfoList;
		if ( weaponList==null ) return;
        List<WeaponInfo> list = new List<WeaponInfo>();
        for (int i = 0; i < weaponList.Count; i++)
        {
            list.Add(weaponList[i]);
        }
        // Sorted by JobId, then Grade from high to low, so each JobId forms one contiguous group.
        list = (from a in list
                orderby a.JobId, a.Grade descending
                select a).ToList();

        WeaponInfo last_weaponInfo = null;
        for (int i = 0; i < list.Count; i++)
        {
            // Unusable weapons are skipped and never become last_weaponInfo.
            if (list[i].IsUsable == false)
                continue;

            if (last_weaponInfo == null)
            {
                m_List.Add(list[i].JobId);
                for (int inst = 1; inst < m_ListView.ColumnCount; inst++)
                {
                    m_List.Add("empty");
                }
                m_List.Add(list[i]);
            }
            else if (last_weaponInfo.JobId != list[i].JobId)
            {
                // Pads the unfinished row with "empty" before the new header. For example,
                // ColumnCount 5 and 12 cells give div 2, so 3 fillers are added and the header
                // starts index 15.
                int div = m_List.Count % m_ListView.ColumnCount;

                if (div == 0)
                {
                    m_List.Add(list[i].JobId);
                    for (int inst = 1; inst < m_ListView.ColumnCount; inst++)
                    {
                        m_List.Add("empty");
                    }
                    m_List.Add(list[i]);
                }
                else
                {
                    for (int inst = (m_ListView.ColumnCount - div); inst > 0; inst--)
                    {
                        m_List.Add("empty");
                    }
                    m_List.Add(list[i].JobId);
                    for (int inst = 1; inst < m_ListView.ColumnCount; inst++)
                    {
                        m_List.Add("empty");
                    }
                    m_List.Add(list[i]);
                }
            }
            else
            {
                m_List.Add(list[i]);
            }
            last_weaponInfo = list[i];
        }
	}

	public void SetData()
	{
        // The owned list argument is not used here. Ownership is checked per cell through
        // PlayerInventory.IsOwnedItem.
        PlayerInventory.GetOwnedWeaponList(delegate(List<string> ownedLst) 
        {
            SetList();
        });
	}
	

	void SetList()
	{
		m_List.Clear();
		
		SetDataWeapon();
		
		m_ListView.Reset();
        m_ListView.RefreshInitPanelPos();
	}
	

    public void OnUpdateItem(int index, GameObject go)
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

            icon.SetData(equipItemBase, "Normal");

            // Only weapons found under the "Weapon" ownership key are shown in colour.
            if( PlayerInventory.IsOwnedItem( "Weapon", equipItemBase.Id ) == true )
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
