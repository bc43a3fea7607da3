/// <summary>
/// Real-time reply codes compared with a plain int rcode.
/// </summary>
public static class ServerErrorCode
{
    public const int OK = 0;
}
