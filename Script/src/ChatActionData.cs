/// <summary>
/// Chat action records, each holding an animation clip, an icon and an endless flag.
/// </summary>
public class ChatActionInfo : GameInfo
{
	public string AnimClip ;
	public string Icon ;
	public bool IsEndless ;
}

public class ChatActionData : GameData_EX<ChatActionData, ChatActionInfo>
{
}
