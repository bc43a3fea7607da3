/*
 * Most methods pass straight through to PlayerPrefs under the same key. Only the bool and UTF-8
 * pairs change how a value is stored, so a value must be read back with the partner of the method
 * that wrote it.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs with bools (kept as 0/1) and UTF-8 strings (kept as Base64 so any text survives).
/// </summary>
public class ExtendPlayerPrefs
{
	public static bool GetBool(string key, bool @default = false)
	{
		// Any stored nonzero int reads as true; the default is passed in as 1 or 0.
		return PlayerPrefs.GetInt(key, @default ? 1 : 0) != 0;
	}

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static int GetInt(string key, int @default = 0)
	{
		return PlayerPrefs.GetInt(key, @default);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static float GetFloat(string key, float @default = 0f)
	{
		return PlayerPrefs.GetFloat(key, @default);
	}

	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	public static string GetString(string key, string @default = "")
	{
		return PlayerPrefs.GetString(key, @default);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static string GetStringUTF8(string key, string @default = "")
	{
		string stored = PlayerPrefs.GetString(key, string.Empty);
		// A missing key and a stored empty string both give the default. SetStringUTF8 with "" or
		// null stores an empty Base64 string, so it reads back as the default.
		if (string.IsNullOrEmpty(stored))
			return @default;
		try
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(stored));
		}
		catch (FormatException)
		{
			return @default;
		}
	}

	public static void SetStringUTF8(string key, string value)
	{
		PlayerPrefs.SetString(key, Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? string.Empty)));
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}
}
