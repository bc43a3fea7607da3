/// <summary>
/// Progress of an achievement.
/// </summary>
public enum AC_CurType
{
    PROGRESS,
    COMPLETED
}
