/// <summary>
/// The servers a build can connect to. Each name matches (case-insensitively) the "service" entry
/// of the ConnectURL resource that holds its URLs.
/// </summary>
public enum ServerConnect
{
    Service_jp_local_dev = 0,
    Service_jp_local_dev_release,
    Service_jp_local_HJS,
    Service_jp_dev,
    Service_jp_stage,
    Service_jp_live,
    Service_jp_biz,
    Service_tw_local_dev,
    Service_tw_dev,
    Service_tw_stage,
    Service_tw_live,
}
