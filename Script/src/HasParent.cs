using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Overlays that follow something (an actor, an id ...): one T per key, all under one shared
/// parent panel below the UI root.
/// </summary>
public class HasParent<KEY, T> : Has_Parent_Base where T : HasParent<KEY, T>
{
	public static GameObject m_Parent = null;
	protected static Dictionary<KEY, T> m_ChildList = new Dictionary<KEY, T>();

	// Every live overlay by its key.
	public static Dictionary<KEY, T> List { get { return m_ChildList; } }

	protected KEY m_Key;
	private bool m_HasKey = false;

	/// <summary>
	/// Makes the shared parent under the UI root with a panel of the given depth.
	/// </summary>
	public static GameObject CreateParent(string name, int depth)
	{
		if (m_Parent != null)
			return m_Parent;

		if (NGUIScene.guiRoot == null)
			NGUIScene.guiRoot = GameObject.Find("UI Root");

		m_Parent = new GameObject(name);
		if (NGUIScene.guiRoot != null)
		{
			m_Parent.transform.parent = NGUIScene.guiRoot.transform;
			m_Parent.layer = NGUIScene.guiRoot.layer;
		}
		m_Parent.transform.localPosition = Vector3.zero;
		m_Parent.transform.localRotation = Quaternion.identity;
		m_Parent.transform.localScale = Vector3.one;

		UIPanel panel = m_Parent.AddComponent<UIPanel>();
		panel.depth = depth;

		ms_AllParents.Add(m_Parent);
		return m_Parent;
	}

	public static T CreateChild(string prefabPath, KEY key)
	{
		return CreateChild(ResourceDB.GetResource(prefabPath), key);
	}

	/// <summary>
	/// Adds the prefab under the parent and registers it for key. Null when the prefab is missing.
	/// </summary>
	public static T CreateChild(GameObject prefab, KEY key)
	{
		if (prefab == null)
			return null;
		if (m_Parent == null)
			CreateParent(typeof(T).Name + "s", 0);

		GameObject go = NGUITools.AddChild(m_Parent, prefab);
		go.name = go.name.Replace("(Clone)", string.Empty);
		T child = go.GetComponent<T>();
		if (child == null)
			child = go.AddComponent<T>();

		child.SetKey(key);
		m_ChildList[key] = child;
		return child;
	}

	public void SetKey(KEY key)
	{
		m_Key = key;
		m_HasKey = true;
	}

	public static T Find(KEY key)
	{
		if (key == null)
			return null;
		T child;
		if (!m_ChildList.TryGetValue(key, out child))
			return null;
		if (child == null)
		{
			m_ChildList.Remove(key);
			return null;
		}
		return child;
	}

	/// <summary>
	/// Destroys the overlay of key.
	/// </summary>
	public static void Remove(KEY key)
	{
		if (key == null)
			return;
		T child;
		if (!m_ChildList.TryGetValue(key, out child))
			return;
		m_ChildList.Remove(key);
		if (child != null)
			Destroy(child.gameObject);
	}

	/// <summary>
	/// Destroys every overlay and the shared parent.
	/// </summary>
	public static void Clear()
	{
		foreach (T child in new List<T>(m_ChildList.Values))
		{
			if (child != null)
				Destroy(child.gameObject);
		}
		m_ChildList.Clear();

		if (m_Parent != null)
		{
			ms_AllParents.Remove(m_Parent);
			Destroy(m_Parent);
		}
		m_Parent = null;
	}

	public static new void Show(bool isShow)
	{
		if (m_Parent != null)
			m_Parent.SetActive(isShow);
	}

	protected virtual void OnDestroy()
	{
		if (!m_HasKey)
			return;
		T child;
		if (m_ChildList.TryGetValue(m_Key, out child) && child == this)
			m_ChildList.Remove(m_Key);
	}
}
