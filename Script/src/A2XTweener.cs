using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the A2X tweens: runs a factor from 0 to 1 over duration (real time), shaped by method,
/// and calls onFinished at the end.
/// </summary>
public abstract class A2XTweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

	public Method method = Method.Linear;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float m_Elapsed = 0f;

	/// <summary>
	/// Applies the shaped factor; isFinished on the last call.
	/// </summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	public void SetOnFinished(EventDelegate.Callback callback)
	{
		onFinished.Clear();
		onFinished.Add(new EventDelegate(callback));
	}

	public void ResetToBeginning()
	{
		m_Elapsed = 0f;
		enabled = true;
	}

	void Update()
	{
		m_Elapsed += Time.unscaledDeltaTime;
		float t = duration > 0f ? Mathf.Clamp01(m_Elapsed / duration) : 1f;
		bool finished = t >= 1f;
		OnUpdate(Shape(t), finished);
		if (finished)
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	private float Shape(float t)
	{
		switch (method)
		{
			case Method.EaseIn: return 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - t));
			case Method.EaseOut: return Mathf.Sin(0.5f * Mathf.PI * t);
			case Method.EaseInOut: return t - Mathf.Sin(t * 2f * Mathf.PI) / (2f * Mathf.PI);
		}
		return t;
	}
}
