// Stand-in for NGUI's UIProgressBar (a 0..1 value with change callbacks), written from the scripts' calls.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public UIWidget foregroundWidget;

	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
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
}
