/*
 * Root of the nickname labels: each frame it shows or hides every child by whether its actor is
 * visible in the camera.
 */
using UnityEngine;

public class Label_NicknameRoot : MonoBehaviour 
{
	private int widgetGap = -1;
	[ContextMenu("Test")]
	public virtual void Test()
	{
		ZOrderSorting();
	}

	void Update()
	{
		for(int i = 0; i < transform.childCount; ++i)
		{
			Label_Nickname control = transform.GetChild(i).GetComponent<Label_Nickname>();
			
			// A return here, not a continue, so the first child without an actor ends the pass for
			// this frame.
			if(control.TargetActor == null)
				return;
			
			if(control.TargetActor.isVisibleInCamera() == false)
			{
				control.gameObject.SetActive(false);
			}
			else
			{
				control.gameObject.SetActive(true);
			}
		}
	}

	public void ZOrderSorting()
	{
		// The first sort computes the gap, and later sorts reuse it.
		if(widgetGap < 0)
		{
			widgetGap = UI_Utill.ZOrderSorting(transform, -1);
		}
		else
		{
			UI_Utill.ZOrderSorting(transform, widgetGap);
		}
	}
}
