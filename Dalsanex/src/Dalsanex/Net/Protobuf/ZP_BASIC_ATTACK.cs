/*
 * Basic attack request from one object to another, serialized by protobuf-net as a subtype of
 * PB_ABSTRACT_MSG.
 */
namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// Basic attack request (CP_BASIC_ATTACK).
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(ZSP_BASIC_ATTACK))]
    public class ZP_BASIC_ATTACK : PB_ABSTRACT_MSG
    {
        /// <summary>
        /// ZSP_BASIC_ATTACK's own numbers 1 and 2 do not clash with these.
        /// </summary>
        [ProtoMember(1)] public int ActorObjectId { get; set; }
        [ProtoMember(2)] public int TargetObjectId { get; set; }
    }
}
