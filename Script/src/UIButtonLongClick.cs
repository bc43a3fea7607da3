using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Button that also tells a long press: held for LongClickDelaySec it runs onLongClick, and on
/// release after that onUnClick instead of onClick.
/// </summary>
public class UIButtonLongClick : UIButton
{
	public float LongClickDelaySec = 0.5f;
	public List<EventDelegate> onLongClick = new List<EventDelegate>();
	public List<EventDelegate> onUnClick = new List<EventDelegate>();

	private bool m_isPressed = false;
	private bool m_isLongClicked = false;
	private float m_PressTime = 0f;

	void OnPress(bool isPressed)
	{
		if (!isEnabled)
			return;

		if (isPressed)
		{
			m_isPressed = true;
			m_isLongClicked = false;
			m_PressTime = Time.realtimeSinceStartup;
		}
		else
		{
			m_isPressed = false;
			if (m_isLongClicked)
				Run(onUnClick);
		}
	}

	void Update()
	{
		if (!m_isPressed || m_isLongClicked)
			return;
		if (Time.realtimeSinceStartup - m_PressTime >= LongClickDelaySec)
		{
			m_isLongClicked = true;
			Run(onLongClick);
		}
	}

	protected override void OnClick()
	{
		// A release that ended a long press is not a click.
		if (m_isLongClicked)
		{
			m_isLongClicked = false;
			return;
		}
		base.OnClick();
	}

	private void Run(List<EventDelegate> list)
	{
		if (current != null)
			return;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = null; }
	}
}
