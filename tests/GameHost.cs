using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Linq;
using System.Runtime.CompilerServices;
using ClientCommon;
using Dalsanex.Net.Client;
using fastJSON;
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
			UnityHost.ResourcesFolder = Path.Combine(repo, "Script", "Resources");
			UnityHost.DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			UnityHost.BlankPrefabs = true;
			UnityHost.Paced = false;
			UnityHost.FrameDeltaTime = 0.05f;
			GameSetting.Init();
			GameSetting.ConnectInitURL = Web.BaseUrl;
			EventManager.addEventListener("LobbyScene init", e => LobbyInits++);
		}

		/// <summary>How many times the Lobby scene finished its start ("LobbyScene init").</summary>
		public int LobbyInits;

		static string SourceFile([CallerFilePath] string path = null) { return path; }

		/// <summary>Runs frames until done() holds; fails after maxFrames.</summary>
		public void Until(Func<bool> done, string what, int maxFrames = 2000)
		{
			// A frame lasts a millisecond at least, so the real-time service's replies (UDP) have the time to come.
			Assert.True(UnityHost.RunUntil(() => { if (done()) return true; System.Threading.Thread.Sleep(1); return false; }, maxFrames), "timed out waiting for " + what);
		}

		/// <summary>The game from its first scene, as the start loads it (a new device keeps no account).</summary>
		public void Start(bool newDevice = false)
		{
			if (newDevice)
				UserAccount.ClearSavingAccount();
			UnityHost.SceneLoader = Program.MakeScene;
			Until(() => !AutoFade.isFading, "the fade under way");	// the Splash's own fade to Login is refused mid-fade
			ClientNet.webSocket?.Disconnect();	// a start has no real-time connection yet, nor the last player's items
			PlayerInventory.Clear();
			PlayerAllyCharacterList.Clear();
			PlayerPartyManager.Clear();
			WaitPrgs.Clear();	// nor a wait indicator left by the last run's screen
			UnityHost.LoadScene("Splash");
		}

		/// <summary>
		/// Brings the game to a signed-in guest whose main tutorial is done, in the Lobby with its
		/// real-time login, as a player gets there: from the Login scene a first start (terms, guest
		/// sign-in) or a returning player's touch, then what the screens ask on the way (the download
		/// prompt, the Create pages, the first tutorial's lines and nickname). Idempotent: a signed-in
		/// player past the Login scene stays where it is.
		/// </summary>
		public void SignIn()
		{
			if (!string.IsNullOrEmpty(UserAccount.AuthToken) && PlayerHeros.Account.usn == UserAccount.USN && PlayerHeros.Player != null
				&& PlayerHeros.Account.tutorialOption.currMainTutorial == TutorialManager.MainTutorialCompleteID
				&& LoginScene.Instance == null)
				return;
			if (LoginScene.Instance == null)
				Start();
			Until(() => LoginScene.Instance != null && !string.IsNullOrEmpty(ClientNet.webServer.BaseURL), "the Login scene");
			PlayerHeros.Account.usn = null;
			UntilLobby(() =>
			{
				if (string.IsNullOrEmpty(UserAccount.accountID))
				{
					LoginScene.Instance.m_LoginPanel.OnBtnFirstGame();
					Last<LoginTermsDialog>().OnBtnOK();
					Last<FirstLoginDialog>()?.OnBtnGuestLogin();
				}
				else
					LoginScene.Instance.m_LoginPanel.OnClick_TouchScreen();
			}, "the Lobby after the sign-in");
			Assert.Equal(TutorialManager.MainTutorialCompleteID, PlayerHeros.Account.tutorialOption.currMainTutorial);
		}

		/// <summary>
		/// Does what leads to the Lobby, then runs frames until the Lobby has started again, answering
		/// what the screens ask on the way: the download prompt, the Create pages (a Paladin), the first
		/// tutorial's lines and nickname, a returning player's attendance and notices, the Lobby's equipment
		/// tutorial (its focused button, the hero's detail, its line, then home).
		/// </summary>
		public void UntilLobby(Action act, string what)
		{
			int inits = LobbyInits;
			UnityEngine.Object pressed = null;
			act();
			Until(() =>
			{
				PopTitleMsgBox box = Last<PopTitleMsgBox>();
				PopNickNameInput nickname = Last<PopNickNameInput>();
				PopCreateComplete complete = Last<PopCreateComplete>();
				if (box != null)
					box.OnOK();
				else if (CreateScene.instance != null && CreateScene.CreateActor == null && Last<Create1Page>() != null)
				{
					Last<Create1Page>().OnClickPaladin();
					Last<Create2Page>().OnClickNext();
					Last<Create3Page>().OnClickNext();
				}
				else if (complete != null && pressed != complete)
					complete.OnClickComplete();
				else if (nickname != null && pressed != nickname)
				{
					nickname.m_Input.value = "hero_" + UI_Utill.RandomString(6);
					nickname.OnClickOK();
				}
				else if (PopTutorialScript.instance != null)
					PopTutorialScript.instance.OnClickDimmed(null);
				else if (TutorialManager.curID == "equipItem" && Last<MyInfo>() == null && Last<TutorialFocus>() != null)
				{
					UI_Utill.findGameObjectRecursively(LobbyUIPanel.instance.gameObject, "MyPage").SendMessage("OnClick");	// the focused button
					LobbyUIPanel.instance.OnBtnMyInfo();
				}
				else if (TutorialManager.curID == "equipItem" && Last<MyInfo>() != null && Last<PopMyDetailInfo>() == null && !AutoFade.isFading)
					UnityEngine.Object.FindObjectsOfType<ActorInfo>().FirstOrDefault(a => a.m_Actor == PlayerHeros.Player)?.OnClickActorLong();	// the long press on the hero's card
				else if (TutorialManager.curType == 0 && Last<PopMyDetailInfo>() != null && !AutoFade.isFading)
					Last<PopMyDetailInfo>().OnClickHome();
				foreach (A2X_PopupBase pop in new A2X_PopupBase[] { Last<PopAttendanceEvent>(), Last<PopAttendance>(), Last<PopWebView>() })
					pop?.OnClose();
				pressed = (UnityEngine.Object)complete ?? nickname ?? pressed;
				return LobbyInits > inits && InLobby() && MyInfo.m_Instance == null;
			}, what, 4000);
		}

		/// <summary>
		/// The Lobby's quest button, through the lobby tutorials it starts the first times (the focused
		/// post button, the first quest's lines), up to the field menu it opens.
		/// </summary>
		public PopFieldMenu FieldMenu()
		{
			PopFieldMenu menu = null;
			Until(() =>
			{
				if (PopTutorialScript.instance != null)
					PopTutorialScript.instance.OnClickDimmed(null);
				else if (Last<PopPost>() != null)
					Last<PopPost>().OnClose();
				else if (TutorialManager.curID == "PostBox" && Last<TutorialFocus>() != null)
				{
					UI_Utill.findGameObjectRecursively(LobbyUIPanel.instance.gameObject, "ButtonPost").SendMessage("OnClick");
					LobbyUIPanel.instance.onClickPost();
				}
				else if (TutorialManager.curType == 0 && Last<PopFieldMenu>() == null && !AutoFade.isFading)
					LobbyUIPanel.instance.OnBtnQuest();
				return TutorialManager.curType == 0 && (menu = Last<PopFieldMenu>()) != null;
			}, "the field menu");
			return menu;
		}

		/// <summary>The Lobby is up: its scene and panel, and its real-time login.</summary>
		public static bool InLobby() { return LobbyScene.Instance != null && LobbyUIPanel.instance != null && ClientNet.webSocket.IsConnectSocket; }

		/// <summary>Another player with a character, made over the web API as its own client would (usn, auth token).</summary>
		public string[] OtherPlayer()
		{
			var http = new HttpClient();
			Func<string, string[], JsonData> post = (path, form) =>
			{
				var fields = new Dictionary<string, string>();
				for (int i = 0; i < form.Length; i += 2)
					fields[form[i]] = form[i + 1];
				string text = http.PostAsync(Web.BaseUrl + path, new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
				JsonData reply = JSON.Parse(text);
				Assert.Equal(0, reply.GetInt("rcode"));
				return reply.GetObject("data");
			};
			string id = post("/account/deviceCreate", new[] { "platform", "Guest", "platform_id", "" }).GetString("platform_id");
			JsonData auth = post("/account/auth", new[] { "platform", "Guest", "platform_id", id });
			string[] me = { "usn", auth.GetString("usn"), "auth_token", auth.GetString("auth_token") };
			post("/account/create", me.Concat(new[] { "nick_name", "other_" + auth.GetString("usn") }).ToArray());
			post("/character/create", me.Concat(new[] { "hero_id", HeroData.InfoList[1].Id, "gender", "Man" }).ToArray());
			return new[] { me[1], me[3] };
		}

		static T Last<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(); }

		public void Dispose()
		{
			UnityHost.Reset();
			Web.Stop();
			Realtime.Stop();
			try { Directory.Delete(UnityHost.DataFolder, true); } catch (IOException) { }
		}
	}

	/// <summary>Another player's real-time client (its own connection, logged in by usn).</summary>
	public sealed class Peer : IA2XClientEvent
	{
		public readonly A2XNetClient Client = new A2XNetClient();
		readonly List<A2XClientMessage> m_Received = new List<A2XClientMessage>();

		public Peer(string usn, string token, int port)
		{
			Client.USN = usn;
			Client.Token = token;
			Client.Name = "other_" + usn;
			Client.SetEventSink(this);
			Client.Connect("127.0.0.1", port);
		}

		public A2XClientMessage WaitFor(PacketIds id)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			A2XClientMessage found;
			while ((found = m_Received.FirstOrDefault(m => m.PacketId == id)) == null)
			{
				Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out waiting for " + id);
				Client.Update();
				System.Threading.Thread.Sleep(5);
			}
			m_Received.Remove(found);
			return found;
		}

		public void OnReceiveUserMessage(A2XNetClient conn, DalsanexPacket pkt) { m_Received.Add(A2XClientMessage.FromPacket(pkt)); }
		public void OnConnected(A2XNetClient conn, string strReason) { }
		public void OnConnectFailed(A2XNetClient conn, string strReason) { }
		public void OnDisconnect(A2XNetClient conn, string strReason) { }
		public void OnReceiveProxyMessage(A2XNetClient conn, Lidgren.Network.NetIncomingMessage msg) { }
		public void OnReceiveSystemMessage(A2XNetClient conn, Lidgren.Network.NetIncomingMessage msg) { }
	}

	[CollectionDefinition("game")]
	public class GameCollection : ICollectionFixture<GameHost> { }
}
