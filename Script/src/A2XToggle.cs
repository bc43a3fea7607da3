using UnityEngine;

/// <summary>
/// UIToggle that shows m_activeEffect while it is on.
/// </summary>
public class A2XToggle : UIToggle
{
	public GameObject m_activeEffect;

	public new bool value
	{
		get { return base.value; }
		set
		{
			base.value = value;
			RefreshEffect();
		}
	}

	void Update()
	{
		RefreshEffect();
	}

	private void RefreshEffect()
	{
		if (m_activeEffect != null && m_activeEffect.activeSelf != base.value)
			m_activeEffect.SetActive(base.value);
	}
}
