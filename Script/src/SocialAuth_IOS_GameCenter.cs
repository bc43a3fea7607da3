/*
 * Adapts Game Center to the sign-in interface: Init and Logout only answer their callbacks, and
 * Login reports the result of authenticating the local user.
 */
using System;
using UnityEngine;

/// <summary>
/// Game Center sign-in through Unity's Social API (its default platform on iOS).
/// </summary>
public class SocialAuth_IOS_GameCenter : MonoBehaviour, SocialAuthInterface
{
    public void Init(Action onInitComplete = null, Action onHideUnity = null)
    {
        if (onInitComplete != null) onInitComplete();
    }

    public string GetLoginID()
    {
        return Social.localUser.id;
    }

    public void Login(Action<int, object> onResult)
    {
        Social.localUser.Authenticate((bool success) =>
        {
            // A success flag with an empty user id still counts as a failure, so callers get code
            // 0 only when GetLoginID has an id to return.
            bool ok = success && !string.IsNullOrEmpty(Social.localUser.id);
            A2X.Log("SocialAuth_IOS_GameCenter - Login " + (ok ? "Success : " + Social.localUser.id : "Failed"));
            if (onResult != null) onResult(ok ? 0 : 1, ok ? "Login Success" : "Login Failed");
        });
    }

    public void Logout(Action<int, object> onResult)
    {
        if (onResult != null) onResult(0, null);
    }

    public void Release()
    {
        Destroy(gameObject);
    }
}
