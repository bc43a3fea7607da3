namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;
    using System.Collections.Generic;

    /// <summary>
    /// Changed stat fields of one object (ZSP_UPDATE_FIELDS); field ids are CharacterStatus values.
    /// </summary>
    [ProtoContract]
    public class ZSP_UPDATE_FIELDS : PB_ABSTRACT_MSG
    {
        [ProtoMember(1)] public int ObjectId { get; set; }
        [ProtoMember(2)] public List<PB_UPDATE_FIELD> Fields { get; set; } = new List<PB_UPDATE_FIELD>();
    }
}
