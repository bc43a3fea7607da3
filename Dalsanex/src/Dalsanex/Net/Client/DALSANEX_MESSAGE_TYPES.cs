namespace Dalsanex.Net.Client
{
	/// <summary>
	/// The first byte of every datagram: system messages (login, hello) have their own layout; the
	/// user packet types also open the DalsanexPacket header as its PacketType. Channel, battle and
	/// party share their numbers with ServiceTypes.
	/// </summary>
	public enum DALSANEX_MESSAGE_TYPES : byte
	{
		NONE = 0,
		SYSTEM_PACKET = 1,
		CHANNEL_PACKET = 2,
		BATTLE_PACKET = 3,
		PARTY_PACKET = 4,
		PROXY_PACKET = 5,
	}
}
