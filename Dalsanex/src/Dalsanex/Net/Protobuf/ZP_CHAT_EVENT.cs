namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// Chat message (CP_CHAT). Type is a ChatTypes value; CharType/CharId/CharGender describe the
    /// sender's portrait. TargetName is set for whispers.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(ZSP_CHAT_EVENT))]
    public class ZP_CHAT_EVENT : PB_ABSTRACT_MSG
    {
        [ProtoMember(1)] public byte Type { get; set; }
        [ProtoMember(2)] public string SourceUSN { get; set; }
        [ProtoMember(3)] public string SourceName { get; set; }
        [ProtoMember(4)] public string Message { get; set; }
        [ProtoMember(5)] public string TargetName { get; set; }
        [ProtoMember(6)] public byte CharType { get; set; }
        [ProtoMember(7)] public string CharId { get; set; }
        [ProtoMember(8)] public byte CharGender { get; set; }
    }
}
