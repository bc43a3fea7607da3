/*
 * Lets the player choose how equipment lists are ordered, keeps the choice as a bit mask in the
 * static FLAG, and sorts EquipInvenItem lists by that mask. Pop opens the popup and hands it the
 * list and ally after a short delay. Awake sets every toggle from FLAG, so a reopened popup shows
 * the last choice. OnToggleClick rebuilds FLAG from the toggles, sorts the stored list for the
 * ally's job and passes the result to the open PopMyDetailInfo equipment view. The static Sort
 * overloads work without the popup, using FLAG or a mask the caller gives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dalsanex.Net.Constants;

public class PopSortWeapon : A2X_PopupBase {
    /// <summary>
    /// Each member is its own power of two, so members combine with | into one uint mask; SE_Damage
    /// is bit 18, well inside uint range. In Sort, SE_SelectedChar and SE_Type can both add a key,
    /// while from SE_RareRatio on only the first set bit in declaration order picks the main key.
    /// </summary>
    public enum SORT_ENUM {
        SE_None = 0,
        SE_SelectedChar = 1,
        SE_Type = 2,
        SE_RareRatio = 4,
        SE_Reinforce  = 8,
        SE_Quality = 16,
        SE_Attack = 32,
        SE_Defence = 64,
        SE_HP = 128,
        SE_Evade = 256,
        SE_CriticalDmg = 512,
        SE_InfluenceofElement=1024,
        SE_CriRate=2048,
        SE_Resistance=4096,
        SE_AttackRate =8192,
        SE_HealthRate = 16384,
        SE_Penetration = 32768,
        SE_Drain = 65536,
        SE_ManaCharge = 131072,
        SE_Damage = 262144,
    }

    /// <summary>
    /// Bits 1 and 4 give 5: items for the selected character's job come first, then items are
    /// ordered by grade, then by quality.
    /// </summary>
    public const uint DefaultSort = (uint)SORT_ENUM.SE_SelectedChar | (uint)SORT_ENUM.SE_RareRatio;
  
    public UIToggle m_togForSelectChar;
    public UIToggle m_togType;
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
    /// Static, so the choice outlives each popup and is shared with every caller of Sort(list,
    /// jobID); only OnToggleClick rewrites it.
    /// </summary>
    public static uint FLAG=DefaultSort;
    /// <summary>
    /// Null until the delayed SetData runs, and OnToggleClick does nothing while it is null.
    /// </summary>
    List<EquipInvenItem> m_ItemList;
    CAlly m_Ally;

    /// <summary>
    /// Builds the popup from its prefab and layers its panels above under, or above the GUI root
    /// when under is null.
    /// </summary>
    public static void Pop(MonoBehaviour under, List<EquipInvenItem> itmList, CAlly Ally)
    {     
        var pop = AddUI<PopSortWeapon>("Prefabs/In_Asset/NGUI/Lobby/PopSortWeapon", true);
        // The list and ally arrive 0.2 seconds later, so OnToggleClick's null check ignores any
        // toggle click made before then.
        DelayedCall.delayCall(0.2f, () => pop.SetData(itmList, Ally));

        if (under != null)
        {
            UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject);
        }
        else
        {
            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject);
        }
    }

    void Awake()
    {
        // Mirrors each bit of FLAG onto its toggle, so the popup opens showing the order that was
        // last applied.
        m_togForSelectChar.value = ((FLAG & (uint)SORT_ENUM.SE_SelectedChar) != 0);
        m_togType.value = ((FLAG & (uint)SORT_ENUM.SE_Type) != 0);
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

    void Start()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Keeps the caller's list instance; a later sort that applies any key replaces this field with
    /// a new list and leaves the caller's list order untouched.
    /// </summary>
    public void SetData(List<EquipInvenItem> itmList, CAlly ally)
    {
        m_Ally = ally;
        m_ItemList = itmList;
    }

    /// <summary>
    /// Switches on the toggles for the default order (SE_SelectedChar and SE_RareRatio); FLAG
    /// itself changes only when OnToggleClick next runs.
    /// </summary>
    public void OnClickInit()
    {        
        m_togForSelectChar.value = true;
        m_togRare.value = true;
    }

    /// <summary>
    /// Rebuilds FLAG from the current toggle states, re-sorts the stored list and hands it to the
    /// detail view.
    /// </summary>
    public void OnToggleClick()
    {
        if (m_ItemList == null)
        {
            return;
        }

        // A grouped toggle that reports off is skipped, so the sort runs for the group member that
        // was switched on.
        if (UIToggle.current.group != 0)
        {
            if (UIToggle.current.value == false)
            {
                return;
            }
        }

        // Starts from zero so bits from an earlier choice do not carry over.
        FLAG = (uint)SORT_ENUM.SE_None;

        if (m_togForSelectChar.value )
        {
            FLAG |= (uint)SORT_ENUM.SE_SelectedChar;
        }
        if (m_togType.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_Type;
        }

        // Each if/else-if chain adds at most one bit, taken from the first checked toggle in that
        // chain, but separate chains each add one: with the job, Rare and Defence toggles on, FLAG
        // becomes 1|4|64 = 69, yet Sort orders only by job and rarity because its main-key chain
        // stops at the first set bit.
        if (m_togRare.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_RareRatio;
        }
        else if (m_togReinforce.value )
        {
            FLAG |= (uint)SORT_ENUM.SE_Reinforce;
        }
        else if (m_togQuality.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_Quality;
        }
        else if (m_togAttack.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_Attack;
        }

        if (m_togDfn.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_Defence;
        }
        else if (m_togHP.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_HP;
        }
        else if (m_togEvade.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_Evade;
        }
        else if (m_togCriticalDmg.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_CriticalDmg;
        }
        
        if (m_togInfluenceOfElement.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_InfluenceofElement;
        }
        else if (m_togCriRate.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_CriRate;
        }
        else if (m_togResistance.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_Resistance;
        }

        if (m_togAttackRate.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_AttackRate;
        }
        else if (m_togHealthRate.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_HealthRate;
        }
        else if (m_togPenetration.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_Penetration;
        }
        else if (m_togDrain.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_Drain;
        }

        if (m_togManaCharge.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_ManaCharge;
        }
        else if (m_togDamage.value)
        {
            FLAG |= (uint)SORT_ENUM.SE_Damage;
        }
        // Sorts through the one-argument overload, which reads the FLAG just built; the ally's JOB
        // decides which items count as the selected character's.
        m_ItemList = Sort(m_ItemList, m_Ally.Status.JOB);

        // The sorted list reaches the screen only through an open PopMyDetailInfo; when none is
        // open, only m_ItemList changes.
        if (PopMyDetailInfo.m_Instance != null)
        {
            PopMyDetailInfo.m_Instance.m_EquipInfo.SetList(m_ItemList);
        }
    }


    /// <summary>
    /// Uses the shared FLAG instead of a mask from the caller.
    /// </summary>
    public static List<EquipInvenItem> Sort(List<EquipInvenItem> ItemList, string jobID)
    {
        return Sort(FLAG, ItemList, jobID);
    }

    /// <summary>
    /// Returns null for a null list and the same list instance when Flag selects no key; otherwise
    /// it returns a new list ordered descending on every selected key.
    /// </summary>
    public static List<EquipInvenItem> Sort(uint Flag, List<EquipInvenItem> ItemList, string jobID)
    {
        if (ItemList == null)
        {
            return null;
        }

        IOrderedEnumerable<EquipInvenItem> orderResult=null;

        // Chains the keys: the first call starts with OrderByDescending and later calls add
        // ThenByDescending. Each call also stores its result in orderResult, so the next call
        // extends it. LINQ ordering is stable, so items that are equal on all keys keep their
        // input order.
        Func<Func<EquipInvenItem, object>, IOrderedEnumerable<EquipInvenItem>> tempOrderBy = comp =>
        {
            if (orderResult != null)
                orderResult = orderResult.ThenByDescending(a => comp(a));
            else
                orderResult = ItemList.OrderByDescending(a => comp(a));
            return orderResult;
        };

        if ((Flag & (uint)SORT_ENUM.SE_SelectedChar) != 0)
        {
            // Descending order on a bool puts true first, so items whose static JobId equals jobID
            // lead.
            orderResult = tempOrderBy((a) => (((EquipItemBase)a.GetStaticInfo()).JobId == jobID));
        }


        // UI_Utill.GetEquipSortList receives the ordering built so far, or null when the job key
        // is off, and its result becomes the base that later keys extend.
        if ((Flag & (uint)SORT_ENUM.SE_Type) != 0)
        {
            if (orderResult != null)
            {
                orderResult = UI_Utill.GetEquipSortList(ItemList, orderResult);
            }
            else
            {
                orderResult = UI_Utill.GetEquipSortList(ItemList, null);
            }
        }

        // Only the first set bit from here down picks the main key. Each branch adds tie-breakers:
        // for example, two items that both have Attack 120 are ordered by the higher Grade, then
        // by the higher Quality.
        if ((Flag & (uint)SORT_ENUM.SE_RareRatio) != 0)
        {
            orderResult = tempOrderBy((a) => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_Reinforce) != 0)
        {
            // Orders by ItemLv first, then breaks ties by grade and then by quality.
            orderResult = tempOrderBy((a) => a.ItemLv);
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_Quality) != 0)
        {
            // The quality key has grade as its only tie-breaker.
            orderResult = tempOrderBy((a) => a.Quality);
            orderResult = orderResult.ThenByDescending(a=>((EquipItemBase)a.GetStaticInfo()).Grade);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_Attack) != 0)
        {
            orderResult = tempOrderBy((a) => a.Stats[StatTypes.Attack]);   
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_Defence) != 0)
        {
            orderResult = tempOrderBy((a) => a.Stats[StatTypes.Defence]);
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_HP) != 0)
        {
            orderResult = tempOrderBy((a) => a.Stats[StatTypes.Health]);
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_Evade) != 0)
        {
            orderResult = tempOrderBy((a) => a.Stats[StatTypes.Evade]);
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_CriticalDmg) != 0)
        {
            orderResult = tempOrderBy((a) => a.Stats[StatTypes.CriDamage]);
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_InfluenceofElement) != 0)
        {
            orderResult = tempOrderBy((a) => a.Stats[StatTypes.ElementalPower]);
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_CriRate) != 0)
        {
            orderResult = tempOrderBy((a) => a.Stats[StatTypes.Critical]);
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_Resistance) != 0)
        {
            orderResult = tempOrderBy((a) => a.Stats[StatTypes.Resistance]);
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_AttackRate) != 0)
        {
            orderResult = tempOrderBy((a) => a.Stats[StatTypes.AttackRate]);
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_HealthRate) != 0)
        {
            orderResult = tempOrderBy((a) => a.Stats[StatTypes.HealthRate]);
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_Penetration) != 0)
        {
            orderResult = tempOrderBy((a) => a.Stats[StatTypes.Penetration]);
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_Drain) != 0)
        {
            orderResult = tempOrderBy((a) => a.Stats[StatTypes.Drain]);
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_ManaCharge) != 0)
        {
            orderResult = tempOrderBy((a) => a.Stats[StatTypes.ManaCharge]);
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }
        else if ((Flag & (uint)SORT_ENUM.SE_Damage) != 0)
        {
            orderResult = tempOrderBy((a) => a.Stats[StatTypes.TrueDamage]);
            orderResult = orderResult.ThenByDescending(a => ((EquipItemBase)a.GetStaticInfo()).Grade);
            orderResult = orderResult.ThenByDescending(a => a.Quality);
        }

        // With no key selected, orderResult is still null and ItemList is returned unsorted.
        if (orderResult != null)
        {
            ItemList = orderResult.ToList();
        }

        return ItemList;
    }
}
