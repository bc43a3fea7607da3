using System;

/// <summary>
/// A sign-in platform (Google Play, Facebook, Twitter, e-mail, guest ...). Callbacks get 0 on
/// success.
/// </summary>
public interface SocialAuthInterface
{
    void Init(Action onInitComplete = null, Action onHideUnity = null);
    string GetLoginID();
    void Login(Action<int, object> onResult);
    void Logout(Action<int, object> onResult);
    void Release();
}
