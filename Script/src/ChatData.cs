using System;
using Dalsanex.Net.Constants;

/// <summary>
/// One line of the chat: a player's message (name, portrait, time, channel) or a system line.
/// </summary>
public class ChatData
{
    public int Index;
    public ChatTypes chatType;
    public string usn = string.Empty;
    public string nick_name = string.Empty;
    public string target_name = string.Empty;
    public string msg = string.Empty;
    public string channel = string.Empty;
    public DateTime messageTime = DateTime.Now;
    public CharacterTypes char_type = CharacterTypes.None;
    public string id = string.Empty;                     // job of a hero, ally id of an ally
    public GenderTypes gender_type = GenderTypes.None;
    public bool isSystemMessage;

    /// <summary>
    /// A player's line (name and bubble), not a system, broadcast or info line.
    /// </summary>
    public bool IsChatMessage
    {
        get { return !isSystemMessage && chatType != ChatTypes.CHAT_BROADCAST && chatType != ChatTypes.CHAT_INFO && chatType != ChatTypes.CHAT_SYSTEM; }
    }
}
