/*
 * Links the signed-in game account to a Google, Facebook or Twitter login from inside a popup. A
 * platform button asks for confirmation, remembers the current account ID and type, and creates a
 * social auth instance whose Init calls Login. Login then chains server calls through callbacks:
 * an optional re-auth of the old account to obtain a USN, a platform check, and the platform
 * change itself. m_SocialInterface and the saved previous account are shared across those
 * callbacks, so one link attempt must finish before another starts. Failure paths show an error
 * popup, and that popup logs the social session out through Clear.
 */
using UnityEngine;
using System.IO;
using fastJSON;

public class AccountLinkDialog : A2X_PopupBase
{
    public UILabel m_Title;

    string m_PrevAccountID;
    string m_PrevAccountType;
    SocialAuthInterface m_SocialInterface;

	/// <summary>
	/// Loads the dialog prefab and raises its panel depth above the caller's object so it draws on
	/// top of it.
	/// </summary>
	public static AccountLinkDialog Create(MonoBehaviour under)
	{
        string resName = "Prefabs/UI_Rsc/Login/AccountLinkDialog_and";
        GameObject newDlg = A2X_UI_Base.AddUIFromResource<AccountLinkDialog>(resName).gameObject;
        UI_Utill.SetPanelDepthUp(under.gameObject, newDlg);
        return newDlg.GetComponent<AccountLinkDialog>();
	}

	void Awake()
	{
        Init();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

    void Init()
    {
        // Shows which account type is currently linked and marks that platform's button as linked.
        m_Title.text = LocalizeManager.Translate("KEY_LoginAccountType", UserAccount.accountTYPE);
        
        GameObject btn = GetButton(UserAccount.accountTYPE);
        SetButtonState(btn, true);
    }

    /// <summary>
    /// Maps an account type string to the matching child button; any other type returns null, which
    /// SetButtonState ignores.
    /// </summary>
    GameObject GetButton(string type)
    {
        GameObject obj = null;

        if (type == PLATFORM_ACCOUNT_TYPE.Google.ToString())
        {
            obj = UI_Utill.findGameObjectRecursively(gameObject, "Google");
        }
        else if (type == PLATFORM_ACCOUNT_TYPE.Facebook.ToString())
        {
            obj = UI_Utill.findGameObjectRecursively(gameObject, "FaceBook");
        }
        else if (type == PLATFORM_ACCOUNT_TYPE.Twitter.ToString())
        {
            obj = UI_Utill.findGameObjectRecursively(gameObject, "Twitter");
        }

        return obj;
    }

    /// <summary>
    /// A linked button has its UIButton disabled so it can't be pressed again, and its "Label"
    /// child shown; passing false reverses both.
    /// </summary>
    void SetButtonState(GameObject go, bool isLinked)
    {
        if (go == null) return;

        UIButton btnCom = go.GetComponent<UIButton>();
        if (btnCom != null)
        {
            btnCom.enabled = !isLinked;
        }
        GameObject objLbl = UI_Utill.findGameObjectRecursively(go, "Label");
        if (objLbl != null)
        {
            objLbl.SetActive(isLinked);
        }
    }

	public void OnBtnGoogle()
	{
        ChangePlatform(PLATFORM_ACCOUNT_TYPE.Google);
	}

	public void OnBtnFacebook()
	{
        ChangePlatform(PLATFORM_ACCOUNT_TYPE.Facebook);
	}

    public void OnBtnTwitter()
    {
        ChangePlatform(PLATFORM_ACCOUNT_TYPE.Twitter);
    }

    void ChangePlatform(PLATFORM_ACCOUNT_TYPE type)
    {
        string title = LocalizeManager.Translate("KEY_AccountLinking");
        string body = LocalizeManager.Translate("KEY_DoYouLinkAccount");
        // Only the OK callback is supplied, so cancelling starts nothing. The previous account is
        // captured before the new instance replaces m_SocialInterface, because the old-account
        // re-auth and the button reset after a successful change both need it.
        PopTitleMsgBox.Pop(title, body, PopTitleMsgBox.MT_OK_CANCEL, (x) =>
            {
                m_PrevAccountID = UserAccount.accountID;
                m_PrevAccountType = UserAccount.accountTYPE;

                m_SocialInterface = PlatformServiceInst.CreateSocialAuthInstance(type);
                m_SocialInterface.Init(Login);
            });
    }

	public void OnBtnGuestCode()
	{
        // The guest code dialog is raised above this one before this one is closed and destroyed.
        var dlg = GuestCodeIssuedDialog.Create();
        UI_Utill.SetPanelDepthUp(gameObject, dlg.gameObject);
        OnClose();
	}

    public void Login()
    {
        // The wait indicator stays up across the chained requests and is hidden by whichever
        // callback ends the chain.
        WaitPrgs.show(true);
        m_SocialInterface.Login((rcode, data) =>
        {
            if (rcode == 0)
            {
                // Without a USN the server is first asked to authenticate the previous account;
                // its reply supplies the USN that REQ_ChangePlatform later sends.
                if (UserAccount.USN.IsNullOrEmpty())
                {
                    ClientNet.webServer.REQ_Auth(m_PrevAccountID, m_PrevAccountType, OnAuth_OldAccount);
                }
                else
                {
                    REQAuth_NewAccount();
                }
            }
            else
            {
                "Login - Failed".LogWarning();
                ShowFailedPopupMsg();

                WaitPrgs.hide();
            }
        });
    }

    /// <summary>
    /// On success stores the returned "usn" and continues to the platform check.
    /// </summary>
    void OnAuth_OldAccount(int rcode, JsonData data)
    {
        if (rcode == 0)
        {
            UserAccount.USN = data.GetString("usn");
            REQAuth_NewAccount();
        }
        else
        {
            "OnAuth_OldAccount - Failed".LogWarning();
            ShowFailedPopupMsg(rcode);

            WaitPrgs.hide();
        }
    }

    /// <summary>
    /// Asks the server about the ID and type of the account just logged in through the social SDK.
    /// </summary>
    void REQAuth_NewAccount()
    {
        string id = m_SocialInterface.GetLoginID();
        string type = PlatformServiceInst.GetSocialType(m_SocialInterface).ToString();

        ClientNet.webServer.REQ_AccountCheckPlatform(id, type, OnCheckPlatform);
    }

    void OnCheckPlatform(int rcode, JsonData data)
    {
        // Code 1000 goes straight to the change; code 0 hides the wait indicator and asks the user
        // first, with OK relabelled as the linking action. Cancel logs the new social session out.
        if (rcode == 1000)
        {
            REQ_ChangePlatform();
        }
        else if (rcode == 0)
        {
            string strTitle = LocalizeManager.Translate("KEY_AccountChangeConfirm");
            string strMsg = LocalizeManager.Translate("KEY_AccountChangeConfirmMsg");
            WaitPrgs.hide();
            var msgBox = PopTitleMsgBox.Pop(strTitle, strMsg, PopTitleMsgBox.MT_OK_CANCEL, OnAccountLinkWithUsedAccount, (obj) =>
                {
                    Clear();
                });
            string lbl = LocalizeManager.Translate("KEY_AccountLinking");
            msgBox.SetOkButtonLabel(lbl);
        }
        else
        {
            "OnCheckPlatform - Failed".LogWarning();
            ShowFailedPopupMsg(rcode);

            WaitPrgs.hide();
        }
    }

    void REQ_ChangePlatform()
    {
        // Sends the current USN together with the new login ID and type.
        string prevUsn = UserAccount.USN;
        string id = m_SocialInterface.GetLoginID();
        string type = PlatformServiceInst.GetSocialType(m_SocialInterface).ToString();
        ClientNet.webServer.REQ_ChangePlatform(id, type, prevUsn, OnChangePlatform);
    }

    /// <summary>
    /// OK handler of the confirmation in OnCheckPlatform; the indicator is shown again because it
    /// was hidden before the prompt.
    /// </summary>
    void OnAccountLinkWithUsedAccount(object obj)
    {
        WaitPrgs.show(true);
        REQ_ChangePlatform();
    }

    void OnChangePlatform(int rcode, JsonData data)
    {
        if (rcode == 0)
        {
            // The local account is switched and saved before the relogin. Buttons move from the
            // type saved in ChangePlatform to the new one.
            UserAccount.accountID = m_SocialInterface.GetLoginID();
            UserAccount.accountTYPE = PlatformServiceInst.GetSocialType(m_SocialInterface).ToString();
            UserAccount.SaveAccount();

            m_Title.text = LocalizeManager.Translate("KEY_LoginAccountType", UserAccount.accountTYPE);

            SetButtonState(GetButton(m_PrevAccountType), false);
            SetButtonState(GetButton(UserAccount.accountTYPE), true);

            string title = LocalizeManager.Translate("KEY_AccountChangeSuccess");
            string body = LocalizeManager.Translate("KEY_AccountChangeSuccessMsg", UserAccount.accountTYPE);
            PopTitleMsgBox.Pop(title, body);

            // The shared social instance is replaced by this dialog's instance, so later code uses
            // the newly linked platform.
            PlatformServiceInst.ClearSocialInstance();
            PlatformServiceInst.InitSocialInstance(m_SocialInterface);

            UI_Utill.Get().Relogin();
        }
        else
        {
            "OnChangePlatform - Failed".LogWarning();
            ShowFailedPopupMsg(rcode);
        }

        // Runs on both outcomes.
        WaitPrgs.hide();
    }

    /// <summary>
    /// The default -1 means no server code; any other code appends its error text to the message.
    /// Clear is called so the half-finished social login does not stay signed in.
    /// </summary>
    void ShowFailedPopupMsg(int rcode = -1)
    {
		string title = LocalizeManager.Translate("KEY_AccountChangeFailed");
		string body = LocalizeManager.Translate("KEY_AccountChangeFailedMsg");
		if (rcode != -1)
			body += "\n" + LocalizeManager.GetErrorString(rcode);
    
        AudioLive.PlayClip("UI_Menu_Error_00");
        PopTitleMsgBox.Pop(title, body);

        Clear();
    }

    void Clear()
    {
        // Release runs only inside the Logout callback, after logout reports back; with no
        // instance created yet nothing happens.
        if (m_SocialInterface != null)
        {
            m_SocialInterface.Logout((rcode, data) =>
            {
                m_SocialInterface.Release();
            });
        }
    }

    public override void OnClosePopup()
    {
        OnClose();
    }

    public void OnClose()
	{
        // Listeners of this event name hear of the close before the object is destroyed.
        EventManager.dispatchEvent("AccountLinkDialog destroy", null);
        Destroy(gameObject);
	}
}
