/*
 * Cycles a label button through a configured list of element filters and filters actor lists by
 * the selected element. Awake shows the first configured type. Each click moves to the next entry,
 * wrapping to the start, updates the label and raises On_ChangeFilter. The static Filter matches
 * an actor's Status.ATTR string against the enum name, and the instance overload uses the current
 * selection.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CharFilterUI : MonoBehaviour
{
    public enum FilterTypes
    {
        All,
        Fire,
        Water,
        Tree
    }

    public UILabel m_Text;

    /// <summary>
    /// Order of clicks. It must hold at least one entry because Awake reads index 0.
    /// </summary>
    public List<FilterTypes> m_FilterTypes = new List<FilterTypes>();

    FilterTypes m_Type;
    public FilterTypes FilterType { get { return m_Type; } }
    /// <summary>
    /// Index into m_FilterTypes. SetType does not change it, so a direct SetType leaves the click
    /// order where it was.
    /// </summary>
    int m_SelectIndex;

    public Action<FilterTypes> On_ChangeFilter;
    void Awake()
    {
        SetType(m_FilterTypes[0]);
    }

    public void OnBtnClick()
    {
        // Example with [All, Fire]: index 0 goes to 1 (Fire), then 2 wraps to 0 (All).
        m_SelectIndex++;
        if (m_FilterTypes.Count <= m_SelectIndex)
        {
            m_SelectIndex = 0;
        }

        SetType(m_FilterTypes[m_SelectIndex]);
        if(On_ChangeFilter != null)
        {
            On_ChangeFilter(m_Type);
        }
    }

    public void SetType(FilterTypes type)
    {
        m_Type = type;
        m_Text.text = GetFilterTitle(type);
    }

    public static string GetFilterTitle(FilterTypes type)
    {
        switch(type)
        {
            case FilterTypes.All:
                // All uses a fixed string, while the element names go through LM.Tr keys.
                return "All";
            case FilterTypes.Fire:
                return LM.Tr("KEY_Fire");
            case FilterTypes.Water:
                return LM.Tr("KEY_Water");
            case FilterTypes.Tree:
                return LM.Tr("KEY_Tree");
            default:
                return string.Empty;
        }
    }

    public static List<CActor> Filter(FilterTypes type, List<CActor> lst)
    {
        switch(type)
        {
            case FilterTypes.All:
                // Returns the same list instance, not a copy.
                return lst;
            case FilterTypes.Fire:
            case FilterTypes.Water:
            case FilterTypes.Tree:
                // Compares ATTR with the enum name, so a match needs the exact text "Fire",
                // "Water" or "Tree".
                return lst.FindAll((CActor actor) => actor.Status.ATTR == type.ToString());
            default:
                return null;
        }
    }

    public List<CActor> Filter(List<CActor> lst)
    {
        return Filter(m_Type, lst);
    }
}
