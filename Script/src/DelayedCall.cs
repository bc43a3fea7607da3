using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs callbacks later: after some seconds, after some frames, or on the next step. A call tagged
/// with a Unity object is dropped once that object is destroyed.
/// </summary>
public class DelayedCall : MonoBehaviour
{
	private class Entry
	{
		public Action m_Action;
		public object m_Tag;
		public float m_Time;
		public int m_Frame;
		public bool m_ByFrame;
	}

	private static DelayedCall ms_Instance;
	private static List<Entry> ms_List = new List<Entry>();

	private static DelayedCall Instance
	{
		get
		{
			if (ms_Instance == null)
			{
				GameObject go = new GameObject("DelayedCall");
				DontDestroyOnLoad(go);
				ms_Instance = go.AddComponent<DelayedCall>();
			}
			return ms_Instance;
		}
	}

	public static void delayCall(float delaySec, Action action, object tag = null)
	{
		Add(new Entry { m_Action = action, m_Tag = tag, m_Time = Time.time + delaySec });
	}

	public static void onFrameCountCall(int frameCount, Action action, object tag = null)
	{
		Add(new Entry { m_Action = action, m_Tag = tag, m_Frame = Time.frameCount + frameCount, m_ByFrame = true });
	}

	/// <summary>
	/// Runs on the next step of the loop.
	/// </summary>
	public static void onFixedUpdateCall(Action action, object tag = null)
	{
		onFrameCountCall(1, action, tag);
	}

	/// <summary>
	/// Drops every pending call with the tag; true when one was found.
	/// </summary>
	public static bool removeDelayCallByTag(object tag)
	{
		return ms_List.RemoveAll(e => e.m_Tag != null && e.m_Tag.Equals(tag)) > 0;
	}

	private static void Add(Entry e)
	{
		if (e.m_Action == null)
			return;
		DelayedCall inst = Instance;
		ms_List.Add(e);
	}

	void Update()
	{
		if (ms_List.Count == 0)
			return;

		float now = Time.time;
		int frame = Time.frameCount;
		Entry[] copy = ms_List.ToArray();
		for (int i = 0; i < copy.Length; i++)
		{
			Entry e = copy[i];
			bool due = e.m_ByFrame ? frame >= e.m_Frame : now >= e.m_Time;
			if (!due || !ms_List.Contains(e))
				continue;

			ms_List.Remove(e);
			UnityEngine.Object owner = e.m_Tag as UnityEngine.Object;
			if (e.m_Tag is UnityEngine.Object && owner == null)
				continue;
			e.m_Action();
		}
	}

	void OnDestroy()
	{
		if (ms_Instance == this)
			ms_Instance = null;
	}
}
