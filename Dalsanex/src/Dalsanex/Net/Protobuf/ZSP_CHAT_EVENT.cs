namespace Dalsanex.Net.Protobuf
{
    using ProtoBuf;

    /// <summary>
    /// A chat message as the server delivers it to each receiver.
    /// </summary>
    [ProtoContract]
    public class ZSP_CHAT_EVENT : ZP_CHAT_EVENT
    {
    }
}
