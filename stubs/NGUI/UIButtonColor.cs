// Stand-in for NGUI's UIButtonColor (a button's colour states), written from the scripts' calls.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	protected Color mDefaultColor = Color.white;
	protected bool mInitDone;
	protected State mState = State.Normal;

	public State state
	{
		get { return mState; }
		set { SetState(value, true); }
	}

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

	public virtual void SetState(State state, bool instant)
	{
		mState = state;
		UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		if (w == null) return;
		switch (state)
		{
			case State.Hover: w.color = hover; break;
			case State.Pressed: w.color = pressed; break;
			case State.Disabled: w.color = disabledColor; break;
			default: w.color = defaultColor; break;
		}
	}

	public void ResetDefaultColor() { defaultColor = mDefaultColor; }
}
