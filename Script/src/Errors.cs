/// <summary>
/// Web API result codes ("rcode").
/// </summary>
public enum Errors
{
    OK = 0,
}
