/// <summary>
/// The chat dialog's tabs.
/// </summary>
public enum ChatListType
{
    All = 0,
    Near,       // channel talk
    Party,
    Whisper,
}
