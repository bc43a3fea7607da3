/*
 * Starts a RealtimeServer with Start(0), which gives it a free port that is read back through
 * Server.Port. It then logs client u1 in over loopback and records every user message the client
 * raises in Received. Nothing arrives on its own: WaitFor and Until call Client.Update on the test
 * thread with short sleeps in between. Dispose stops the server and shuts the client's peer down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Dalsanex.Net.Client;
using Dalsanex.Net.Constants;
using GameServer;
using Lidgren.Network;
using Xunit;

namespace Tests
{
	/// <summary>A client logged in to an in-process server on a free port; records what reaches the sink.</summary>
	sealed class NetFixture : IA2XClientEvent, IDisposable
	{
		/// <summary>
		/// The empty lambda throws server log lines away.
		/// </summary>
		public readonly RealtimeServer Server = new RealtimeServer { Log = s => { } };
		public readonly A2XNetClient Client = new A2XNetClient();
		public readonly List<A2XClientMessage> Received = new List<A2XClientMessage>();

		public NetFixture()
		{
			Server.Start(0);
			Client.USN = "u1";
			Client.Name = "name-u1";
			// The sink is set before Connect so that the login reply is recorded.
			Client.SetEventSink(this);
			Client.Connect("127.0.0.1", Server.Port);
			Assert.Equal(0, WaitFor(PacketIds.ZSP_LOGIN).ReturnCode);
		}

		/// <summary>Runs the client's Update until the packet arrives (10 s at most).</summary>
		public A2XClientMessage WaitFor(PacketIds id)
		{
			A2XClientMessage found = null;
			Until(() => (found = Received.FirstOrDefault(m => m.PacketId == id)) != null, id.ToString());
			// Removing the match means a later wait for the same id needs a new packet.
			Received.Remove(found);
			return found;
		}

		public void Until(Func<bool> done, string what)
		{
			var clock = Stopwatch.StartNew();
			while (!done())
			{
				// The 10-second limit is checked only while the condition is still false.
				Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out waiting for " + what);
				Client.Update();
				Thread.Sleep(5);
			}
		}

		/// <summary>
		/// Only user messages are recorded; every other callback ignores its input.
		/// </summary>
		public void OnReceiveUserMessage(A2XNetClient conn, DalsanexPacket pkt) { Received.Add(A2XClientMessage.FromPacket(pkt)); }
		public void OnConnected(A2XNetClient conn, string strReason) { }
		public void OnConnectFailed(A2XNetClient conn, string strReason) { }
		public void OnDisconnect(A2XNetClient conn, string strReason) { }
		public void OnReceiveProxyMessage(A2XNetClient conn, NetIncomingMessage msg) { }
		public void OnReceiveSystemMessage(A2XNetClient conn, NetIncomingMessage msg) { }

		public void Dispose()
		{
			Server.Stop();
			Client.Client.Shutdown("");
		}
	}
}
