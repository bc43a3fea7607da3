/*
 * Reference-counted loading indicator driven by static calls. Each show raises the count and ORs
 * in the requested spinner and dim flags. The first show fades the indicator in, and it fades out
 * only when hide brings the count to zero, which also resets the flags. Init creates the UI from a
 * prefab on demand and applies the current flags if shows came first. Fading tweens the gear
 * object and cancels the opposite tween, and the collider is on while shown and off during
 * fade-out.
 */
using UnityEngine;

public class WaitPrgs : MonoBehaviour
{
    private static bool ms_showRotate;
    private static bool ms_showDimmed;

    public static WaitPrgs _instance;

    public UISprite _sprDimmed;

    public GameObject gearParent;
    public BoxCollider m_Collider;
    public TweenAlpha m_twAlpha;

    private static int playType;

    private UI_Tweener tweenStart,tweenEnd;

    /// <summary>
    /// Number of outstanding show calls; reset to 0 whenever hide takes it to zero or below.
    /// </summary>
    private static int _popCount = 0;

    public static bool isShow()
    {
        return (_popCount > 0);
    }

    public static void Init()
    {
        if (_instance == null)
        {
            A2X.Log("WaitPrgs init : " + _popCount);
            GameObject obj = NGUIScene.AddChildFromRsc("Prefabs/UI_Rsc/waitPrgs");

            _instance = obj.GetComponent<WaitPrgs>();

            if (!isShow())
            {
                _instance.gameObject.SetActive(false);
            }
            else
            {
                _instance.ShowProg(ms_showRotate);
                _instance.ShowDimmed(ms_showDimmed);
            }
        }
    }

    public static void show(bool showRotate = true, bool showDimmed = false)
    {
        _popCount++;
        A2X.Log("WaitPrgs inc count : " + _popCount);

        if (_instance == null)
        {
            Init();
        }

        // Flags only accumulate while shows are outstanding, so a later show(false) cannot turn
        // off a spinner an earlier caller asked for.
        ms_showDimmed = ms_showDimmed || showDimmed;
        ms_showRotate = ms_showRotate || showRotate;     
        
        _instance.ShowProg(ms_showRotate);
        _instance.ShowDimmed(ms_showDimmed);

        // Only the first show fades in; nested shows just update the flags.
        if (_instance != null && _popCount == 1)
        {
            _instance.FadeIn();
        }
    }

    public static void hide()
    {
        _popCount--;
        if (_instance == null)
        {
            Init();
        }
        A2X.Log("WaitPrgs dec count : " + _popCount);
        // Any count at or below zero fades out, so an unmatched hide also fades out and leaves the
        // count at 0.
        if (_popCount <= 0)
        {
            _instance.FadeOut();
            _popCount = 0;
            ms_showDimmed = false;
            ms_showRotate = false;
        }
    }

    /// <summary>
    /// Drops every outstanding show at once, whatever the count.
    /// </summary>
    public static void Clear()
    {
        _popCount = 0;
        if (_instance != null)
        {
            _instance.FadeOut();
        }
        _popCount = 0;
        ms_showDimmed = false;
        ms_showRotate = false;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public void FadeIn()
    {
        if (tweenEnd != null)
        {
            Destroy(tweenEnd);
        }      

        m_Collider.enabled = true;

        gameObject.SetActive(true);

        // The fade-in tween runs only when the gear is visible and none is already running; its
        // completion clears tweenStart.
        if (gearParent.activeSelf && tweenStart == null)
        {
            tweenStart = UI_Tweener.TweenAlpha(gearParent, 0.3f, 0f, 1f, ()=> { tweenStart = null; });
        }
    }

    /// <summary>
    /// If the gear is hidden, the object is deactivated at once. Otherwise the tween's completion
    /// deactivates it and re-enables the collider for the next FadeIn.
    /// </summary>
    public void FadeOut()
    {
        if (gearParent.activeSelf == true)
        {
            m_Collider.enabled = false;

            if (tweenStart != null)
            {
                Destroy(tweenStart);
            }

            tweenEnd = UI_Tweener.TweenAlpha(gearParent, 0.3f, 1f, 0f, () =>
            {
                m_Collider.enabled = true;
                gameObject.SetActive(false);
                tweenEnd = null;
            });
        }
        else
        {
            gameObject.SetActive(false);
        }        
    }



    public void ShowProg(bool isShow)
    {
        gearParent.SetActive(isShow);
    }

    public void ShowDimmed(bool isShow)
    {
        _sprDimmed.gameObject.SetActive(isShow);
    }

}
