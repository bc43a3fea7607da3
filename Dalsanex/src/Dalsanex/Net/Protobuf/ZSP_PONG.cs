namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// The server's answer to ZP_PING, with its clock (seconds) at the time it sent the pong.
    /// </summary>
    [ProtoContract]
    public class ZSP_PONG
    {
        [ProtoMember(1)] public byte ServiceType { get; set; }
        [ProtoMember(2)] public byte PingNum { get; set; }
        [ProtoMember(3)] public float ServerTime { get; set; }
    }
}
