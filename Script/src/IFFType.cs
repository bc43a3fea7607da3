/// <summary>
/// Friend or foe.
/// </summary>
public enum IFFType
{
    Ally,
    Enemy
}
