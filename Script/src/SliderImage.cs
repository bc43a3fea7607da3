/*
 * Slides a horizontally filled sprite: SetSlide shifts it by half its width times the value and
 * trims the fill to match.
 */
using UnityEngine;

public class SliderImage : MonoBehaviour 
{

	public UIBasicSprite m_Image;
	[Range(-1.0f, 1.0f)]
	public float m_Value;
	
	
	public void Awake()
	{
		SetDefaultSetting();
	}
	
	public void SetDefaultSetting()
	{
		if( m_Image != null)
		{
			m_Image.type = UIBasicSprite.Type.Filled;
			m_Image.fillDirection = UIBasicSprite.FillDirection.Horizontal;	
		}
	}

	public void SetSlide(float value)
	{
		m_Value = value;

		// Example: value 0.5 and width 100 move it 25 to the right, invert the fill and set
		// fillAmount to 0.75; at an absolute value of 1 or more it is hidden.
		m_Image.transform.localPosition = Vector3.right * (m_Image.width * value /2);
		m_Image.invert = ( value > 0);
		m_Image.fillAmount = 1 - Mathf.Abs(value / 2);
		
		if(Mathf.Abs(value) >= 1.0f)
		{
			m_Image.gameObject.SetActive(false);
		}
		else
		{
			m_Image.gameObject.SetActive(true);
		}
		
	}
		
}
