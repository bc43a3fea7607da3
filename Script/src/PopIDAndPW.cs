/*
 * Popup for typing an account ID and platform code by hand. Pop stores a caller's callback, which
 * OK hands the raw ID and platform text after a confirmation box. Awake shows the account last
 * saved in prefs. Cancel, or closing the popup, reloads UserAccount from those prefs, shows the
 * LoginPanel touch area again and clears the social instance.
 */
using UnityEngine;

public class PopIDAndPW : A2X_PopupBase
{
    public UIInput inputID;
    public UIInput inputPlatform;
    public UILabel m_CurrentIDLabel;
    private System.Action<string, string> On_Login;

    public static void Pop(System.Action<string, string> action)
    {
        GameObject obj = NGUIScene.AddChildFromRsc("Prefabs/UI_Rsc/Login/PopIDAndPW");
        // If the prefab cannot be added, no callback is stored and nothing else happens.
        if (obj == null)
            return;

        PopIDAndPW pop = obj.GetComponent<PopIDAndPW>();
        // Awake runs when the prefab is added, before this assignment, so On_Login is still null
        // during Awake.
        pop.On_Login = action;
    }

    void Awake()
    {
        var beforeID = ExtendPlayerPrefs.GetStringUTF8("accountID", string.Empty);
        var beforePlatform = ExtendPlayerPrefs.GetStringUTF8("accountTYPE", string.Empty);
        m_CurrentIDLabel.text = beforePlatform + " : " + beforeID;

        // defaultText is only the placeholder; value stays empty. Leaving the field untouched
        // therefore fails CheckPWAndID even though the old ID is shown.
        inputID.defaultText = beforeID;
        inputPlatform.defaultText = "Email";
    }

    public void OnBtnLogin()
    {
        if (CheckPWAndID())
        {
            // The confirmation text lists the ID and platform, followed by a fixed Korean question
            // saying a missing account will be created and an existing one logged in.
            string id = inputID.value + "\n";
            id += inputPlatform.value + "\n";

            id += "가 맞습니까?\n";
            id += "없는 계정이면 생성, 있는 계정이면 Login";

            PopTitleMsgBox pop = PopTitleMsgBox.Pop(string.Empty, id, PopTitleMsgBox.MT_OK_CANCEL, (obj) =>
            {
                // The inputs are read again when OK is pressed, so edits made while the box is
                // open are used.
                if (On_Login != null)
                    On_Login(inputID.value, inputPlatform.value);

                Destroy(gameObject);
            });
        }
    }

    public override void OnClosePopup()
    {
        OnBtnCancel();
    }

    public void OnBtnCancel()
    {
        LoginPanel panel = NGUIScene.GetUIRoot().GetComponentInChildren<LoginPanel>();
        panel.ShowTouch(true);

        ClientCommon.UserAccount.accountID = ExtendPlayerPrefs.GetStringUTF8("accountID", string.Empty);
        ClientCommon.UserAccount.accountTYPE = ExtendPlayerPrefs.GetStringUTF8("accountTYPE", string.Empty);

        // If either stored value is empty, the type becomes NONE while the ID keeps whatever was
        // read.
        if(string.IsNullOrEmpty(ClientCommon.UserAccount.accountID) || string.IsNullOrEmpty(ClientCommon.UserAccount.accountTYPE))
        {
            ClientCommon.UserAccount.accountTYPE = ClientCommon.PLATFORM_ACCOUNT_TYPE.NONE.ToString();
        }

        PlatformServiceInst.ClearSocialInstance();
        Destroy(gameObject);
    }

    /// <summary>
    /// Only the ID is checked. An empty platform still passes, and FirstLoginDialog.OnBtnMailLogin
    /// maps it to "Email".
    /// </summary>
    bool CheckPWAndID()
    {
        string id = inputID.value;

        if (string.IsNullOrEmpty(id))
        {
            PopTitleMsgBox pop = PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_InputID"), "MT_OK");
            return false;
        }

        return true;
    }

    public void OnGuestLogin()
    {
        string desc = "Guest로 로그인 하시겠습니까?";

        PopTitleMsgBox pop = PopTitleMsgBox.Pop(string.Empty, desc, PopTitleMsgBox.MT_OK_CANCEL, (obj) =>
        {
            if (On_Login != null)
                On_Login(string.Empty, "gu");
            Destroy(gameObject);
        });
    }
}
