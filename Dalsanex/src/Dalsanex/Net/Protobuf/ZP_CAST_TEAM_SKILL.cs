namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// Team skill request (CP_CAST_TEAM_SKILL): the enemy cell aimed at and, optionally, the skill.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(ZSP_CAST_TEAM_SKILL))]
    public class ZP_CAST_TEAM_SKILL : PB_ABSTRACT_MSG
    {
        [ProtoMember(1)] public int Target { get; set; }
        [ProtoMember(2)] public string TeamSkillId { get; set; }
    }
}
