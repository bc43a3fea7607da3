/*
 * Covers the screen with a full-screen coloured quad whose alpha rises over fadeOutTime, runs
 * caller work while the screen is fully covered, then lowers the alpha over fadeInTime, with an
 * optional scene load in between. One persistent instance is made on first use. The static entry
 * points store one-shot callbacks on it and start Fade, which runs a separate DrawFade loop that
 * redraws the quad each frame at the alpha Fade last set. Callbacks run in this order: onStart
 * after the delay, onFade or onFade2 at full cover, onLevelLoad next, and onComplete once the
 * cover is gone.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
public class AutoFade : MonoBehaviour
{
    public const float _defaultDelayTime = 0f;
    public const float _defaultFadeOutTime = 0.15f;
    public const float _defaultFadeInTime = 0.15f;
    /// <summary>
    /// When true, the uncovering phase and the final cleanup of a running fade wait frame by frame
    /// until it is cleared, and the screen stays at its current alpha meanwhile.
    /// </summary>
    public static bool fadeingStop = false;
    public static readonly UnityEngine.Color _defaultColor = UnityEngine.Color.black;

    private static AutoFade _instance;
    private bool _isFading = false;
    /// <summary>
    /// True only for fades started by the LoadLevel methods; when no scene-load callback is set, it
    /// makes the fade unsubscribe NGUI events again while the UI camera is enabled.
    /// </summary>
    private bool _isSceneFade = false;
    public Material material;
    /// <summary>
    /// Each callback is cleared right after it runs, so a value set for one fade does not fire
    /// again in the next.
    /// </summary>
    public System.Action onStart;
    public System.Action onFade;
    public System.Action onLevelLoad;
    /// <summary>
    /// Used only when onFade is null; Fade waits for the coroutine it returns to finish before
    /// loading or uncovering.
    /// </summary>
    public Func<IEnumerator> onFade2;
    public System.Action onComplete;
    public static AutoFade instance
    {
        get
        {

            if (_instance == null)
            {
                _instance = new GameObject("AutoFade").AddComponent<AutoFade>();
            }
            return _instance;
        }
    }

    public static bool isFading
    {
        get
        {
            return instance._isFading;
        }
    }
    void Awake()
    {
        // Keeps the object and its running coroutines alive across SceneManager.LoadScene, which
        // Fade calls midway.
        DontDestroyOnLoad(this);
        _instance = this;
        material = new Material(Shader.Find("Custom/AutoFade"));
    }
    void OnDestroy()
    {
    }
    void DrawQuad(UnityEngine.Color color, float alpha)
    { 
        // Only the alpha argument decides opacity, because the colour's own alpha is replaced; a
        // default (0,0,0,0) colour therefore still draws opaque black at alpha 1.
        color.a = alpha;
        material.SetPass(0);
        material.SetColor("_Color", new UnityEngine.Color(color.r, color.g, color.b, color.a));
        GL.PushMatrix();
        GL.LoadOrtho(); 
        GL.Begin(GL.QUADS);
        GL.Vertex3(0, 0, -1);
        GL.Vertex3(0, 1, -1);
        GL.Vertex3(1, 1, -1);
        GL.Vertex3(1, 0, -1);
        GL.End();
        GL.PopMatrix();
    }
    UnityEngine.Color m_Color;
    float m_FadeAlpha;
    IEnumerator DrawFade(UnityEngine.Color color)
    {
        // Runs until Fade stops it, redrawing after each frame's rendering with whatever alpha
        // Fade last wrote.
        while (true)
        {
            DrawQuad(color, m_FadeAlpha);
            yield return new WaitForEndOfFrame();
        }
    }
    IEnumerator Fade(float delayTime, float fadeOutTime, float fadeInTime, UnityEngine.Color color, string postEffectType = null)
    {
        this._isFading = true;
        NGUIScene.UnsubscribeEvent();


        // A zero delay becomes 0.1 seconds, so every fade waits at least that long before onStart
        // runs.
        if (delayTime == 0f)
        {
            delayTime = 0.1f;
        }

        if(!StringExtension.IsNullOrEmpty(postEffectType) && postEffectType == "twirl")
        {
            PostEffectMgr.PostEffectTwirl(false, fadeOutTime + 0.05f, () =>
            {
            });
        }

        if (delayTime != 0f)
        {
            yield return new WaitForSeconds(delayTime);
        }

        if (onStart != null)
        {
            onStart();
            onStart = null;
        }

        Coroutine fadeCoroutine = StartCoroutine(DrawFade(color));

        float t = 0;
        while (t < 1.0f)
        {
            // Example: with fadeOutTime 0.15 at 60 fps (deltaTime about 0.0167), t rises about
            // 0.11 per frame and reaches 1 after about nine frames.
            t = Mathf.Clamp01(t + Time.deltaTime / fadeOutTime);

            if (t > 1.0f)
            {
                t = 1.0f;
            }

            m_FadeAlpha = t;

            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();

        if (!StringExtension.IsNullOrEmpty(postEffectType) && postEffectType == "twirl")
        {
            PostEffectMgr.PostEffectTwirlOff();
        }

        A2X.LogWarning("GC Start in Auto fade !!");
        // Runs while the screen is fully covered, so any hitch from the unload is hidden.
        Resources.UnloadUnusedAssets();
        yield return null;
        A2X.LogWarning("GC End in Auto fade !!");

        A2X.LogWarning("OnFade Start in Auto fade !!");
        // onFade wins when both are set; onFade2 is awaited, while onFade is not.
        if (onFade != null)
        {
            onFade.Invoke();
            onFade = null;
        }
        else
        if (onFade2 != null)
        {
            yield return StartCoroutine(onFade2());
            onFade2 = null;
        }
        yield return null;
        A2X.LogWarning("OnFade End in Auto fade !!");

        // The NGUI root is destroyed before the scene-load callback runs, and events are
        // unsubscribed again afterwards.
        if (onLevelLoad != null)
        {
            GameObject.Destroy(NGUIScene.guiRoot);
            onLevelLoad.Invoke();
            onLevelLoad = null;
            NGUIScene.UnsubscribeEvent();
        }
        else
            if (_isSceneFade && NGUIScene.IsUICameraEnabled)
        {
            NGUIScene.UnsubscribeEvent();
        }

        if (!StringExtension.IsNullOrEmpty(postEffectType) && postEffectType == "twirl_reverse")
        {
            // The reverse twirl starts a third of fadeInTime into uncovering, for example 0.05 s
            // for the default 0.15, and lasts fadeInTime.
            DelayedCall.delayCall(fadeInTime / 3, () =>
            {
                PostEffectMgr.PostEffectTwirl(true, fadeInTime, () =>
                {
                    PostEffectMgr.PostEffectTwirlOff();
                });
            });
        }

        // t starts at 1 here; the alpha lags t by one frame because it is written after the frame
        // wait.
        while (t > 0.0f)
        {
            while (fadeingStop == true)
            {
                yield return null;
            }

            t = Mathf.Clamp01(t - Time.deltaTime / fadeInTime);
            if (t < 0f)
            {
                t = 0f;
            }
            yield return new WaitForEndOfFrame();
            m_FadeAlpha = t;
        }
        yield return null;

        // Stopping the draw loop removes the overlay; _isFading is cleared before onComplete, so
        // StartFade calls made from onComplete are accepted.
        StopCoroutine(fadeCoroutine);
        this._isFading = false;

        if (onComplete != null)
        {
            onComplete.Invoke();
            onComplete = null;
        }
        while (fadeingStop == true)
        {
            yield return null;
        }
        // The wait indicator and NGUI events come back only once fadeingStop is clear, even though
        // onComplete has already run.
        WaitPrgs.hide();
        NGUIScene.SubscribeEvent();
    }

    public static void StartFade(UnityEngine.Color color, System.Action onFade, string postEffectType = null)
    {
        StartFade(_defaultDelayTime, _defaultFadeOutTime, _defaultFadeInTime, color, onFade, postEffectType);
    }
    public static void BattleFade(float delayTime, float fadeOutTime, float fadeInTime, UnityEngine.Color color, System.Action onFade, string postEffectType = null)
    {
        // Unlike StartFade, this ignores _isFading and stops every coroutine on the instance,
        // cancelling any running fade and its draw loop; callbacks other than onFade are not
        // reset, so any left from the stopped fade run in this one.
        instance.StopAllCoroutines();
        instance.DrawQuad(UnityEngine.Color.black, 0);
        WaitPrgs.show(false, false);
        instance.onFade = onFade;
        instance._isSceneFade = false;
        instance.StartCoroutine(instance.Fade(delayTime, fadeOutTime, fadeInTime, color, postEffectType));
    }
    public static void StartFade(float delayTime, float fadeOutTime, float fadeInTime, UnityEngine.Color color, System.Action onFade, string postEffectType = null)
    {
        // A request made while a fade is running is dropped without notice, and its callbacks
        // never run.
        if (instance._isFading) return;
        WaitPrgs.show(false, false);
        instance.onFade = onFade;
        instance._isFading = true;
        instance._isSceneFade = false;
        instance.StartCoroutine(instance.Fade(delayTime, fadeOutTime, fadeInTime, color, postEffectType));
    }
    public static void StartFade(UnityEngine.Color color, System.Action onStart, System.Action onFade, System.Action onComplete, string postEffectType = null)
    {
        StartFade(_defaultDelayTime, _defaultFadeOutTime, _defaultFadeInTime, color, onStart, onFade, onComplete, postEffectType);
    }
    public static void StartFade(float delayTime, float fadeOutTime, float fadeInTime, UnityEngine.Color color, System.Action onStart, System.Action onFade, System.Action onComplete, string postEffectType = null)
    {
        if (instance._isFading) return;
        WaitPrgs.show(false, false);
        instance.onStart = onStart;
        instance.onFade = onFade;
        instance.onComplete = onComplete;
        instance._isSceneFade = false;
        instance.StartCoroutine(instance.Fade(delayTime, fadeOutTime, fadeInTime, color, postEffectType));
    }
    /// <summary>
    /// 이벤트 함수는 IEnumerator 리턴형이어야한다.
    /// </summary>
    public static void StarDelayFade(float delayTime = _defaultDelayTime, float fadeOutTime = _defaultFadeOutTime, float fadeInTime = _defaultFadeInTime, UnityEngine.Color color = default(UnityEngine.Color), Func<IEnumerator> onFade = null, string postEffectType = null)
    {
        if (instance._isFading) return;

        WaitPrgs.show(false, false);
        instance.onFade2 = onFade;
        instance._isSceneFade = false;
        instance.StartCoroutine(instance.Fade(delayTime, fadeOutTime, fadeInTime, color, postEffectType));
    }
    public static void LoadLevel(string levelName, UnityEngine.Color color, System.Action onFade = null, string postEffectType = null)
    {
        LoadLevel(levelName, AutoFade._defaultDelayTime, AutoFade._defaultFadeOutTime, AutoFade._defaultFadeInTime, color, onFade, postEffectType);
    }
    public static void LoadLevel(string levelName, float delayTime, float fadeOutTime, float fadeInTime, UnityEngine.Color color, System.Action onFade = null, string postEffectType = null)
    {
        if (instance._isFading) return;
        WaitPrgs.show(false, false);
        instance.onFade = onFade;
        instance.onLevelLoad = () =>
        {
            RedDotMgr.Clear();
            SceneManager.LoadScene(levelName);
        };
        instance._isSceneFade = true;
        instance.StartCoroutine(instance.Fade(delayTime, fadeOutTime, fadeInTime, color, postEffectType));
        // The scene is recorded in history at call time, before the fade reaches the load.
        SceneHistoryManager.InsertScene(levelName);
    }

    public static void LoadLevelWithLoadingScene(string additiveLevelName, UnityEngine.Color color, System.Action onFade = null, string postEffectType = null)
    {
        LoadLevelWithLoadingScene(additiveLevelName, AutoFade._defaultDelayTime, AutoFade._defaultFadeOutTime, AutoFade._defaultFadeInTime, color, onFade, postEffectType);
    }
    public static void LoadLevelWithLoadingScene(string additiveLevelName, float delayTime, float fadeOutTime, float fadeInTime, UnityEngine.Color color, System.Action onFade = null, string postEffectType = null)
    {
        if (instance._isFading) return;
        WaitPrgs.show(false, false);
        // Stored statically for the Loading scene; onComplete later calls
        // LoadingScene.StartLoadLevel after the overlay clears, when the Loading scene is active.
        LoadingScene.ms_AdditiveLevelName = additiveLevelName;
        instance.onFade = onFade;
        instance.onLevelLoad = () =>
        {
            RedDotMgr.Clear();

            SceneManager.LoadScene("Loading");
        };
        instance.onComplete = LoadingScene.StartLoadLevel;
        instance._isSceneFade = true;
        instance.StartCoroutine(instance.Fade(delayTime, fadeOutTime, fadeInTime, color, postEffectType));
        SceneHistoryManager.InsertScene(additiveLevelName); // 돌아갈 씬 이름 추가.
    }
}
