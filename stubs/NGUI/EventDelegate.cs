// Stand-in for NGUI's EventDelegate, written from the scripts' calls.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback m_callback;
	public bool oneShot;

	public EventDelegate() { }
	public EventDelegate(Callback call) { m_callback = call; }

	public bool isValid { get { return m_callback != null; } }

	public void Set(Callback call) { m_callback = call; }

	public bool Execute()
	{
		if (m_callback == null) return false;
		m_callback();
		return true;
	}

	// Runs every delegate of the list once; one-shot ones are then removed.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null) continue;
			del.Execute();
			if (del.oneShot) list.Remove(del);
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate del, bool oneShot = false)
	{
		if (list == null || del == null) return;
		del.oneShot = oneShot;
		list.Add(del);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		return list.RemoveAll(d => d != null && d.m_callback == callback) > 0;
	}
}
