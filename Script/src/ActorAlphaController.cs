/*
 * Fades the alpha of the "_Color" property on every renderer material under a GameObject, either
 * instantly or over time. Materials are collected from skinned and plain mesh renderers and cached
 * in the component's list the first time they are needed. A fade is a coroutine that steps alpha
 * each frame and then runs an optional callback. The static Once helpers add a temporary component
 * that destroys itself after its fade. Setting cAlpha in the inspector applies it on the next
 * Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ActorAlphaController : MonoBehaviour
{
    /// <summary>
    /// Static, so one last-applied value is shared by every instance. Update applies cAlpha only
    /// when it differs from this.
    /// </summary>
    static float prev = 1.0f;
    [Range(0.0f, 1.0f)]
    public float cAlpha = 1.0f;

    List<Material> mats = new List<Material>();

    /// <summary>
    /// Callback for the current fade. Each Play call replaces it, so only the latest fade's
    /// callback runs.
    /// </summary>
    System.Action On_Fade;

    /// <summary>
    /// Adds a fresh component to go so this fade has its own material cache and coroutines, then
    /// removes that component once the fade completes.
    /// </summary>
    public static void OnceFadeIn(GameObject go, float time, float value = 1.0f, bool zeroAlphaStart = false, System.Action onFade = null)
    {
        ActorAlphaController alpha = go.AddComponent<ActorAlphaController>();
        alpha.PlayFadeIn(time, value, zeroAlphaStart, () =>
        {
            if (onFade != null)
            {
                onFade();
            }
            // Destroys only the temporary controller after the caller's callback has run. The
            // object and its material alpha stay as faded.
            GameObject.Destroy(alpha);
        });
    }

    public static void OnceFadeOut(GameObject go, float time, float value = 0.0f, System.Action onFade = null)
    {
        ActorAlphaController alpha = go.AddComponent<ActorAlphaController>();
        alpha.PlayFadeOut(time, value, () =>
        {
            if (onFade != null)
            {
                onFade();
            }
            GameObject.Destroy(alpha);
        });
    }

    /// <summary>
    /// Sets alpha at once with no caching. It collects the materials again on every call and needs
    /// no component on obj.
    /// </summary>
    public static void SetAlpha(GameObject obj, float alpha)
    {
        List<Material> mats = CollectMeshRender(obj);
        foreach(var mat in mats)
        {
            Color clr = mat.GetColor("_Color");
            clr.a = alpha;
            mat.SetColor("_Color", clr);
        }
    }
    // Use this for initialization
    void Awake()
    {
    }

    /// <summary>
    /// Takes only the first material of each renderer, through Renderer.material, which returns
    /// that renderer's own instance. So alpha edits do not touch the shared asset. Materials
    /// without "_Color" are skipped.
    /// </summary>
    public static List<Material> CollectMeshRender(GameObject go)
    {
        List<Material> mats = new List<Material>();
        SkinnedMeshRenderer[] skinnedMeshs = go.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < skinnedMeshs.Length; i++)
        {
            Material sMat = skinnedMeshs[i].material;
            if (sMat.HasProperty("_Color"))
            { 
                mats.Add(sMat);
            }
        }

        MeshRenderer[] meshs = go.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < meshs.Length; i++)
        {
            Material mat= meshs[i].material;
            // Only mesh-renderer materials are checked against the list. Skinned ones are added
            // without a duplicate check.
            if (mat.HasProperty("_Color") && !mats.Contains(mat))
            {
                mats.Add(mat);
            }
        }

        return mats;
    }

    // Update is called once per frame
    void Update()
    {
        if(cAlpha != prev)
        {
            SetAlpha(cAlpha);
            prev = cAlpha;
        }
    }


    public void SetAlpha(float alpha)
    {
        // The cache fills lazily. After Clear, the next call collects materials again, which picks
        // up renderers added since.
        if(mats.Count == 0)
        {
            mats = CollectMeshRender(gameObject);
        }

        foreach (var mat in mats)
        {
            Color clr = mat.GetColor("_Color");
            clr.a = alpha;
            mat.SetColor("_Color", clr);
        }
    }

    public void Clear()
    {
        mats.Clear();
    }

    public void PlayFadeIn(float time, float value = 1.0f, bool zeroAlphaStart = false, System.Action onFade = null)
    {
        if(zeroAlphaStart)
        {
            SetAlpha(0.0f);
        }

        On_Fade = onFade;
        // Stops any running fade on this component so two coroutines never step alpha against each
        // other.
        StopAllCoroutines();
        StartCoroutine(FadeIn(time, value));
    }

    IEnumerator FadeIn(float time, float value = 1.0f)
    {
        if (mats.Count == 0)
        {
            mats = CollectMeshRender(gameObject);
        }

        // The start alpha comes from the first collected material only, so at least one "_Color"
        // material must exist under the object.
        Color clr = mats[0].GetColor("_Color");
        float alpha = clr.a;
        // If alpha already meets value, the loop is skipped and the callback fires at once.
        // Example: time 0.5 and deltaTime 0.02 add 0.04 per frame, so 0 to 1 takes 25 frames.
        while(alpha < value)
        {
            alpha += Time.deltaTime / time;

            // Clamping makes the last step land exactly on value, so the loop ends with that value
            // applied.
            if(alpha > value)
            {
                alpha = value;
            }
            SetAlpha(alpha);
            yield return null;
        }

        if(On_Fade != null)
        {
            On_Fade();
        }
    }

    public void PlayFadeOut(float time, float value = 0.0f, System.Action onFade = null)
    {
        On_Fade = onFade;
        StopAllCoroutines();
        StartCoroutine(FadeOut(time, value));
    }

    IEnumerator FadeOut(float time, float value = 0.0f)
    {
        if (mats.Count == 0)
        {
            mats = CollectMeshRender(gameObject);
        }

        Color clr = mats[0].GetColor("_Color");
        float alpha = clr.a;
        while (alpha > value)
        {
            // Mirrors FadeIn and subtracts deltaTime/time each frame until value is reached.
            alpha -= Time.deltaTime / time;

            if(alpha < value)
            {
                alpha = value;
            }
            SetAlpha(alpha);
            yield return null;
        }

        if (On_Fade != null)
        {
            On_Fade();
        }
    }
}
