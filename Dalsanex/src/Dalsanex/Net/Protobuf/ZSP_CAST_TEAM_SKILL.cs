namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;
    using System.Collections.Generic;

    /// <summary>
    /// Team skill result: the casters' object ids, the level used and the targets.
    /// </summary>
    [ProtoContract]
    public class ZSP_CAST_TEAM_SKILL : ZP_CAST_TEAM_SKILL
    {
        [ProtoMember(1)] public int ReturnCode { get; set; }
        [ProtoMember(2)] public string ErrorText { get; set; }
        [ProtoMember(3)] public int TeamSkillLevel { get; set; }
        [ProtoMember(4)] public List<int> Casters { get; set; } = new List<int>();
        [ProtoMember(5)] public List<PB_TARGET_RESULT> Targets { get; set; } = new List<PB_TARGET_RESULT>();

        public void AddTarget(PB_TARGET_RESULT target)
        {
            Targets.Add(target);
        }
    }
}
