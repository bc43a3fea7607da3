// Stand-in for NGUI's TweenAlpha (fades the widget or panel on its object), written from the scripts' calls.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get
		{
			UIRect rect = GetComponent<UIRect>();
			return rect != null ? rect.alpha : 1f;
		}
		set
		{
			UIRect rect = GetComponent<UIRect>();
			if (rect != null) rect.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

}
