/*
 * Cycles a button through a configured list of actor sort orders, shows the localized title of the
 * current one, and sorts lists by it. Each click advances the index, wraps to the start, updates
 * the label and notifies On_ChangeSort. The static Sort and SortExtension need no instance, so
 * other code can sort any element type with them.
 */
using Dalsanex.Net.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharSortUI : MonoBehaviour
{
    public enum SortTypes
    {
        Star,
        Level,
        Attack,
        HP,
        Defence,
        Attribute,
    }

    public UILabel m_Text;

    public List<SortTypes> m_SortTypes = new List<SortTypes>();

    SortTypes m_Type;
    /// <summary>
    /// Starts at 0, which matches the entry Awake applies. SetType leaves it unchanged, so a click
    /// advances from the last clicked position, not from the type passed to SetType.
    /// </summary>
    int m_SelectIndex;
    public SortTypes SortType
    {
        get { return m_Type; }
    }
    public Action<SortTypes> On_ChangeSort;

    void Awake()
    {
        // m_SortTypes must hold at least one entry, or this indexing throws.
        SetType(m_SortTypes[0]);
    }

    public void OnBtnClick()
    {
        ++m_SelectIndex;
        if (m_SortTypes.Count <= m_SelectIndex)
            m_SelectIndex = 0;

        SetType(m_SortTypes[m_SelectIndex]);
        if (On_ChangeSort != null)
            On_ChangeSort.Invoke(m_Type);
    }

    public void SetType(SortTypes type)
    {
        m_Type = type;
        m_Text.text = GetSortTitle(type);
    }
    public static string GetSortTitle(SortTypes type)
    {
        switch (type)
        {
            case SortTypes.Star: return LM.Tr("KEY_Sort_Star");
            case SortTypes.Level: return LM.Tr("KEY_Sort_Level");
            case SortTypes.Attack: return LM.Tr("KEY_Attack");
            case SortTypes.HP: return LM.Tr("KEY_Health");
            case SortTypes.Defence: return LM.Tr("KEY_Defence");
            case SortTypes.Attribute: return LM.Tr("KEY_SortAttribute");
        }
        // Reached only for values outside the listed enum members.
        return string.Empty;
    }
    public List<CActor> Sort(List<CActor> lst)
    {
        return Sort(m_Type, lst);
    }
    public static List<CActor> Sort(SortTypes type, List<CActor> lst)
    {
        return SortExtension(type, lst, (a) => a);
    }
    /// <summary>
    /// actorReturner maps each element to the actor that supplies the keys, so wrappers around
    /// CActor sort the same way. Every order is descending. Star breaks ties by level, and all
    /// other types break ties by grade: two grade-5 actors at levels 30 and 40 come out 40 first.
    /// An unmatched type returns null instead of a list.
    /// </summary>
    public static List<T> SortExtension<T>(SortTypes type, List<T> lst, Func<T, CActor> actorReturner)
    {
        Func<T, object> sorter = null;
        switch (type)
        {
            case SortTypes.Star: sorter = a => actorReturner(a).Status.GRADE; break;
            case SortTypes.Level: sorter = a => actorReturner(a).Status.LV; break;
            case SortTypes.Attack: sorter = a => actorReturner(a).Stats[StatTypes.Attack]; break;
            case SortTypes.HP: sorter = a => actorReturner(a).Stats[StatTypes.Health]; break;
            case SortTypes.Defence: sorter = a => actorReturner(a).Stats[StatTypes.Defence]; break;
            case SortTypes.Attribute: sorter = a => actorReturner(a).Status.ATTR; break;
        }

        if (sorter == null)
            return null;

        var sorted = lst.OrderByDescending(sorter);
        if (type == SortTypes.Star)
            return sorted.ThenByDescending(a => actorReturner(a).Status.LV).ToList();
        return sorted.ThenByDescending(a => actorReturner(a).Status.GRADE).ToList();
    }
}
