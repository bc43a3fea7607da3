namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;
    using System.Collections.Generic;

    /// <summary>
    /// Basic attack result: the request, the skill the attack used and its targets.
    /// </summary>
    [ProtoContract]
    public class ZSP_BASIC_ATTACK : ZP_BASIC_ATTACK
    {
        [ProtoMember(1)] public int ReturnCode { get; set; }
        [ProtoMember(2)] public string ErrorText { get; set; }
        [ProtoMember(3)] public string SkillId { get; set; }
        [ProtoMember(4)] public int SkillLevel { get; set; }
        [ProtoMember(5)] public byte TurnType { get; set; }
        [ProtoMember(6)] public List<PB_TARGET_RESULT> Targets { get; set; } = new List<PB_TARGET_RESULT>();

        public void AddTarget(PB_TARGET_RESULT target)
        {
            Targets.Add(target);
        }
    }
}
