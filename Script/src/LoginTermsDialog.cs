/*
 * Terms dialog shown before a first login. The terms button opens GameSetting.WebSite plus
 * URLRules in a web view. OK sets the static IsTermsAccept flag, then opens FirstLoginDialog when
 * logging is on or starts a guest login directly, and closes itself. Cancel closes without setting
 * the flag.
 */
using UnityEngine;

using fastJSON;

public class LoginTermsDialog : A2X_PopupBase
{
    public static bool IsTermsAccept = false;

    public static void Create()
    {
        string rscPath = "Prefabs/UI_Rsc/Login/LoginTermsDialog";
        var dlg = A2X_UI_Base.AddUIFromResource<LoginTermsDialog>(rscPath);
    }

    void Awake()
    {

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    
    public void OnBtnTerms()
    {
        PopWebView.Pop(GameSetting.WebSite + GameSetting.URLRules, LM.Tr("KEY_GameTerms"), this);
    }

    public void OnBtnOK()
    {
        IsTermsAccept = true;
        if (A2X.isLog())
            FirstLoginDialog.Create();
        else
            FirstLoginDialog.GuestLogin();
        GameObject.Destroy(gameObject);
    }

    public void OnBtnCancel()
    {
        GameObject.Destroy(gameObject);
    }
}
