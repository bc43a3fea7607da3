using UnityEngine;

/// <summary>
/// Picks a whole number from m_Min to m_Max (wrapping around) with next/previous buttons; the
/// label shows the current one.
/// </summary>
public class IPNumberPicker : MonoBehaviour
{
	public int m_Min = 0;
	public int m_Max = 23;
	public UILabel m_Label;

	private int m_Current = 0;

	public int CurrentValue
	{
		get { return m_Current; }
	}

	public void ResetPickerAtValue(int value)
	{
		m_Current = Mathf.Clamp(value, m_Min, m_Max);
		Show();
	}

	public void OnNext()
	{
		m_Current = m_Current >= m_Max ? m_Min : m_Current + 1;
		Show();
	}

	public void OnPrev()
	{
		m_Current = m_Current <= m_Min ? m_Max : m_Current - 1;
		Show();
	}

	private void Show()
	{
		if (m_Label != null)
			m_Label.text = m_Current.ToString();
	}
}
