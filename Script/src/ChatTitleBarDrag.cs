/*
 * Title bar drag that resizes the chat panel. The bar is clamped between y -127 and 287. The panel
 * shifts down by half the movement while its clip offset and clip height grow by the full
 * movement, so the clip's bottom edge stays fixed and its top follows the bar.
 */
using UnityEngine;

public class ChatTitleBarDrag : UIDragObject
{
    public UIPanel m_ChatScrollView;
    UIScrollView m_ScrollView;
	Transform thisTrans;

	void Start()
	{
		thisTrans = target;
		m_ScrollView = m_ChatScrollView.GetComponent<UIScrollView>();
	}

    protected override void OnMoved(Vector3 offset)
    {
        if (thisTrans.localPosition.y <= -127)
        {
            // On overshoot the excess is taken out of offset.y; for example, y at -130 adds 3, so
            // the panel follows the bar only up to the limit.
            offset.y -= thisTrans.localPosition.y + 127;
			CancelMovement();
			thisTrans.localPosition = new Vector2(thisTrans.localPosition.x, -127);
        }
		if (thisTrans.localPosition.y >= 287)
        {
            offset.y-= thisTrans.localPosition.y  - 287;
            CancelMovement();
			thisTrans.localPosition = new Vector2(thisTrans.localPosition.x, 287);
        }

        m_ChatScrollView.transform.localPosition += new Vector3(0, -offset.y / 2, 0);

        m_ChatScrollView.clipOffset += new Vector2(0, offset.y);
        m_ChatScrollView.baseClipRegion += new Vector4(0, 0, 0, offset.y);

        m_ScrollView.RestrictWithinBounds(true);
        m_ScrollView.ResetPosition();
    }
}
