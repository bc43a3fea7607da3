using System.Collections;
using UnityEngine;

/// <summary>
/// Object in the field the player sets off by walking into it. OnTrigger flips its switch;
/// after SetIgnoreTrigger it stays deaf for a while.
/// </summary>
public class TriggerObject : MonoBehaviour
{
	public GameObject m_TriggerEffect;

	protected bool m_IsSwitchOn = false;
	protected bool m_IsIgonreTrigger = false;

	protected virtual void Start()
	{
		SetTriggerEffect(!m_IsSwitchOn);
	}

	public virtual void OnTrigger()
	{
		if (m_IsIgonreTrigger)
			return;
		SwitchOn(!m_IsSwitchOn);
	}

	public virtual void SwitchOn(bool isOn, bool isForce = false)
	{
		m_IsSwitchOn = isOn;
		SetTriggerEffect(!isOn);
	}

	protected void SetTriggerEffect(bool isShow)
	{
		if (m_TriggerEffect != null)
			m_TriggerEffect.SetActive(isShow);
	}

	/// <summary>
	/// Ignores triggers for the given seconds.
	/// </summary>
	protected void SetIgnoreTrigger(float sec)
	{
		m_IsIgonreTrigger = true;
		StartCoroutine(ClearIgnore(sec));
	}

	private IEnumerator ClearIgnore(float sec)
	{
		yield return new WaitForSeconds(sec);
		m_IsIgonreTrigger = false;
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.name == "Player")
			OnTrigger();
	}
}
