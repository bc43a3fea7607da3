/*
 * Announces arriving intruders with a sliding label. While one tween plays, later names wait in a
 * first-in first-out queue. EndAnimtion either restarts the tween with the next queued name or
 * hides the object and clears the busy flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntruderGreetingUI : MonoBehaviour
{
	public UILabel m_Label;
	public TweenPosition m_TweenPos;

	bool m_IsAnimation = false;
	Queue<string> m_Names = new Queue<string>();

	public void EnterIntruder( CActor actor )
	{
		string strName = actor.Status.NAME;
		// Names that arrive mid-animation are queued rather than interrupting the current one.
		if( m_IsAnimation )
		{
			m_Names.Enqueue( strName );
		}
		else
		{
			SetName( strName );
		
			m_IsAnimation = true;
			this.gameObject.SetActive(true);
			m_TweenPos.ResetToBeginning();
			Show();
		}
	}

	public void SetName( string name )
	{
		m_Label.text = LocalizeManager.Translate("KEY_Intrude", name );
	}

	public void Show()
	{
		m_TweenPos.PlayForward(false);
	}

	public void EndAnimtion()
	{
		if( m_Names.Count > 0 )
		{
			string strName = m_Names.Dequeue();
			SetName( strName );
			m_TweenPos.ResetToBeginning();
			Show();
		}
		else
		{
			this.gameObject.SetActive(false);
			m_IsAnimation = false;
		}
	}
}
