using Dalsanex.Net.Constants;
using Lidgren.Network;

namespace Dalsanex.Net.Client
{
	public static class PacketUtil
	{
		/// <summary>
		/// The high bit of the packet id names its PacketReliability (0x8000 ... 0x1000), tested from
		/// the top; an id with none of them goes reliable-ordered.
		/// </summary>
		public static NetDeliveryMethod GetDeliveryMethod(ushort packetId)
		{
			if ((packetId & (int)PacketReliability.UNRELIABLE_SEQUENCED) != 0)
				return NetDeliveryMethod.UnreliableSequenced;
			if ((packetId & (int)PacketReliability.RELIABLE) != 0)
				return NetDeliveryMethod.ReliableUnordered;
			if ((packetId & (int)PacketReliability.RELIABLE_ORDERED) != 0)
				return NetDeliveryMethod.ReliableOrdered;
			if ((packetId & (int)PacketReliability.RELIABLE_SEQUENCED) != 0)
				return NetDeliveryMethod.ReliableSequenced;
			return NetDeliveryMethod.ReliableOrdered;
		}
	}
}
