/*
 * Shows the player's user ID, their guest code and its validity date, and lets a guest account
 * request a new code. The last code and its issue time are cached in PlayerPrefs under
 * "guest_code" and "guest_code_time". Init reloads them on Awake, and a successful server reply
 * overwrites both the labels and the cache. m_GuestCodeTime also gates new requests, which are
 * refused within 60 minutes of the last issue.
 */
using UnityEngine;

using fastJSON;
using ClientCommon;

public class GuestCodeIssuedDialog : A2X_PopupBase
{
    public UILabel  m_UserIDLabel;
    public UILabel  m_GuestCodeLabel;
    public UILabel  m_ValidDateLabel;
    public UIButton m_Button;

    /// <summary>
    /// This stays at default(DateTime), the minimum value, when no time is stored. The 60-minute
    /// check then passes on the first request.
    /// </summary>
    private System.DateTime m_GuestCodeTime;
    private bool            m_IsRecvGuestCode;

    public static GuestCodeIssuedDialog Create()
    {
        string rscPath = "Prefabs/UI_Rsc/Login/GuestCodeIssuedDialog";
        return A2X_UI_Base.AddUIFromResource<GuestCodeIssuedDialog>(rscPath);
    }

    void Awake()
    {
        Init();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    private void Init()
    {
        m_UserIDLabel.text = UserAccount.accountID;

        m_GuestCodeLabel.text = PlayerPrefs.GetString("guest_code", string.Empty);
        var guestCodeTime = PlayerPrefs.GetString("guest_code_time", string.Empty);
        if(!guestCodeTime.IsNullOrEmpty())
        {
            // DateTime.Parse uses the current culture and throws FormatException if the stored
            // text cannot be parsed.
            m_GuestCodeTime = System.DateTime.Parse(guestCodeTime);
            m_ValidDateLabel.text = SetValidDate(guestCodeTime);
        }
    }

    public void OnBtnGetGusetCode()
    {
        // The account type string is compared case-sensitively with the enum name "Guest". Any
        // other type gets a notice naming the current type.
        if (UserAccount.accountTYPE != PLATFORM_ACCOUNT_TYPE.Guest.ToString())
        {
            PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_YouAreNotGuestUser", UserAccount.accountTYPE));
            return;
        }

        // Example: a code issued at 10:00 and a tap at 10:45 gives 45 minutes, which is under 60,
        // so the request is refused. At 11:00 the difference is 60 and the request goes through.
        if((System.DateTime.Now - m_GuestCodeTime).TotalMinutes < 60)
        {
            PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_GuestCodeTimeError"));
            return;
        }

        // The wait indicator stays up until OnRecvGuestCode hides it, whatever rcode comes back.
        WaitPrgs.show();
        ClientNet.webServer.REQ_GuestCode(OnRecvGuestCode);
    }

    private void OnRecvGuestCode(int rcode, JsonData data)
    {
        WaitPrgs.hide();
        // On a non-zero rcode nothing is shown, and the labels and cache keep their previous
        // values.
        if (rcode == 0)
        {
            var guestCode = data.GetString("guest_code");
            var guestCodeTime = data.GetString("guest_code_time");

            m_GuestCodeLabel.text = guestCode;
            m_GuestCodeTime = System.DateTime.Parse(guestCodeTime);
            m_ValidDateLabel.text = SetValidDate(guestCodeTime);

            A2X.Log("guest code issued : " + guestCodeTime);

            PlayerPrefs.SetString("guest_code", guestCode);
            PlayerPrefs.SetString("guest_code_time", guestCodeTime);
        }
    }

    /// <summary>
    /// Returns the localized date text rather than setting anything. The minute is formatted with
    /// "0#", so 5 becomes "05". Year, month, day and hour are passed unpadded.
    /// </summary>
    private string SetValidDate(string date)
    {
        var datetime = System.DateTime.Parse(date);
        return LocalizeManager.Translate("KEY_GuestCodeVaildDateFormat",
                                            datetime.Year,
                                            datetime.Month,
                                            datetime.Day,
                                            datetime.Hour,
                                            datetime.Minute.ToString("0#"));
    }

    public void OnClose()
    {
        GameObject.Destroy(gameObject);
    }

    public void OnBtnCopyId()
    {
        // This copies the label text, which Init filled from UserAccount.accountID.
        UniClipboard.SetText(m_UserIDLabel.text);

        // 복사되었습니다.
        string strCopey = LocalizeManager.Translate("KEY_CopyComplete");
        popSmallNotice.Pop(strCopey, 2f);
    }
    
    public void OnBtnCopyGuestCode()
    {
        UniClipboard.SetText(m_GuestCodeLabel.text);

        // 복사되었습니다.
        string strCopey = LocalizeManager.Translate("KEY_CopyComplete");
        popSmallNotice.Pop(strCopey, 2f);
    }
}
