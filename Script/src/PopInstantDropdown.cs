/*
 * Dropdown popup that passes the label's text to the callback when it is destroyed, by OK or any
 * other way. Pop loads it from Resources and places it one depth step above the GUI root.
 */
using UnityEngine;
using System;

public class PopInstantDropdown : A2X_PopupBase
{
	public UILabel m_lblMsg;
	public UIPopupList m_dropDown;
	private Action<string> m_result;

	public static PopInstantDropdown Pop(Action<string> result)
	{
		PopInstantDropdown pop = A2X_UI_Base.AddUIFromResource<PopInstantDropdown> ("Prefabs/UI_Rsc/PopInstantDropdown");
		UI_Utill.SetPanelDepthUp (NGUIScene.guiRoot, pop.gameObject, 1, false);
		pop.SetData (result);
		return pop;
	}
	
	void Start ()
	{
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy ();
		
		if (m_result != null)
		{
			m_result (m_lblMsg.text);
		}
	}
	
	public void SetData(Action<string> result)
	{
		m_result = result;
	}
	
	public void OnClickOk()
	{
		Destroy (gameObject);
	}
}
