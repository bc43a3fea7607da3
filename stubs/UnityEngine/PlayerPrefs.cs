// Stand-in for Unity's PlayerPrefs (UnityEngine): kept in a JSON file (UnityHost.PlayerPrefsPath).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;
		static string s_LoadedPath;

		static string FilePath { get { return UnityHost.PlayerPrefsPath ?? Path.Combine(UnityHost.DataFolder, "PlayerPrefs.json"); } }
		// Values carry their kind as a prefix: s: i: f:
		static Dictionary<string, string> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values == null || s_LoadedPath != path)
				{
					s_LoadedPath = path;
					s_Values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return s_Values;
			}
		}

		static string Get(string key, string kind) { return Values.TryGetValue(key, out string v) && v.StartsWith(kind) ? v.Substring(2) : null; }
		/// <summary>
		/// Every set rewrites the whole file at once, while Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		static void Set(string key, string kind, string value) { Values[key] = kind + value; Save(); }

		public static string GetString(string key, string defaultValue) { return Get(key, "s:") ?? defaultValue; }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, "i:"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue) { string v = Get(key, "f:"); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Set(key, "s:", value ?? string.Empty); }
		public static void SetInt(string key, int value) { Set(key, "i:", value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "f:", value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void Save()
		{
			string path = FilePath;
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(dir);
			File.WriteAllText(path, JsonSerializer.Serialize(Values));
		}
	}
}
