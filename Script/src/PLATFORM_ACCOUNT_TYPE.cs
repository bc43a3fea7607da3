namespace ClientCommon
{
    /// <summary>
    /// How an account signs in. The name is what is sent as "platform" and saved as accountTYPE.
    /// </summary>
    public enum PLATFORM_ACCOUNT_TYPE
    {
        NONE = 0,
        Guest,
        Email,
        Google,
        Facebook,
        Twitter,
        IOS,
    }
}
