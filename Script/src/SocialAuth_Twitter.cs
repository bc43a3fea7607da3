/*
 * Adapts Twitter to the sign-in interface as one object that survives scene loads; InitInstance
 * makes it, Init starts the SDK before answering, and Release clears it so the next InitInstance
 * builds a fresh one.
 */
using System;
using TwitterKit.Unity;
using UnityEngine;

/// <summary>
/// Twitter sign-in through the Twitter Kit SDK; a failed sign-in answers code 1 and the login
/// dialogs stay open for another choice.
/// </summary>
public class SocialAuth_Twitter : MonoBehaviour, SocialAuthInterface
{
    private static SocialAuthInterface _instance = null;

    public static SocialAuthInterface InitInstance()
    {
        // Repeated calls return the same object rather than making another.
        if (_instance == null)
        {
            GameObject obj = new GameObject("SocialAuth_Twitter");
            GameObject.DontDestroyOnLoad(obj);
            _instance = obj.AddComponent<SocialAuth_Twitter>();
        }
        return _instance;
    }

    public void Init(Action onInitComplete = null, Action onHideUnity = null)
    {
        Twitter.Init();
        if (onInitComplete != null) onInitComplete();
    }

    public string GetLoginID()
    {
        // Gives empty rather than null when there is no session.
        return Twitter.Session == null ? string.Empty : Twitter.Session.id;
    }

    public void Login(Action<int, object> onResult)
    {
        Twitter.LogIn(session => { if (onResult != null) onResult(0, "Login Success"); },
            error => { A2X.LogWarning("SocialAuth_Twitter - Login Failed : " + error); if (onResult != null) onResult(1, "Login Failed"); });
    }

    public void Logout(Action<int, object> onResult)
    {
        Twitter.LogOut();
        if (onResult != null) onResult(0, null);
    }

    public void Release()
    {
        // Clearing the static reference lets InitInstance build a new object later.
        Destroy(gameObject);
        _instance = null;
    }
}
