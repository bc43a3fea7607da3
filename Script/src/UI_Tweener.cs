/*
 * Wraps NGUI tweens. Each static Tween method creates a UI_Tweener, starts an alpha, position,
 * rotation or scale tween on the given GameObject, and keeps the tween in m_tween. The tween's
 * finished event calls back into the instance. That callback runs the caller's OnEnd, deactivates
 * or destroys the target if the public flags ask for it, then clears the references and destroys
 * the instance. Every start helper refuses an inactive object, logging an error and returning
 * null.
 */
using UnityEngine;
using System;

//---------------------------------------
public class UI_Tweener : UnityEngine.Object
{
    // #################################################
    public UITweener m_tween;

    #region Alpha
    /// <summary>
    /// Gives each Renderer of type T found under go its own alpha tween, and only the first one
    /// tweened receives OnEnd, so OnEnd fires once. Returns false as soon as a found component is
    /// not a Renderer, even if earlier renderers already started tweening. Also returns false when
    /// none had a shared material.
    /// </summary>
    static public bool TweenAlphaRenderer<T>(GameObject go, float duration, float alphaStart, float alphaEnd, Action OnEnd = null, UITweener.Method method = UITweener.Method.EaseIn) where T : Component
    {
        int count = 0;
        var coms = UI_Utill.GetComponentsRecursively<T>(go);

        foreach (var c in coms)
        {
            if (!(c is Renderer))
                return false;

            var renderer = c as Renderer;
            if (renderer && renderer.sharedMaterial)
            {
                ++count;

                // These instances are not stored; the tween's finished event is what keeps each
                // one in use.
                var ui = new UI_Tweener();

                if (count == 1)
                    ui.alphaFunc(renderer.gameObject, duration, alphaStart, alphaEnd, OnEnd, method);
                else
                    ui.alphaFunc(renderer.gameObject, duration, alphaStart, alphaEnd, null, method);
            }
        }

        return count == 0 ? false : true;
    }

    /// <summary>
    /// m_tween is null if go was inactive.
    /// </summary>
    static public UI_Tweener TweenAlpha(GameObject go, float duration, float alphaStart, float alphaEnd, Action OnEnd = null, UITweener.Method method = UITweener.Method.EaseIn)
    {
        UI_Tweener ui = new UI_Tweener();
        ui.m_tween = ui.alphaFunc(go, duration, alphaStart, alphaEnd, OnEnd, method);
        return ui;
    }
    #endregion Alpha
    // -------------------------------------------------

    #region Pos
    static public UI_Tweener TweenPos(GameObject go, float duration, Vector3 from, Vector3 to, Action OnEnd = null, UITweener.Method method = UITweener.Method.EaseIn)
    {
        UI_Tweener ui = new UI_Tweener();
        ui.m_tween = ui.posFunc(go, duration, from, to, OnEnd, method);
        return ui;
    }
    #endregion Pos

    #region Rot
    static public UI_Tweener TweenRot(GameObject go, float duration, Vector3 from, Vector3 to, Action OnEnd = null, UITweener.Method method = UITweener.Method.EaseIn)
    {
        UI_Tweener ui = new UI_Tweener();
        ui.m_tween = ui.rotFunc(go, duration, from, to, OnEnd, method);
        return ui;
    }
    #endregion Rot

    // -------------------------------------------------
    #region Scale
    static public UI_Tweener TweenScale(GameObject go, float duration, Vector3 from, Vector3 to, Action OnEnd = null, UITweener.Method method = UITweener.Method.EaseIn)
    {
        UI_Tweener ui = new UI_Tweener();
        ui.m_tween = ui.scaleFunc(go, duration, from, to, OnEnd, method);
        return ui;
    }
    #endregion Scale

    #region Alpha

    public TweenAlpha alphaFunc(GameObject go, float duration, float alphaStart, float alphaEnd, Action OnEnd, UITweener.Method method)
    {
        if (!go.activeSelf)   // PlayForward시 뿐만아니라 Update단계에서 매번체크하는데 지장이 있어서 나옴. 
        {
            A2X.LogError("go.activeSelf == false");
            return null;
        }

        // _go is kept so that onTweenEnd can deactivate or destroy the object after the tween.
        _go = go;
        TweenAlpha tween = UITweener.Begin<TweenAlpha>(_go, duration);
        tween.method = method;

        tween.from = alphaStart;
        tween.to = alphaEnd;
        _OnTweenEnd = OnEnd;
        // onTweenEnd is registered as the finished event, which is how OnEnd and the end flags get
        // applied.
        EventDelegate.Callback onC = onTweenEnd;
        EventDelegate onTween = new EventDelegate(onC);
        tween.SetOnFinished(onTween);
        tween.PlayForward();
        return tween;
    }

    #endregion Alpha
    // ####################################################################################

    private GameObject _go;
    private Action _OnTweenEnd;

    /// <summary>
    /// Set these on the returned instance before the tween finishes; both default to false. If both
    /// are set, the object is deactivated and then destroyed.
    /// </summary>
    public bool _isOnEndDestroy;
    public bool _isOnEndDeactive;

    /// <summary>
    /// OnEnd runs before deactivation or destruction, so it still sees the target alive.
    /// </summary>
    public void onTweenEnd()
    {
        if (_OnTweenEnd != null)
            _OnTweenEnd();

        if (_isOnEndDeactive)
            _go.SetActive(false);

        if (_isOnEndDestroy)
            Destroy(_go);

        _OnTweenEnd = null;
        _go = null;
        Destroy(this);
    }


    // ############################################
    #region Pos
    public TweenPosition posFunc(GameObject go, float duration, Vector3 from, Vector3 to, Action OnEnd, UITweener.Method method)
    {
        if (!go.activeSelf)   // PlayForward시 뿐만아니라 Update단계에서 매번체크하는데 지장이 있어서 나옴. 
        {
            A2X.LogError("go.activeSelf == false");
            return null;
        }

        _go = go;
        TweenPosition tween = UITweener.Begin<TweenPosition>(_go, duration);
        tween.method = method;
        // The object jumps to from first, and from is read back from localPosition, so the tween
        // starts exactly there.
        go.transform.localPosition = from;
        tween.from = go.transform.localPosition;
        tween.to = to;

        _OnTweenEnd = OnEnd;
        EventDelegate.Callback onC = onTweenEnd;
        EventDelegate onTween = new EventDelegate(onC);
        tween.SetOnFinished(onTween);
        tween.PlayForward();
        return tween;
    }
    #endregion Pos

    #region Rot
    public TweenRotation rotFunc(GameObject go, float duration, Vector3 from, Vector3 to, Action OnEnd, UITweener.Method method)
    {
        if (!go.activeSelf)   // PlayForward시 뿐만아니라 Update단계에서 매번체크하는데 지장이 있어서 나옴. 
        {
            A2X.LogError("go.activeSelf == false");
            return null;
        }

        _go = go;
        TweenRotation tween = UITweener.Begin<TweenRotation>(_go, duration);
        tween.method = method;
        // The start angles are written to eulerAngles, the world rotation, and read back as the
        // tween's from.
        go.transform.eulerAngles = from;
        tween.from = go.transform.eulerAngles;
        tween.to = to;

        _OnTweenEnd = OnEnd;
        EventDelegate.Callback onC = onTweenEnd;
        EventDelegate onTween = new EventDelegate(onC);
        tween.SetOnFinished(onTween);
        tween.PlayForward();
        return tween;
    }
    #endregion Rot

    #region Scale
    public TweenScale scaleFunc(GameObject go, float duration, Vector3 from, Vector3 to, Action OnEnd, UITweener.Method method)
    {
        if (!go.activeSelf)   // PlayForward시 뿐만아니라 Update단계에서 매번체크하는데 지장이 있어서 나옴. 
        {
            A2X.LogError("go.activeSelf == false");
            return null;
        }

        _go = go;
        TweenScale tween = UITweener.Begin<TweenScale>(_go, duration);
        tween.method = method;
        // The same start snap as posFunc, applied to localScale.
        go.transform.localScale = from;
        tween.from = go.transform.localScale;
        tween.to = to;
        _OnTweenEnd = OnEnd;
        EventDelegate.Callback onC = onTweenEnd;
        EventDelegate onTween = new EventDelegate(onC);
        tween.SetOnFinished(onTween);
        tween.PlayForward();
        return tween;
    }

    #endregion
}
