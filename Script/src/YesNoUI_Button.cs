/*
 * Forwards the release of a press to the On_Click callback and records whether the button is held
 * down.
 */
using UnityEngine;
using System;

public class YesNoUI_Button : MonoBehaviour
{
	public Action	On_Click;
	bool	m_isPress = false;
	public bool IsPress { get { return m_isPress; } }

	void Awake()
	{
		
	}

	public void OnBtnClick()
	{
		if (On_Click != null) On_Click();
	}

	/// <summary>
	/// A release counts as a click, and On_Click is called.
	/// </summary>
	void OnRelease()
	{
		OnBtnClick();
	}


	void OnPress(bool isPress)
	{
		m_isPress = isPress;
	}

}
