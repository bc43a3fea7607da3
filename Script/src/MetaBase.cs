/*
 * Holds a string-keyed bag of arbitrary values on a GameObject; AddOrUpdate overwrites an existing
 * key, where Dictionary.Add would throw.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class MetaBase : MonoBehaviour {

	public Dictionary<string, object> meta = new Dictionary<string, object>();

	public void AddOrUpdate (string key, object value)
	{
		if (this.meta.ContainsKey(key))
		{
			this.meta[key] = value;
		}
		else
		{
			this.meta.Add(key, value);
		}
	}
}
