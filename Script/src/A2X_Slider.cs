using UnityEngine;

/// <summary>
/// Slider over whole numbers from m_MinValue to m_MaxValue; the label shows the current one.
/// </summary>
public class A2X_Slider : UISlider
{
	public int m_MinValue = 1;
	public int m_MaxValue = 100;
	public UILabel m_Label;

	public int CurrentValue
	{
		get
		{
			if (m_MaxValue <= m_MinValue)
				return m_MinValue;
			return m_MinValue + Mathf.RoundToInt(value * (m_MaxValue - m_MinValue));
		}
	}

	public void SetCurrentValue(int current)
	{
		current = Mathf.Clamp(current, m_MinValue, m_MaxValue);
		value = m_MaxValue > m_MinValue ? (float)(current - m_MinValue) / (m_MaxValue - m_MinValue) : 0f;
		if (m_Label != null)
			m_Label.text = CurrentValue.ToString();
	}

	void Update()
	{
		if (m_Label != null)
			m_Label.text = CurrentValue.ToString();
	}
}
