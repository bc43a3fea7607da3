/*
 * The login screen panel. It shows version text, loading progress, and either start buttons for a
 * first login or a touch-to-start area for a returning player. A touch checks whether a social
 * login is still needed. If it is, it sets up the platform from the stored account type and logs
 * in; otherwise it calls On_Touch directly. The other buttons open the continue, terms, menu,
 * download, account-link and cache-clear dialogs.
 */
using UnityEngine;
using System;
using ClientCommon;
using fastJSON;

public class LoginPanel : Panel
{
    public GameObject m_StartButtons;
    public GameObject m_MenutButtons;

    public UILabel      lbl_PrgsMsg;
    public UISlider     prgs_LoadingPrgs;
    public UISlider     prgs_DataPrgs;
    public GameObject   m_TouchBg;
    public GameObject   m_Progress;

    public UILabel lbl_Version;

    /// <summary>
    /// Set by the owner of the panel. It is called when a touch needs no login, or after a login
    /// started from a touch succeeds.
    /// </summary>
    public System.Action On_Touch;

    public GameObject m_DataRecoveryButton;
    public GameObject m_CacheClearButton;

    // Use this for initialization
    void Start()
    {
        prgs_LoadingPrgs.value = 0;
        prgs_DataPrgs.value = 0;

        // The text is the translated bundle version plus "." plus the version code, for example
        // 1.2 and code 34 give "1.2.34" inside the translated format.
        lbl_Version.text = LocalizeManager.Translate("KEY_Version", GameSetting.BundleVersion);
        lbl_Version.text += "." + GameSetting.BundleVersionCode;

        if (A2X.isLog())
            lbl_Version.text += "\nlocal_version : " + EditedBuildOption.ApkBuildDate.ToString();

        // The server name is appended for any connect target except the two live services. With
        // logging on, a 5-second notice also shows the name with "Service_jp_" removed.
        if (EditedBuildOption.ConnectServer != ServerConnect.Service_jp_live &&
            EditedBuildOption.ConnectServer != ServerConnect.Service_tw_live)
        {
            lbl_Version.text += "\n" + EditedBuildOption.ConnectServer.ToString();

            if (A2X.isLog())
            {
                var str = EditedBuildOption.ConnectServer.ToString();
                str = str.Replace("Service_jp_", string.Empty);
                popSmallNotice.Pop("Connecting srv : " + str, 5f);
            }
        }
    }

    public void ShowMenuButton()
    {
        m_MenutButtons.SetActive(true);
    }

    public void ShowLogin(bool isFirstLogin)
    {
        // Returning players get the touch area and the recovery and cache-clear buttons.
        // First-time players get the start buttons only.
        if (isFirstLogin == false)
        {
            m_TouchBg.SetActive(true);
            m_DataRecoveryButton.SetActive(true);
            m_CacheClearButton.SetActive(true);
        }
        else
        {
            m_StartButtons.SetActive(true);
        }
        // Permissions are requested with a null callback every time ShowLogin runs.
        NoodlePermissionGranter.GrantAll(null);
    }

    public void HideLogin()
    {
        // The data recovery and cache-clear buttons are not hidden here.
        m_TouchBg.SetActive(false);
        m_StartButtons.SetActive(false);
        m_MenutButtons.SetActive(false);
    }

    public void OnBtnContinueGame()
    {
        ContinueLoginDialog.Create();
    }

    public void OnBtnFirstGame()
    {
        LoginTermsDialog.Create();
    }

    public void ShowTouch(bool bShow = true)
    {
        // The null check lets this be called even when the touch background is not assigned.
        if(m_TouchBg != null)
            m_TouchBg.SetActive(bShow);
    }

    public void ShowProgress(bool show)
    {
        m_Progress.SetActive(show);
    }

    /**
    *@brief 리소스 로드 프로그레스 표시
    */
    public void LoadingPrgsInfo()
    {
        prgs_LoadingPrgs.value = ResourceDB.LoadingPrgs;
        prgs_DataPrgs.value = ResourceDB.DataPrgs;
        lbl_PrgsMsg.text = ResourceDB.LoadingMsg;

        // The data bar is hidden while its value is exactly 0 and shown otherwise. The activeSelf
        // checks skip SetActive calls when the state already matches.
        if (prgs_DataPrgs.value == 0)
        {
            if (prgs_DataPrgs.gameObject.activeSelf)
                prgs_DataPrgs.gameObject.SetActive(false);
        }
        else
        {
            if (!prgs_DataPrgs.gameObject.activeSelf)
                prgs_DataPrgs.gameObject.SetActive(true);
        }
    }

    public void OnClick_TouchScreen()
    {
        // An empty account type is normalised to NONE and the ID is cleared, so the parse below
        // always gets a value.
        if (string.IsNullOrEmpty(UserAccount.accountTYPE))
        {
            UserAccount.accountTYPE = PLATFORM_ACCOUNT_TYPE.NONE.ToString();
            UserAccount.accountID = string.Empty;
        }

        // A login is needed when a non-NONE type is stored but no social instance exists, or when
        // an instance exists without a login ID. Enum.Parse ignores case and throws if the stored
        // text is not an enum name.
        if((UserAccount.accountTYPE != PLATFORM_ACCOUNT_TYPE.NONE.ToString() && PlatformServiceInst.GetSocial() == null ) ||
            (PlatformServiceInst.GetSocial() != null && PlatformServiceInst.GetSocial().GetLoginID().IsNullOrEmpty())) 
        {
            var type = (PLATFORM_ACCOUNT_TYPE)System.Enum.Parse(typeof(PLATFORM_ACCOUNT_TYPE), UserAccount.accountTYPE, true);
            PlatformServiceInst.InitSocialInstance(type, Login);
        }
        else
        {
            if(On_Touch != null)
                On_Touch();
        }
    }

    public void Login()
    {
        // The wait indicator is skipped for Email. The hide below uses the same test, so show and
        // hide stay paired as long as the social type does not change during the login.
        if(PlatformServiceInst.GetSocialType() != PLATFORM_ACCOUNT_TYPE.Email)
        {
            WaitPrgs.show();
        }
        PlatformServiceInst.GetSocial().Login((rcode, data) =>
        {
            if (PlatformServiceInst.GetSocialType() != PLATFORM_ACCOUNT_TYPE.Email)
            {
                WaitPrgs.hide();
            }

            // A failed login calls nothing, so the panel stays where it is for another touch.
            if (rcode == 0)
            {
                On_Touch();
            }
        });
    }

    public void OnBtnMenu()
    {
        LoginMenuDialog.Create(LoginScene.Instance.IsFirstLogin);
    }

    public void OnBtnDownLoad()
    {
        AllAssetDownLoadDialog.Create();
    }

    public void OnBtnDataBackup()
    {
        AccountLinkDialog.Create(this);
    }

    public void OnBtnCacheClear()
    {
        string title = LocalizeManager.Translate("KEY_CacheClear2");
        string desc = LocalizeManager.Translate("KEY_CacheClearDesc1");
        // There are two confirmations in a row. The first box keeps isCloseOnOk false, so it stays
        // open while the second is shown. After ResourceDB.CacheClear,
        // UI_Utill.Destroy<PopTitleMsgBox>() is called.
        var pop = PopTitleMsgBox.Pop(title, desc, PopTitleMsgBox.MT_OK_CANCEL, (obj) =>
        {
            string title2 = LocalizeManager.Translate("KEY_CacheClear2");
            string desc2 = LocalizeManager.Translate("KEY_CacheClearDesc2");
            var pop2 = PopTitleMsgBox.Pop(title2, desc2, PopTitleMsgBox.MT_OK_CANCEL, (obj2) =>
            {
                ResourceDB.CacheClear();
                UI_Utill.Destroy<PopTitleMsgBox>();
            });
            pop2.SetOkButtonLabel(LocalizeManager.Translate("KEY_Clear"));
            pop2.SetCancelButtonLabel(LocalizeManager.Translate("KEY_Close"));
        });

        pop.isCloseOnOk = false;
        pop.SetOkButtonLabel(LocalizeManager.Translate("KEY_Clear"));
        pop.SetCancelButtonLabel(LocalizeManager.Translate("KEY_Close"));

    }
}
