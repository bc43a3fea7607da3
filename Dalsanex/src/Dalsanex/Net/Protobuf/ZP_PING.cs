namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// Latency ping sent each PING_INTERVAL per entered service; the server answers with ZSP_PONG
    /// carrying the same service type and number.
    /// </summary>
    [ProtoContract]
    public class ZP_PING
    {
        [ProtoMember(1)] public byte ServiceType { get; set; }
        [ProtoMember(2)] public byte PingNum { get; set; }
    }
}
