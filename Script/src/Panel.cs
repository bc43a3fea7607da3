/*
 * Serves as the base for UI screens that NGUIScene finds under the UI root and looks up by type
 * name. Awake caches the NGUI panel and the starting local position, and Hide moves the panel back
 * there. Open and Close switch the active state and IsOpen. The Show overloads, Hide(Func), and
 * the Appear, Disappear and Complete coroutines do nothing here beyond waiting one fixed update,
 * so subclasses supply the real behaviour.
 */
using UnityEngine;

using System;
using System.Collections;

public class Panel : MonoBehaviour
{
    #region var and prop
    [HideInInspector]
    public UIPanel m_Panel;

    protected Vector3 originPosition;

    public bool IsOpen
    {
        get;
        set;
    }

    public Func<IEnumerator> onShow_Start;
    public Func<IEnumerator> onShow_Complete;
    public Func<IEnumerator> onHide_Complete;
    #endregion

    #region unity function
    /// <summary>
    /// A subclass that overrides Awake must call this method, or Hide will reset the panel to the
    /// zero vector.
    /// </summary>
    protected virtual void Awake()
    {
        m_Panel = GetComponent<UIPanel>();
        originPosition = transform.localPosition;
    }
    #endregion

    #region callable function
    public virtual void Open()
    {
        IsOpen = true;
        gameObject.SetActive(true);
    }

    public virtual void Close()
    {
        IsOpen = false;
        gameObject.SetActive(false);
    }

    public virtual void Show() { }
    public virtual void Show(Func<IEnumerator> onHide_Complete) { }
    public virtual void Show(Func<IEnumerator> onShow_Complete, Func<IEnumerator> onHide_Complete)  { }

    public virtual void Show(string str) { }
    public virtual void Show(string str, Func<IEnumerator> onHide_Complete) { }
    public virtual void Show(string str, Func<IEnumerator> onShow_Complete, Func<IEnumerator> onHide_Complete) { }

    /// <summary>
    /// This clears all three callbacks, so callers must set them again before the next Show.
    /// </summary>
    public virtual void Hide()
    {
        transform.localPosition = originPosition;
        onShow_Start = null;
        onShow_Complete = null;
        onHide_Complete = null;
    }

    /// <summary>
    /// In this base class, this overload neither resets the position nor clears the callbacks.
    /// </summary>
    public virtual void Hide(Func<IEnumerator> onHide_Complete)
    {
    }
    #endregion

    #region inside function
    protected virtual IEnumerator Appear()
    {
        // A single fixed-update wait is the whole default animation.
        yield return new WaitForFixedUpdate();
    }

    protected virtual IEnumerator Disappear()
    {
        yield return new WaitForFixedUpdate();
    }

    protected virtual IEnumerator Complete()
    {
        yield return new WaitForFixedUpdate();

    }
    #endregion
}
