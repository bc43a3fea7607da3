/*
 * Tweens a float and passes each value to callbacks. Begin reuses or adds the component, resets it
 * to a linear run from the start and clears old callbacks and onFinished, so AddCallback must
 * follow Begin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tweens a number from one value to another and hands each value to its callbacks.
/// </summary>
public class A2XTweenNum : A2XTweener
{
	public float from = 0f;
	public float to = 1f;
	public float value = 0f;

	private List<Action<float>> m_Callbacks = new List<Action<float>>();

	public static A2XTweenNum Begin(GameObject go, float duration, float from, float to)
	{
		A2XTweenNum tween = go.GetComponent<A2XTweenNum>();
		if (tween == null)
			tween = go.AddComponent<A2XTweenNum>();
		tween.duration = duration;
		tween.from = from;
		tween.to = to;
		tween.value = from;
		tween.method = Method.Linear;
		tween.m_Callbacks.Clear();
		tween.onFinished.Clear();
		tween.ResetToBeginning();
		return tween;
	}

	public void AddCallback(Action<float> callback)
	{
		if (callback != null)
			m_Callbacks.Add(callback);
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		// On the last frame the value is set to exactly `to`, because eased factors can end
		// slightly short of 1.
		value = isFinished ? to : Mathf.Lerp(from, to, factor);
		// The callbacks are iterated over a copy, so a callback may add callbacks during the loop.
		foreach (Action<float> cb in m_Callbacks.ToArray())
			cb(value);
	}
}
