using System;
using fastJSON;
using UnityEngine;

/// <summary>
/// Helpers on string: null-or-empty test, enum and JSON parse, warning log, prefab instance.
/// </summary>
public static class StringExtension
{
	public static bool IsNullOrEmpty(this string str)
	{
		return string.IsNullOrEmpty(str);
	}

	/// <summary>
	/// The enum member named str, or the enum's default when str names none.
	/// </summary>
	public static T ParseEnum<T>(this string str, bool ignoreCase = false) where T : struct
	{
		T value;
		if (string.IsNullOrEmpty(str) || !Enum.TryParse<T>(str, ignoreCase, out value))
			return default(T);
		return value;
	}

	public static JsonData ParseJson(this string str)
	{
		if (string.IsNullOrEmpty(str))
			return new JsonData();
		return JSON.Parse(str);
	}

	public static void LogWarning(this string str)
	{
		A2X.LogWarning(str);
	}

	/// <summary>
	/// An instance of the prefab named str, through ResourceDB.
	/// </summary>
	public static GameObject CreateInstance(this string str)
	{
		return ResourceDB.CreateInstance(str);
	}

	public static GameObject CreateInstance(this string str, Vector3 pos, Quaternion rot)
	{
		return ResourceDB.CreateInstance(str, pos, rot);
	}
}
