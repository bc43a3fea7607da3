// Stand-in for Lidgren.Network's NetIncomingMessage, written from the library's calls.
using System.Net;

namespace Lidgren.Network
{
	public sealed class NetIncomingMessage : NetBuffer
	{
		public NetIncomingMessageType MessageType { get; internal set; }

		/// <summary>The connection it came on; null for unconnected data.</summary>
		public NetConnection SenderConnection { get; internal set; }

		public IPEndPoint SenderEndPoint { get; internal set; }

		internal NetIncomingMessage(NetIncomingMessageType type, byte[] data, int offset, int count)
		{
			MessageType = type;
			Write(data, offset, count);
		}
	}
}
