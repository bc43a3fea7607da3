using System;
using UnityEngine;

/// <summary>
/// Twitter sign-in. No Twitter SDK is part of this build, so Login answers failure (code 1) and
/// the login dialogs stay open for another choice.
/// </summary>
public class SocialAuth_Twitter : MonoBehaviour, SocialAuthInterface
{
    private static SocialAuthInterface _instance = null;

    public static SocialAuthInterface InitInstance()
    {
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
        if (onInitComplete != null) onInitComplete();
    }

    public string GetLoginID()
    {
        return string.Empty;
    }

    public void Login(Action<int, object> onResult)
    {
        A2X.LogWarning("SocialAuth_Twitter - Login Failed : no Twitter SDK");
        if (onResult != null) onResult(1, "Login Failed");
    }

    public void Logout(Action<int, object> onResult)
    {
        if (onResult != null) onResult(0, null);
    }

    public void Release()
    {
        Destroy(gameObject);
        _instance = null;
    }
}
