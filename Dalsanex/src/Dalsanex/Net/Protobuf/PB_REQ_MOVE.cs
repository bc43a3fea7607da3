namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// Move request (CP_MOVE_TARGET / CP_MOVE_STOP): the local position and the target point, or
    /// the facing direction for a stop, stamped with the client's global time.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(PB_PLAYER_MOVE))]
    public class PB_REQ_MOVE : PB_ABSTRACT_MSG
    {
        [ProtoMember(1)] public float LocalX { get; set; }
        [ProtoMember(2)] public float LocalY { get; set; }
        [ProtoMember(3)] public float LocalZ { get; set; }
        [ProtoMember(4)] public float TargetX { get; set; }
        [ProtoMember(5)] public float TargetY { get; set; }
        [ProtoMember(6)] public float TargetZ { get; set; }
        [ProtoMember(7)] public float MoveTime { get; set; }
    }
}
