// Stand-in for Unity's Resources and loaded assets (UnityEngine): files under UnityHost.ResourcesFolder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; this.name = name; }
		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}


	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly string[] s_TextExt = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
		static readonly string[] s_ImageExt = { ".png", ".jpg", ".jpeg", ".tga", ".psd" };
		static readonly string[] s_AudioExt = { ".wav", ".mp3", ".ogg" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = FindFile(path);
			if (file == null) return UnityHost.BlankPrefabs ? BlankAsset(path, systemTypeInstance) : null;
			if (!s_Cache.TryGetValue(file, out Object asset))
			{
				asset = LoadFile(file);
				if (asset == null) return null;
				s_Cache[file] = asset;
			}
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}
		public static Object[] FindObjectsOfTypeAll(Type type) { return new List<Object>(UnityHost.AllOfType(type, true)).ToArray(); }
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var p in new List<KeyValuePair<string, Object>>(s_Cache))
				if (p.Value == (object)assetToUnload) s_Cache.Remove(p.Key);
		}
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }

		static string FindFile(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			string full = Path.Combine(UnityHost.ResourcesFolder, path);
			string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, stem + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")) return f;
			return null;
		}
		// The text resource of that file name in any folder but the placeholder layouts (a bundle's data the client ships too).
		internal static TextAsset ShippedText(string name)
		{
			if (!Directory.Exists(UnityHost.ResourcesFolder)) return null;
			foreach (string f in Directory.GetFiles(UnityHost.ResourcesFolder, name + ".*", SearchOption.AllDirectories))
				if (Path.GetFileNameWithoutExtension(f) == name && Array.IndexOf(s_TextExt, Path.GetExtension(f).ToLowerInvariant()) >= 0 && Path.GetFileName(Path.GetDirectoryName(f)) != "Placeholders")
					return Load(Path.ChangeExtension(Path.GetRelativePath(UnityHost.ResourcesFolder, f), null).Replace('\\', '/'), typeof(TextAsset)) as TextAsset;
			return null;
		}
		// An engine asset the project does not ship: a prefab (or its component), or a blank texture,
		// sound, clip ... (not a text: that is the project's data).
		internal static Object BlankAsset(string path, Type type)
		{
			if (typeof(Component).IsAssignableFrom(type)) return BlankPrefab(path).GetComponent(type);
			if (type.IsAssignableFrom(typeof(GameObject))) return BlankPrefab(path);
			if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2) { name = Path.GetFileName(path) };
			if (type == typeof(TextAsset) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
			Object asset = (Object)Activator.CreateInstance(type);
			asset.name = Path.GetFileName(path);
			return asset;
		}
		// A prefab the project does not ship: a blank placeholder named after the path, carrying the
		// script of that name (or the one its layout names), whose object fields hold blank children.
		static GameObject BlankPrefab(string path)
		{
			if (s_Cache.TryGetValue("blank:" + path, out Object cached)) return (GameObject)cached;
			string leaf = Path.GetFileName(path);
			var go = new GameObject(leaf, false) { m_Blank = true };
			string named = UnityHost.LayoutScript(leaf);
			Type script = named != null ? UnityHost.FindType(named) : UnityHost.FindType(leaf, true) ?? (leaf.Contains('_') ? UnityHost.FindType(leaf.Substring(0, leaf.LastIndexOf('_')), true) : null);	// a variant (Name_Mon) carries its base's script
			Component owner = script != null && !script.IsAbstract ? UnityHost.AddBlank(go, script, false) : null;
			UnityHost.LayoutChildren(go, UnityHost.Layout(leaf), owner);
			s_Cache["blank:" + path] = go;
			return go;
		}
		static Object LoadFile(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
			if (Array.IndexOf(s_TextExt, ext) >= 0) return new TextAsset(File.ReadAllBytes(file), name);
			if (Array.IndexOf(s_ImageExt, ext) >= 0) return new Texture2D(2, 2) { name = name };
			if (Array.IndexOf(s_AudioExt, ext) >= 0) return new AudioClip { name = name };
			return null;
		}
	}
}
