namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// One effect applied to one object by an attack or skill. ExtJson holds the result as JSON
    /// (hp, damage, cell_index ...).
    /// </summary>
    [ProtoContract]
    public class PB_TARGET_RESULT
    {
        [ProtoMember(1)] public int ObjectId { get; set; }
        [ProtoMember(2)] public int EffectIndex { get; set; }
        [ProtoMember(3)] public bool IsTarget { get; set; }
        [ProtoMember(4)] public bool IsActualApply { get; set; }
        [ProtoMember(5)] public string ExtJson { get; set; }

        public override string ToString()
        {
            return string.Format("{{ObjectId={0}, EffectIndex={1}, IsTarget={2}, IsActualApply={3}, ExtJson={4}}}", ObjectId, EffectIndex, IsTarget, IsActualApply, ExtJson);
        }
    }
}
