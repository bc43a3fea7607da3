/// <summary>
/// Reply codes of the shop lists.
/// </summary>
public enum RecvCode
{
    RCODE_OK = 0,
}
