// Stand-in for NGUI's UIDragScrollView (passes presses and drags on an item to its scroll view), written from the scripts' calls.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	// The one last pressed.
	public static UIDragScrollView _current;

	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (pressed) _current = this;
		if (scrollView != null && enabled) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled) scrollView.Drag(delta);
	}
}
