using System.Collections.Generic;
using UnityEngine;
using fastJSON;

/// <summary>
/// Text by key in the current language. The table is the "localize" text asset (Resources, or the
/// asset bundle once loaded): {"KEY_x": {"kor": "...", "jpn": "...", "twn": "...", "eng": "..."}}.
/// A key with no text in the language falls back to "eng", then to the key itself.
/// </summary>
public class LocalizeManager
{
	private const string TableName = "localize";
	private const string FallbackLanguage = "eng";

	private static string ms_CurrentLanguage = "jpn";
	private static Dictionary<string, Dictionary<string, string>> ms_Table = null;
	private static Dictionary<UILabel, string> ms_LabelKeys = new Dictionary<UILabel, string>();

	public static string CurrentLanguage
	{
		get { return ms_CurrentLanguage; }
		set { ms_CurrentLanguage = value ?? string.Empty; }
	}

	/// <summary>
	/// Loads the table, from the asset bundle with inAsset, else from Resources. A missing asset
	/// keeps the table already loaded.
	/// </summary>
	public static void LoadDictionary(bool inAsset)
	{
		string text = null;
		if (inAsset)
		{
			TextAsset asset = ResourceDB.GetTextData(TableName);
			if (asset != null)
				text = asset.text;
		}
		if (string.IsNullOrEmpty(text))
		{
			TextAsset asset = Resources.Load(TableName) as TextAsset;
			if (asset != null)
				text = asset.text;
		}
		if (string.IsNullOrEmpty(text))
		{
			if (ms_Table == null)
				ms_Table = new Dictionary<string, Dictionary<string, string>>();
			return;
		}

		Dictionary<string, Dictionary<string, string>> table = new Dictionary<string, Dictionary<string, string>>();
		JsonData json = JSON.Parse(text);
		foreach (KeyValuePair<string, object> pair in json.Data)
		{
			JsonData entry = pair.Value as JsonData;
			if (entry == null || entry.Data == null)
				continue;
			Dictionary<string, string> langs = new Dictionary<string, string>();
			foreach (KeyValuePair<string, object> lang in entry.Data)
				langs[lang.Key] = lang.Value == null ? string.Empty : lang.Value.ToString();
			table[pair.Key] = langs;
		}
		ms_Table = table;
	}

	/// <summary>
	/// The texts of key by language, or null when the table has no such key.
	/// </summary>
	public static Dictionary<string, string> GetTrInfo(string key)
	{
		if (ms_Table == null)
			LoadDictionary(false);
		if (string.IsNullOrEmpty(key))
			return null;
		Dictionary<string, string> info;
		ms_Table.TryGetValue(key, out info);
		return info;
	}

	/// <summary>
	/// The text of key, formatted with args ({0}, {1} ...) when given.
	/// </summary>
	public static string Translate(string key, params object[] args)
	{
		string text = Find(key);
		if (text == null)
			text = key ?? string.Empty;
		if (args != null && args.Length > 0)
		{
			try
			{
				text = string.Format(text, args);
			}
			catch (System.FormatException)
			{
			}
		}
		return text;
	}

	/// <summary>
	/// Message of a server result code (key "ERROR_" + code); defaultText, or the code, when the
	/// table has none.
	/// </summary>
	public static string GetErrorString(int code, string defaultText = null)
	{
		string text = Find("ERROR_" + code);
		if (text != null)
			return text;
		if (defaultText != null)
			return defaultText;
		return "Error " + code;
	}

	/// <summary>
	/// Translates every label under root whose text is a key ("KEY_..."). The key is remembered,
	/// so translating again after a language change works.
	/// </summary>
	public static void PrefabTranslate(GameObject root)
	{
		if (root == null)
			return;

		foreach (UILabel label in root.GetComponentsInChildren<UILabel>(true))
		{
			string key;
			if (!ms_LabelKeys.TryGetValue(label, out key))
			{
				if (string.IsNullOrEmpty(label.text) || !label.text.StartsWith("KEY_"))
					continue;
				key = label.text;
				ms_LabelKeys[label] = key;
			}
			label.text = Translate(key);
		}

		// Forgets labels that were destroyed.
		List<UILabel> dead = new List<UILabel>();
		foreach (UILabel label in ms_LabelKeys.Keys)
		{
			if (label == null)
				dead.Add(label);
		}
		foreach (UILabel label in dead)
			ms_LabelKeys.Remove(label);
	}

	private static string Find(string key)
	{
		Dictionary<string, string> info = GetTrInfo(key);
		if (info == null)
			return null;
		string text;
		if (info.TryGetValue(ms_CurrentLanguage, out text) && !string.IsNullOrEmpty(text))
			return text.Replace("\\n", "\n");
		if (info.TryGetValue(FallbackLanguage, out text) && !string.IsNullOrEmpty(text))
			return text.Replace("\\n", "\n");
		return null;
	}
}
