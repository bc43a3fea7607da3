/*
 * Restores game data from a user ID and a guest code that the player types in. When both fields
 * are filled, the ID is recorded as a Guest account and REQ_Auth_GuestCode is sent. On success the
 * dialog destroys itself and shows a success box; its OK passes the result to LoginScene and
 * removes any open ContinueLoginDialog. On failure it plays an error sound and shows a message
 * chosen by rcode.
 */
using UnityEngine;

using fastJSON;
using ClientCommon;

public class GuestCodeInputDialog : A2X_PopupBase 
{
    public UIInput m_UserIDInput;
    public UIInput m_GuestCodeInput;

    public static void Create()
    {
        string rscPath = "Prefabs/UI_Rsc/Login/GuestCodeInputDialog";
        A2X_UI_Base.AddUIFromResource<GuestCodeInputDialog>(rscPath);
    }

    void Awake()
    {

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void OnBtnGetGameData()
    {
        var userID = m_UserIDInput.value;
        var guestCode = m_GuestCodeInput.value;

        // Both fields must be non-empty. Otherwise an error box is shown and no request is sent.
        if(userID.IsNullOrEmpty() || guestCode.IsNullOrEmpty())
        {
            string title = LocalizeManager.Translate("KEY_GetGameDataFailed");
            PopTitleMsgBox.Pop(title, LocalizeManager.Translate("KEY_ERROR_NoInputGuestCode"));
            return;
        }

        // The account info is set before the request, so it stays set even if authentication then
        // fails.
        LoginScene.SetAccountInfo(userID, PLATFORM_ACCOUNT_TYPE.Guest.ToString());

        ClientNet.webServer.REQ_Auth_GuestCode(userID, guestCode, OnRecvAuth);
    }

    private void OnRecvAuth(int rcode, JsonData data)
    {
        if (rcode == 0)
        {
            // The message box callback below captures rcode and data. It does not depend on this
            // dialog object, which is being destroyed.
            GameObject.Destroy(gameObject);

            string title = LocalizeManager.Translate("KEY_GetGameDataSuccess");
            string msg = LocalizeManager.Translate("KEY_GetGameDataSuccessMsg");
            PopTitleMsgBox.Pop(title, msg, "MT_OK", (obj)=>
            {
                LoginScene.Instance.On_Auth(rcode, data);

                var continueLoginDialog = GameObject.FindObjectOfType<ContinueLoginDialog>();
                if (continueLoginDialog != null)
                    GameObject.Destroy(continueLoginDialog.gameObject);
            });
        }
        else
        {
            string title = LocalizeManager.Translate("KEY_GetGameDataFailed");
            string msg = string.Empty;

            // Codes 1000 and 1100 show the invalid-guest-ID text. Codes 1700 and 1701 use
            // LocalizeManager.GetErrorString. Every other code gets the generic failure text.
            if (rcode == 1000 || rcode == 1100)
            {
                msg = LocalizeManager.Translate("KEY_ERROR_InvalidGuestId");
            }
            else if (rcode == 1700 || rcode == 1701)
            {
                msg = LocalizeManager.GetErrorString(rcode);
            }
            else
            {
                msg = LocalizeManager.Translate("KEY_GetGameDataFailedMsg");
            }
            AudioLive.PlayClip("UI_Menu_Error_00");
            PopTitleMsgBox.Pop(title, msg);
        }
    }

    public void OnClose()
    {
        GameObject.Destroy(gameObject);
    }
}
