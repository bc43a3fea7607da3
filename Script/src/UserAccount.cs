// Every script names the account without a using of its namespace (some qualify it): one global
// using makes the name meet in all of them.
global using ClientCommon;

using Dalsanex.Net.Constants;

namespace ClientCommon
{
    /// <summary>
    /// The signed-in account: the platform id and type it signs in with (kept in PlayerPrefs), and
    /// what /account/auth answered (USN, token, lobby server address ...), kept for the session.
    /// </summary>
    public class UserAccount
    {
        const string KEY_ACCOUNT_ID = "accountID";
        const string KEY_ACCOUNT_TYPE = "accountTYPE";

        public static string accountID = string.Empty;
        public static string accountTYPE = string.Empty;

        public static string USN = string.Empty;
        public static string AuthToken = string.Empty;
        public static string LobbyIP = string.Empty;
        public static int LobbyPORT = 0;
        public static int Grade = 0;
        public static bool isDeveloper = false;
        public static bool IsFirstUser = false;
        public static ServiceEnvTypes ServType = ServiceEnvTypes.DEV;

        public static void SaveAccount()
        {
            ExtendPlayerPrefs.SetStringUTF8(KEY_ACCOUNT_ID, accountID);
            ExtendPlayerPrefs.SetStringUTF8(KEY_ACCOUNT_TYPE, accountTYPE);
        }

        public static void LoadAccount()
        {
            accountID = ExtendPlayerPrefs.GetStringUTF8(KEY_ACCOUNT_ID, string.Empty);
            accountTYPE = ExtendPlayerPrefs.GetStringUTF8(KEY_ACCOUNT_TYPE, string.Empty);
        }

        /// <summary>
        /// Forgets the saved sign-in and the session, so the next start asks how to sign in.
        /// </summary>
        public static void ClearSavingAccount()
        {
            ExtendPlayerPrefs.DeleteKey(KEY_ACCOUNT_ID);
            ExtendPlayerPrefs.DeleteKey(KEY_ACCOUNT_TYPE);
            accountID = string.Empty;
            accountTYPE = PLATFORM_ACCOUNT_TYPE.NONE.ToString();
            USN = string.Empty;
            AuthToken = string.Empty;
        }
    }
}
