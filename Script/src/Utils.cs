using System;
using System.Globalization;
using UnityEngine;
using fastJSON;

/// <summary>
/// Small shared helpers: colours from 0-255 values, random picks, child search, JSON positions.
/// </summary>
public class Utils
{
	public static Color ColorInt(float r, float g, float b, float a = 255f)
	{
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}

	/// <summary>
	/// Random integer from min to max, both included.
	/// </summary>
	public static int RandomRange(int min, int max)
	{
		return UnityEngine.Random.Range(min, max + 1);
	}

	/// <summary>
	/// Random index below count.
	/// </summary>
	public static int RandomCount(int count)
	{
		return UnityEngine.Random.Range(0, count);
	}

	/// <summary>
	/// Depth-first search of the descendants (and root itself) for the given name.
	/// </summary>
	public static Transform FindChildByName(string name, Transform root)
	{
		if (root == null)
			return null;
		if (root.name == name)
			return root;
		for (int i = 0; i < root.childCount; i++)
		{
			Transform found = FindChildByName(name, root.GetChild(i));
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// A position sent as [x, y, z] (or as {"x","y","z"}).
	/// </summary>
	public static Vector3 JsonToVector3(JsonData json)
	{
		if (json == null)
			return Vector3.zero;
		if (json.ListData != null)
		{
			if (json.Count < 3)
				return Vector3.zero;
			return new Vector3(ToFloat(json[0]), ToFloat(json[1]), ToFloat(json[2]));
		}
		return new Vector3(ToFloat(json["x"]), ToFloat(json["y"]), ToFloat(json["z"]));
	}

	private static float ToFloat(object v)
	{
		if (v == null)
			return 0f;
		return Convert.ToSingle(v, CultureInfo.InvariantCulture);
	}
}
