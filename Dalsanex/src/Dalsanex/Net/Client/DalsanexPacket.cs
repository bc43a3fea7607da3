/*
 * Holds one framed packet: a fixed-size header plus a payload buffer. Deserialize reads the
 * header, checks that the declared payload length fits in the remaining bytes, then copies that
 * payload into PacketData. Serialize writes the header and then the payload. Init clears both so
 * an instance can be reused, and the flag bits in the header select the encoding.
 */
using System;
using Dalsanex.Net.Constants;
using Lidgren.Network;

namespace Dalsanex.Net.Client
{
	public class DalsanexPacket
	{
		public DalsanexPacketHeader PacketHeader { get; private set; }

		public NetBuffer PacketData {get; private set;}

		public byte PacketType
		{
			get { return PacketHeader.PacketType; }
		}

		public UInt16 PacketId
		{
			get { return PacketHeader.PacketId; }
		}

		public int Flags
		{
			get { return PacketHeader.Flags; }
		}

		public byte[] Data
		{
			// PeekBytes does not move the read position, so each call returns the same leading
			// payload bytes.
			get { return PacketData.PeekBytes(PacketHeader.PayloadNumBytes); }
		}

		//Common
		#region Methods

		public DalsanexPacket()
		{
			PacketHeader = new DalsanexPacketHeader();
			PacketData = new NetBuffer();
		}

		public void Init()
		{
			PacketHeader.Init();
			PacketData.Position = 0;
			PacketData.LengthBytes = 0;
		}

		public void Release()
		{
		}
		#endregion

		public bool IsEncodingProtobuf()
		{
			// Flags is a bit set, so if both encoding bits are set both checks return true;
			// A2XClientMessage.FromPacket tests Protobuf first.
			if ((Flags & (int)DALSANEX_PACKET_FLAGS.PACKET_ENCODING_PROTOBUF) != 0)
			{
				return true;
			}
			return false;
		}

		public bool IsEncodingJson()
		{
			if ((Flags & (int)DALSANEX_PACKET_FLAGS.PACKET_ENCODING_JSON) != 0)
			{
				return true;
			}
			return false;
		}

		public void Serialize(NetBuffer wr)
		{
			PacketHeader.Serialize(wr);
			wr.Write(PacketData.PeekDataBuffer(), PacketData.PositionInBytes, PacketData.LengthBytes);
		}

		public byte[] SerialisePacketHeader()
		{
			NetBuffer header = new NetBuffer();
			PacketHeader.Serialize(header);
			return header.PeekBytes(header.LengthBytes);
		}

		public void Deserialize(NetBuffer rd)
		{
			if (rd.LengthBytes < DalsanexPacketHeader.GetSize())
			{
				throw new NetException(string.Format("NetBuffer The buffer size:{0} is insufficient.", rd.LengthBytes));
			}
			PacketHeader.Deserialize(rd);
			// Example: the header takes 11 bytes, so a 20-byte buffer read from its start leaves
			// 9, and a declared payload of 12 throws here.
			if (PacketHeader.PayloadNumBytes > rd.LengthBytes - rd.PositionInBytes)
			{
				throw new NetException(string.Format("NetBuffer The payload buffer size:{0} position:{1} payload:{2}.", 
				                                     rd.LengthBytes, 
				                                     rd.PositionInBytes,
				                                     PacketHeader.PayloadNumBytes));
			}
			PacketData.Write(rd.ReadBytes(PacketHeader.PayloadNumBytes));
		}

		public static void Deserialize(NetBuffer rd, out DalsanexPacket result)
		{
			result = new DalsanexPacket();
			result.Deserialize(rd);
		}

	}
}
