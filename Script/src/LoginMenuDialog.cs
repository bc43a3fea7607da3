using UnityEngine;

/// <summary>
/// Menu of the login screen: language, terms, guest code and, for an account already made,
/// account link and guest code issue.
/// </summary>
public class LoginMenuDialog : A2X_PopupBase
{
	public GameObject m_AccountMenu;

	public static LoginMenuDialog Create(bool isFirstLogin)
	{
		LoginMenuDialog dlg = AddUIFromResource<LoginMenuDialog>("Prefabs/UI_Rsc/Login/LoginMenuDialog");
		if (dlg == null)
			return null;
		if (dlg.m_AccountMenu != null)
			dlg.m_AccountMenu.SetActive(!isFirstLogin);
		return dlg;
	}

	public void OnBtnLanguage()
	{
		LanguageSelectDialog.Create();
	}

	public void OnBtnTerms()
	{
		LoginTermsDialog.Create();
	}

	public void OnBtnGuestCodeInput()
	{
		GuestCodeInputDialog.Create();
	}

	public void OnBtnGuestCodeIssue()
	{
		GuestCodeIssuedDialog dlg = GuestCodeIssuedDialog.Create();
		if (dlg != null)
			UI_Utill.SetPanelDepthUp(gameObject, dlg.gameObject);
	}

	public void OnBtnAccountLink()
	{
		AccountLinkDialog.Create(this);
	}

	public void OnBtnClose()
	{
		OnClosePopup();
	}
}
