using System;
using System.IO;
using System.Runtime.CompilerServices;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// The game's scripts on the engine stand-in's frame loop, against the server stand-in started
	/// in-process on free ports, as the start joins them (the resources folder, the blank prefabs).
	/// </summary>
	public sealed class GameHost : IDisposable
	{
		public readonly WebApiServer Web;
		public readonly RealtimeServer Realtime;

		public GameHost()
		{
			string repo = Path.GetDirectoryName(Path.GetDirectoryName(SourceFile()));
			ServerSettings settings = ServerSettings.Load(new string[0]);
			Realtime = new RealtimeServer(settings.Host, settings.ServerName) { Log = s => { } };
			Realtime.Start(0);
			Web = new WebApiServer(settings, new GameTables(Path.Combine(repo, settings.GameDataDir), settings.GameDataNumber)) { RealtimePort = Realtime.Port, Log = s => { } };
			Web.Start(0);
			new RealtimeGame(Realtime, Web).Register();

			UnityHost.Reset();
			UnityHost.ResourcesFolder = Path.Combine(repo, "002_Script", "Resources");
			UnityHost.DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			UnityHost.BlankPrefabs = true;
			UnityHost.Paced = false;
			UnityHost.FrameDeltaTime = 0.05f;
			GameSetting.Init();
			GameSetting.ConnectInitURL = Web.BaseUrl;
		}

		static string SourceFile([CallerFilePath] string path = null) { return path; }

		/// <summary>Runs frames until done() holds; fails after maxFrames.</summary>
		public void Until(Func<bool> done, string what, int maxFrames = 2000)
		{
			Assert.True(UnityHost.RunUntil(done, maxFrames), "timed out waiting for " + what);
		}

		public void Dispose()
		{
			UnityHost.Reset();
			Web.Stop();
			Realtime.Stop();
			try { Directory.Delete(UnityHost.DataFolder, true); } catch (IOException) { }
		}
	}

	[CollectionDefinition("game")]
	public class GameCollection : ICollectionFixture<GameHost> { }
}
