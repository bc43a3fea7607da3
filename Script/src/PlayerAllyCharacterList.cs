/*
 * Keeps the player's ally characters in a static list and in a map keyed by Status.CHARID, and
 * parents each added ally, deactivated, under the singleton instance. Add, Remove and Clear keep
 * both collections in step. NewList separately records character ids flagged as new, and Clear and
 * Remove leave it untouched. Lookups by id go through the map; every other lookup is a linear
 * search of the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class PlayerAllyCharacterList : MonoSingleton<PlayerAllyCharacterList>
{
	public static List<CAlly> AllyCharacterList = new List<CAlly>();
	public static Dictionary<string, CAlly> AllyListMap = new Dictionary<string, CAlly>();
	public static List<string> NewList = new List<string>();


	public static void InitList()
	{
		Clear();
	}	

	/// <summary>
	/// Destroys each ally's GameObject, skipping null entries, and then empties both collections.
	/// </summary>
	public static void Clear()
	{
		for (int i = 0; i < AllyCharacterList.Count; i++)
		{
			if( AllyCharacterList[i] != null )
			GameObject.Destroy( AllyCharacterList[i].gameObject );
		}

		AllyCharacterList.Clear();
		AllyListMap.Clear();
	}

	public static void Add(CAlly ally, bool isNew = true)
	{
		AllyCharacterList.Add(ally);

		// A duplicate CHARID logs an error and the map keeps the newest ally, but the list ends up
		// holding both entries.
		if (AllyListMap.ContainsKey(ally.Status.CHARID))
		{
			A2X.LogError("PlayerAllyCharacterList :: An element with the same key already exists in the dictionary.");
			AllyListMap[ally.Status.CHARID] = ally;
		}
		else
		{
			AllyListMap.Add(ally.Status.CHARID, ally);
		}

		if (isNew)
		{
			if( !NewList.Contains(ally.Status.CHARID) )
				NewList.Add(ally.Status.CHARID);
		}

		ally.Status.USN = UserAccount.USN;

		// Every ally shares the singleton's transform as parent, so HideAll's toggle of that one
		// object shows or hides all of them at once.
		ally.transform.parent = instance.transform;
		ally.SetActive(false);
	}

	/// <summary>
	/// Passing true deactivates the parent and so hides every ally. Passing false (the battle's call) shows them.
	/// </summary>
	public static void HideAll(bool isShow = false, bool withDestory = false)
	{
		instance.gameObject.SetActive(!isShow);
	}

	/// <summary>
	/// An unknown id only logs an error; nothing is destroyed or removed.
	/// </summary>
	public static void Remove(string char_id)
	{
		CAlly Target = Find(char_id);

		if (Target == null)
		{
			A2X.LogError("CAlly not found!!!" + char_id);
			return;
		}

		GameObject.Destroy(Target.gameObject);
		AllyCharacterList.Remove(Target);

		if (AllyListMap.ContainsKey(Target.Status.CHARID))
		{
			AllyListMap.Remove(Target.Status.CHARID);
		}
		else
		{
			A2X.LogError("AllyListMap.ContainsKey() " + Target.Status.CHARID);
		}
	}	

	public static CAlly Find(string char_Id)
	{
		if (AllyListMap.ContainsKey(char_Id))
			return AllyListMap[char_Id];
		return null;
	}    

    public static CAlly Find(int object_id)
    {
        // Linear search that returns the first ally whose BattleObjectId matches, or null.
        return Find(ally => ally.BattleObjectId == object_id);
    }

    public static CAlly Find(System.Predicate<CAlly> match)
    {
      return AllyCharacterList.Find(match);
    }

    public static CAlly FindByID(string ID)
    {
        return Find(ally => ally.Status.ID == ID);
    }

    public static CAlly FindBestOne(System.Comparison<CAlly> comparision)
    {
        // Sorts a copy, so the stored order never changes. An empty list gives null.
        List<CAlly> tList = AllyCharacterList.ToList();
        tList.Sort(comparision);
        return tList.Count > 0 ? tList[0] : null;
    }
}
