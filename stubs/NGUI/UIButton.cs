// Stand-in for NGUI's UIButton (runs its onClick delegates when clicked), written from the scripts' calls.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	// The button whose onClick is running.
	public static UIButton current;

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
			if (mSprite != null) mSprite.spriteName = value;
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
