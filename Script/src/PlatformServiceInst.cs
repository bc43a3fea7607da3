/*
 * Holds the platform, purchase, social-login and Facebook-link instances in static fields and
 * hands them out. Each Init method creates its instance once and returns early afterwards.
 * InitSocialInstance instead replaces the login instance when a different account type is asked
 * for, logging the old one out first. Native calls reach the platform service only after
 * InitInstance; before that they do nothing and return the default value.
 */
using UnityEngine;

public class PlatformServiceInst
{
    static IPlatformService _instance;
    static SocialAuthInterface _socialInstance;
    static IAPInterface _IAPinstance = null;
    static SocialAuthInterface _facebookLinkerInstance;


    /// <summary>
    /// auth 로그아웃 하기, 유저정보 제거됨
    /// </summary>
    public static void ClearSocialInstance()
    {
        if (_socialInstance != null)
        {
            A2X.Log("PlatformServiceInst logout & Clear : " + GetSocialType());

            // The field is cleared at once while Logout runs. The old instance is kept in a local
            // so Release still runs when the logout callback fires.
            SocialAuthInterface _tempInst = _socialInstance;
            _tempInst.Logout((rcode, data) =>
            {
                _tempInst.Release();
            });
            _socialInstance = null;
        }       
    }

    public static void InitInstance()
    {
        if (_instance != null)
        {
            return;
        }
        _instance = PlatformService.Instance;
        _instance.Init();
    }
    public static IPlatformService Get()
    {
        return _instance;
    }

    public static void InitIAP_Instance()
    {
        if (_IAPinstance != null)
        {
            return;
        }
        _IAPinstance = IAP_OpenIAB.InitInstance();
        _IAPinstance.Init();
    }
    public static IAPInterface GetIAP()
    {
        // Called before InitIAP_Instance, this logs an error and initializes on demand.
        if (_IAPinstance == null)
        {
            A2X.LogError("IAPInterface is Null !!!");
            InitIAP_Instance();
        }
        return _IAPinstance;
    }

    /// <param name="acType"> 타입 바꾸면 Set 됨</param>
    /// <param name="onInitComplete"> init 콜백</param>
    public static void InitSocialInstance(PLATFORM_ACCOUNT_TYPE acType, System.Action onInitComplete = null)
    {
        // The same account type already set calls onInitComplete at once without re-initializing.
        // A different type logs the old instance out and then creates a new one, whose Init
        // receives onInitComplete.
        if(_socialInstance != null)
        {
            if(GetSocialType() == acType)
            {
                A2X.Log("PlatformServiceInst Already initialized!!! " + acType);
                if (onInitComplete != null)
                    onInitComplete();
                return;
            }
            else
            {
                ClearSocialInstance();
            }
        }

        _socialInstance = CreateSocialAuthInstance(acType);
        _socialInstance.Init(onInitComplete);
    }

    /// <summary>
    /// Native 호출
    /// JAVA 쪽에서 매치 되는 메소드가 있어야 함.
    /// </summary>
    /// <param name="method"> CamelCase로 명시해줌</param>
    public static void NativeCall(string method, params object[] args)
    {
        // The call is skipped when InitInstance has not run.
        if (_instance == null) return;
        A2X.Log("Call : " + method);
        _instance.NativeCall(method, args);
    }

    /// <summary>
    /// Native 호출
    /// JAVA 쪽에서 매치 되는 메소드가 있어야 함.
    /// </summary>
    /// <param name="method">CamelCase로 명시해줌</param>
    public static T NativeCallReturn<T>(string method, params object[] args)
    {
        // Returns default(T) without calling when InitInstance has not run.
        if (_instance == null) return default(T);
        A2X.Log("Call : " + method);
        return _instance.NativeCallReturn<T>(method, args);
    }

    public static void InitSocialInstance(SocialAuthInterface social)
    {
        // Replaces the login instance directly, without Init and without logging out or releasing
        // any previous one.
        _socialInstance = social;
    }

    /// <summary>
    /// 인증 인터페이스
    /// </summary>
    /// <param name="acType">필수 파라메터</param>
    public static SocialAuthInterface CreateSocialAuthInstance(PLATFORM_ACCOUNT_TYPE acType)
    {
        // Types not listed here, including NONE and IOS, fall back to the dummy instance.
        if (acType == PLATFORM_ACCOUNT_TYPE.Google)
        {
            return SocialAuth_GooglePlay.InitInstance();
        }
        else if (acType == PLATFORM_ACCOUNT_TYPE.Facebook)
        {
            return SocialAuth_FB.InitInstance();
        }
        else if (acType == PLATFORM_ACCOUNT_TYPE.Email)
        {
            return SocialAuth_Email.InitInstance();
        }
        else if (acType == PLATFORM_ACCOUNT_TYPE.Guest)
        {
            return SocialAuth_Guest.InitInstance();
        }
        else if (acType == PLATFORM_ACCOUNT_TYPE.Twitter)
        {
            return SocialAuth_Twitter.InitInstance();
        }

        return SocialAuth_Dummy.InitInstance();
    }

    /// <summary>
    /// The Facebook linker is separate from the login instance, so it can exist while another
    /// account type is logged in.
    /// </summary>
    public static void InitFacebookLinker()
    {
        if(_facebookLinkerInstance != null)
        {
            return;
        }

        _facebookLinkerInstance = SocialAuth_FB.InitInstance();
        _facebookLinkerInstance.Init();
    }

    public static SocialAuthInterface GetSocial()
    {
        return _socialInstance;
    }
    public static PLATFORM_ACCOUNT_TYPE GetSocialType()
    {
        return GetSocialType(_socialInstance);
    }

    public static PLATFORM_ACCOUNT_TYPE GetSocialType(SocialAuthInterface social)
    {
        // Maps the concrete class back to an account type. The dummy instance reports Guest, while
        // null or an unlisted class reports NONE.
        if (social == null)
        {
            return PLATFORM_ACCOUNT_TYPE.NONE;
        }
        else if (social is SocialAuth_GooglePlay)
        {
            return PLATFORM_ACCOUNT_TYPE.Google;
        }
        else if (social is SocialAuth_IOS_GameCenter)
        {
            return PLATFORM_ACCOUNT_TYPE.IOS;
        }
        else if (social is SocialAuth_FB)
        {
            return PLATFORM_ACCOUNT_TYPE.Facebook;
        }
        else if (social is SocialAuth_Twitter)
        {
            return PLATFORM_ACCOUNT_TYPE.Twitter;
        }
        else if (social is SocialAuth_Email)
        {
            return PLATFORM_ACCOUNT_TYPE.Email;
        }
        else if (social is SocialAuth_Guest)
        {
            return PLATFORM_ACCOUNT_TYPE.Guest;
        }
        else if (social is SocialAuth_Dummy)
        {
            return PLATFORM_ACCOUNT_TYPE.Guest;
        }

        return PLATFORM_ACCOUNT_TYPE.NONE;
    }

    public static SocialAuthInterface GetFacebookLinker()
    {
        // Logs when the linker was never created and still returns null.
        if (_facebookLinkerInstance == null)
        {
            A2X.LogError("_facebookLinkerInstance is Null !!!");

        }
        return _facebookLinkerInstance;
    }
}
