using System;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using UnityEngine;



public class SocialAuth_GooglePlay : MonoBehaviour, SocialAuthInterface
{
    private static SocialAuthInterface _instance = null;
    public static SocialAuthInterface InitInstance()
    {
        if (_instance == null)
        {
            GameObject obj = new GameObject("SocialAuth_GooglePlay");
            GameObject.DontDestroyOnLoad(obj);
            _instance = obj.AddComponent<SocialAuth_GooglePlay>();
        }


        return _instance;
    }

    public static PlayGamesPlatform GetInst()
    {
        if (PlayGamesPlatform.Instance == null || PlayGamesPlatform.Instance.IsAuthenticated() == false)
        {
            A2X.LogError("PlayGamesPlatform.Instance == null");
        }

        return PlayGamesPlatform.Instance;
    }

    void OnDestroy()
    {
    }


    //---------------------------------
    public void Init(Action onInitComplete = null, Action onHideUnity = null)
    {
#if UNITY_ANDROID
        PlayGamesPlatform.Activate();
#endif // UNITY_ANDROID

        A2X.Log("★★SocialAuth_GooglePlay - Init : " + GetLoginID());

        if (onInitComplete != null) onInitComplete();
    }
    public void ShowFloatFrame()
    {
    }

    public bool isInitialized()
    {
        return PlayGamesPlatform.Instance != null;
    }

    public string GetLoginID()
    {
        return Social.localUser.id;
    }

    public void Logout(Action<int, object> onResult)
    {
        A2X.Log("★★SocialAuth_GooglePlay - LogOut");

        PlayGamesPlatform.Instance.SignOut();

        if (onResult != null) onResult(0, "Logout Success");
    }

    public void Login(Action<int, object> onResult)
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success == true && StringExtension.IsNullOrEmpty(Social.localUser.id) == false)
            {
                A2X.Log("★★SocialAuth_GooglePlay - Login Success : " + Social.localUser.id);
                A2X.Log("★★SocialAuth_GooglePlay - Login Success : " + Social.localUser.userName);
                onResult(0, "Login Success");
            }
            else
            {
                A2X.LogWarning("★★SocialAuth_GooglePlay - Login Failed");
                onResult(1, "Login Failed");
            }
        });
    }

    public void ExitGame(Action<int, object> onResult)
    {
    }

    public void Release()
    {
        GameObject obj = this.gameObject;
        Destroy(obj);

        _instance = null;
    }
}
