/*
 * Wraps the Facebook Unity SDK as a social login provider, created once on a persistent
 * GameObject. Init stores the caller's callbacks and starts the SDK only if it is not already
 * running. Login either reuses the current access token or asks for read permissions, then reports
 * 0 on success, 1 on cancel or 2 on error. The user id captured on success is what GetLoginID
 * returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;



public class SocialAuth_FB : MonoBehaviour, SocialAuthInterface
{
    private static SocialAuthInterface _instance = null;
    public static SocialAuthInterface InitInstance()
    {
        if (_instance == null)
        {
            GameObject obj = new GameObject("SocialAuth_FB");
            GameObject.DontDestroyOnLoad(obj);
            _instance = obj.AddComponent<SocialAuth_FB>();
        }


        return _instance;
    }

    //---------------------------------
    public void Init(Action onInitComplete = null, Action onHideUnity = null)
    {
        // The callbacks are stored first because FB.Init reports back later through OnInitComplete
        // and OnHideUnity, which read these fields.
        _onInitComplete = onInitComplete;
        _onHideUnity = onHideUnity;

        A2X.Log("FB.Init Start");
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(OnInitComplete, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            OnInitComplete();
        }
    }

    private Action _onInitComplete;
    /// <summary>
    /// Signals app activation to Facebook on every Init, including when the SDK was already up,
    /// then forwards to the caller.
    /// </summary>
    private void OnInitComplete()
    {
        A2X.Log("OnInitComplete");
        FB.ActivateApp();

        if(_onInitComplete != null) _onInitComplete();
    }

    private Action _onHideUnity;
    /// <summary>
    /// isGameShown is only logged; the caller's callback gets no argument.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        A2X.Log("Is game showing? " + isGameShown);
        if (_onHideUnity != null) _onHideUnity();
    }

    public void ShowFloatFrame()
    {
    }

    public bool isInitialized()
    {
        return FB.IsInitialized;
    }

    private string user_id;

    public string GetLoginID()
    {
        return user_id;
    }

    public void ExitGame(Action<int, object> onResult)
    {
        if (onResult != null) onResult(0, null);
    }

    public void Logout(Action<int, object> onResult)
    {
        FB.LogOut();
        if (onResult != null) onResult(0, null);
    }

    public void Login(Action<int, object> onResult)
    {
        A2X.Log("FB.LogInWithReadPermissions Start");

        // Already logged in.
        if (FB.IsLoggedIn)
        {
            // An existing session supplies the user id without a dialog. The early return happens
            // only when onResult is set; with no callback, execution continues to a new login
            // request.
            AccessToken at = AccessToken.CurrentAccessToken;

            user_id = at.UserId;
            if (onResult != null)
            {
                A2X.Log("Already Loginned!");
                onResult(0, "Already Loginned");
                return;
            }
        }

        // Request Login.
        FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, delegate (ILoginResult result)
        {
            LoginResult res = null;
            // A result that is not a LoginResult ends up null here and is reported as error code
            // 2.
            if (result != null) res = result as LoginResult;

            if (res == null)
            {
                A2X.Log("FB.LoginCallback : Resutl is Null???");
                onResult(2, "Error : res == null");
                return;
            }

            if (res.AccessToken != null)
            {
                A2X.Log("LogInWithReadPermissions recv : " + res.AccessToken.UserId);
            }
            else
            {
                A2X.Log("LogInWithReadPermissions res.AccessToken == null");
            }


            // The outcome is tested in order: an SDK error gives 2, no active session afterwards
            // counts as a player cancel with 1, and otherwise user_id is stored and 0 is reported.
            if (res != null && res.Error != null)
            {
                A2X.Log("FB.LoginCallback : Error Response:\n" + res.Error);
                onResult(2, "Error Response:\n" + res.Error);
            }
            else if (FB.IsLoggedIn == false)
            {
                if (res.AccessToken != null)
                {
                    A2X.Log("FB.LoginCallback : " + res.AccessToken.UserId);
                }
                onResult(1, "Login canceled by Player");
            }
            else
            {
                A2X.Log("FB.LoginCallback : " + res.AccessToken.UserId);
                user_id = res.AccessToken.UserId;
                onResult(0, "Login was successful!");
            }
        });
    }

    public void Release()
    {
        GameObject obj = this.gameObject;
        Destroy(obj);

        _instance = null;
    }
}
