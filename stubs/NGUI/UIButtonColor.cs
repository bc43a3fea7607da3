// Stand-in for NGUI's UIButtonColor (a button's colour states), written from the scripts' calls.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	public GameObject tweenTarget;

	protected Color mDefaultColor = Color.white;
	protected bool mInitDone;

	public Color defaultColor
	{
		get
		{
			if (!mInitDone) CacheDefaultColor();
			return mDefaultColor;
		}
		set
		{
			mInitDone = true;
			mDefaultColor = value;
		}
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	protected virtual void Awake()
	{
		if (tweenTarget == null) tweenTarget = gameObject;
	}

	// Keeps the target widget's present colour as the normal one.
	public void CacheDefaultColor()
	{
		mInitDone = true;
		UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : GetComponent<UIWidget>();
		if (w != null) mDefaultColor = w.color;
	}
}
