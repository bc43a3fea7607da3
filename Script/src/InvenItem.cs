/*
 * Models one inventory entry and its equipment and material subtypes. Each concrete subtype fills
 * the shared m_Info field on the first call to GetStaticInfo by looking up its Id in its own data
 * table. GetStaticInfo<T>, GetPrice and Grade read static data through that call. Counts, item
 * levels and reinforce counts are kept inside ACInt fields and are reached only through the
 * properties that wrap them. EquipInvenItem adds the checks the reinforce flow needs: the level
 * cap, remaining attempts, the gold cost and the materials held in PlayerInventory.
 */
using UnityEngine;
using System;
using fastJSON;
using Dalsanex.Net.Constants;

public class InvenItem
{
	public string UID;
	public string Id;
	public ItemCategory Category;
	public string Type;
    private ACInt acCount;
	public long CreatedTime;
	public bool is_lock = false;
	public bool is_equip = false;

	/// <summary>
	/// Static data for this item; the base class never fills it, so it stays null unless a
	/// subtype's GetStaticInfo loads it.
	/// </summary>
	protected ItemBase m_Info;
	
	public InvenItem()
	{
	}

	public InvenItem(string uid, ItemCategory category, string type, string id)
	{
		UID = uid;
		Category = category;
		Type = type;
		Id = id;

		// New items start with a count of one; material stacks later get their real count from
		// PlayerInventory.
		Count = 1;
	}

	public int Count
	{
		get { return acCount.value; }
		set { acCount.value = value; }
	}

	public virtual ItemBase GetStaticInfo()
	{
		return m_Info;
	}

	public T GetStaticInfo<T>() where T : ItemBase
	{
		// Returns null when the static info is missing or is not a T, so callers such as Grade
		// need the matching type.
		return GetStaticInfo() as T;
	}

    public int GetPrice()
    {
        // Equipment price depends on quality: ItemBase.GetPrice combines Quality with the table's
        // SalePrice, while every other item uses SalePrice as it is.
        if (this is EquipInvenItem)
        {
            return ItemBase.GetPrice(((EquipInvenItem)this).Quality, GetStaticInfo().SalePrice);
        }

        return GetStaticInfo().SalePrice;
    }

	public override string ToString() {
        return "  InvenItem : " + Category.ToString() + " - " + Type + " - " + Id;
    }

	/// <summary>
	/// Tests the runtime subtype in this order; any other subtype, or null, yields an empty string.
	/// </summary>
	public static string GetType(InvenItem data)
	{
		if (data is WeaponItem)
			return "Weapon";
		else if (data is ArmorItem)
			return "Armor";
		else if (data is AccessoryItem)
			return "Accessory";
		else if (data is MaterialItem)
			return "Material";

		return string.Empty;
	}

    public string GetItemType()
    {
        return GetType(this);
    }
}

public class EquipInvenItem : InvenItem
{
	public CStats Stats = new CStats();
    public StatTypes MainStat;
    private ACInt acItemLv;
	public int ItemLv
	{
		get { return acItemLv.value; }
		set { acItemLv.value = value; }
	}

    public ItemQualitys Quality { get; set; }
    private ACInt acReinforceCount;
    private ACInt acReinforceMaxCount;

    public int ReinforceCount
    {
        get { return acReinforceCount.value; }
        set { acReinforceCount.value = value; }
    }

    public int ReinforceMaxCount
    {
        get { return acReinforceMaxCount.value; }
        set { acReinforceMaxCount.value = value; }
    }

    public int ReinforceRemainCount
    {
        // Attempts left: for example, a maximum of 5 with 2 done gives 3.
        get { return (ReinforceMaxCount - ReinforceCount); }
    }

	public int Grade
	{
		// Reads the grade from static data, so GetStaticInfo must return an EquipItemBase or this
		// throws on null.
		get { return GetStaticInfo<EquipItemBase>().Grade; }
	}
	
	public EquipInvenItem() : base(string.Empty, ItemCategory.Equipment, string.Empty, string.Empty)
	{
	}

	public EquipInvenItem(string uid, string type, string id)
		: base(uid, ItemCategory.Equipment, type, id)
	{
	}

	public EquipInvenItem Clone()
	{
        // Copies only level, category, type and id, with a count of one. UID, stats, main stat,
        // quality and reinforce counts stay at their defaults, and the copy is a plain
        // EquipInvenItem rather than the subtype.
        return new EquipInvenItem
		{
			ItemLv = ItemLv,
			Category = Category,
			Type = Type,
			Id = Id,
			Count = 1
		};
	}


    /// <summary>
    /// The player is checked first, then each ally in list order; returns null when no one has this
    /// item equipped.
    /// </summary>
    public CAlly GetEquipedActor()
    {
        // 나
        if (PlayerHeros.Player.IsEquipItem(this))
        {
            return PlayerHeros.Player;
        }

        // 파티원
        foreach(CAlly ally in PlayerAllyCharacterList.AllyCharacterList)
        {
            if (ally.IsEquipItem(this))
            {
                return ally;
            }
        }
        return null;
    }

    public float MainStatValue
    {
        get { return Stats[MainStat]; }
    }

    /// <summary>
    /// 더 이상 강화할 수 없는 상태인지 확인합니다.
    /// </summary>
    /// <returns>최대 레벨이면 true, 아니면 false를 반환합니다.</returns>
    public bool isMaxLv()
    {
        if (ItemLv == 10)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 강화할 수 있는 상태인지 확인합니다.
    /// </summary>
    /// <returns>강화할 수 있으면 true, 아니면 false를 반환합니다.</returns>
    public bool isCanReinforce()
    {
        // Checks run in this order: level cap and remaining attempts, then the gold cost, then
        // each material needed for the next level. The first failure returns false.
        if (isMaxLv() || (ReinforceMaxCount - ReinforceCount) == 0)
            return false;

        int gold = PopItemReinforce.calcReinforcePrice(this);

        if (PlayerHeros.Gold < gold)
            return false;

        // Requirements come from the row for the level this item would reach: ItemLv 3 reads the
        // level 4 row for its grade.
        ItemUpgradeGradeInfo info = ItemUpgradeData.GetData(ItemLv + 1, Grade);

        for (int i = 0; i < info.Materials.Count; i++)
        {
            MaterialValue value = info.Materials[i];

            MaterialInfo materialInfo = MaterialData.GetData(value.Id.ToLower());

            // Held material is found by Id (first match); a missing stack, or one with fewer than
            // the required count, fails the check.
            InvenItem invenItem = PlayerInventory.GetItemByID(value.Id);

            if(invenItem == null)
            {
                return false;
            }
            else
            {
                if (invenItem.Count < value.Count)
                    return false;
            }
        }

        return true;
    }
}

public class WeaponItem : EquipInvenItem
{
	public WeaponItem() : base(string.Empty, ItemTypes.Weapon.ToString(), string.Empty)
	{
	}

	public WeaponItem(string uid, string id) : base(uid, ItemTypes.Weapon.ToString(), id)
	{
	}

	public override ItemBase GetStaticInfo()
	{
        // Loads from the weapon table once and caches the result; a failed lookup leaves m_Info
        // null, so each later call retries and logs again.
        if (m_Info == null)
        {
            m_Info = WeaponData.GetData(Id);
        }

        if (m_Info == null)
        {
            A2X.LogError("m_Info == null " + Id);
        }

		return m_Info;
	}
}

public class ArmorItem : EquipInvenItem
{
	public ArmorItem() : base(string.Empty, ItemTypes.Armor.ToString(), string.Empty)
	{
	}

	public ArmorItem(string uid, string id) : base(uid, ItemTypes.Armor.ToString(), id)
	{
	}

	public override ItemBase GetStaticInfo()
	{
        if (m_Info == null)
        {
            // Same lazy load as the weapon case, from the armor table.
            m_Info = ArmorData.GetData(Id);
        }

        if (m_Info == null)
        {
            A2X.LogError("m_Info == null " + Id);
        }

		return m_Info;
	}
}

public class AccessoryItem : EquipInvenItem
{
	public AccessoryItem() : base(string.Empty, ItemTypes.Accessory.ToString(), string.Empty)
	{
	}

	public AccessoryItem(string uid, string id) : base(uid, ItemTypes.Accessory.ToString(), id)
	{
	}

	public override ItemBase GetStaticInfo()
	{
        if (m_Info == null)
        {
            // Same lazy load, from the accessory table.
            m_Info = AccessoryData.GetData(Id);
        }

        if (m_Info == null)
        {
            A2X.LogError("m_Info == null " + Id);
        }

		return m_Info;
	}
}

public class MaterialItem : InvenItem
{
	public MaterialItem() : base(string.Empty, ItemCategory.Material, ItemCategory.Material.ToString(), string.Empty)
	{
	}

	public MaterialItem(string uid, string id) : base(uid, ItemCategory.Material, ItemCategory.Material.ToString(), id)
	{
	}

	public override ItemBase GetStaticInfo()
	{
        if (m_Info == null)
        {
            // Same lazy load, from the material table.
            m_Info = MaterialData.GetData(Id);
        }

        if (m_Info == null)
        {
            A2X.LogError("m_Info == null " + Id);
        }

        return m_Info;
	}
}
