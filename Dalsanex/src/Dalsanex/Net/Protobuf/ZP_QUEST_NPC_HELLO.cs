namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// Greeting to a quest NPC (CP_QUEST_NPC_HELLO).
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(ZSP_QUEST_NPC_HELLO))]
    public class ZP_QUEST_NPC_HELLO : PB_ABSTRACT_MSG
    {
        [ProtoMember(1)] public string NPCId { get; set; }
    }
}
