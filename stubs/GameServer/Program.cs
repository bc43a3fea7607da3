// Stand-in for the game's server: starts the real-time service on 127.0.0.1 and prints what it serves.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			ServerSettings settings = ServerSettings.Load(args);
			var realtime = new RealtimeServer(settings.Host, settings.ServerName);
			realtime.Start(settings.RealtimePort);
			Console.WriteLine("[GameServer] real-time service '{0}' on {1}:{2} (UDP), packets: {3}",
				settings.ServerName, settings.Host, realtime.Port, string.Join(", ", realtime.HandledPackets));
			Console.WriteLine("[GameServer] Ctrl+C stops.");

			var stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			realtime.Stop();
			return 0;
		}
	}
}
