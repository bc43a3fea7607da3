/*
 * Two-page logout confirmation popup. Page one explains the consequences by account type; page two
 * asks the player to retype a random number before PlayerHeros.Logout(true) runs. Closing or back
 * goes from page two to page one, and from page one destroys the dialog.
 */
using UnityEngine;

public class LogOutDialog : A2X_PopupBase
{
    public GameObject m_Page1;
    public GameObject m_Page2;

    public UILabel m_Desc1;
    public UILabel m_Desc2;

    public UILabel m_AccountLabel;

    public UILabel m_RandomCount;
    public UIInput m_Input;

    public static LogOutDialog Create()
    {
        string prefabPath = "Prefabs/In_Asset/UI/Lobby/LogOutDialog";
        GameObject logoutDialog = NGUIScene.AddChild(prefabPath, true);
        return logoutDialog.GetComponent<LogOutDialog>();
    }

    void Awake()
    {
        // Guest accounts get the guest warnings and leave the account label untouched; any other
        // account type is named in that label.
        if (UserAccount.accountTYPE == PLATFORM_ACCOUNT_TYPE.Guest.ToString())
        {
            m_Desc1.text = LocalizeManager.Translate("KEY_LogoutWarning1");
            m_Desc2.text = LocalizeManager.Translate("KEY_LogoutGuest");
        }
        else
        {
            m_Desc1.text = LocalizeManager.Translate("KEY_LogoutWarning2");
            m_Desc2.text = LocalizeManager.Translate("KEY_LogoutSNS");
            m_AccountLabel.text = LocalizeManager.Translate("KEY_ThisAccountLinking", UserAccount.accountTYPE);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void OnBtnAccountLink()
    {
        // The link dialog opens with this popup as argument, then this popup closes.
        AccountLinkDialog.Create(this);
        OnClose();
    }

    public void OnBtnLogout1()
    {
        m_Page1.SetActive(false);
        m_Page2.SetActive(true);

        // Range with int arguments excludes its upper bound, so the code is always five digits,
        // 10000 to 99999.
        int rand = UnityEngine.Random.Range(10000, 100000);
        m_RandomCount.text = rand.ToString();
    }

    public void OnBtnLogout2()
    {
        // Compared as text. A mismatch shows an error box and stays on page two.
        if (m_Input.value == m_RandomCount.text)
        {
            PlayerHeros.Logout(true);
        }
        else
        {
            string str = LocalizeManager.Translate("KEY_LogoutInputError");
            PopTitleMsgBox.Pop(string.Empty, str, "MT_OK");
        }
    }

    public override void OnClosePopup()
    {
        OnBackKey();
    }

    private void OnBackKey()
    {
        if (m_Page1.activeSelf)
            OnClose();
        else
        {
            m_Page1.SetActive(true);
            m_Page2.SetActive(false);
        }
    }

    public void OnClose()
    {
        // The event is dispatched before the object is destroyed.
        EventManager.dispatchEvent("LogOutDialog destroy");
        GameObject.Destroy(gameObject);
    }
}
