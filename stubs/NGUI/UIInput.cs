// Stand-in for NGUI's UIInput (a text field), written from the scripts' calls.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : UIWidgetContainer
{
	public enum InputType { Standard, AutoCorrect, Password }
	public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, Filename }

	// The input whose onChange / onSubmit is running.
	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public Validation validation = Validation.None;
	public int characterLimit;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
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
			UIInput previous = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = previous; }
		}
	}

	public string text { get { return value; } set { this.value = value; } }

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value) selection = this;
			else if (selection == this) selection = null;
		}
	}

	// Runs onSubmit, as the return key would.
	public void Submit()
	{
		UIInput previous = current;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = previous; }
	}

	public void RemoveFocus() { isSelected = false; }

	protected void UpdateLabel()
	{
		if (label == null) return;
		label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : (inputType == InputType.Password ? new string('*', mValue.Length) : mValue);
	}
}
