// Stand-in for NGUI's UIProgressBar (a 0..1 value with change callbacks), written from the scripts' calls.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public int numberOfSteps;

	[SerializeField] protected float mValue = 1f;
	[SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;

	public FillDirection fillDirection
	{
		get { return mFill; }
		set { mFill = value; }
	}

	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			if (foregroundWidget is UIBasicSprite) ((UIBasicSprite)foregroundWidget).fillAmount = v;
			if (current == null)
			{
				current = this;
				EventDelegate.Execute(onChange);
				current = null;
			}
		}
	}

	public float alpha
	{
		get { return foregroundWidget != null ? foregroundWidget.alpha : 1f; }
		set
		{
			if (foregroundWidget != null) foregroundWidget.alpha = value;
			if (backgroundWidget != null) backgroundWidget.alpha = value;
		}
	}
}
