// Stand-in for NGUI's UIInput (a text field), written from the scripts' calls.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : UIWidgetContainer
{
	// The input whose onChange is running.
	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public int characterLimit;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue = "";
	protected string mDefaultText = "";

	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (mValue == v) return;
			mValue = v;
			UpdateLabel();
			// Nested changes run their onChange here and then restore the outer current, while
			// NGUI skips onChange while another input's is running.
			UIInput previous = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = previous; }
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value) selection = this;
			else if (selection == this) selection = null;
		}
	}

	protected void UpdateLabel()
	{
		if (label == null) return;
		label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
	}
}
