using Dalsanex.Net.Constants;
using Dalsanex.Net.Protobuf;
using Lidgren.Network;

namespace Dalsanex.Net.Client
{
	/// <summary>
	/// Latency of one entered service: a ZP_PING every PING_INTERVAL, and each ZSP_PONG that answers
	/// the last ping feeds the average round trip and the offset from local NetTime to the
	/// server's clock. A late pong for an older ping is ignored.
	/// </summary>
	public class A2XServerLatency
	{
		private readonly A2XNetClient m_Client;
		private readonly ServiceTypes m_ServiceType;
		private byte m_SentPingNumber;
		private double m_SentPingTime;
		private int m_PongCount;

		/// <summary>Seconds; 0 until the first pong.</summary>
		public double AverageRoundtripTime { get; private set; }

		/// <summary>Seconds to add to local NetTime to get the server's time; 0 until the first pong.</summary>
		public double RemoteTimeOffset { get; private set; }

		public A2XServerLatency(A2XNetClient client, ServiceTypes serviceType)
		{
			m_Client = client;
			m_ServiceType = serviceType;
		}

		/// <summary>Clears the measurements and sends the first ping if connected.</summary>
		public void InitializePing()
		{
			m_SentPingNumber = 0;
			m_PongCount = 0;
			AverageRoundtripTime = 0;
			RemoteTimeOffset = 0;
			m_SentPingTime = NetTime.Now;
			if (m_Client.IsConnected())
				SendPing();
		}

		public void Update()
		{
			if (NetTime.Now - m_SentPingTime >= NetConstants.PING_INTERVAL)
				SendPing();
		}

		public double GetRemoteTime(double localTime)
		{
			return localTime + RemoteTimeOffset;
		}

		public void ReceivedPong(double now, int pongNumber, float remoteSendTime)
		{
			if ((byte)pongNumber != m_SentPingNumber)
				return;
			double rtt = now - m_SentPingTime;
			// The pong left the server about half a round trip ago.
			double offset = remoteSendTime + rtt * 0.5 - now;
			m_PongCount++;
			if (m_PongCount == 1)
			{
				AverageRoundtripTime = rtt;
				RemoteTimeOffset = offset;
			}
			else
			{
				AverageRoundtripTime = AverageRoundtripTime * 0.7 + rtt * 0.3;
				RemoteTimeOffset += (offset - RemoteTimeOffset) / m_PongCount;
			}
		}

		private void SendPing()
		{
			m_SentPingNumber++;
			m_SentPingTime = NetTime.Now;
			var ping = new ZP_PING { ServiceType = (byte)m_ServiceType, PingNum = m_SentPingNumber };
			m_Client.SendObject(ToMessageType(m_ServiceType), PacketIds.ZP_PING, ping);
		}

		private static DALSANEX_MESSAGE_TYPES ToMessageType(ServiceTypes type)
		{
			switch (type)
			{
				case ServiceTypes.SERVICE_TYPE_BATTLE: return DALSANEX_MESSAGE_TYPES.BATTLE_PACKET;
				case ServiceTypes.SERVICE_TYPE_PARTY: return DALSANEX_MESSAGE_TYPES.PARTY_PACKET;
				default: return DALSANEX_MESSAGE_TYPES.CHANNEL_PACKET;
			}
		}
	}
}
