// Stand-in for Unity's GameObject (UnityEngine): components, children through Transform, tag, layer, active state.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_Kept;
		internal bool m_Registered;
		internal bool m_Blank;	// part of an asset the project does not ship: lookups answer as it would hold them
		internal bool m_Wired;	// a blank child a script's field refers to
		internal Type m_Script;	// the script the placeholder data says it holds
		internal string m_Scene;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool register)
		{
			this.name = name;
			m_Scene = SceneManager.CurrentSceneName;
			m_Transform = (Transform)AttachComponent(typeof(Transform));
			m_Registered = register;
			if (register) UnityHost.Register(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				for (Transform t = m_Transform; t != null; t = t.parent)
					if (!t.gameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before != after) UnityHost.ActiveChanged(this, after);
		}

		/// <summary>
		/// Compares plain strings, so a tag that is not defined just gives false here, where Unity
		/// reports an error.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		// ---- components ----
		internal Component AttachComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is MonoBehaviour mb) UnityHost.RegisterBehaviour(mb);
			return c;
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return m_Transform;
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (r != null && FindComponent(r) == null) AddComponent(r);
			Component c = AttachComponent(componentType);
			if (activeInHierarchy) UnityHost.AwakeComponent(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component FindComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		// A blank object holds the concrete component asked of it (a script's own wired part not one of its kind).
		public Component GetComponent(Type type)
		{
			Component found = FindComponent(type);
			// Unity never adds a component on lookup and returns null when none is found; for a
			// blank object this stub creates one. A script comes from UnityHost.AddBlank, and an
			// engine part goes through AddComponent (with Awake) only when the object is
			// registered and active in the hierarchy, else it is attached without Awake.
			if (found != null || !m_Blank || m_Destroyed || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform)) return found;
			if (m_Script != null && m_Script.Assembly == type.Assembly) return null;	// another script of the project than the one it holds
			for (Transform t = m_Transform.parent; t != null && m_Wired && typeof(MonoBehaviour).IsAssignableFrom(type); t = t.parent)	// an engine part (collider, renderer) is each object's own
				if (t.gameObject.FindComponent(type) != null) return null;
			bool awake = m_Registered && activeInHierarchy;
			if (typeof(MonoBehaviour).IsAssignableFrom(type)) return UnityHost.AddBlank(this, type, awake);
			Component c = awake ? AddComponent(type) : AttachComponent(type);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))	// an animation or a sound holds its clip
				if ((f.FieldType == typeof(AnimationClip) || f.FieldType == typeof(AudioClip)) && f.GetValue(c) == null) f.SetValue(c, Resources.BlankAsset(f.Name, f.FieldType));
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}
		public T[] GetComponents<T>() { return ToArray<T>(GetComponents(typeof(T))); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			// When no match is found, a blank object falls back to GetComponent on itself and so
			// may create the component, where Unity would return null.
			return FindInChildren(type, includeInactive) ?? (m_Blank && (includeInactive || activeInHierarchy) ? GetComponent(type) : null);
		}
		Component FindInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = FindComponent(type);
			if (c != null) return c;
			for (int i = 0; i < m_Transform.childCount; i++)
			{
				c = m_Transform.GetChild(i).gameObject.FindInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents(type));
			for (int i = 0; i < m_Transform.childCount; i++)
				m_Transform.GetChild(i).gameObject.CollectInChildren(type, includeInactive, list);
		}
		public T[] GetComponentsInChildren<T>() { return ToArray<T>(GetComponentsInChildren(typeof(T), false)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return ToArray<T>(GetComponentsInChildren(typeof(T), includeInactive)); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.FindComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		static T[] ToArray<T>(Component[] comps)
		{
			var r = new T[comps.Length];
			for (int i = 0; i < comps.Length; i++) r[i] = (T)(object)comps[i];
			return r;
		}

		// ---- find ----
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in UnityHost.Objects())
			{
				if (!go.activeInHierarchy) continue;
				if (name.StartsWith("/") && go.transform.parent != null) continue;
				if (slash < 0) { if (go.name == first) return go; continue; }
				if (go.name != first) continue;
				Transform t = go.transform.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			// Cylinder, Plane and Quad get a BoxCollider here, where Unity gives the cylinder a
			// CapsuleCollider and the plane and quad a MeshCollider.
			if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
			else if (type == PrimitiveType.Capsule) go.AddComponent<CapsuleCollider>();
			else go.AddComponent<BoxCollider>();
			return go;
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed) received |= UnityHost.SendTo(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
}
