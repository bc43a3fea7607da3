/*
 * Keeps the player's inventory in one static list that the rest of the game reads and changes.
 * Material entries stack by UID, while other items are separate entries. Every add, count change
 * or removal of an entry raises AddItemModifier so listeners can refresh. Owned-item "book" lists
 * are fetched from the server once and cached, and field drops are totalled in two caches until
 * ClearCacheData. PlayerOpenFieldInventory keeps a separate bag of open-field loot: ItemList for
 * items that fit and OverflowList for those the server did not add. ExpandBag moves overflow items
 * into the bag after a paid extension.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Random = UnityEngine.Random;
using fastJSON;
using Dalsanex.Net.Constants;
using UnityEngine.SceneManagement;

public class PlayerInventory : MonoSingleton<PlayerInventory> {

    /// <summary>
    /// Raised after every change to the inventory list or to a material count, including merges, so
    /// listeners can redraw.
    /// </summary>
    public static System.Action AddItemModifier;

	public static List<InvenItem> InvenItemList = new List<InvenItem>();

    /// <summary>
    /// These stay null until the first GetOwned...List call, which also marks them as loaded.
    /// </summary>
    public static List<string> OwnedWeaponList;
    static List<string> OwnedArmorList;
    static List<string> OwnedAccessoryList;

    /// <summary>
    /// Per-UID amounts gained from field drops, summed until ClearCacheData.
    /// </summary>
    private static Dictionary<string, int> ms_CacheDropItems = new Dictionary<string, int>();
    /// <summary>
    /// Per-id drops routed to mail, summed until ClearCacheData.
    /// </summary>
    private static Dictionary<string, ItemInfo> ms_CacheDropItemsToMail = new Dictionary<string, ItemInfo>();

    public static Dictionary<string, int> CacheDropItems { get { return ms_CacheDropItems; } }
    public static Dictionary<string, ItemInfo> CacheDropItemsToMail { get { return ms_CacheDropItemsToMail; } }


    #region Make List

    public static List<EquipInvenItem> MakeWeaponList()
    {
        List<EquipInvenItem> list = new List<EquipInvenItem>();

        for (int i = 0; i < InvenItemList.Count; i++)
        {
            if (InvenItemList[i] is WeaponItem) list.Add(InvenItemList[i] as EquipInvenItem);
        }

        return list;
    }

    public static List<EquipInvenItem> MakeArmorList()
    {
        List<EquipInvenItem> list = new List<EquipInvenItem>();

        for (int i = 0; i < InvenItemList.Count; i++)
        {
            if (InvenItemList[i] is ArmorItem) list.Add(InvenItemList[i] as EquipInvenItem);
        }

        return list;
    }

    public static List<EquipInvenItem> MakeAccessoryList()
    {
        List<EquipInvenItem> list = new List<EquipInvenItem>();

        for (int i = 0; i < InvenItemList.Count; i++)
        {
            if (InvenItemList[i] is AccessoryItem) list.Add(InvenItemList[i] as EquipInvenItem);
        }

        return list;
    }

    public static List<EquipInvenItem> MakeMaterialList()
    {
        List<EquipInvenItem> list = new List<EquipInvenItem>();

        for (int i = 0; i < InvenItemList.Count; i++)
        {
            // The cast to EquipInvenItem uses as on a MaterialItem.
            if (InvenItemList[i] is MaterialItem) list.Add(InvenItemList[i] as EquipInvenItem);
        }

        return list;
    }

    public static bool IsWeaponInvenOverflow
    {
        get
        {
            // Uses >=, so an inventory exactly at MaxSize already counts as overflowing.
            return MakeWeaponList().Count >= PlayerHeros.Account.inven_weapon.MaxSize;
        }
    }

    public static bool IsArmorInvenOverflow
    {
        get
        {
            // Armor and accessories share the inven_armor capacity: for example, 30 armor and 20
            // accessories against a MaxSize of 50 is full.
            return (MakeArmorList().Count + MakeAccessoryList().Count) >= PlayerHeros.Account.inven_armor.MaxSize;
        }
    }

    public static bool IsMaterialInvenOverflow
    {
        get
        {
            return MakeMaterialList().Count >= PlayerHeros.Account.inven_material.MaxSize;
        }
    }

    #endregion Make List

	public static void Clear()
	{
        // Empties only the item list; the owned lists and drop caches keep their contents.
        InvenItemList.Clear();
	}

    public static void ClearCacheData()
    {
        ms_CacheDropItems.Clear();
        ms_CacheDropItemsToMail.Clear();
    }

    public static void GetOwnedWeaponList(Action<List<string>> onRecv = null)
    {
        if (OwnedWeaponList == null)
        {
            // The list is created before the request, so a repeat call made while the request is
            // pending returns it empty without asking again. A failed request also leaves it empty
            // for later calls.
            OwnedWeaponList = new List<string>();
            ClientNet.webServer.REQ_BookList("Weapon", onRecv != null, (int rcode, JsonData data) =>
            {
                if (rcode != 0)
                {
                    // On a server error the callback still runs, with the empty list.
                    if (onRecv != null) onRecv(OwnedWeaponList);
                    return;
                }

				// Each entry's "id" is appended in server order.
				for (int i=0; i<data.Count; ++i)
				{
                    JsonData item = (JsonData)data[i];

                    OwnedWeaponList.Add(item.GetString("id"));
				}

                if(onRecv != null) onRecv(OwnedWeaponList);
            });
        }
        else
        {
            if (onRecv != null) onRecv(OwnedWeaponList);
        }
    }

    public static void GetOwnedArmorList(Action<List<string>> onRecv = null)
    {
        if (OwnedArmorList == null)
        {
            // Same flow as the weapon list, for armor.
            OwnedArmorList = new List<string>();
            ClientNet.webServer.REQ_BookList("Armor", onRecv != null, (int rcode, JsonData data) =>
            {
                if (rcode != 0)
                {
                    if (onRecv != null) onRecv(OwnedArmorList);
                    return ;
                }

                for (int i = 0; i < data.Count; ++i)
                {
                    JsonData item = (JsonData)data[i];

                    OwnedArmorList.Add(item.GetString("id"));
                }

                if (onRecv != null) onRecv(OwnedArmorList);
            });
        }
        else
        {
            if (onRecv != null) onRecv(OwnedArmorList);
        }
    }

    public static void GetOwnedAccessoryList(Action<List<string>> onRecv = null)
    {
        if (OwnedAccessoryList == null)
        {
            // Same flow as the weapon list, for accessories.
            OwnedAccessoryList = new List<string>();
            ClientNet.webServer.REQ_BookList("Accessory", onRecv != null, (int rcode, JsonData data) =>
            {
                if (rcode != 0)
                {
                    if (onRecv != null) onRecv(OwnedAccessoryList);
                    return;
                }

                for (int i = 0; i < data.Count; ++i)
                {
                    JsonData item = (JsonData)data[i];

                    OwnedAccessoryList.Add(item.GetString("id"));
                }

                if (onRecv != null) onRecv(OwnedAccessoryList);
            });
        }
        else
        {
            if (onRecv != null) onRecv(OwnedAccessoryList);
        }
    }

    public static bool IsOwnedItem(string subType, string id)
    {
        // The armor list is checked for null here; the weapon and accessory lists are checked
        // where they are read.
        if (OwnedArmorList == null) return false;

        if (subType == ItemTypes.Armor.ToString())
        {
            if (OwnedArmorList.Contains(id)) return true;

            // An item held in the inventory counts as owned even when it is not in the fetched
            // list.
            if (PlayerInventory.GetItemByID(id)  != null) return true;
        }
        else if (subType == ItemTypes.Weapon.ToString())
        {
            if (OwnedWeaponList != null && OwnedWeaponList.Contains(id)) return true;

            if (PlayerInventory.GetItemByID(id) != null) return true;
        }
        else if (subType == ItemTypes.Accessory.ToString())
        {
            if (OwnedAccessoryList != null && OwnedAccessoryList.Contains(id)) return true;

            if (PlayerInventory.GetItemByID(id) != null) return true;
        }

        // An unknown subType is never owned.
        return false;
    }

	
	/// <summary>
	/// 전달받은 아이템 정보를 InvenItem 목록으로 변환
	/// </summary>
    public static List<InvenItem> MakeItems(JsonData new_items, bool isSubCurrentMaterialCount = false)
	{
        List<InvenItem> new_value = new List<InvenItem>();

        // Costume, Monster and Ally entries are skipped, so the result can be shorter than the
        // input.
        for (int i = 0; i < new_items.Count; i++)
        {
            var item = (JsonData)new_items[i];
            var type = item.GetString("type");

            if (type == "Costume") continue;
            if (type == "Monster") continue;
            if (type == "Ally") continue;

            InvenItem invenItem = PlayerHeros.JsonToItem(item);

            new_value.Add(invenItem);

            if (isSubCurrentMaterialCount)
            {
                if (invenItem is MaterialItem)
                {
                    // With isSubCurrentMaterialCount the server count is read as a new total, and
                    // the gain is stored instead: a server count of 12 with 5 held gives 7.
                    MaterialItem invenMaterialItem = (MaterialItem)GetItemByUID(invenItem.UID);
                    if (invenMaterialItem != null)
                    {
                        invenItem.Count =  (invenItem as MaterialItem).Count - invenMaterialItem.Count;
                    }
                }
            }
        }

        return new_value;
	}

    /// <summary>
    /// Server data carries totals, so materials are added with isMaterialUpdate true and overwrite
    /// their counts.
    /// </summary>
    public static void AddItems(JsonData new_items)
    {
        List<InvenItem> new_value = MakeItems(new_items);

        for (int i = 0; i < new_value.Count; i++)
        {
            AddItem(new_value[i], true);
        }
    }

    public static void AddItem(InvenItem invenItem, bool isMaterialUpdate = false)
    {
        if (invenItem == null)
        {
            return;
        }

        // A material merges into an existing stack with the same UID: with 5 held and 3 incoming,
        // the count becomes 3 with isMaterialUpdate or 8 without it. A merged stack returns early,
        // so it gets no new-item marker.
        if (invenItem is MaterialItem)
        {
            MaterialItem old = (GetItem(invenItem.UID, ItemCategory.Material)) as MaterialItem;
            if (old != null)
            {
                old.CreatedTime = invenItem.CreatedTime;
                if (isMaterialUpdate)
                {
                    old.Count = invenItem.Count;
                }
                else
                {
                    old.Count += invenItem.Count;
                }

                if(AddItemModifier != null)
                    AddItemModifier();

                return;
            }
        }

        InvenItemList.Add(invenItem);

        if (AddItemModifier != null)
            AddItemModifier();

        // New-item markers are skipped on the login scene and while a relogin is running.
        if (SceneManager.GetActiveScene().name != "Login" && !UI_Utill.Get().isNowRelogin)
        {
            RedDotMgr.AddNewItem(invenItem);
        }
    }

    public static void AddFieldDropItem(InvenItem item)
    {
        // A count of 999 is logged and still processed.
        int nCount = item.Count;
        if (nCount == 999)
        {
            A2X.LogError("nRecvCount == 999");
        }

        var currMatItem = GetItemByUID(item.UID);
        if (currMatItem != null && currMatItem is MaterialItem)
        {
            // The drop carries the new total for a held material, so only the gain is cached. With
            // 12 received and 5 held, 7 is cached, and a drop that adds nothing is logged and
            // dropped.
            nCount -= currMatItem.Count;
            if (nCount <= 0)
            {
                A2X.LogError("nCount <= 0");
                return;
            }
        }

        // Added as a total, so the held stack is overwritten with 12, not 5 plus 12.
        AddItem(item, true);

        if (!ms_CacheDropItems.ContainsKey(item.UID))
            ms_CacheDropItems.Add(item.UID, nCount);
        else
            ms_CacheDropItems[item.UID] += nCount;
    }

    public static void AddFieldDropItemToMail(string type, string id, int amount)
    {
        if (id.IsNullOrEmpty())
        {
            A2X.LogError("id.IsNullOrEmpty()");
            return;
        }

        // Keyed by id; repeat drops add to Amount and keep the type from the first one.
        if ( ms_CacheDropItemsToMail.ContainsKey(id) == false )
        {
            ItemInfo info = new ItemInfo();
            info.Type = type;
			info.Id = id;
			info.Amount = amount;

            ms_CacheDropItemsToMail.Add(info.Id, info);
        }
        else
        {
            ms_CacheDropItemsToMail[id].Amount += amount;
        }
    }

	public static InvenItem GetItem(string uid, ItemCategory category)
	{
		if (string.IsNullOrEmpty(uid)) return null;

		// Returns the first entry matching both UID and category, or null.
		InvenItem item = InvenItemList.Find(
			delegate(InvenItem item2)
			{
				return item2.UID == uid && item2.Category == category;
			});

		return item;
	}

    public static InvenItem GetItemByUID(string uid)
    {
        if (string.IsNullOrEmpty(uid)) return null;

        InvenItem item = InvenItemList.Find(
            delegate(InvenItem item2)
            {
                return item2.UID == uid;
            });

        return item;
    }

    public static void RemoveItem(InvenItem item, int count = 1)
    {
        // Materials lose count units; any other item is removed whole, whatever the count.
        if (item is MaterialItem)
        {
            RemoveMaterialItem(item.UID, count);
            return;
        }

        RemoveItem(item.UID);

    }

	public static void RemoveItem(string uid)
	{
		if (string.IsNullOrEmpty(uid)) return;

		InvenItem item = InvenItemList.Find(
			delegate(InvenItem item2)
			{
				return item2.UID == uid;
			});

		if (item != null)
		{
			InvenItemList.Remove(item);

            if (AddItemModifier != null)
                AddItemModifier();
		}
	}
    /// <summary>
    /// 인벤 재료아이템의 개수를 강제로 변경
    /// </summary>
    public static void UpdataMaterialItemCount(string uid, int count)
    {
        MaterialItem item = (GetItem(uid, ItemCategory.Material)) as MaterialItem;
        if (item == null)
            return;

        // Sets the count outright; zero or less removes the stack.
        item.Count = count;

        if(item.Count <= 0)
        {
            RemoveItem(uid);
        }
        else
        {
            if (AddItemModifier != null)
                AddItemModifier();
        }
    }
    // 재료 아이템의 개수를 차감
    public static void RemoveMaterialItem(string uid, int count)
    {
        MaterialItem item = (GetItem(uid, ItemCategory.Material)) as MaterialItem;
        if (item == null)
            return;

        // For example, 5 held minus 2 leaves 3 and notifies; minus 5 or more removes the stack.
        item.Count -= count;

        if (item.Count <= 0)
        {
            RemoveItem(uid);
        }
        else
        {
            if (AddItemModifier != null)
                AddItemModifier();
        }
    }

    public static InvenItem GetItemByID(string id)
    {
        if (string.IsNullOrEmpty(id)) return null;

        // Several entries can share an Id; this returns the first in list order.
        InvenItem item = InvenItemList.Find(
            delegate(InvenItem item2)
            {
                return item2.Id == id;
            });

        return item;
    }
    public static int GetMaterialCount(string id)
    {
        if (string.IsNullOrEmpty(id)) return 0;

        InvenItem item = InvenItemList.Find(
            delegate(InvenItem item2)
            {
                return item2.Id == id;
            });
        if (item == null)
            return 0;

        if (item is MaterialItem)
        {
            return (item as MaterialItem).Count;
        }

        return 0;
    }
    /// <summary>
    /// A missing material opens an error box instead of failing silently.
    /// </summary>
    public static void RemoveMaterialItemByID(string id, int count)
    {
        MaterialItem item = (GetItemByID(id)) as MaterialItem;
        if (item == null)
        {
            PopTitleMsgBox.Pop(string.Empty, "can`t remove Material ! " + id);
            return;
        }

        item.Count -= count;

        if (item.Count <= 0)
        {
            // Reached with a count of zero or less. RemoveItem(item, 1) then subtracts one more,
            // and the count still at or below zero removes the stack.
            RemoveItemByID(id);
        }
        else
        {
            if (AddItemModifier != null)
                AddItemModifier();
        }
    }

    public static void RemoveItemByID(string id)
    {
        if (string.IsNullOrEmpty(id)) return;

        InvenItem item = InvenItemList.Find(
            delegate(InvenItem item2)
            {
                return item2.Id == id;
            });

        if (item != null)
        {
            // For a non-material this removes the whole entry; for a material it subtracts one.
            RemoveItem(item, 1);
        }
    }

	public static List<InvenItem> GetCloneList()
	{
		List<InvenItem> list = new List<InvenItem>();

		// A new list holding the same item objects, so changes to an item show in both.
		foreach (InvenItem item in InvenItemList)
		{
			list.Add(item);
		}

		return list;
    }

	#region 재료 관련 리스트

	public static List<InvenItem> GetMaterialItemList(string exceptTypeStr = null)
	{
		List<InvenItem> list = new List<InvenItem>();

		foreach (InvenItem item in InvenItemList)
        {
            // Static info is read for every item, not only materials, so each entry needs loadable
            // data.
            ItemBase itemInfo = item.GetStaticInfo();
			if (item.Category == ItemCategory.Material)
			{
				// The exclusion uses a substring test on exceptTypeStr, so any type whose name
				// appears inside it is left out.
				if ( !StringExtension.IsNullOrEmpty(exceptTypeStr) && exceptTypeStr.Contains(itemInfo.Type) )
                    continue;
				
				list.Add(item);            
			}
		}

		return list;
	}

	#endregion


	#region 장비 관련 리스트

	public static List<InvenItem> GetEquipItemList()
	{
		List<InvenItem> list = new List<InvenItem>();

		foreach (InvenItem item in InvenItemList)
		{
			if (item is EquipInvenItem) list.Add(item);		
		}

		return list;
    }


	public static List<InvenItem> GetMaterialItemByType(string subType)
	{
        // Returns null, not an empty list, for an empty subType.
        if (string.IsNullOrEmpty(subType)) return null;

		List<InvenItem> list = new List<InvenItem>();

		foreach (InvenItem item in InvenItemList)
		{
            ItemBase info = item.GetStaticInfo();
			if (item.Category == ItemCategory.Material 
				&& info.Type == subType)
			{
				list.Add(item);
			}
		}

		return list;
	}

    #endregion


	#region 소팅 관련

	public static void Sort(string sort, List<InvenItem> lst = null)
	{
		if ( lst == null ) lst = InvenItemList;
		// An unknown sort key gives a null comparison and leaves the list in its order.
		Comparison<InvenItem> comparison = GetSortFunc(sort);
		if (comparison != null) lst.Sort(comparison);
	}


    public static Comparison<InvenItem> GetSortFunc(string sort)
    {
        Comparison<InvenItem> comparison = null;

		// Only "name" and "level" map to a comparison.
		if (sort == "name")
		{
			comparison = SortName;
		}
		else if (sort == "level")
		{
			comparison = SortLevel;
		}

        return comparison;
    }

	/// <summary>
	/// Orders by static Name, ascending.
	/// </summary>
	private static int SortName(InvenItem a, InvenItem b)
	{
		return String.Compare(a.GetStaticInfo().Name, b.GetStaticInfo().Name);
	}

	private static int SortCreatedTime(InvenItem a, InvenItem b)
	{
		// Newer (larger) CreatedTime sorts first.
		if (a.CreatedTime == b.CreatedTime) return 0;
		if (a.CreatedTime < b.CreatedTime) return 1;

		return -1;
	}

	private static int SortIndex(InvenItem a, InvenItem b)
	{
		// Ascending by the static data's JsonIndex.
		return a.GetStaticInfo().JsonIndex.CompareTo(b.GetStaticInfo().JsonIndex);
	}

	private static int SortLevel(InvenItem a, InvenItem b)
	{
		// If either item is not equipment, the pair is ordered by name.
		if (a is EquipInvenItem == false || b is EquipInvenItem == false)
		{
			return SortName(a, b);
		}
		EquipInvenItem eqA = a as EquipInvenItem;
		EquipInvenItem eqB = b as EquipInvenItem;

		if (eqA.ItemLv == eqB.ItemLv) return SortName(a, b);

		// Higher level first: levels 7 and 3 put the level 7 item ahead, and ties fall back to
		// name.
		return eqB.ItemLv.CompareTo(eqA.ItemLv);
	}

    #endregion 소팅 관련

    public static int GetRuneCount()
    {
        // Count of the first "event_rune" entry, or 0 when none is held.
        InvenItem item = GetItemByID("event_rune");
        if (item != null)
        {
            return item.Count;
        }

        return 0;
    }
}


// 오픈필드 상태에서 얻은 아이템 처리
public class PlayerOpenFieldInventory : MonoSingleton<PlayerOpenFieldInventory>
{
    /// <summary>
    /// Loot that fit in the open-field bag; newest entries are inserted at the front.
    /// </summary>
    public static List<InvenItem> ItemList = new List<InvenItem>();
    /// <summary>
    /// Loot the server reported as not added, kept until ExpandBag moves it into ItemList.
    /// </summary>
    public static List<InvenItem> OverflowList = new List<InvenItem>();

    public static int Gold = 0;
    public static int ElitePoint = 0;

    public static void Clear()
    {
        Gold = 0;
        ElitePoint = 0;
        ItemList.Clear();
        OverflowList.Clear();
    }

    /// <summary>
    /// Reset by AddItems and then summed by UpdateBagSize, so AddItems must run first for each
    /// batch.
    /// </summary>
    static int matCount = 0;
    static int equipCount = 0;
    public static void UpdateBagSize(JsonData new_items_pre)
    {
        for (int i = 0; i < new_items_pre.Count; i++)
        {
            JsonData item = (JsonData)new_items_pre[i];
            string s_item_id = item.GetString("id");
            string type = item.GetString("type");
            int new_amount = item.GetInt("amount");

            if (type == "Material")
            {
                // A material counts as a new slot only when no entry with its id is in either
                // list.
                List<InvenItem> curitems = ItemList.FindAll(im => im is MaterialItem && ((MaterialItem)im).GetStaticInfo().Id == s_item_id);
                List<InvenItem> curitemsInOver = OverflowList.FindAll(im => im is MaterialItem && ((MaterialItem)im).GetStaticInfo().Id == s_item_id);

                curitems.InsertRange(curitems.Count, curitemsInOver);

                if (curitems.Count == 0)
                {
                    matCount++;
                }
            }
            else
            {
                // Every non-material entry counts as one slot.
                equipCount++;
            }
        }
    }


    public static void AddItems(JsonData new_items)
    {
        matCount = 0;
        equipCount = 0;

        for (int i = 0; i < new_items.Count; i++)
        {
            JsonData item = (JsonData)new_items[i];
            string type = item.GetString("type");
            if (type == "Costume") continue;
            if (type == "Monster") continue;
            if (type == "Ally") continue;
            InvenItem invenItem = PlayerHeros.JsonToItem(item);

            // is_added chooses the list: true goes to the bag, false to the overflow list.
            bool isAdded = item.GetBool("is_added");
            if (isAdded)
            {
                if (invenItem is MaterialItem)
                {
                    InvenItem temp = ItemList.Find(info => info.UID == invenItem.UID);
                    if (temp != null)
                    {
                        // A material already in the list takes the server count, which is a total,
                        // not a gain.
                        temp.Count = invenItem.Count;
                    }
                    else
                    {
                        ItemList.Insert(0, invenItem);
                    }

                }
                else
                {
                    ItemList.Insert(0, invenItem);
                }
            }
            else
            {
                if (invenItem is MaterialItem)
                {
                    InvenItem temp = OverflowList.Find(info => info.UID == invenItem.UID);
                    if (temp != null)
                    {
                        temp.Count = invenItem.Count;
                    }
                    else
                    {
                        OverflowList.Insert(0, invenItem);
                    }
                }
                else
                {
                    OverflowList.Insert(0, invenItem);
                }
            }
        }
    }

    public static void ExpandBag(bool isShowExpand, System.Action onComplete)
    {
        int nPrices = PopOpenFieldCharge.selectBag.ExtendPrice;
        int nExtendSlot = PopOpenFieldCharge.selectBag.ExtendSlot;
        if(OverflowList.Count > 0)
        {
            // With overflow, enough extension units are bought to fit all of it: 7 overflow items
            // with ExtendSlot 5 gives 2 units, so double the price and 10 slots.
            int nCount = UnityEngine.Mathf.CeilToInt(OverflowList.Count / (float)PopOpenFieldCharge.selectBag.ExtendSlot);
            nPrices = PopOpenFieldCharge.selectBag.ExtendPrice * nCount;
            nExtendSlot = PopOpenFieldCharge.selectBag.ExtendSlot * nCount;
        }
        string text = LM.Tr("KEY_InvenExpandMsg", nExtendSlot);
        PopPriceConfirm popup = PopPriceConfirm.Pop(null, text, delegate ()
        {
            // Crystals are checked before anything is sent; if they are short, the player is
            // offered the crystal shop instead.
            if (PlayerHeros.Crystal < nPrices)
            {
                string okTitle = LocalizeManager.Translate("KEY_NotEnoughRevivePriceTitle");
                string okStr = LocalizeManager.Translate("KEY_NotEnoughPriceMsg");

                PopTitleMsgBox.Pop(okTitle, okStr, PopTitleMsgBox.MT_OK_CANCEL, delegate (object obj)
                {
                    PopSimpleCrystalShop.Create(null);
                }, null);

                return;
            }

            if (isShowExpand == true && PopOpenFieldInven.Instance == null)
                PopOpenFieldInven.Pop(null);

            ClientNet.webServer.REQ_FreeFieldInvenExtend(true, delegate (int rcode, JsonData data)
            {
                if (rcode != 0)
                {
                    return;
                }

                JsonData account = data.GetObject("account");
                // The account data returned by the server sets the new bag size before the
                // overflow items are moved.
                PlayerHeros.Account.SetData(account, true);
                                
                PopOpenFieldCharge.selectBag.SlotCount = PlayerHeros.Account.inven_bag.max_count;

                // All overflow items join the bag at the end, and the overflow list is emptied.
                for (int i = 0; i < OverflowList.Count; i++)
                {
                    ItemList.Add(OverflowList[i]);
                }

                OverflowList.Clear();

                if (DungeonPanel.Instance != null)
                {
                    DungeonPanel.Instance.UpdateOpenFieldBag();
                }

                if (BattlePanel.Instance != null)
                {
                    BattlePanel.Instance.UpdateOpenFieldBag();
                }

                // The inventory popup is resized only if this call asked for it and it is still
                // open.
                if(isShowExpand == true && PopOpenFieldInven.Instance != null)
                {
                    PopOpenFieldInven.Instance.m_itemList.ExpandSlot();

                    PopOpenFieldInven.Instance.UpdateSize();
                }                

                if (onComplete != null)
                {
                    onComplete();
                }
            });
        });

        popup.SetOkButtonLabel(LM.Tr("KEY_InvenExpand"));

        popup.SetPrice(LM.Tr("KEY_InvenExpand") + ":", nPrices, "Crystal");
    }
}
