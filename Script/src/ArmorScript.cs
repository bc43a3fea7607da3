/*
 * Hides and shows numbered child mesh parts of an armor object according to per-slot rules.
 * SearchParts fills m_Parts from children named "parts_1" and "parts_2". The hide-check methods
 * keep a list of HideCheck entries keyed by MeshSlot, and HideObject applies one entry's flags to
 * the parts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArmorScript : MonoBehaviour
{
    public void SearchParts()
    {
        Func<string, GameObject> getChildGameObject = (name) =>
        {
            Transform t = gameObject.transform.Find(name);
            if (t != null)
                return t.gameObject;
            return null;
        };

        // Part i maps to the child "parts_" + (i + 1), so index 0 looks up "parts_1". A missing
        // child leaves a null slot, which HideObject skips.
        for (int i = 0; i < MeshCount; ++i)
            m_Parts[i] = getChildGameObject("parts_" + (i + 1));
    }

	public HideCheck AddHideCheck(MeshSlot slot)
	{
		HideCheck hideCheck = new HideCheck(slot);
		m_HideChecks.Add(hideCheck);
		return hideCheck;
	}

	public void RemoveHideCheck(MeshSlot slot)
	{
		m_HideChecks.Remove(GetHideCheck(slot));
	}

	public bool HasChecked(MeshSlot slot)
	{
		return GetHideCheck(slot) != null;
	}

	public HideCheck GetHideCheck(MeshSlot slot)
	{
		// Returns the first entry whose key matches, or null if none does. AddHideCheck does not
		// check for duplicates, so RemoveHideCheck removes only the first match.
		return m_HideChecks.Find(hide => hide.m_Key == slot);
	}

    public void HideObject(HideCheck check)
    {
        for (int i = 0; i < MeshCount; ++i)
        {
            GameObject part = m_Parts[i];

            if (part == null)
                continue;

            // A null check shows every found part. Otherwise a true m_Check[i] hides part i, and a
            // false one shows it.
            if (check == null)
                part.SetActive(true);
            else
                part.SetActive(!check.m_Check[i]);
        }
    }

    [Serializable]
    public class HideCheck
    {
        public HideCheck()
        {
        }

        public HideCheck(MeshSlot slot)
        {
            m_Key = slot;
        }

        public MeshSlot m_Key;
        public bool[] m_Check = new bool[MeshCount];
    }

    public const int MeshCount = 2;

    public GameObject[] m_Parts = new GameObject[MeshCount];
    public List<HideCheck> m_HideChecks = new List<HideCheck>();
}
