// Stand-in for NGUI's UIToggle (a checkbox or, with a group, a radio button), written from the scripts' calls.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	public static List<UIToggle> list = new List<UIToggle>();

	// The toggle whose onChange is running.
	public static UIToggle current;

	public int group;
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set { Set(value); }
	}

	void Awake() { if (!list.Contains(this)) list.Add(this); }
	void OnDestroy() { list.Remove(this); }

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		Set(startsActive);	// off until now: the starting state is taken as a change (group, onChange)
	}

	void OnClick()
	{
		if (enabled) value = !value || group != 0;
	}

	// Sets the state; on a change, the others of the group turn off and onChange runs.
	public void Set(bool state)
	{
		if (!mStarted)
		{
			startsActive = state;
			return;
		}
		if (!state && group != 0)
		{
			bool other = false;
			foreach (UIToggle t in list) if (t != this && t.group == group && t.mIsActive) other = true;
			if (!other && mIsActive) return;
		}
		if (mIsActive == state) return;
		mIsActive = state;
		if (state && group != 0)
		{
			foreach (UIToggle t in list.ToArray())
				if (t != this && t.group == group && t.mIsActive) t.Set(false);
		}

		UIToggle previous = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = previous; }
	}
}
