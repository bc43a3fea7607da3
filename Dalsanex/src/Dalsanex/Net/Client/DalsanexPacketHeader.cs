/*
 * Fixed 11-byte packet header made of type (1), flags (4), packet id (2) and payload length (4).
 * Serialize and Deserialize use this same field order, which must stay matched with the other end
 * and with GetSize.
 */
using System;
using Dalsanex.Net.Constants;
using Lidgren.Network;

namespace Dalsanex.Net.Client
{
	public class DalsanexPacketHeader
	{
		public byte PacketType { get; set; }

		public int Flags { get; set; }

		public UInt16 PacketId { get; set; }

		public int PayloadNumBytes { get; set; }

		#region Methods

		public static int GetSize()
		{
			return 
				sizeof(byte) +
				sizeof(int) +
				sizeof(UInt16) +
				sizeof(int);
		}

		public void Init()
		{
			PacketType = 0;
			Flags = 0;
			PacketId = 0;
			PayloadNumBytes = 0;
		}

		public void Release()
		{
		}

		public void Serialize(NetBuffer wr)
		{
			wr.Write(PacketType);
			wr.Write(Flags);
			wr.Write(PacketId);
			wr.Write(PayloadNumBytes);
		}

		/// <summary>
		/// Has no bounds check of its own; DalsanexPacket.Deserialize checks for GetSize bytes
		/// before calling it.
		/// </summary>
		public void Deserialize(NetBuffer rd)
		{
			PacketType = rd.ReadByte();
			Flags = rd.ReadInt32();
			PacketId = rd.ReadUInt16();
			PayloadNumBytes = rd.ReadInt32();
		}

		public static void Deserialize(NetBuffer rd, out DalsanexPacketHeader result)
		{
			result = new DalsanexPacketHeader();
			result.Deserialize(rd);
		}
		#endregion

		public override string ToString()
		{
			// An id with no matching PacketIds member prints as its number.
			return string.Format("Type:{0} Flags:{1} PacketId:{2} Bytes:{3}", 
			                     PacketType, 
			                     Flags, 
			                     (PacketIds)PacketId, 
			                     PayloadNumBytes);
		}
	}
}
