using UnityEngine;

/// <summary>
/// Once started, dispatches "SecTimer" (game time) and "SecTimerUnScaled" (real time) each time whole
/// seconds have passed; the event data is the number of whole seconds elapsed since the last one.
/// </summary>
public class GameSecTimer : MonoSingleton<GameSecTimer>
{
	private bool m_isRun = false;
	private float m_ScaledAcc = 0f;
	private float m_UnscaledAcc = 0f;

	public void startSecTimer()
	{
		m_isRun = true;
		m_ScaledAcc = 0f;
		m_UnscaledAcc = 0f;
	}

	void Update()
	{
		if (!m_isRun)
			return;

		m_ScaledAcc += Time.deltaTime;
		m_UnscaledAcc += Time.unscaledDeltaTime;

		if (m_ScaledAcc >= 1f)
		{
			int sec = (int)m_ScaledAcc;
			m_ScaledAcc -= sec;
			EventManager.dispatchEvent("SecTimer", new ZEvent(sec));
		}
		if (m_UnscaledAcc >= 1f)
		{
			int sec = (int)m_UnscaledAcc;
			m_UnscaledAcc -= sec;
			EventManager.dispatchEvent("SecTimerUnScaled", new ZEvent(sec));
		}
	}
}
