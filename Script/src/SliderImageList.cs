/*
 * Horizontal pager that places SliderImage items by a slide value: -1 to the left, 0 centred and
 * +1 to the right. SetCurrent snaps every item at once. Next and Prev move m_Index with
 * wrap-around and start a coroutine that lerps the outgoing and incoming items over
 * m_AnimationTime, recording them in m_Prev/m_Curr/m_Next so Skip can jump to the end state. NGUI
 * press and drag events give a drag ratio that moves items live during OnDrag. On release, the
 * ratio either reports a click, turns the page past the threshold, or animates back from the
 * dragged position. On_Change fires with the index after each snap or finished animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SliderImageList : MonoBehaviour
{
    /// <summary>
    /// Drag ratio, as a fraction of panel width, beyond which releasing turns the page.
    /// </summary>
    private const float m_NextPageValue = 0.3f;

    /// <summary>
    /// If this is empty at Start, it is filled from child SliderImage components.
    /// </summary>
    public List<SliderImage> m_SliderImages = new List<SliderImage>();
    /// <summary>
    /// Index of the centred item. Next and Prev change it before animating, so during a slide it
    /// already names the incoming item.
    /// </summary>
    public int m_Index;
    public float m_AnimationTime = 0.3f;

    public UIPanel m_Panel;

    public bool IsDrag { get { return m_IsDrag; } }
    private Coroutine m_Coroutine;
    public int Count { get { return m_SliderImages.Count; } }
    private bool IsAnimationPlay
    {
        get
        {
            return (m_Coroutine != null);
        }
    }

    private SliderImage m_Curr;
    private SliderImage m_Next;
    private SliderImage m_Prev;

    // En Touch
    private Vector3 m_ClickPoint;
    private float m_ClickTime;
    private bool m_IsDrag;
    public System.Action<int> On_ClickEvent;
    public System.Action<int> On_Change;

    void Start()
    {
        if (m_SliderImages.Count == 0)
        {
            var sliderImages = this.gameObject.GetComponentsInChildren<SliderImage>();

            m_SliderImages = sliderImages.ToList();
        }

        SetCurrent(m_Index);
    }

    public void AddSliderImage(SliderImage image)
    {
        m_SliderImages.Add(image);

        // Re-snaps only when the added item lands at the current index; for example, with m_Index
        // 2, adding the third item snaps it to the centre.
        if (m_Index == Count - 1)
        {
            SetCurrent(m_Index);
        }
    }

    public void SetCurrent(int index)
    {
        m_Index = index;

        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }

        for (int i = 0; i < m_SliderImages.Count; i++)
        {
            SliderImage temp = m_SliderImages[i];

            if (i < index)
            {
                temp.SetSlide(-1);
            }
            else if (i > index)
            {
                temp.SetSlide(1);
            }
            else
            {
                temp.SetSlide(0);
            }
        }

        if (On_Change != null)
            On_Change(m_Index);
    }

    /// <summary>
    /// start is the fraction of the slide already done, from 0 to 1. From index 0 the index wraps
    /// to the last item.
    /// </summary>
    [ContextMenu("Prev")]
    public void Prev(float start = 0)
    {
        if (Count <= 1)
            return;

        SliderImage curr = m_SliderImages[m_Index];
        m_Index = GetPrevIndex(m_Index);


        SliderImage prev = m_SliderImages[m_Index];

        // Finishes any running slide first, so items from the earlier animation end at their final
        // positions before the new one starts.
        if( m_Coroutine != null )
        {
            Skip();
        }

        m_Coroutine = StartCoroutine(PrevAnimation(prev, curr, start));
    }

    [ContextMenu("Next")]
    public void Next(float start = 0)
    {
        if (Count <= 1)
            return;

        SliderImage curr = m_SliderImages[m_Index];
        m_Index = GetNextIndex(m_Index);

        SliderImage next = m_SliderImages[m_Index];

        if( m_Coroutine != null )
        {
            Skip();
        }
        
        m_Coroutine = StartCoroutine(NextAnimation(curr, next, start));
    }

    /// <summary>
    /// value runs from 0 to 1, moving prev from -1 to 0 and curr from 0 to +1. With m_AnimationTime
    /// 0.3 and start 0.5, time begins at 0.15, so the slide resumes halfway through. Lerp clamps,
    /// so the last frame lands exactly on the end positions.
    /// </summary>
    IEnumerator PrevAnimation(SliderImage prev, SliderImage curr, float start = 0)
    {
        float time = start * m_AnimationTime;

        m_Prev = prev;
        m_Curr = curr;
        m_Next = null;

        float value = 0;
        while (true)
        {
            time += Time.deltaTime;
            value = Mathf.Lerp(0, 1, time / m_AnimationTime );

            prev.SetSlide(value - 1);
            curr.SetSlide(value);

            if (m_AnimationTime <= time)
                break;

            yield return null;
        }

        if (On_Change != null)
            On_Change(m_Index);

        m_Coroutine = null;       
    }

    /// <summary>
    /// Mirror of PrevAnimation: value runs from 0 to -1, so curr goes from 0 to -1 and next from +1
    /// to 0. start is taken as an absolute value because OnPress passes negative drag ratios.
    /// </summary>
    IEnumerator NextAnimation(SliderImage curr, SliderImage next, float start = 0)
    {
        float time = Mathf.Abs(start) * m_AnimationTime;

        m_Next = next;
        m_Curr = curr;
        m_Prev = null;

        float value = 0;
        while (true)
        {
            time += Time.deltaTime;
            value = Mathf.Lerp(0, -1, time / m_AnimationTime );

            curr.SetSlide(value);
            next.SetSlide(value + 1);

            if (m_AnimationTime <= time)
                break;

            yield return null;
        }

        if (On_Change != null)
            On_Change(m_Index);

        m_Coroutine = null;        
    }

    /// <summary>
    /// Stops the slide and puts the tracked items at their end positions: after a Prev slide the
    /// incoming item sits at 0 and the old one at +1, and after a Next slide the old one sits at
    /// -1. On_Change is not fired here.
    /// </summary>
    public void Skip()
    {
        if( m_Coroutine != null )
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }

        if( m_Prev != null )
        {
            m_Prev.SetSlide(0);

            if( m_Curr != null )
            {
                m_Curr.SetSlide(1);
            }
        }

        if( m_Next != null )
        {
            m_Next.SetSlide(0);

            if( m_Curr != null )
            {
                m_Curr.SetSlide(-1);
            }
        }

        m_Prev = null;
        m_Curr = null;
        m_Next = null;
    }

    /// <summary>
    /// A negative value moves the current item left and brings next in from the right; a positive
    /// value does the reverse. The item on the unused side is parked at -1 or +1. That step is
    /// skipped when only two items exist, because prev and next are then the same object.
    /// </summary>
    public void Drag(float value)
    {
        // From Prev to Next, SlideValue will be changed to -1 ~ 0 ~ +1.

        int prevIdx = GetPrevIndex(m_Index);
        int nextIdx = GetNextIndex(m_Index);

        SliderImage prev = m_SliderImages[prevIdx];
        SliderImage curr = m_SliderImages[m_Index];
        SliderImage next = m_SliderImages[nextIdx];

        if( value < 0)
        {
            if( prev != next && prev.m_Value != -1 )
                prev.SetSlide(-1);

            curr.SetSlide(value);
            next.SetSlide(value + 1);
        }
        else if ( value > 0 )
        {
            prev.SetSlide(value - 1);
            curr.SetSlide(value);

            if (prev != next && next.m_Value != 1 )
                next.SetSlide(1);
        }
        else
        {
            prev.SetSlide(-1);
            curr.SetSlide(0);
            next.SetSlide(1);
        }
    }

    /// <summary>
    /// Wraps around: 0 gives Count-1, and GetNextIndex below turns the last index into 0.
    /// </summary>
    public int GetPrevIndex(int idx)
    {
        if (idx <= 0)
            idx = m_SliderImages.Count;

        idx--;

        return idx;
    }
    public int GetNextIndex(int idx)
    {
        idx++;

        if (idx >= m_SliderImages.Count)
            idx = 0;

        return idx;
    }

    /// <summary>
    /// A release within 1 s and less than 20 pixels from the press point counts as a click. A
    /// larger drag past ±0.3 turns the page from the dragged position. A smaller drag animates
    /// back; for example, a ratio of -0.2 advances m_Index so that Prev steps it back, animating
    /// from 0.8 done and returning the original item from -0.2 to the centre.
    /// </summary>
    protected void OnPress(bool isPressed)
    {
        m_IsDrag = isPressed;

        if (isPressed)
        {
            m_ClickPoint = Input.mousePosition;
            m_ClickTime = Time.time;
        }
        else
        {
            Vector3 distance = (m_ClickPoint - Input.mousePosition);

            if ((Time.time - m_ClickTime <= 1f) && (distance.magnitude < 20))
            {
                if (On_ClickEvent != null)
                    On_ClickEvent(m_Index);

                return;
            }

            if (Count <= 1)
                return;

            float value = GetMouseRate(Input.mousePosition);

            if (value < -m_NextPageValue)
            {
                Next(value);
                return;
            }

            if (value > m_NextPageValue)
            {
                Prev(value);
                return;
            }

            if (value < 0)
            {
                m_Index = GetNextIndex(m_Index);
                Prev(1 + value);
                return;
            }

            if (value > 0)
            {
                m_Index = GetPrevIndex(m_Index);
                Next(-1 + value);
                return;
            }
        }
    }

    /// <summary>
    /// Ignored while a slide animates, so live dragging cannot fight the coroutine.
    /// </summary>
    protected void OnDrag(Vector2 delta)
    {
        if (Count <= 1 || IsAnimationPlay)
            return;

        float value = GetMouseRate(Input.mousePosition);

        Drag(value);

    }

    /// <summary>
    /// Horizontal pixel distance from the press point divided by the panel width, clamped to [-1,
    /// 1]. For example, 150 px on a 500-wide panel gives 0.3, which does not pass the page
    /// threshold.
    /// </summary>
    public float GetMouseRate(Vector3 current)
    {
        float dist = current.x - m_ClickPoint.x;
        float rate = dist / (m_Panel.width);

        // value: -1 ~ +1 (prev ~ next)
        if (rate >= 1)
            rate = 1;
        else if (rate <= -1)
            rate = -1;

        return rate;
    }

    /// <summary>
    /// Returns null for an out-of-range index.
    /// </summary>
    public SliderImage GetImage(int index)
    {
        if (index < 0 || index >= Count)
            return null;

        return m_SliderImages[index];
    }
}
