using System;
using System.IO;
using System.Runtime.CompilerServices;
using ClientCommon;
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
			Realtime.CheckToken = Web.CheckToken;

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

		/// <summary>The game from its first scene, as the start loads it (a new device keeps no account).</summary>
		public void Start(bool newDevice = false)
		{
			if (newDevice)
				UserAccount.ClearSavingAccount();
			UnityHost.SceneLoader = Program.MakeScene;
			UnityHost.LoadScene("Splash");
		}

		/// <summary>
		/// Brings the game to a signed-in guest account with a character, as a player does: the Login
		/// scene (version check), a first guest sign-in (device create, auth, game data download,
		/// character login) or the touch of a returning one, then the requests the character creation
		/// popup sends (account create, character create, character login into PlayerHeros) and a
		/// tutorial skip, ending with PlayerHeros' account, inventory and player made. Idempotent.
		/// </summary>
		public void SignIn()
		{
			if (!string.IsNullOrEmpty(UserAccount.AuthToken) && PlayerHeros.Account.usn == UserAccount.USN && PlayerHeros.Player != null
				&& PlayerHeros.Account.tutorialOption.currMainTutorial == TutorialManager.MainTutorialCompleteID)
				return;
			UnityHost.SceneLoader = Program.MakeScene;
			if (LoginScene.Instance == null)
				UnityHost.LoadScene("Splash");
			Until(() => LoginScene.Instance != null && !string.IsNullOrEmpty(ClientNet.webServer.BaseURL), "the Login scene");

			PlayerHeros.Account.usn = null;
			LoginScene.CharacterLoginRcode = -1;
			if (string.IsNullOrEmpty(UserAccount.accountID))	// the Login scene's first-login check
				FirstLoginDialog.GuestLogin();		// what the terms dialog's OK starts
			else
				LoginScene.Instance.m_LoginPanel.OnClick_TouchScreen();
			Until(() => LoginScene.CharacterLoginRcode != -1 || UnityEngine.Object.FindObjectOfType<PopTitleMsgBox>() != null, "sign-in");
			if (LoginScene.CharacterLoginRcode == -1)
				UnityEngine.Object.FindObjectOfType<PopTitleMsgBox>().OnOK();	// the first start's download prompt
			Until(() => LoginScene.CharacterLoginRcode != -1, "the game data, assets and character login");
			if (LoginScene.CharacterLoginRcode != 0)
			{
				int rcode = -1;
				if (LoginScene.CharacterLoginRcode == 1100)
				{
					ClientNet.webServer.REQ_AccountCreate("???_" + UI_Utill.RandomString(6), true, (r, d) => rcode = r);
					Until(() => rcode != -1, "account create");
					Assert.Equal(0, rcode);
				}
				rcode = -1;
				var feature = new CFeature { Gender = "Man", FaceType = "face_01", HairStyle = "hair_01", BodyColorId = "skin_01", HairColorId = "hair_color_01" };
				ClientNet.webServer.REQ_CharacterCreate(HeroData.InfoList[0].Id, feature, (r, d) => rcode = r);
				Until(() => rcode != -1, "character create");
				Assert.Equal(0, rcode);
				ClientNet.webServer.REQ_CharacterLogin((r, d) => { LoginScene.CharacterLoginRcode = r; if (r == 0) PlayerHeros.InitializePlayer(d); });
			}
			Until(() => PlayerHeros.Account.usn == UserAccount.USN, "the account of the character login");
			Until(() => PlayerHeros.Player != null, "the player");
			if (PlayerHeros.Account.tutorialOption.currMainTutorial != TutorialManager.MainTutorialCompleteID)
			{
				bool saved = false;
				MonoSingleton<TutorialManager>.instance.SaveTutorial(0, "MainTutorialComplete", () => saved = true);	// as a tutorial skip
				Until(() => saved, "the tutorial save");
			}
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
