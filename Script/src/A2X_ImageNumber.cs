using UnityEngine;

/// <summary>
/// Shows a number with digit sprites (m_SpritePrefix + digit); m_Digits[0] is the leftmost place.
/// Unused leading places are hidden.
/// </summary>
public class A2X_ImageNumber : MonoBehaviour
{
	public UISprite[] m_Digits;
	public string m_SpritePrefix = "num_";

	private int m_Number = 0;

	public int Number
	{
		get { return m_Number; }
		set
		{
			m_Number = Mathf.Max(0, value);
			Refresh();
		}
	}

	private void Refresh()
	{
		if (m_Digits == null || m_Digits.Length == 0)
			return;
		string text = m_Number.ToString();
		if (text.Length > m_Digits.Length)
			text = text.Substring(text.Length - m_Digits.Length);
		int offset = m_Digits.Length - text.Length;
		for (int i = 0; i < m_Digits.Length; i++)
		{
			if (m_Digits[i] == null)
				continue;
			bool used = i >= offset;
			m_Digits[i].gameObject.SetActive(used);
			if (used)
				m_Digits[i].spriteName = m_SpritePrefix + text[i - offset];
		}
	}
}
