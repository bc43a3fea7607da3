/// <summary>
/// Icon of an active (action) skill; it behaves as SkillIcon.
/// </summary>
public class ActionSkillIcon : SkillIcon
{
}
