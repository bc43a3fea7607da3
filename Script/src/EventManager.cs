/*
 * Keeps a static map from event name to its listeners. dispatchEvent walks a snapshot of the
 * name's list. Every removal goes through Remove, which flags the listener and takes it out of its
 * list, so a handler may remove listeners, itself included, while a dispatch is running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named events. Listeners may carry a tag (an object or a string) so a group can be removed at once.
/// </summary>
public class EventManager
{
	internal class Listener
	{
		public string m_Name;
		public Action<ZEvent> m_Handler;
		public object m_Tag;
		public bool m_Removed;
	}

	private static Dictionary<string, List<Listener>> ms_Listeners = new Dictionary<string, List<Listener>>();

	public static void addEventListener(string name, Action<ZEvent> handler, object tag = null)
	{
		if (handler == null)
			return;

		List<Listener> list;
		if (!ms_Listeners.TryGetValue(name, out list))
		{
			list = new List<Listener>();
			ms_Listeners.Add(name, list);
		}
		// Duplicates are not checked, so adding the same handler twice makes it run twice on each
		// dispatch.
		list.Add(new Listener { m_Name = name, m_Handler = handler, m_Tag = tag });
	}

	/// <summary>
	/// Calls every listener of the name. Listeners added while dispatching wait for the next dispatch.
	/// </summary>
	public static void dispatchEvent(string name, ZEvent e = null)
	{
		List<Listener> list;
		if (!ms_Listeners.TryGetValue(name, out list) || list.Count == 0)
			return;

		if (e == null)
			e = new ZEvent();

		Listener[] copy = list.ToArray();
		for (int i = 0; i < copy.Length; i++)
		{
			// An earlier handler in this same pass may have removed this listener; the flag set by
			// Remove keeps it from running.
			if (copy[i].m_Removed)
				continue;
			// Lets removeEventListener(ZEvent) find the running listener. It is cleared after the
			// loop, so a later call with the same event object removes nothing.
			e.m_Listener = copy[i];
			copy[i].m_Handler(e);
		}
		e.m_Listener = null;
	}

	/// <summary>
	/// Removes the listener that is handling e right now.
	/// </summary>
	public static void removeEventListener(ZEvent e)
	{
		if (e == null || e.m_Listener == null)
			return;
		Remove(e.m_Listener);
	}

	public static void removeEventListener(string name, Action<ZEvent> handler)
	{
		List<Listener> list;
		if (!ms_Listeners.TryGetValue(name, out list))
			return;
		foreach (Listener l in list.ToArray())
		{
			// Handlers are compared by delegate equality, so every listener of the name with an
			// equal handler is removed, whatever its tag.
			if (l.m_Handler == handler)
				Remove(l);
		}
	}

	public static void removeEventListenerByTag(object tag)
	{
		foreach (List<Listener> list in new List<List<Listener>>(ms_Listeners.Values))
		{
			foreach (Listener l in list.ToArray())
			{
				if (IsTag(l, tag))
					Remove(l);
			}
		}
	}

	public static void removeEventListenerByTag(string name, object tag)
	{
		List<Listener> list;
		if (!ms_Listeners.TryGetValue(name, out list))
			return;
		foreach (Listener l in list.ToArray())
		{
			if (IsTag(l, tag))
				Remove(l);
		}
	}

	public static bool isHaveEventListener(string name, object tag)
	{
		List<Listener> list;
		if (!ms_Listeners.TryGetValue(name, out list))
			return false;
		foreach (Listener l in list)
		{
			if (IsTag(l, tag))
				return true;
		}
		return false;
	}

	public static void Log()
	{
		foreach (KeyValuePair<string, List<Listener>> pair in ms_Listeners)
		{
			foreach (Listener l in pair.Value)
				Debug.Log("[EventManager] " + pair.Key + " tag=" + (l.m_Tag == null ? "null" : l.m_Tag.ToString()));
		}
	}

	private static bool IsTag(Listener l, object tag)
	{
		// A null tag matches only listeners added without a tag, so removeEventListenerByTag(null)
		// drops every untagged listener.
		if (tag == null)
			return l.m_Tag == null;
		return tag.Equals(l.m_Tag);
	}

	private static void Remove(Listener l)
	{
		// Emptied lists stay in the dictionary; dispatchEvent returns early when the name's list
		// is empty.
		l.m_Removed = true;
		List<Listener> list;
		if (ms_Listeners.TryGetValue(l.m_Name, out list))
			list.Remove(l);
	}
}
