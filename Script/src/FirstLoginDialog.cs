/*
 * Shows the first-login choices and drives the login that follows. Each provider button sets up
 * the social instance for that platform and passes Login as the callback. Login signs in with the
 * provider and, on success, asks the server for authentication with OnAuth as the handler. OnAuth
 * then lets the player continue with the existing account, which goes to ContinueLoginDialog, or
 * start fresh, which leads to device creation. The mail login path skips the provider and takes a
 * typed ID and platform code from PopIDAndPW.
 */
using UnityEngine;

using fastJSON;
using ClientCommon;

public class FirstLoginDialog : A2X_PopupBase 
{
	
	public UIButton		m_btnTest;
	
    public static void Create()
    {
        string rscPath = "Prefabs/UI_Rsc/Login/FirstLoginDialog";
        A2X_UI_Base.AddUIFromResource<FirstLoginDialog>(rscPath);
    }

	void Awake()
	{
		// The test button is switched on only when A2X.isLog() is true. Otherwise it keeps
		// whatever active state the prefab gives it.
		if (A2X.isLog())
		{
			m_btnTest.gameObject.SetActive(true);
		}
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void OnBtnGoogleLogin()
    {
        PlatformServiceInst.InitSocialInstance(PLATFORM_ACCOUNT_TYPE.Google, Login);
    }
    
    public void OnBtnFacebookLogin()
    {
        PlatformServiceInst.InitSocialInstance(PLATFORM_ACCOUNT_TYPE.Facebook, Login);
    }

    public void OnBtnTwitterLogin()
    {
        PlatformServiceInst.InitSocialInstance(PLATFORM_ACCOUNT_TYPE.Twitter, Login);
    }

    public void OnBtnGuestLogin()
    {
        PlatformServiceInst.InitSocialInstance(PLATFORM_ACCOUNT_TYPE.Guest, Login);
    }

    public static void GuestLogin()
    {
        // This is a static guest path that needs no dialog instance, so there is nothing to close.
        // LoginTermsDialog uses it when logging is off. A failed social login does nothing here.
        PlatformServiceInst.InitSocialInstance(PLATFORM_ACCOUNT_TYPE.Guest, () =>
        {
            PlatformServiceInst.GetSocial().Login((rcode, data) =>
            {
                if (rcode == 0)
                {
                    LoginScene.REQ_Auth(OnAuth);
                }
            });
        });
    }


    public void OnBtnMailLogin()
    {
        PopIDAndPW.Pop((id, platform) =>
        {
            // The platform text is lowercased before it is compared. Short codes map to the same
            // account types as full names: "gu" and "guest" both give "Guest". "ios" gives "IOS".
            // Any other text, including an empty one, falls through to "Email".
            if(platform.ToLower() == "go" || platform.ToLower() == "google")
            {
                LoginScene.SetAccountInfo(id, "Google");
            }
            else if (platform.ToLower() == "ios")
            {
                LoginScene.SetAccountInfo(id, "IOS");
            }
            else if (platform.ToLower() == "fb" || platform.ToLower() == "facebook")
            {
                LoginScene.SetAccountInfo(id, "Facebook");
            }
            else if (platform.ToLower() == "tw" || platform.ToLower() == "twitter")
            {
                LoginScene.SetAccountInfo(id, "Twitter");
            }
            else if (platform.ToLower() == "gu" || platform.ToLower() == "guest")
            {
                LoginScene.SetAccountInfo(id, "Guest");
            }
            else
            {
                LoginScene.SetAccountInfo(id, "Email");
            }
            
            // The dialog is closed right after the request is sent, before OnAuth receives the
            // reply.
            ClientNet.webServer.REQ_Auth(OnAuth);
            OnClose();
        });
    }

    public void Login()
    {
        PlatformServiceInst.GetSocial().Login((rcode, data) =>
        {
            if (rcode == 0)
            {
                LoginScene.REQ_Auth(OnAuth);
                // The dialog closes only on success. A failed provider login leaves it open so the
                // player can pick another option.
                OnClose();
            }
        });
    }

    public static void OnAuth(int rcode, JsonData data)
    {
        if(rcode == 0)
        {
            // OK continues with the account found by the server. Cancel opens a second
            // confirmation before a new device account is created.
            PopTitleMsgBox popMsg = PopTitleMsgBox.Pop(string.Empty,
            LocalizeManager.Translate("KEY_DoYouPlayThisAccount_HaveAccount"), PopTitleMsgBox.MT_OK_CANCEL,
            (obj) =>
            {
                ContinueLoginDialog.OnAuth(rcode, data);
            },
            (obj) =>
            {
                PopTitleMsgBox popMsg2 = PopTitleMsgBox.Pop(string.Empty,
                LocalizeManager.Translate("KEY_DoYouPlayThisAccount_HaveAccount2"), PopTitleMsgBox.MT_OK_CANCEL,
                (obj2) =>
                {
                    // Only OK on this second box creates a device account. It has no cancel
                    // handler, so cancelling there does nothing.
                    REQ_DeviceCreate(true);
                });

                popMsg2.SetOkButtonLabel(LocalizeManager.Translate("KEY_GameStart"));
            });

            popMsg.SetOkButtonLabel(LocalizeManager.Translate("KEY_ContinueStart"));
            popMsg.SetCancelButtonLabel(LocalizeManager.Translate("KEY_Start2"));
        }
        else
            LoginScene.Instance.On_Auth(rcode, data);
    }

    private static void REQ_DeviceCreate(bool is_new_platform)
    {
        // This uses whatever ID and type UserAccount holds at call time and passes the reply to
        // LoginScene.Instance.On_DeviceCreate.
        ClientNet.webServer.REQ_DeviceCreate(UserAccount.accountID, UserAccount.accountTYPE, is_new_platform, LoginScene.Instance.On_DeviceCreate);
    }

    public void OnClose()
    {
        GameObject.Destroy(gameObject);
    }
}
