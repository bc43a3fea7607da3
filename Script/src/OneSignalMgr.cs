using System.Collections.Generic;
using fastJSON;

/// <summary>
/// Push notifications through OneSignal. jsnResult is the push_meta sent with /account/auth: the
/// device's OneSignal ids once the SDK reports them, else empty.
/// </summary>
public class OneSignalMgr
{
    public static JsonData jsnResult = new JsonData();

    static OneSignalMgr()
    {
        OneSignal.IdsAvailable((userId, pushToken) =>
        {
            jsnResult["player_id"] = userId;
            jsnResult["push_token"] = pushToken;
        });
    }

    /// <summary>
    /// Tags this device with the signed-in player, so pushes can target them.
    /// </summary>
    public static void SendDefaultTags()
    {
        Dictionary<string, string> tags = new Dictionary<string, string>();
        tags.Add("usn", UserAccount.USN);
        tags.Add("server", EditedBuildOption.ConnectServer.ToString());
        if (PlayerHeros.Player != null)
            tags.Add("nick_name", PlayerHeros.Player.Status.NAME);
        OneSignal.SendTags(tags);
    }
}
