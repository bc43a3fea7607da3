/*
 * Keeps a static registry of notice badges by m_Key, so any code can call Show or Hide by key;
 * unknown keys are only logged. Showing activates m_Scale and plays the scale tween forward, and
 * hiding plays it in reverse. A click on a sibling button, or a sibling toggle turning on, also
 * hides the badge.
 */
using UnityEngine;
using System.Collections.Generic;

public class NoticeIcon : MonoBehaviour
{
    public UISprite m_Icon;
    public GameObject m_Scale;
    public TweenScale m_twScale;
    public string m_Key;

    bool m_IsShow = false;
    UIToggle m_TargetToggle;
    public static Dictionary<string, NoticeIcon> ms_Noitces = new Dictionary<string, NoticeIcon>();

    public static void Show(string key)
    {
        if (!ms_Noitces.ContainsKey(key))
        {
            A2X.Log("NoticeIcon - key nothing : " + key);
            return;
        }
        var notice = ms_Noitces[key];
        notice.ShowIcon();
    }
    public static void Hide(string key)
    {
        if (!ms_Noitces.ContainsKey(key))
        {
            A2X.Log("NoticeIcon - key nothing : " + key);
            return;
        }
        var notice = ms_Noitces[key];
        notice.HideIcon();
    }

    void Awake()
    {
        // Dictionary.Add throws if another live badge already holds this key; OnDestroy removes
        // the entry.
        ms_Noitces.Add(m_Key, this);

        UIButton button = gameObject.transform.parent.GetComponentInChildren<UIButton>();
        if (button)
        {
            button.onClick.Add(new EventDelegate(HideIcon));
        }

        UIToggle toggle = gameObject.transform.parent.GetComponentInChildren<UIToggle>();
        if (toggle)
        {
            m_TargetToggle = toggle;
            toggle.onChange.Add(new EventDelegate(ClickToggle));
        }

        m_twScale.SetOnFinished(new EventDelegate.Callback(EndScale));
    }

    void OnDestroy()
    {
        ms_Noitces.Remove(m_Key);
    }

    public void ShowIcon()
    {
        m_IsShow = true;
        m_Scale.SetActive(true);
        m_twScale.PlayForward();
    }

    public void ClickToggle()
    {
        if (m_TargetToggle != null && m_TargetToggle.value == true)
        {
            HideIcon();
        }

    }

    public void HideIcon()
    {
        m_IsShow = false;
        m_twScale.PlayReverse();
    }

    public void EndScale()
    {
        // EndScale also runs after the forward tween, so the flag keeps a shown badge active and
        // deactivates only a hidden one.
        if (!m_IsShow)
        {
            m_Scale.SetActive(false);
        }
    }
}
