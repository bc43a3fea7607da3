/*
 * Polls every registered condition each frame and runs its callback once, the first time the
 * condition returns true. Subscribe creates a single host object on first use, which survives
 * scene loads, and its Update does the polling over a shared static list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Checks each condition once a frame and runs its callback (once) when the condition turns true.
/// </summary>
public class WaitCallback : MonoBehaviour
{
	private class Entry
	{
		public Func<bool> m_Condition;
		public Action m_OnComplete;
	}

	private static WaitCallback ms_Instance;
	private static List<Entry> ms_List = new List<Entry>();

	public static void Subscribe(Func<bool> condition, Action onComplete)
	{
		if (condition == null)
			return;

		if (ms_Instance == null)
		{
			GameObject go = new GameObject("WaitCallback");
			DontDestroyOnLoad(go);
			ms_Instance = go.AddComponent<WaitCallback>();
		}
		ms_List.Add(new Entry { m_Condition = condition, m_OnComplete = onComplete });
	}

	void Update()
	{
		if (ms_List.Count == 0)
			return;

		// The loop runs over a snapshot, so a callback may call Subscribe safely; an entry it adds
		// is first checked on the next frame.
		Entry[] copy = ms_List.ToArray();
		for (int i = 0; i < copy.Length; i++)
		{
			if (!copy[i].m_Condition())
				continue;
			ms_List.Remove(copy[i]);
			if (copy[i].m_OnComplete != null)
				copy[i].m_OnComplete();
		}
	}

	void OnDestroy()
	{
		if (ms_Instance == this)
			ms_Instance = null;
	}
}
