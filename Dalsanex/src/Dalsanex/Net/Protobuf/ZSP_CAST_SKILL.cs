namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;
    using System.Collections.Generic;

    /// <summary>
    /// Active skill result: the request, the skill level the server used and its targets.
    /// </summary>
    [ProtoContract]
    public class ZSP_CAST_SKILL : ZP_CAST_SKILL
    {
        [ProtoMember(1)] public int ReturnCode { get; set; }
        [ProtoMember(2)] public string ErrorText { get; set; }
        [ProtoMember(3)] public int SkillLevel { get; set; }
        [ProtoMember(4)] public byte TurnType { get; set; }
        [ProtoMember(5)] public List<PB_TARGET_RESULT> Targets { get; set; } = new List<PB_TARGET_RESULT>();

        public void AddTarget(PB_TARGET_RESULT target)
        {
            Targets.Add(target);
        }
    }
}
