/*
 * Skill cast request naming actor, target and skill id; protobuf-net carries it as a subtype, and
 * ZSP_CAST_SKILL extends it.
 */
namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// Active skill request (CP_CAST_SKILL).
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(ZSP_CAST_SKILL))]
    public class ZP_CAST_SKILL : PB_ABSTRACT_MSG
    {
        [ProtoMember(1)] public int ActorObjectId { get; set; }
        [ProtoMember(2)] public int TargetObjectId { get; set; }
        [ProtoMember(3)] public string SkillId { get; set; }
    }
}
