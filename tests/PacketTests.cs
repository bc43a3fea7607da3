/*
 * Checks DalsanexPacket's wire format through a NetBuffer. Make builds a BATTLE_PACKET with the
 * given id, flags and UTF-8 payload, and its header's byte count equals the payload length. One
 * test is a round trip; the other covers input the client rejects.
 */
using System.Text;
using Dalsanex.Net.Client;
using Dalsanex.Net.Constants;
using Lidgren.Network;
using Xunit;

namespace Tests
{
	public class PacketTests
	{
		static DalsanexPacket Make(ushort id, int flags, string payload)
		{
			var p = new DalsanexPacket();
			byte[] bytes = Encoding.UTF8.GetBytes(payload);
			p.PacketHeader.PacketType = (byte)DALSANEX_MESSAGE_TYPES.BATTLE_PACKET;
			p.PacketHeader.Flags = flags;
			p.PacketHeader.PacketId = id;
			p.PacketHeader.PayloadNumBytes = bytes.Length;
			p.PacketData.Write(bytes);
			return p;
		}

		[Fact]
		public void HeaderRoundTrip()
		{
			var buf = new NetBuffer();
			Make((ushort)PacketIds.ZP_DIG, 0x100, "{\"rcode\":3}").Serialize(buf);
			// The JSON text is 11 UTF-8 bytes, so the buffer holds the header size plus 11.
			Assert.Equal(DalsanexPacketHeader.GetSize() + 11, buf.LengthBytes);

			DalsanexPacket back;
			DalsanexPacket.Deserialize(buf, out back);
			Assert.Equal((byte)DALSANEX_MESSAGE_TYPES.BATTLE_PACKET, back.PacketType);
			Assert.Equal((ushort)PacketIds.ZP_DIG, back.PacketId);
			Assert.Equal("{\"rcode\":3}", Encoding.UTF8.GetString(back.Data));
			Assert.Contains("ZP_DIG", back.PacketHeader.ToString());

			var msg = A2XClientMessage.FromPacket(back);
			// With flags 0x100 the message reads as JSON, and its rcode field becomes ReturnCode
			// 3.
			Assert.True(msg.IsEncodingJson());
			Assert.Equal(3, msg.ReturnCode);
		}

		// Packets the client cannot take.
		[Fact]
		public void BadPackets()
		{
			// An unknown id (0x7777) or zero flags makes FromPacket return null.
			Assert.Null(A2XClientMessage.FromPacket(Make(0x7777, 0x100, "{}")));
			Assert.Null(A2XClientMessage.FromPacket(Make((ushort)PacketIds.ZP_DIG, 0, "{}")));

			var shortBuf = new NetBuffer();
			shortBuf.Write((byte)1);
			// A single byte cannot hold a header, so Deserialize throws.
			Assert.Throws<NetException>(() => new DalsanexPacket().Deserialize(shortBuf));

			var truncated = new NetBuffer();
			var p = Make((ushort)PacketIds.ZP_DIG, 0x100, "{}");
			// The header claims 50 payload bytes, but only the 2 bytes of "{}" follow, so reading
			// throws.
			p.PacketHeader.PayloadNumBytes = 50;
			p.Serialize(truncated);
			Assert.Throws<NetException>(() => new DalsanexPacket().Deserialize(truncated));
		}
	}
}
