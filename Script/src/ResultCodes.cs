/// <summary>
/// Real-time reply codes.
/// </summary>
public enum ResultCodes
{
    SUCCESS = 0,
}
