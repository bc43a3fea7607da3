/*
 * Shows a yes/no prompt that grows open with height and width tweens and shows its buttons only
 * when the open tween ends. A touch release anywhere closes the prompt with the reverse tween. The
 * buttons close it at once, after calling On_Yes for yes. OnTweenHeightEnd either shows the
 * buttons or deactivates the object, depending on m_IsOpen.
 */
using UnityEngine;
using System;


public class YesNoUI : MonoBehaviour
{
	public Action	On_Yes;

	public YesNoUI_Button m_Yes;
	public YesNoUI_Button m_No;
	/// <summary>
	/// Makes the next Update skip the background touch check once after a button press.
	/// </summary>
	bool isClicked = false;

	public TweenHeight m_twHeight;
	public TweenWidth  m_twWidth;
	bool m_IsOpen = false;

	void Awake()
	{
		m_Yes.On_Click = OnBtnYes;
		m_No.On_Click = OnBtnNo;

		m_Yes.gameObject.SetActive(false);
		m_No.gameObject.SetActive(false);
	}


	void Update()
	{
		if (isClicked)
		{
			isClicked = false;
			return;
		}

		bool isBG_Touch = false;
		// Only the first touch is checked, and only on release.
		if (Input.touchCount > 0)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				isBG_Touch = true;
			}
		}

		if (isBG_Touch)
		{
			Close();
		}
	}


	public void OnBtnYes()
	{
		// The callback runs before the prompt closes.
		if (On_Yes != null) On_Yes();

		isClicked = true;
		Close(true);
	}

	public void OnBtnNo()
	{
		Close(true);
		isClicked = true;
	}





	public void OnTweenHeightEnd()
	{
		if (m_IsOpen)
		{
			// Buttons appear only once the open tween has finished, so they can't be tapped while
			// the prompt is still growing.
			m_Yes.gameObject.SetActive(true);
			m_No.gameObject.SetActive(true);
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}

	void OpenTweenAction(bool isOpen)
	{
		m_IsOpen = isOpen;
		m_twHeight.enabled = true;
		m_twWidth.enabled = true;

		if (isOpen)
		{
			m_twHeight.PlayForward(false);
			m_twWidth.PlayForward(false);
		}
		else
		{
			m_twHeight.PlayReverse(false);
			m_twWidth.PlayReverse(false);
		}
	}

	public void Open()
	{
		// Ignored while already open, so the tweens don't restart.
		if (m_IsOpen)
		{
			return;
		}
		this.gameObject.SetActive(true);
		OpenTweenAction(true);
	}

	public void Close(bool isDirect = false)
	{
		m_Yes.gameObject.SetActive(false);
		m_No.gameObject.SetActive(false);

		// A direct close resets both tweens and deactivates at once; otherwise the reverse tween
		// plays and OnTweenHeightEnd deactivates the object.
		if (isDirect)
		{
			m_IsOpen = false;
			m_twHeight.ResetToBeginning();
			m_twWidth.ResetToBeginning();
			this.gameObject.SetActive(false);
		}
		else
		{
			OpenTweenAction(false);
		}
	}
}
