namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// One field of ZSP_UPDATE_FIELDS: a CharacterStatus id and its new value.
    /// </summary>
    [ProtoContract]
    public class PB_UPDATE_FIELD
    {
        [ProtoMember(1)] public ushort FieldId { get; set; }
        [ProtoMember(2)] public int ValueInt { get; set; }
    }
}
