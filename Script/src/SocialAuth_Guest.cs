/*
 * Implements guest sign-in with no external service, as a lazily created singleton kept across
 * scene loads. Login copies UserAccount.accountID and reports code 0 at once, and Release destroys
 * the object and clears the singleton.
 */
using System;
using UnityEngine;

public class SocialAuth_Guest : MonoBehaviour, SocialAuthInterface
{
    private static SocialAuthInterface _instance = null;

    /// <summary>
    /// Only the first call builds the object; later calls return it until Release.
    /// </summary>
    public static SocialAuthInterface InitInstance()
    {
        if (_instance == null)
        {
            Debug.Log("SocialAuth_Guest Init");
            var go = new GameObject("SocialAuth_Guest");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<SocialAuth_Guest>() as SocialAuthInterface;
        }

        return _instance;
    }

    public void Init(System.Action onInitComplete = null, System.Action onHideUnity = null)
    {
        if (onInitComplete != null)
            onInitComplete();
    }

    public void ShowFloatFrame()
    {
    }

    public bool isInitialized()
    {
        return true;
    }

    private string user_id;
    public string GetLoginID()
    {
        return user_id;
    }

    public void ExitGame(System.Action<int, object> onResult)
    {
    }

    public void Logout(System.Action<int, object> onResult)
    {
        if (onResult != null)
            onResult(0, null);
    }

    public void Login(System.Action<int, object> onResult)
    {
        // Copied at login, so GetLoginID returns null until Login runs.
        user_id = UserAccount.accountID;
        if (onResult != null)
            onResult(0, null);
    }

    public void Release()
    {
        GameObject go = gameObject;
        GameObject.Destroy(go);
        // Without this, InitInstance would keep returning the destroyed component.
        _instance = null;
    }
}
