/*
 * Shows either the "off" or the "on" child object to match the switch state, plays a matching
 * stone sound and sets the trigger effect to the opposite of the state.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonTriggerObject : TriggerObject {
	GameObject m_Off;
	GameObject m_On;

	public List<ButtonTriggerObject>	m_Group = new List<ButtonTriggerObject>();

	void Awake()
	{
		if( m_Off == null || m_On == null )
			Init();
	}

	void Init()
	{
		m_Off = transform.Find("off").gameObject;
		m_On = transform.Find("on").gameObject;
	}

	public override void SwitchOn(bool isOn, bool isForce=false)
	{
		m_IsSwitchOn = isOn;
		// SwitchOn can run before Awake, so the child objects are looked up here if they are not
		// set yet.
		if( m_Off == null || m_On == null )
			Init();

		m_Off.SetActive(!isOn);
		m_On.SetActive(isOn);

		if (isOn)
		{
			AudioLive.PlayClip("stone_on",true);
		}
		else
		{
			AudioLive.PlayClip("stone_off", true);
		}

		SetTriggerEffect(!isOn);

	}
}
