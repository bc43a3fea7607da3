/*
 * Animates a gain counter: the first AddValue starts a coroutine that loops the icon tweens while
 * the base value animation runs, then lets them finish once. Disabling the object snaps the tweens
 * to their end and clears the coroutine handle.
 */
using UnityEngine;
using System.Collections;

public class GainItemUnit : BattleGainItemUnit
{
	private Coroutine m_IncCoruoutine;

    public bool useIconTweenPos = true;
    public bool useIconTweenRot = true;

    private void Awake()
    {

    }
	/// <summary>
	/// The first add seeds m_IncMaxCount when it is 0. Later adds during a running animation only
	/// update the base count, because a new coroutine starts only when none is running.
	/// </summary>
	public override void AddValue(int value)
	{
		if(m_IncMaxCount == 0)
		{
			m_IncMaxCount = value;
		}

		base.AddValue(value);
		if(m_IncCoruoutine == null)
		{
			m_IncCoruoutine = StartCoroutine(IncAnimation(m_Count));
		}
		
    }

    protected override void OnDisable()
	{
		base.OnDisable();
		UITweener[] arr = m_Icon.gameObject.GetComponents<UITweener>();
		foreach(UITweener ui in arr)
		{
			ui.tweenFactor = 1;
			ui.style = UITweener.Style.Once;
			ui.PlayForward(false);
		}
		// Unity stops coroutines when the object is disabled, so the handle is cleared here to let
		// the next AddValue start a new animation.
		m_IncCoruoutine = null;
    }

    IEnumerator IncAnimation(int value)
	{
		// Position and rotation tweens can be skipped with the two flags; the others loop until
		// ValueIncAnimation finishes.
		UITweener[] tweeners = m_Icon.gameObject.GetComponents<UITweener>();
		foreach(UITweener tween in tweeners)
		{
            if (useIconTweenPos == false && tween is TweenPosition)
                continue;

            if (useIconTweenRot == false && tween is TweenRotation)
                continue;

			tween.enabled = true;
			tween.style = UITweener.Style.Loop;
			tween.PlayForward(true);
		}

		yield return StartCoroutine(ValueIncAnimation(value));

		foreach(UITweener tween in tweeners)
		{
			// Switching to Once lets each tween end after its current cycle instead of stopping at
			// once.
			tween.style = UITweener.Style.Once;
		}

		m_IncCoruoutine = null;
    }
}
