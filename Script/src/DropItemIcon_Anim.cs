/*
 * Forwards animation-event calls to optional callbacks and does nothing when a callback is unset.
 */
using UnityEngine;

public class DropItemIcon_Anim : MonoBehaviour {
	
	public System.Action On_MoveEvent;
	public System.Action On_IncEvent;

	public void	OnMoveEvent()
	{
		if (On_MoveEvent != null) {
			On_MoveEvent();
		}
	}
	public void	OnIncEvent()
	{
		if (On_IncEvent != null) {
			On_IncEvent();
		}
	}
}
