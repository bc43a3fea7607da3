/// <summary>
/// Reply codes compared with a plain int rcode.
/// </summary>
public static class ErrorCode
{
    public const int None = 0;
}
