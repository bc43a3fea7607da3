/*
 * Text input popup that passes the label's text to the callback on OK and passes null when it is
 * closed any other way; in both cases it destroys itself.
 */
using UnityEngine;
using System;

public class PopInstantInput : A2X_PopupBase
{
	public UILabel m_lblMsg;
	private Action<string> m_result;

	public static PopInstantInput Pop(Action<string> result, MonoBehaviour under = null, string defaultStr = "")
	{
		PopInstantInput pop = A2X_UI_Base.AddUI<PopInstantInput> ("Prefabs/In_Asset/NGUI/_BaseObj/PopInstantInput");
		pop.SetData (result, defaultStr);
		return pop;
	}
	
	void Start ()
	{
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy ();
	}

	public override void OnClickDimmed(GameObject kBtn)
	{
		// Clicking the dimmed backdrop cancels only when m_goDimmed is set.
		if( m_goDimmed )
		{
			OnClosePopup();
		}
	}
	
	public void SetData(Action<string> result, string defaultStr)
	{
		m_lblMsg.text = defaultStr;
		m_result = result;
	}
	
	public void OnClickOk()
	{
		if (m_result != null)
		{
			m_result (m_lblMsg.text);
		}
		Destroy (gameObject);
	}

    public override void OnClosePopup()
    {
        Destroy(gameObject);

		// Destroy takes effect at the end of the frame, so the callback still runs while this
		// object exists.
		if (m_result != null)
		{
			m_result (null);
		}
    }
}
