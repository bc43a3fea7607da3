// Stand-in for NGUI's EventDelegate, written from the scripts' calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A call to a component's method is kept as its target and method name, so a copy of the object
// (Instantiate) calls the copy's component; other calls (lambdas) are kept as they are and not copied.
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[NonSerialized] Callback mCallback;
	public bool oneShot;

	public EventDelegate(Callback call) { Set(call); }


	public void Set(Callback call)
	{
		mCallback = call;
		MonoBehaviour target = call != null ? call.Target as MonoBehaviour : null;
		mTarget = target;
		mMethodName = target != null ? call.Method.Name : null;
	}

	public bool Execute()
	{
		if (mCallback == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
		{
			for (Type t = mTarget.GetType(); t != null && mCallback == null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
					null, Type.EmptyTypes, null);
				if (m != null && m.ReturnType == typeof(void)) mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, m);
			}
		}
		if (mCallback == null) return false;
		mCallback();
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

}
