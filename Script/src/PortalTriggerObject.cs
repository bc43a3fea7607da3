/*
 * Switching this trigger on or off records the state and activates or deactivates the whole portal
 * object.
 */
using UnityEngine;

public class PortalTriggerObject : TriggerObject {
	public	Transform		m_TargetPosition;
	public override void SwitchOn(bool isOn, bool isForce=false)
	{
		m_IsSwitchOn = isOn;
		this.gameObject.SetActive(isOn);
	}
}
