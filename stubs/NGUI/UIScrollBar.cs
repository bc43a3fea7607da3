// Stand-in for NGUI's UIScrollBar (the bar showing a scroll view's position), written from the scripts' calls.
using UnityEngine;

public class UIScrollBar : UISlider
{
	[SerializeField] float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
