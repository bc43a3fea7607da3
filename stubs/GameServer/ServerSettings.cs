// Stand-in for the game server's settings: settings.json beside the program, then "--Name value" arguments.
using System;
using System.IO;
using fastJSON;

namespace GameServer
{
	public class ServerSettings
	{
		public string Host { get; set; }
		public int RealtimePort { get; set; }
		public string ServerName { get; set; }

		public ServerSettings()
		{
			Host = "127.0.0.1";
			RealtimePort = 18200;
			ServerName = "GameServer";
		}

		/// <summary>Keys match the property names in any letter case.</summary>
		public static ServerSettings Load(string[] args)
		{
			var settings = new ServerSettings();
			string file = Path.Combine(AppContext.BaseDirectory, "settings.json");
			if (File.Exists(file))
				JSON.Parse(File.ReadAllText(file)).FillObject(settings);
			var fromArgs = new JsonData();
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (!args[i].StartsWith("--"))
					throw new ArgumentException("expected --Name value, got " + args[i]);
				fromArgs[args[i].Substring(2)] = args[i + 1];
			}
			fromArgs.FillObject(settings);
			return settings;
		}
	}
}
