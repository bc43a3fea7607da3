// Stand-in for NGUI's UITweener (the base of the tweens), written from the scripts' calls.
using System.Collections.Generic;
using UnityEngine;

// A tween here does not animate over time: playing it sets its end value at once, and on the
// next frame (the tween being enabled) a Once tween sets it again, turns off and runs onFinished.
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	// The tween whose onFinished is running.
	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mForward = true;
	float mFactor;

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	void Update()
	{
		Sample(mForward ? 1f : 0f, true);
		if (style != Style.Once) return;
		enabled = false;
		UITweener previous = current;
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = previous; }
	}

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }
	public void SetOnFinished(EventDelegate del) { EventDelegate.Set(onFinished, del); }
	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }

	public void PlayForward() { Play(true, false); }
	public void PlayReverse() { Play(false, false); }
	public void PlayForward(bool reset) { Play(true, reset); }
	public void PlayReverse(bool reset) { Play(false, reset); }
	public void Play(bool forward) { Play(forward, false); }

	// With reset, the tween first goes back to where the direction starts.
	public void Play(bool forward, bool reset)
	{
		mForward = forward;
		if (reset) ResetToBeginning();
		Sample(forward ? 1f : 0f, false);
		enabled = true;
	}

	// Back to the value the play direction starts from.
	public void ResetToBeginning()
	{
		Sample(mForward ? 0f : 1f, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		mFactor = Mathf.Clamp01(factor);
		OnUpdate(Ease(mFactor), isFinished);
	}

	float Ease(float f)
	{
		switch (method)
		{
			case Method.EaseIn: return 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f));
			case Method.EaseOut: return Mathf.Sin(0.5f * Mathf.PI * f);
			case Method.EaseInOut: return f - Mathf.Sin(2f * Mathf.PI * f) / (2f * Mathf.PI);
			case Method.BounceIn: return 1f - Bounce(1f - f);
			case Method.BounceOut: return Bounce(f);
			default: return f;
		}
	}

	static float Bounce(float f)
	{
		if (f < 1f / 2.75f) return 7.5625f * f * f;
		if (f < 2f / 2.75f) { f -= 1.5f / 2.75f; return 7.5625f * f * f + 0.75f; }
		if (f < 2.5f / 2.75f) { f -= 2.25f / 2.75f; return 7.5625f * f * f + 0.9375f; }
		f -= 2.625f / 2.75f;
		return 7.5625f * f * f + 0.984375f;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	// Puts a tween of the type on the object (or takes the one there) and plays it forward.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.style = Style.Once;
		comp.duration = duration;
		comp.mForward = true;
		comp.mFactor = 0f;
		comp.enabled = true;
		return comp;
	}
}
