namespace Dalsanex.Net.Client
{
	/// <summary>
	/// Encoding bits of DalsanexPacketHeader.Flags, the same bits as PacketFlags' encoding ones.
	/// </summary>
	public enum DALSANEX_PACKET_FLAGS
	{
		PACKET_ENCODING_JSON = 0x100,
		PACKET_ENCODING_PROTOBUF = 0x200,
	}
}
