/// <summary>
/// The web API's "rcode" values WebServer acts on. ERR_SERVER_BLOCK means the service is closed
/// (maintenance); its "data" may carry type, message, start_time and end_time.
/// </summary>
public enum DALSANEX_ERROR
{
    SUCCESS = 0,
    ERR_SERVER_BLOCK = 900,
}
