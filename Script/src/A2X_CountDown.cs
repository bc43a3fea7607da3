using System;
using UnityEngine;

/// <summary>
/// Counts whole seconds down from m_Timer to m_LastSec on its label, then runs On_EndCountDown.
/// It starts by itself unless m_AutoPlay is off; Play restarts it and Stop halts it.
/// </summary>
public class A2X_CountDown : MonoBehaviour
{
	public UILabel m_Label;
	public int m_Timer = 10;
	public int m_LastSec = 0;
	public bool m_AutoPlay = true;
	public Action On_EndCountDown;

	private bool m_isPlaying = false;
	private float m_Remain = 0f;
	private bool m_isBackKeyBlocked = false;

	void Start()
	{
		if (m_AutoPlay && !m_isPlaying)
			Play();
	}

	public void Play()
	{
		m_isPlaying = true;
		m_Remain = m_Timer - m_LastSec + 1;
		ShowSec();
	}

	public void Stop()
	{
		m_isPlaying = false;
	}

	/// <summary>
	/// Makes the back key do nothing while this countdown lives.
	/// </summary>
	public void BackKeyBlock()
	{
		if (m_isBackKeyBlocked)
			return;
		m_isBackKeyBlocked = true;
		BackKeyManager.Subscribe(BackKeyManager.BackKeyAction.ClosePopup, OnBackKey);
	}

	private void OnBackKey()
	{
	}

	private void ShowSec()
	{
		if (m_Label != null)
			m_Label.text = (m_LastSec + Mathf.CeilToInt(m_Remain) - 1).ToString();
	}

	void Update()
	{
		if (!m_isPlaying)
			return;
		m_Remain -= Time.deltaTime;
		if (m_Remain > 0f)
		{
			ShowSec();
			return;
		}
		m_isPlaying = false;
		if (On_EndCountDown != null)
			On_EndCountDown();
	}

	void OnDisable()
	{
		if (m_isBackKeyBlocked)
		{
			BackKeyManager.Unsubscribe(BackKeyManager.BackKeyAction.ClosePopup, OnBackKey);
			m_isBackKeyBlocked = false;
		}
	}
}
