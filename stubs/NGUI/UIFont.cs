// Stand-in for NGUI's UIFont (a bitmap or dynamic font), written from the scripts' calls.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] Font mDynamicFont;

	public Font dynamicFont
	{
		get { return mDynamicFont; }
		set { mDynamicFont = value; }
	}
}
