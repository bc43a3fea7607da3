/*
 * Both entry points, On_RecvChatMsg and WriteOfflineMessage, build a ChatData and pass it to
 * AddChatData. AddChatData numbers the line, appends it to All and to the tab that ConvertChatType
 * maps its type to, trims each list to the newest lines, then hands it to the open ChatDialog. The
 * static dictionary is shared by every method; Initialize creates it once and loads saved lines.
 * SavedChattingMessage writes the All list as JSON, and LoadSavedMessage reads it back and sorts
 * it into tabs the same way.
 */
using System;
using System.Collections.Generic;
using fastJSON;
using Dalsanex.Net.Constants;
using Dalsanex.Net.Protobuf;

/// <summary>
/// The chat lines of the session, per tab (All holds every line). Lines come from the server
/// (ZSP_CHAT_EVENT) or are written locally; the newest are saved on pause/quit and read back when
/// the lobby starts.
/// </summary>
public class ChatManager
{
    /// <summary>
    /// Per-list cap; AddToList drops the oldest line once a list exceeds it.
    /// </summary>
    const int MAX_CHAT_COUNT = 100;
    const string SAVE_KEY = "ChattingMessage";

    /// <summary>
    /// A line sits in All and, when its type maps to another tab, in that tab too, as the same
    /// object.
    /// </summary>
    public static Dictionary<ChatListType, List<ChatData>> ms_ChatDataList = new Dictionary<ChatListType, List<ChatData>>();
    /// <summary>
    /// Shared counter for loaded and new lines alike; nothing here resets it.
    /// </summary>
    static int ms_Index = 0;

    public static void Initialize()
    {
        // Once the lists exist this returns, so saved lines are loaded at most once.
        if (ms_ChatDataList.Count > 0)
            return;
        foreach (ChatListType type in Enum.GetValues(typeof(ChatListType)))
            ms_ChatDataList.Add(type, new List<ChatData>());
        LoadSavedMessage();
    }

    /// <summary>
    /// Types not listed, such as system, broadcast or info, fall to All and therefore appear only
    /// in the All tab.
    /// </summary>
    public static ChatListType ConvertChatType(ChatTypes type)
    {
        switch (type)
        {
            case ChatTypes.CHAT_WHISPER:
            case ChatTypes.CHAT_WHISPERSENT:
                return ChatListType.Whisper;
            case ChatTypes.CHAT_TALK_PARTY:
                return ChatListType.Party;
            case ChatTypes.CHAT_TALK:
            case ChatTypes.CHAT_EMOTE:
                return ChatListType.Near;
            default:
                return ChatListType.All;
        }
    }

    /// <summary>
    /// The type a message typed in this tab is sent as.
    /// </summary>
    public static ChatTypes ConvertChatType(ChatListType type)
    {
        // All and Near both send as CHAT_TALK.
        switch (type)
        {
            case ChatListType.Whisper:
                return ChatTypes.CHAT_WHISPER;
            case ChatListType.Party:
                return ChatTypes.CHAT_TALK_PARTY;
            default:
                return ChatTypes.CHAT_TALK;
        }
    }

    /// <summary>
    /// For example, a Party line passes for the All and Party tabs but not for Whisper.
    /// </summary>
    public static bool IsValidChat(ChatListType listType, ChatListType msgType)
    {
        return listType == ChatListType.All || listType == msgType;
    }

    public static void On_RecvChatMsg(ZSP_CHAT_EVENT pb)
    {
        ChatData data = new ChatData();
        data.chatType = (ChatTypes)pb.Type;
        // The null checks keep every string field non-null, like ChatData's defaults.
        data.usn = pb.SourceUSN ?? string.Empty;
        data.nick_name = pb.SourceName ?? string.Empty;
        data.target_name = pb.TargetName ?? string.Empty;
        data.msg = pb.Message ?? string.Empty;
        data.char_type = (CharacterTypes)pb.CharType;
        data.id = pb.CharId ?? string.Empty;
        data.gender_type = (GenderTypes)pb.CharGender;
        // Channel is the one current when the line arrives, not a value taken from the message.
        data.channel = WebSocket.channelId;
        data.messageTime = DateTime.Now;
        AddChatData(data);
    }

    /// <summary>
    /// A line made here, not sent to anyone (party entered, left ...).
    /// </summary>
    public static void WriteOfflineMessage(string msg, ChatTypes type, bool isSystemMessage)
    {
        ChatData data = new ChatData();
        data.chatType = type;
        data.msg = msg;
        data.isSystemMessage = isSystemMessage;
        data.channel = WebSocket.channelId;
        AddChatData(data);
    }

    static void AddChatData(ChatData data)
    {
        // Creates the lists on the first line; without it the dictionary lookup in AddToList would
        // throw. Saved lines load here first, so they get lower numbers than this line.
        Initialize();
        data.Index = ms_Index++;
        AddToList(ChatListType.All, data);
        ChatListType type = ConvertChatType(data.chatType);
        // Skipped for All so the line is not added to that list twice.
        if (type != ChatListType.All)
            AddToList(type, data);

        if (ChatDialog._instance != null)
        {
            ChatDialog._instance.DisplayChatMsg(data);
            // Only player lines also go to the one-line display.
            if (data.IsChatMessage)
                ChatDialog._instance.DisplayOneLineChat(data.chatType, data.nick_name, data.msg);
        }
    }

    static void AddToList(ChatListType type, ChatData data)
    {
        List<ChatData> list = ms_ChatDataList[type];
        list.Add(data);
        // For example, the 101st line removes the line at position 0, bringing the count back to
        // 100.
        if (list.Count > MAX_CHAT_COUNT)
            list.RemoveAt(0);
    }

    /// <summary>
    /// Keeps the newest lines (the All tab) in PlayerPrefs.
    /// </summary>
    public static void SavedChattingMessage()
    {
        List<ChatData> list;
        // If Initialize never ran, nothing is saved and the previous save stays.
        if (!ms_ChatDataList.TryGetValue(ChatListType.All, out list))
            return;
        JsonData lines = JsonData.Empty;
        foreach (ChatData data in list)
        {
            JsonData line = new JsonData();
            line.Add("chat_type", (int)data.chatType);
            line.Add("usn", data.usn);
            line.Add("nick_name", data.nick_name);
            line.Add("target_name", data.target_name);
            line.Add("msg", data.msg);
            line.Add("channel", data.channel);
            // Saved as ticks so LoadSavedMessage can rebuild the time with new DateTime(ticks).
            line.Add("time", data.messageTime.Ticks);
            line.Add("char_type", (int)data.char_type);
            line.Add("id", data.id);
            line.Add("gender_type", (int)data.gender_type);
            line.Add("is_system", data.isSystemMessage);
            lines.Add(line);
        }
        ExtendPlayerPrefs.SetStringUTF8(SAVE_KEY, lines.ToString());
    }

    static void LoadSavedMessage()
    {
        string saved = ExtendPlayerPrefs.GetStringUTF8(SAVE_KEY, string.Empty);
        if (string.IsNullOrEmpty(saved))
            return;
        JsonData lines = JSON.Parse(saved);
        // A failed parse that returns null loads nothing.
        for (int i = 0; lines != null && i < lines.Count; i++)
        {
            JsonData line = lines[i] as JsonData;
            if (line == null)
                continue;
            ChatData data = new ChatData();
            data.chatType = (ChatTypes)line.GetInt("chat_type");
            data.usn = line.GetString("usn");
            data.nick_name = line.GetString("nick_name");
            data.target_name = line.GetString("target_name");
            data.msg = line.GetString("msg");
            data.channel = line.GetString("channel");
            data.messageTime = new DateTime(line.GetLong("time"));
            data.char_type = (CharacterTypes)line.GetInt("char_type");
            data.id = line.GetString("id");
            data.gender_type = (GenderTypes)line.GetInt("gender_type");
            data.isSystemMessage = line.GetBool("is_system");
            data.Index = ms_Index++;
            AddToList(ChatListType.All, data);
            ChatListType type = ConvertChatType(data.chatType);
            if (type != ChatListType.All)
                AddToList(type, data);
        }
    }
}
