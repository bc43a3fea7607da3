/*
 * Offers Google, Facebook or Twitter login to continue with an existing account, or a guest code.
 * A button sets up the shared social instance with Login as its callback. A successful login sends
 * the auth request and closes the dialog at once, so the reply is handled by the static OnAuth
 * through LoginScene.Instance.
 */
using UnityEngine;
using System.IO;

public class ContinueLoginDialog : A2X_PopupBase
{
	public static void Create()
	{
        string resName = "Prefabs/UI_Rsc/Login/ContinueLoginDialog_and";
        A2X_UI_Base.AddUIFromResource<ContinueLoginDialog>(resName);
	}

	void Awake()
	{
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void OnBtnGoogleLogin()
	{
        InitSocial(PLATFORM_ACCOUNT_TYPE.Google);
	}

	public void OnBtnFacebookLogin()
	{
        InitSocial(PLATFORM_ACCOUNT_TYPE.Facebook);
	}

    public void OnBtnTwitterLogin()
    {
        InitSocial(PLATFORM_ACCOUNT_TYPE.Twitter);
    }

    void InitSocial(PLATFORM_ACCOUNT_TYPE type)
    {
        PlatformServiceInst.InitSocialInstance(type, Login);
    }

    public void Login()
    {
        PlatformServiceInst.GetSocial().Login((rcode, data) =>
        {
            if (rcode == 0)
            {
                LoginScene.REQ_Auth(OnAuth);
                OnClose();
            }
        });
    }

	public static void OnAuth(int rcode, fastJSON.JsonData data)
	{
		// Code 1000 asks the player to confirm before continuing; cancelling clears the shared
		// social instance. Any other code goes straight to LoginScene.
		if (rcode == 1000)
		{
			PopTitleMsgBox.Pop(string.Empty, 
				LocalizeManager.Translate("KEY_DoYouPlayThisAccount_NoAccount"), 
				PopTitleMsgBox.MT_OK_CANCEL,
				(obj) =>
				{
					LoginScene.Instance.On_Auth(rcode, data);
				},
				(obj) =>
				{
					PlatformServiceInst.ClearSocialInstance();
				});
		}
		else
		{
			LoginScene.Instance.On_Auth(rcode, data);
		}
	}

	public void OnBtnGuestCodeLogin()
	{
		GuestCodeInputDialog.Create();
	}

	public void OnClose()
	{
		Destroy(gameObject);
	}

	public void OnHelp()
	{
        PopWebView.Pop(GameSetting.WebSite + "translate", string.Empty, this);
	}
}
