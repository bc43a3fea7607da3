/*
 * Scrolls a label inside a clipping panel back and forth when its text is wider than the panel's
 * clip width. SetData and OnEnable start the loop. FlowLeft tweens the label from its saved start
 * position by the overflow and waits one second, then FlowRight tweens it back and waits again
 * before calling FlowLeft. m_flowing stops SetData from starting a second loop, and OnEnable
 * clears it.
 */
using System;
using UnityEngine;

public class FlowString : MonoBehaviour {

    public string text
    {
        get { return m_label.text; }
        set { SetData(value); }
    }

    public UIPanel m_panel;
    public UILabel m_label;

    private UI_Tweener tw;

	[ContextMenu("Test")]
	public virtual void Test ()
	{

		text = "asdasdasdasdsadasdasdasdasdasd";
	} 

	// Use this for initialization
	void Start ()
    {
        UIPanel p = UI_Utill.GetComponentToParent<UIPanel>(this.gameObject);
        // Keeps this panel drawn one depth above the nearest UIPanel found from this object
        // upward.
        m_panel.depth = p.depth + 1;
	}

    Vector3 orgPos = Vector3.zero;
    private bool m_flowing = false;
    public void SetData(string msg)
    {
        m_label.text = msg;

        UIWidget w = m_label.gameObject.GetComponent<UIWidget>();

        // finalClipRegion.z is the clip width in NGUI, so only text wider than the visible area
        // scrolls.
        if( w.width > m_panel.finalClipRegion.z && !m_flowing )
        {
            orgPos = w.transform.localPosition;
            m_flowing = true;
            FlowLeft();
        }
    }

    void OnEnable()
    {
        m_flowing = false;
        if( m_label.text.IsNullOrEmpty() )
        {
            return;
        }

        UIWidget w = m_label.gameObject.GetComponent<UIWidget>();

        if (w.width > m_panel.finalClipRegion.z)
        {
            if( orgPos == Vector3.zero )
                orgPos = w.transform.localPosition;
            m_flowing = true;
            
            FlowLeft();
        }
    }

    public void FlowLeft()
    {
        UIWidget w = m_label.gameObject.GetComponent<UIWidget>();

        // The shift is the overflow plus 10 units: a 300-wide label in a 200-wide clip moves 110
        // left, and a right-aligned label moves the other way.
        float delta = w.width - m_panel.finalClipRegion.z + 10;

        if( m_label.alignment == NGUIText.Alignment.Right )
            delta = -delta;

        tw = UI_Tweener.TweenPos(m_label.gameObject, 3, orgPos, new Vector3(orgPos.x - delta, orgPos.y, 0), () =>
        {
            tw = null;
            DelayedCall.delayCall(1f, () =>
            {
                try
                {
                    FlowRight();
                }
                catch (Exception ex)
                {
                    A2X.LogError(ex.ToString());
                }
            });
        }, UITweener.Method.EaseIn);
    }

    public void FlowRight()
    {
        UIWidget w = m_label.gameObject.GetComponent<UIWidget>();

        // Starts from wherever the label is now and ends at orgPos, over 3 seconds.
        tw = UI_Tweener.TweenPos(m_label.gameObject, 3, w.transform.localPosition, orgPos, () =>
        {
            tw = null;
            DelayedCall.delayCall(1f, () =>
            {
                try
                {
                    FlowLeft();
                }
                catch (Exception ex)
                {
                    A2X.LogError(ex.ToString());
                }
            });
        }, UITweener.Method.EaseIn );
    }
}
