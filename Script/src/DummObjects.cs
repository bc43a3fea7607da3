/*
 * Collects every transform under a root whose name contains "_dummy" into a lookup keyed by the
 * name with "_dummy" removed, so attachment points can be fetched by short name. ToString lists
 * the key and transform pairs.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class DummObjects
{
    private readonly Dictionary<string, Transform> dummyObjects = new Dictionary<string, Transform>();

    public override string ToString()
    {
        string str = string.Empty;
        foreach (var pair in dummyObjects)
        {
            str = str + pair.Key + " - " + pair.Value + "\n";
        }


        return str;
    }

    public void FindDummysInObject(Transform transform)
    {
        // Each search replaces the earlier results.
        dummyObjects.Clear();
        FindChildByName("_dummy", transform);
    }

    private void FindChildByName(string thisName, Transform thisObj)
    {
        var bThisName = thisObj.name.Contains(thisName);
        if (bThisName)
        {
            string key = thisObj.name.Replace("_dummy", string.Empty);
            try
            {
                // A duplicate key makes Add throw. The catch logs the key and parent name and
                // keeps the first transform found.
                dummyObjects.Add(key, thisObj);
            }
            catch (Exception ex)
            {
                A2X.Log(key + " = parent(" + thisObj.parent.name + ")  : " + ex.ToString());
            }
        }

        // The walk is depth-first and checks the root itself too.
        foreach (Transform child in thisObj)
            FindChildByName(thisName, child);
    }

    public Transform GetDummy(string dummyName)
    {
        Transform dummy;
        dummyObjects.TryGetValue(dummyName, out dummy);
        // A missing name logs a message and returns null.
        if (null == dummy) A2X.Log("dummy not found!!! : " + dummyName);
        return dummy;
    }
}
