namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// A player's move as the server relays it (ZSP_MOVE_TARGET / ZSP_MOVE_STOP): the request plus
    /// the mover's USN.
    /// </summary>
    [ProtoContract]
    public class PB_PLAYER_MOVE : PB_REQ_MOVE
    {
        [ProtoMember(1)] public string USN { get; set; }
    }
}
