/// <summary>
/// Options set per build: the server it connects to (GameSetting may replace it with the saved
/// choice) and the build date sent as the client version.
/// </summary>
public class EditedBuildOption
{
    public static ServerConnect ConnectServer = ServerConnect.Service_jp_local_dev;

    public static int ApkBuildDate = 20180601;
}
