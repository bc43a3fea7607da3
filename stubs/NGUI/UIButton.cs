// Stand-in for NGUI's UIButton (runs its onClick delegates when clicked), written from the scripts' calls.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	// The button whose onClick is running.
	public static UIButton current;

	public bool dragHighlight;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] string mNormalSprite;
	[SerializeField] UISprite mSprite;

	// The sprite shown normally; setting it changes the target sprite.
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			if (mSprite == null && tweenTarget != null) mSprite = tweenTarget.GetComponent<UISprite>();
			if (mSprite == null) mSprite = GetComponent<UISprite>();
			if (mSprite != null && mState == State.Normal) mSprite.spriteName = value;
		}
	}

	public override bool isEnabled
	{
		get { return enabled; }
		set
		{
			enabled = value;
			SetState(value ? State.Normal : State.Disabled, true);
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}
