/// <summary>
/// Result codes of the real-time replies as the client checks them.
/// </summary>
public enum ErrorCodeClient
{
    EC_NoError = 0,
}
