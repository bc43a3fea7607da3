// Stand-in for Unity's SceneManager (UnityEngine.SceneManagement): loads ask UnityHost.SceneLoader what a scene holds.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly string m_Name;
		internal Scene(string name) { m_Name = name; }
		public string name { get { return m_Name ?? string.Empty; } }
		/// <summary>
		/// Scenes compare by name here; Unity compares scene handles.
		/// </summary>
		public static bool operator ==(Scene a, Scene b) { return a.m_Name == b.m_Name; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Name != b.m_Name; }
		public override bool Equals(object o) { return o is Scene s && s == this; }
		public override int GetHashCode() { return name.GetHashCode(); }
	}

	public static class SceneManager
	{
		internal static string s_Active;
		internal static string s_Loading;
		internal static readonly List<string> s_Loaded = new List<string>();
		internal static string CurrentSceneName { get { return s_Loading ?? s_Active; } }

		public static Scene GetActiveScene() { return new Scene(s_Active ?? string.Empty); }

		// Unity finishes a load at the end of the frame; so does the stand-in.
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { UnityHost.QueueScene(sceneName, mode, null); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			UnityHost.QueueScene(sceneName, mode, op);
			return op;
		}
		/// <summary>
		/// Always true here, even for a scene never loaded.
		/// </summary>
		public static bool UnloadScene(string sceneName) { UnityHost.UnloadScene(sceneName); return true; }
	}
}
