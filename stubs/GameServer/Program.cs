// Stand-in for the game's server: starts the web API and the real-time service on 127.0.0.1 and prints what they serve.
using System;
using System.Linq;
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
			var web = new WebApiServer(settings, new GameTables(settings.FindGameDataDir(), settings.GameDataNumber)) { RealtimePort = realtime.Port };
			web.Start(settings.WebPort);
			new RealtimeGame(realtime, web).Register();
			realtime.CheckToken = web.CheckToken;
			Console.WriteLine("[GameServer] web API on {0} ({1} paths), game data #{2} crc {3}", web.BaseUrl, web.Paths.Count(), web.Tables.Number, web.Tables.Crc);
			Console.WriteLine("[GameServer] real-time service '{0}' on {1}:{2} (UDP), packets: {3}",
				settings.ServerName, settings.Host, realtime.Port, string.Join(", ", realtime.HandledPackets));
			Console.WriteLine("[GameServer] Ctrl+C stops.");

			var stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			web.Stop();
			realtime.Stop();
			return 0;
		}
	}
}
