/*
 * Exercises A2XNetClient against the in-process server that NetFixture starts. Each test opens a
 * fixture, drives the client, then waits for replies through WaitFor or Until, which call Update
 * in a loop. The tests cover entering a service with its ping and remote clock, decoding JSON and
 * protobuf replies, and how the client reacts to a server-side drop compared with an exit notice.
 * They end with the close path and an A2XServerLatency fed pongs by hand.
 */
using System;
using System.IO;
using Dalsanex.Net.Client;
using Dalsanex.Net.Constants;
using Dalsanex.Net.Protobuf;
using Lidgren.Network;
using Xunit;

namespace Tests
{
	public class NetClientTests
	{
		[Fact]
		public void EnteredServiceMeasuresLatencyAndGlobalTime()
		{
			using (var f = new NetFixture())
			{
				// No service has been entered yet, so no remote time is known and GlobalTime reads
				// NaN.
				Assert.True(float.IsNaN(f.Client.GlobalTime));
				f.Client.EnterService(ServiceTypes.SERVICE_TYPE_CHANNEL);
				// Waits until a processed pong has raised ServerPing above zero; Until keeps
				// calling Update meanwhile.
				f.Until(() => f.Client.ServerPing > 0, "pong");
				// The in-process server shares the clock, so the remote time is the local one.
				Assert.InRange(f.Client.GlobalTime - NetTime.Now, -0.1, 0.1);
				Assert.InRange(f.Client.ServerPing, 0, 0.5);
				f.Client.LeaveService(ServiceTypes.SERVICE_TYPE_CHANNEL);
				// Leaving the service resets the ping to NaN.
				Assert.True(float.IsNaN(f.Client.ServerPing));
			}
		}

		[Fact]
		public void JsonAndProtobufRepliesAreDecoded()
		{
			using (var f = new NetFixture())
			{
				// Even with a null body, the JSON reply carries return code 0 and the party
				// service type.
				f.Client.SendPartyMsg(PacketIds.ZP_ENTER_SERVICE, null);
				var json = f.WaitFor(PacketIds.ZSP_ENTER_SERVICE);
				Assert.True(json.IsEncodingJson());
				Assert.Equal(0, json.ReturnCode);
				Assert.Equal((int)ServiceTypes.SERVICE_TYPE_PARTY, json.GetInt("service_type"));

				f.Client.SendObject(DALSANEX_MESSAGE_TYPES.CHANNEL_PACKET, PacketIds.ZP_CHAT_EVENT,
					new ZP_CHAT_EVENT { Type = (byte)ChatTypes.CHAT_TALK, SourceUSN = "u1", Message = "hello" });
				var proto = f.WaitFor(PacketIds.ZSP_CHAT_EVENT);
				Assert.True(proto.IsEncodingProtobuf());
				// The protobuf reply keeps its raw bytes in Body, so the test deserializes them
				// itself.
				var chat = (ZSP_CHAT_EVENT)new DalsanexMsgSerializer().Deserialize(new MemoryStream((byte[])proto.Body), null, typeof(ZSP_CHAT_EVENT));
				Assert.Equal("hello", chat.Message);
				Assert.Equal("u1", chat.SourceUSN);
			}
		}

		[Fact]
		public void DropKeepsAliveAndAppExitStopsReconnects()
		{
			using (var f = new NetFixture())
			{
				f.Until(() => f.Server.FindSession("u1") != null, "session");
				// A NET_CLOSED drop with a false last argument must send the client idle, then
				// awake, and leave it connected.
				f.Server.Disconnect(f.Server.FindSession("u1"), ByeTypes.NET_CLOSED, false, "drop");
				f.WaitFor(PacketIds.ZSP_NET_IDLE);
				f.WaitFor(PacketIds.ZSP_NET_AWAKE);
				Assert.True(f.Client.IsConnected());
				// The fixture's own login reply was already removed by WaitFor, so any ZSP_LOGIN
				// here would come from a fresh login after the drop.
				Assert.Empty(f.Received.FindAll(m => m.PacketId == PacketIds.ZSP_LOGIN));

				f.Until(() => f.Server.FindSession("u1") != null, "session");
				// FORCE_CLOSED with true instead brings ZP_APP_EXIT with bye type and reason;
				// Connect then throws and no idle notice follows.
				f.Server.Disconnect(f.Server.FindSession("u1"), ByeTypes.FORCE_CLOSED, true, "maintenance");
				var exit = f.WaitFor(PacketIds.ZP_APP_EXIT);
				Assert.Equal((int)ByeTypes.FORCE_CLOSED, exit.GetInt("bye_type"));
				Assert.Equal("maintenance", exit.GetString("reason"));
				Assert.Throws<NetException>(() => f.Client.Connect());
				Assert.DoesNotContain(f.Received, m => m.PacketId == PacketIds.ZSP_NET_IDLE);
			}
		}

		// Rules and error paths of the connection.
		[Fact]
		public void CloseAndLatencyRules()
		{
			// Close logs out and the disconnect that follows starts no keep-alive.
			using (var f = new NetFixture())
			{
				f.Client.Close();
				f.WaitFor(PacketIds.ZSP_LOGOUT);
				f.Until(() => f.Client.CanConnect(), "disconnect");
				for (int i = 0; i < 5; i++)
					f.Client.Update();
				Assert.DoesNotContain(f.Received, m => m.PacketId == PacketIds.ZSP_NET_IDLE);
			}

			// Latency: the offset puts the pong's send time half a round trip before it arrived;
			// a pong for another ping number is ignored.
			var latency = new A2XServerLatency(new A2XNetClient(), ServiceTypes.SERVICE_TYPE_CHANNEL);
			latency.InitializePing();
			double now = NetTime.Now + 0.2;
			// Ping number 7 does not match the ping that InitializePing started, so this pong
			// leaves the average at 0.
			latency.ReceivedPong(now, 7, 50f);
			Assert.Equal(0, latency.AverageRoundtripTime);
			latency.ReceivedPong(now, 0, 50f);
			Assert.InRange(latency.AverageRoundtripTime, 0.2, 0.3);
			// Remote time at arrival is the pong's 50 plus half the round trip: with a 0.2 round
			// trip it is 50.1.
			Assert.Equal(50 + latency.AverageRoundtripTime / 2, latency.GetRemoteTime(now), 3);
		}
	}
}
