// Stand-in for Lidgren.Network's enums (NetIncomingMessageType, NetConnectionStatus, NetDeliveryMethod), written from the library's calls.
using System;

namespace Lidgren.Network
{
	[Flags]
	public enum NetIncomingMessageType
	{
		Error = 0,
		StatusChanged = 1 << 0,
		UnconnectedData = 1 << 1,
		Data = 1 << 3,
		VerboseDebugMessage = 1 << 7,
		DebugMessage = 1 << 8,
		WarningMessage = 1 << 9,
		ErrorMessage = 1 << 10,
	}

	/// <summary>Sent as one byte in StatusChanged messages, followed by the reason string.</summary>
	public enum NetConnectionStatus : byte
	{
		None,
		InitiatedConnect,
		Connected,
		Disconnecting,
		Disconnected,
	}

	/// <summary>All methods travel the same way here: plain UDP datagrams on loopback.</summary>
	public enum NetDeliveryMethod : byte
	{
		Unknown = 0,
		Unreliable = 1,
		UnreliableSequenced = 2,
		ReliableUnordered = 34,
		ReliableSequenced = 35,
		ReliableOrdered = 67,
	}
}
