/*
 * A sort-options popup for an armor list: its toggles are mirrored into the static bit mask FLAG,
 * and the list is reordered by that mask. Pop loads the popup prefab, raises its panel depth above
 * a given object or the GUI root, and hands it the list 0.2 seconds later. Awake copies FLAG onto
 * the toggles. OnToggleClick rebuilds FLAG from the toggles, sorts the stored list and passes the
 * result to the PopMyDetailInfo instance. Because FLAG is static, the last choice persists when
 * the popup is reopened and also drives the one-argument Sort for any caller.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Dalsanex.Net.Constants;

public class PopSortArmor : A2X_PopupBase
{
    /// <summary>
    /// Each member is its own bit, so several can be combined in one uint. Sort reads them in two
    /// groups: a category group (All through Accessory) and an ordering group (RareRatio through
    /// Damage). Within each group the first set bit in declaration order wins and the rest are
    /// ignored, so Top|Pants sorts by Top only.
    /// </summary>
    public enum SORT_ENUM 
    {
		SE_None = 0,

		SE_All = 1,
		SE_Type = 1 << 1,

		SE_Top = 1 << 2,
		SE_Pants = 1 << 3,
		SE_Helmet = 1 << 4,
		SE_Hand = 1 << 5,
		SE_Foot = 1 << 6,
		SE_Accessory = 1 << 7,

		SE_RareRatio = 1 << 8,
		SE_Reinforce = 1 << 9,
		SE_Quality = 1 << 10,

		SE_Attack = 1 << 11,
		SE_Defence = 1 << 12,
		SE_HP = 1 << 13,
		SE_Evade = 1 << 14,
		SE_CriticalDmg = 1 << 15,
		SE_InfluenceofElement = 1 << 16,
		SE_CriRate = 1 << 17,
		SE_Resistance = 1 << 18,
		SE_AttackRate = 1 << 19,
		SE_HealthRate = 1 << 20,
		SE_Penetration = 1 << 21,
		SE_Drain = 1 << 22,
		SE_ManaCharge = 1 << 23,
		SE_Damage = 1 << 24,
	};

	/// <summary>
	/// Equals 1 | 256 = 257, the same value FLAG starts with.
	/// </summary>
	public const uint DefaultSort = (uint)SORT_ENUM.SE_All | (uint)SORT_ENUM.SE_RareRatio;

	/// <summary>
	/// Each toggle stands for exactly one SORT_ENUM bit; Awake and OnToggleClick pair them by hand,
	/// so a new option needs a field, an enum bit and a line in both methods.
	/// </summary>
	public UIToggle m_togAll;
	public UIToggle m_togType;

	public UIToggle m_togTop;
	public UIToggle m_togPants;
	public UIToggle m_togHelmet;
	public UIToggle m_togHand;
	public UIToggle m_togFoot;
	public UIToggle m_togAccessory;

	public UIToggle m_togRare;
	public UIToggle m_togReinforce;
	public UIToggle m_togQuality;
	public UIToggle m_togAttack;
	public UIToggle m_togDfn;
	public UIToggle m_togHP;
	public UIToggle m_togEvade;
	public UIToggle m_togCriticalDmg;
	public UIToggle m_togInfluenceOfElement;
	public UIToggle m_togCriRate;
	public UIToggle m_togResistance;
	public UIToggle m_togAttackRate;
	public UIToggle m_togHealthRate;
	public UIToggle m_togPenetration;
	public UIToggle m_togDrain;
	public UIToggle m_togManaCharge;
	public UIToggle m_togDamage;

	/// <summary>
	/// Null until SetData runs after Pop's delay; OnToggleClick does nothing while it is null, and
	/// afterwards it holds the most recently sorted list.
	/// </summary>
	List<EquipInvenItem> m_ItemList;

	/// <summary>
	/// Shared by every instance and by the static Sort overload; it is overwritten only in
	/// OnToggleClick.
	/// </summary>
	public static uint FLAG = (uint)SORT_ENUM.SE_All|(uint)SORT_ENUM.SE_RareRatio;

	public static void Pop(MonoBehaviour under, System.Collections.Generic.List<EquipInvenItem> itmList)
	{
		PopSortArmor pop = AddUI<PopSortArmor>("Prefabs/In_Asset/NGUI/Lobby/PopSortArmor");
		// Toggle clicks in the first 0.2 seconds return early in OnToggleClick, because m_ItemList
		// is still null then.
		DelayedCall.delayCall(0.2f, () =>
		{
			pop.SetData(itmList);
		});
		if (under != null)
			UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject, 1);
		else
			UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);
	}

	/// <summary>
	/// Maps an item's static Type string to its slot bit, checking the five slot names first and
	/// the accessory test last; any other type yields SE_None. Sort tests accessories with an
	/// AccessoryInfo type check rather than this method.
	/// </summary>
	public static SORT_ENUM ConvertType(InvenItem itm)
	{
		string t = itm.GetStaticInfo().Type;

		if (t == "Body")
			return SORT_ENUM.SE_Top;
		if (t == "Pants")
			return SORT_ENUM.SE_Pants;
		if (t == "Helmet")
			return SORT_ENUM.SE_Helmet;
		if (t == "Hand")
			return SORT_ENUM.SE_Hand;
		if (t == "Foot")
			return SORT_ENUM.SE_Foot;
		if (ItemBase.GetType(itm.GetStaticInfo()) == "Accessory")
			return SORT_ENUM.SE_Accessory;

		return SORT_ENUM.SE_None;
	}

    /// <summary>
    /// With the starting FLAG of 257, only the All and Rare toggles come up on; after a change, the
    /// popup reopens showing the last saved mask.
    /// </summary>
    void Awake()
    {
        m_togAll.value = ((FLAG & (uint)SORT_ENUM.SE_All) != 0);
        m_togType.value = ((FLAG & (uint)SORT_ENUM.SE_Type) != 0);

        m_togTop.value	= ((FLAG & (uint)SORT_ENUM.SE_Top) != 0);
        m_togPants.value = ((FLAG & (uint)SORT_ENUM.SE_Pants) != 0);
        m_togHelmet.value = ((FLAG & (uint)SORT_ENUM.SE_Helmet) != 0);
        m_togHand.value = ((FLAG & (uint)SORT_ENUM.SE_Hand) != 0);
        m_togFoot.value = ((FLAG & (uint)SORT_ENUM.SE_Foot) != 0);
        m_togAccessory.value = ((FLAG & (uint)SORT_ENUM.SE_Accessory) != 0);

        m_togRare.value = ((FLAG & (uint)SORT_ENUM.SE_RareRatio) != 0);
        m_togReinforce.value = ((FLAG & (uint)SORT_ENUM.SE_Reinforce) != 0);
		m_togQuality.value = ((FLAG & (uint)SORT_ENUM.SE_Quality) != 0);
		m_togAttack.value = ((FLAG & (uint)SORT_ENUM.SE_Attack) != 0);
		m_togDfn.value = ((FLAG & (uint)SORT_ENUM.SE_Defence) != 0);
		m_togHP.value = ((FLAG & (uint)SORT_ENUM.SE_HP) != 0);
		m_togEvade.value = ((FLAG & (uint)SORT_ENUM.SE_Evade) != 0);
		m_togCriticalDmg.value = ((FLAG & (uint)SORT_ENUM.SE_CriticalDmg) != 0);
		m_togInfluenceOfElement.value = ((FLAG & (uint)SORT_ENUM.SE_InfluenceofElement) != 0);
		m_togCriRate.value = ((FLAG & (uint)SORT_ENUM.SE_CriRate) != 0);
		m_togResistance.value = ((FLAG & (uint)SORT_ENUM.SE_Resistance) != 0);
		m_togAttackRate.value = ((FLAG & (uint)SORT_ENUM.SE_AttackRate) != 0);
		m_togHealthRate.value = ((FLAG & (uint)SORT_ENUM.SE_HealthRate) != 0);
		m_togPenetration.value = ((FLAG & (uint)SORT_ENUM.SE_Penetration) != 0);
		m_togDrain.value = ((FLAG & (uint)SORT_ENUM.SE_Drain) != 0);
		m_togManaCharge.value = ((FLAG & (uint)SORT_ENUM.SE_ManaCharge) != 0);
		m_togDamage.value = ((FLAG & (uint)SORT_ENUM.SE_Damage) != 0);
    }

    public void SetData(List<EquipInvenItem> itmList)
    {
        m_ItemList = itmList;
    }

    /// <summary>
    /// Switches on only the two toggles matching DefaultSort's bits; FLAG itself changes only when
    /// OnToggleClick runs.
    /// </summary>
    public void OnClickInit()
    {
		m_togAll.value = true;
		m_togRare.value = true;
    }

    public void OnToggleClick()
    {
		// The list check comes before the radio check, so nothing is saved to FLAG until a list
		// has been set.
		if (m_ItemList == null)
			return;

		// 라디오 일 경우.....
		if (UIToggle.current.group != 0 && UIToggle.current.value == false)
			return;

		// update sort flag
		string name = UIToggle.current.name;

		// FLAG is cleared and rebuilt from every toggle, not only the clicked one, so its bits
		// always match the current toggle states.
		FLAG = 0;

		if (m_togAll.value)FLAG |= (uint)SORT_ENUM.SE_All;
		if (m_togType.value) FLAG |= (uint)SORT_ENUM.SE_Type;
        
		if (m_togTop.value) FLAG |= (uint)SORT_ENUM.SE_Top;
		if (m_togPants.value) FLAG |= (uint)SORT_ENUM.SE_Pants;
		if (m_togHelmet.value) FLAG |= (uint)SORT_ENUM.SE_Helmet;
		if (m_togHand.value) FLAG |= (uint)SORT_ENUM.SE_Hand;
		if (m_togFoot.value) FLAG |= (uint)SORT_ENUM.SE_Foot;
		if (m_togAccessory.value) FLAG |= (uint)SORT_ENUM.SE_Accessory;

		if (m_togRare.value) FLAG |= (uint)SORT_ENUM.SE_RareRatio;
		if (m_togReinforce.value) FLAG |= (uint)SORT_ENUM.SE_Reinforce;
		if (m_togQuality.value) FLAG |= (uint)SORT_ENUM.SE_Quality;
		if (m_togAttack.value) FLAG |= (uint)SORT_ENUM.SE_Attack;
		if (m_togDfn.value) FLAG |= (uint)SORT_ENUM.SE_Defence;
 		if (m_togHP.value) FLAG |= (uint)SORT_ENUM.SE_HP;
		if (m_togEvade.value) FLAG |= (uint)SORT_ENUM.SE_Evade;
		if (m_togCriticalDmg.value) FLAG |= (uint)SORT_ENUM.SE_CriticalDmg;
		if (m_togInfluenceOfElement.value) FLAG |= (uint)SORT_ENUM.SE_InfluenceofElement;
		if (m_togCriRate.value) FLAG |= (uint)SORT_ENUM.SE_CriRate;
		if (m_togResistance.value) FLAG |= (uint)SORT_ENUM.SE_Resistance;
		if (m_togAttackRate.value) FLAG |= (uint)SORT_ENUM.SE_AttackRate;
		if (m_togHealthRate.value) FLAG |= (uint)SORT_ENUM.SE_HealthRate;
		if (m_togPenetration.value) FLAG |= (uint)SORT_ENUM.SE_Penetration;
		if (m_togDrain.value) FLAG |= (uint)SORT_ENUM.SE_Drain;
		if (m_togManaCharge.value) FLAG |= (uint)SORT_ENUM.SE_ManaCharge;
		if (m_togDamage.value) FLAG |= (uint)SORT_ENUM.SE_Damage;

        // The sorted result replaces the stored list. LINQ ordering is stable, so items that tie
        // on every key keep the order left by the previous sort.
        m_ItemList = Sort(m_ItemList);
		// If no PopMyDetailInfo instance exists, the list is still sorted and stored but nothing
		// is shown.
		PopMyDetailInfo m_EquipInfo = PopMyDetailInfo.m_Instance;
		if (m_EquipInfo != null)
			PopMyDetailInfo.m_Instance.m_EquipInfo.SetList(m_ItemList);
    }

    /// <summary>
    /// Uses the saved static FLAG, so callers outside the popup get the player's last choice.
    /// </summary>
    public static List<EquipInvenItem> Sort(List<EquipInvenItem> ItemList)
    {
        return Sort(FLAG, ItemList);
    }

	/// <summary>
	/// Returns null for a null list. If no key applies (Flag 0, or All with no ordering bit), the
	/// same list instance comes back unchanged; otherwise a new list is returned.
	/// </summary>
	public static List<EquipInvenItem> Sort(uint Flag, List<EquipInvenItem> ItemList)
    {
        if (ItemList == null)
            return null;

        // Stays null until the first key is applied; the sort helper below uses that to tell
        // whether a key already exists.
        IOrderedEnumerable<EquipInvenItem> orderResult = null;
        // Starts OrderByDescending on the first call and adds ThenByDescending on later calls, so
        // the earliest applied key is primary. Keys are boxed to object and compared through their
        // IComparable, so a bool key puts true first.
        System.Func<System.Func<EquipInvenItem, object>, IOrderedEnumerable<EquipInvenItem>> sort = comp =>
        {
            if (orderResult != null)
            {
                orderResult = orderResult.ThenByDescending(a => comp(a));
            }
            else
            {
                orderResult = ItemList.OrderByDescending(a => comp(a));
            }

            return orderResult;
        };

        // All adds no category key, so only the ordering group decides the order.
        if ((Flag & (uint)SORT_ENUM.SE_All) != 0)
        {

        }
        else if ((Flag & (uint)SORT_ENUM.SE_Type) != 0)
        {
			// No key has been applied yet at this point, so the call receives null, and the
			// ordering it returns becomes the base for the ordering-group keys.
			if (orderResult != null)
				orderResult = UI_Utill.GetEquipSortList(ItemList, orderResult);
			else
				orderResult = UI_Utill.GetEquipSortList(ItemList, null);
        }
		else if ((Flag & (uint)SORT_ENUM.SE_Top) != 0)
        {
            // A bool key moves Body items ahead of all others; the later keys then order items
            // within each of the two groups.
            orderResult = sort(a => a.GetStaticInfo().Type == "Body");
        }
		else if ((Flag & (uint)SORT_ENUM.SE_Pants) != 0)
        {
            orderResult = sort(a => a.GetStaticInfo().Type == "Pants");
        }
		else if ((Flag & (uint)SORT_ENUM.SE_Helmet) != 0)
        {
            orderResult = sort(a => a.GetStaticInfo().Type == "Helmet");
        }
		else if ((Flag & (uint)SORT_ENUM.SE_Hand) != 0)
        {
            orderResult = sort(a => a.GetStaticInfo().Type == "Hand");
        }
		else if ((Flag & (uint)SORT_ENUM.SE_Foot) != 0)
        {
            orderResult = sort(a => a.GetStaticInfo().Type == "Foot");
        }
		else if ((Flag & (uint)SORT_ENUM.SE_Accessory) != 0)
        {
            // Accessories are matched by static info type rather than by a Type string.
            orderResult = sort(a => (object)a.GetStaticInfo() is AccessoryInfo);
        }

        // With the default mask 257 there is no category key, so the order is Grade descending,
        // then Quality. For example (grade 3, q1), (5, q0), (5, q2) becomes (5, q2), (5, q0), (3,
        // q1).
        if ((Flag & (uint)SORT_ENUM.SE_RareRatio) != 0)
		{
			// SE_Type에서 정렬된 상태에서 정렬되야 함으로 orderResult값을 체크하지 않고 orderResult ~로 다시 정렬.
			orderResult = sort(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
		}
		else if ((Flag & (uint)SORT_ENUM.SE_Reinforce) != 0)
		{
			// SE_Type에서 정렬된 상태에서 정렬되야 함으로 orderResult값을 체크하지 않고 orderResult ~로 다시 정렬.
			orderResult = sort(a => a.ItemLv);
			// Ties on reinforcement level fall back to Grade and then Quality, the same tie-breaks
			// the stat branches use.
			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
		}
		else if ((Flag & (uint)SORT_ENUM.SE_Quality) != 0)
		{
			// Quality is primary here and Grade is the only tie-break, the reverse of the
			// RareRatio branch.
			orderResult = sort(a => a.Quality);

			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
		}
		else if ((Flag & (uint)SORT_ENUM.SE_Attack) != 0)
        {
            // Each stat branch reads one entry of Stats by StatTypes, highest first, then breaks
            // ties by Grade and Quality. The stat used does not always match the flag's name:
            // CriRate reads Critical, InfluenceofElement reads ElementalPower, and Damage reads
            // TrueDamage.
            orderResult = sort(a => a.Stats[StatTypes.Attack]);

			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
		else if ((Flag & (uint)SORT_ENUM.SE_Defence) != 0)
        {
			orderResult = sort(a => a.Stats[StatTypes.Defence]);
			
			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
		else if ((Flag & (uint)SORT_ENUM.SE_HP) != 0)
        {
			orderResult = sort(a => a.Stats[StatTypes.Health]);

			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
		else if ((Flag & (uint)SORT_ENUM.SE_Evade) != 0)
		{
			orderResult = sort(a => a.Stats[StatTypes.Evade]);

			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
		}
		else if ((Flag & (uint)SORT_ENUM.SE_CriticalDmg) != 0)
		{
			orderResult = sort(a => a.Stats[StatTypes.CriDamage]);

			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
		}
		else if ((Flag & (uint)SORT_ENUM.SE_InfluenceofElement) != 0)
		{
			orderResult = sort(a => a.Stats[StatTypes.ElementalPower]);

			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
		}
		else if ((Flag & (uint)SORT_ENUM.SE_CriRate) != 0)
        {
			orderResult = sort(a => a.Stats[StatTypes.Critical]);

			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
		else if ((Flag & (uint)SORT_ENUM.SE_Resistance) != 0)
        {
			orderResult = sort(a => a.Stats[StatTypes.Resistance]);

			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
		else if ((Flag & (uint)SORT_ENUM.SE_AttackRate) != 0)
		{
			orderResult = sort(a => a.Stats[StatTypes.AttackRate]);

			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
		else if ((Flag & (uint)SORT_ENUM.SE_HealthRate) != 0)
		{
			orderResult = sort(a => a.Stats[StatTypes.HealthRate]);

			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
		else if ((Flag & (uint)SORT_ENUM.SE_Penetration) != 0)
		{
			orderResult = sort(a => a.Stats[StatTypes.Penetration]);

			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
		else if ((Flag & (uint)SORT_ENUM.SE_Drain) != 0)
		{
			orderResult = sort(a => a.Stats[StatTypes.Drain]);

			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
		else if ((Flag & (uint)SORT_ENUM.SE_ManaCharge) != 0)
		{
			orderResult = sort(a => a.Stats[StatTypes.ManaCharge]);

			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
		else if ((Flag & (uint)SORT_ENUM.SE_Damage) != 0)
		{
			orderResult = sort(a => a.Stats[StatTypes.TrueDamage]);

			orderResult = orderResult.ThenByDescending(a => a.GetStaticInfo().Grade);
			orderResult = orderResult.ThenByDescending(a => a.Quality);
        }

		// The LINQ chain is deferred until this point, so every key lambda runs here, once per
		// item comparison.
		if (orderResult != null)
            ItemList = orderResult.ToList();

        return ItemList;
	}
}
