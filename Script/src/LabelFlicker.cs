/*
 * Fades the alpha of a UILabel on this object or its first child in and out while SetActive(true)
 * is in effect.
 */
using UnityEngine;

public class LabelFlicker : MonoBehaviour 
{
	private UILabel label;
	private Color color;
	private bool isFlick = false;
	private float alpha = 0;
	void Awake()
	{
		label = GetComponent<UILabel>();
		if(label == null)
		{
			label = GetComponentInChildren<UILabel>();
		}
	}
	void Update()
	{
		if(isFlick && label)
		{
			// Phase grows 2.4 radians per second; abs(sin) repeats every pi, so one full fade
			// cycle lasts about 1.3 seconds.
			alpha += Time.deltaTime*2.4f;
			float flickAlpha = Mathf.Abs(Mathf.Sin(alpha));
			
			color = label.color;
			color.a = flickAlpha;
			label.color = color;
		}
	}

	public void SetActive(bool active)
	{
		isFlick = active;
		if(isFlick) alpha = 0;
	}
}
