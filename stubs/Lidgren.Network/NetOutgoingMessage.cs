// Stand-in for Lidgren.Network's NetOutgoingMessage, written from the library's calls.
namespace Lidgren.Network
{
	public sealed class NetOutgoingMessage : NetBuffer
	{
	}
}
