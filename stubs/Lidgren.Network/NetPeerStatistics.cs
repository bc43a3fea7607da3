// Stand-in for Lidgren.Network's NetPeerStatistics, written from the library's calls.
namespace Lidgren.Network
{
	/// <summary>Packets are datagrams (heartbeats included); messages are user sends and reads.</summary>
	public sealed class NetPeerStatistics
	{
		public int ReceivedBytes { get; internal set; }
		public int ReceivedMessages { get; internal set; }
		public int ReceivedPackets { get; internal set; }
		public int SentBytes { get; internal set; }
		public int SentMessages { get; internal set; }
		public int SentPackets { get; internal set; }
	}
}
