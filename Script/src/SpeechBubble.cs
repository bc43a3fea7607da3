/*
 * Chat bubble shown above an actor or a transform, with one bubble per target kept through the
 * HasParent base. CreateSpeech creates the parent container on first use and replaces any bubble
 * already on the target. It then sets the target, duration and text, and setting the text restarts
 * a timer. When the timer runs out, EndBubble fires On_EndBubble and removes the bubble.
 * LateUpdate follows the target each frame and destroys the bubble once neither target field is
 * set.
 */
using UnityEngine;
using System.Collections;

public class SpeechBubble : HasParent<object, SpeechBubble>
{
    private const float showTime = 5f;

    private CActor thisActor;
    private Transform targetTF;

    /// <summary>
    /// World-space height added above the head position.
    /// </summary>
    private float offset = 0.4f;
    private UILabel label;

    public float duration = showTime;

    public System.Action On_EndBubble;

    /// <summary>
    /// Label width from the prefab, captured in Awake; text printed wider than this wraps.
    /// </summary>
    float m_defalutWidth;

    static public SpeechBubble CreateSpeech(object target, string str, float time = showTime)
    {
        if (m_Parent == null)
        {
            CreateParent("chatSpeechs", 0);
        }

        SpeechBubble obj = Find(target);
        if (obj != null)
        {
            Remove(target);
        }

        obj = CreateChild("Prefabs/In_Asset/UI/Common/SpeechBubble", target);
        obj.SetTarget(target);
        // Duration is set before Text because Text starts the timer that reads it.
        obj.duration = time;
        obj.Text(str);
        return obj;
    }
    private void Awake()
    {
        this.name = "ChatMsg";
        this.transform.localScale = Vector3.one;
        label = GetComponentInChildren<UILabel>();
        GetComponent<UIPanel>().depth = 50;
        m_defalutWidth = label.width;

    }
    /// <summary>
    /// An actor target takes precedence over a transform. Without a main camera, a
    /// transform-targeted bubble is placed at the origin.
    /// </summary>
    void LateUpdate()
    {
        if (thisActor)
        {
            this.transform.position = thisActor.GetHeadPosToScreen(offset);
        }
        else if (targetTF)
        {
            Vector3 pos = Vector3.zero;
            var cam = Camera.main;
            if (cam)
            {
                Vector3 headPos = targetTF.position;
                headPos.y += offset;
                pos = UI_Utill.WorldToLocalPoint(headPos);
                pos.z = 0;
            }
            this.transform.position = pos;
        }
        else
        {
            GameObject.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Any other target type leaves both fields null, so the next LateUpdate destroys the bubble.
    /// </summary>
    public void SetTarget(object target)
    {
        if (target is CActor)
        {
            thisActor = target as CActor;
        }
        else if (target is Transform)
        {
            targetTF = target as Transform;
        }
    }

    public void Text(string str)
    {
        MakeLabel(str);
    }

    /// <summary>
    /// Measures the text unwrapped first and switches to fixed width with growing height only if it
    /// is too wide; for example, a default width of 200 with printed width 320 wraps at 200. Each
    /// call restarts the disappear timer.
    /// </summary>
    private void MakeLabel(string str)
    {
        if (label == null)
        {
            return;
        }

        label.overflowMethod = UILabel.Overflow.ResizeFreely;
        label.text = str;

        if (label.printedSize.x > m_defalutWidth)
        {
            label.overflowMethod = UILabel.Overflow.ResizeHeight;
            label.width = (int)m_defalutWidth;
            label.text = str;
        }

        StopAllCoroutines();
        StartCoroutine(Disappear());
    }

    public void SetColor(Color clr)
    {
        label.color = clr;
    }
    public void SetBGColor(Color clr)
    {
        UISprite[] sprites = GetComponentsInChildren<UISprite>();
        foreach (var s in sprites)
        {
            s.color = clr;
        }
    }

    public void SetOutline()
    {
        label.effectStyle = UILabel.Effect.Outline;
    }

    IEnumerator Disappear()
    {
        yield return new WaitForSeconds(duration);
        EndBubble();
    }
    /// <summary>
    /// The target is looked up so the base can remove this bubble's entry. Clearing the fields
    /// afterwards makes LateUpdate destroy the object if it still exists.
    /// </summary>
    private void EndBubble()
    {
        if (On_EndBubble != null)
            On_EndBubble();

        object target = null;

        if (thisActor != null)
            target = thisActor;
        else if (targetTF != null)
            target = targetTF;

        if ( target == null )
        {
            GameObject.Destroy(gameObject);
        }

       
        Remove(target);

        thisActor = null;
        targetTF = null;
    }
}
