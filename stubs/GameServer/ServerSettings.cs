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
		public int WebPort { get; set; }
		/// <summary>The game data tables' folder; a relative path is looked up from the working folder and the program's folder upwards.</summary>
		public string GameDataDir { get; set; }
		public int GameDataNumber { get; set; }
		/// <summary>A client version (its build date number) below this one is sent to the store.</summary>
		public long MinClientVersion { get; set; }
		public string StoreUrl { get; set; }
		public string ServiceType { get; set; }

		public ServerSettings()
		{
			Host = "127.0.0.1";
			RealtimePort = 18200;
			ServerName = "GameServer";
			WebPort = 18080;
			GameDataDir = "Script/Resources/GameData";
			GameDataNumber = 1;
			StoreUrl = "http://127.0.0.1/store";
			ServiceType = "DEV";
		}

		public string FindGameDataDir()
		{
			if (Path.IsPathRooted(GameDataDir))
				return GameDataDir;
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
					if (Directory.Exists(Path.Combine(dir.FullName, GameDataDir)))
						return Path.Combine(dir.FullName, GameDataDir);
			throw new DirectoryNotFoundException("game data folder not found: " + GameDataDir);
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
