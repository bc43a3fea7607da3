// Stand-in for Lidgren.Network's NetBuffer, written from the library's calls.
using System;
using System.Net;
using System.Text;

namespace Lidgren.Network
{
	/// <summary>
	/// Byte-aligned buffer: writes append at LengthBytes, reads advance Position (in bits, as the
	/// callers save and restore it). Multi-byte numbers are little-endian; strings are a 7-bit
	/// encoded byte count then UTF-8; bools one byte.
	/// </summary>
	public class NetBuffer
	{
		private byte[] m_Data = new byte[0];
		private int m_ReadPos;

		public int LengthBytes
		{
			get { return m_Data.Length; }
			set { Array.Resize(ref m_Data, value); m_ReadPos = Math.Min(m_ReadPos, value); }
		}

		public long Position
		{
			get { return (long)m_ReadPos * 8; }
			// Any bits below a whole byte are dropped here, unlike Lidgren, where the read
			// position can stand at any bit.
			set { m_ReadPos = (int)(value / 8); }
		}

		public int PositionInBytes
		{
			get { return m_ReadPos; }
		}

		/// <summary>The written bytes (the array is kept exactly LengthBytes long).</summary>
		public byte[] PeekDataBuffer()
		{
			return m_Data;
		}

		public byte[] PeekBytes(int numberOfBytes)
		{
			if (numberOfBytes < 0 || m_ReadPos + numberOfBytes > m_Data.Length)
				throw new NetException("Trying to read past the buffer size");
			byte[] r = new byte[numberOfBytes];
			Buffer.BlockCopy(m_Data, m_ReadPos, r, 0, numberOfBytes);
			return r;
		}

		public byte[] ReadBytes(int numberOfBytes)
		{
			byte[] r = PeekBytes(numberOfBytes);
			m_ReadPos += numberOfBytes;
			return r;
		}

		public byte ReadByte()
		{
			return ReadBytes(1)[0];
		}

		public bool ReadBoolean()
		{
			// Reads a whole byte, unlike Lidgren's ReadBoolean, which reads a single bit.
			return ReadByte() != 0;
		}

		public ushort ReadUInt16()
		{
			return BitConverter.ToUInt16(ReadBytes(2), 0);
		}

		public int ReadInt32()
		{
			return BitConverter.ToInt32(ReadBytes(4), 0);
		}

		public string ReadString()
		{
			int len = 0, shift = 0;
			byte b;
			do
			{
				b = ReadByte();
				len |= (b & 0x7f) << shift;
				shift += 7;
			} while ((b & 0x80) != 0);
			return Encoding.UTF8.GetString(ReadBytes(len));
		}

		public IPEndPoint ReadIPEndPoint()
		{
			byte len = ReadByte();
			IPAddress address = new IPAddress(ReadBytes(len));
			return new IPEndPoint(address, ReadUInt16());
		}

		public void Write(byte[] source, int offsetInBytes, int numberOfBytes)
		{
			int at = m_Data.Length;
			Array.Resize(ref m_Data, at + numberOfBytes);
			Buffer.BlockCopy(source, offsetInBytes, m_Data, at, numberOfBytes);
		}

		public void Write(byte[] source)
		{
			Write(source, 0, source.Length);
		}

		public void Write(byte source)
		{
			Write(new[] { source });
		}

		public void Write(bool value)
		{
			// A bool takes a whole byte here, unlike Lidgren, which writes it as a single bit.
			Write((byte)(value ? 1 : 0));
		}

		public void Write(ushort source)
		{
			Write(BitConverter.GetBytes(source));
		}

		public void Write(int source)
		{
			Write(BitConverter.GetBytes(source));
		}

		public void Write(string source)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(source ?? "");
			uint len = (uint)bytes.Length;
			while (len >= 0x80)
			{
				Write((byte)(len | 0x80));
				len >>= 7;
			}
			Write((byte)len);
			Write(bytes);
		}

		public void Write(IPEndPoint endPoint)
		{
			byte[] address = endPoint.Address.GetAddressBytes();
			Write((byte)address.Length);
			Write(address);
			Write((ushort)endPoint.Port);
		}
	}
}
