namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// The NPC's answer: NPCStatus 1 opens the quest script, 0 and 2 change nothing.
    /// </summary>
    [ProtoContract]
    public class ZSP_QUEST_NPC_HELLO : ZP_QUEST_NPC_HELLO
    {
        [ProtoMember(1)] public int ReturnCode { get; set; }
        [ProtoMember(2)] public string ErrorText { get; set; }
        [ProtoMember(3)] public int NPCStatus { get; set; }
    }
}
