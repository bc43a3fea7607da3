/*
 * Drives the client through a new player's first start and through a start without network. Each
 * test starts the game with m_Host, acts on the live UI objects by calling the handlers a touch
 * would call, and waits with m_Host.Until, whose string names what is awaited. UnityHost.Run
 * advances a set number of frames where a page needs one first. The tests touch the server's
 * accounts only while holding m_Host.Web.StateLock. The second test changes
 * Application.internetReachability and sets it back to reachable in a finally block.
 */
using System;
using System.Linq;
using ClientCommon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>A new player's first start: Splash, Login, guest sign-in, the Create pages, the first tutorial in the Lobby.</summary>
	[Collection("game")]
	public class StartTests
	{
		readonly GameHost m_Host;
		public StartTests(GameHost host) { m_Host = host; }

		/// <summary>
		/// Takes the last object of the type that Unity returns, or null when there is none.
		/// </summary>
		static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(); }

		[Fact]
		public void NewGuestCreatesACharacterAndReachesTheLobby()
		{
			m_Host.Start(newDevice: true);
			m_Host.Until(() => SceneManager.GetActiveScene().name == "Login", "the Login scene");
			Assert.Equal("http://127.0.0.1:18080/", GameSetting.WebSite);	// read from the ConnectURL resource
			m_Host.Until(() => !string.IsNullOrEmpty(ClientNet.webServer.BaseURL), "the version check");

			LoginScene.Instance.m_LoginPanel.OnBtnFirstGame();
			Find<LoginTermsDialog>().OnBtnOK();
			Assert.True(LoginTermsDialog.IsTermsAccept);
			Find<FirstLoginDialog>().OnBtnGuestLogin();
			m_Host.Until(() =>
			{
				Find<PopTitleMsgBox>()?.OnOK();	// the download prompt, unless an earlier start in this process downloaded the bundles
				return CreateScene.instance != null && Find<Create1Page>() != null;
			}, "the Create scene");

			// The Create pages: a class, the next class by the arrow, a man, a look, the confirmation.
			Find<Create1Page>().OnClickGunner();
			Create2Page page2 = Find<Create2Page>();
			Assert.Equal("Gunner", CreateScene.CreateActor.Status.CLASS);
			// The arrow changes the class of the actor being created, and the job checked later in
			// the Lobby comes from this choice.
			page2.OnClickClassRight();
			Assert.Equal("BlackKnight", CreateScene.CreateActor.Status.CLASS);
			UnityHost.Run(1);	// the page shown
			page2.m_toggleMale.SendMessage("OnClick");
			page2.OnClickNext();
			Create3Page page3 = Find<Create3Page>();
			UnityHost.Run(1);
			page3.m_toggles[2].SendMessage("OnClick");	// the face tab
			// The icon's id has a gender suffix that the stored face type drops: face_02_m gives
			// face_02.
			page3.m_itmList.GetComponentsInChildren<StyleIcon>().First(i => i.m_id == "face_02_m").SendMessage("OnClick");
			Assert.Equal("face_02", CreateScene.CreateActor.Feature.FaceType);
			page3.OnClickNext();
			Find<PopCreateComplete>().OnClickComplete();
			m_Host.Until(() => PopTutorialScript.instance != null, "the first tutorial's script in the Lobby");
			Assert.Equal("???", PlayerHeros.Player.Status.NAME);
			Assert.Null(m_Host.Realtime.FindSession(UserAccount.USN));	// the lobby connection waits for the tutorial
			string line = PopTutorialScript.instance.m_lblScript.text;
			// A tap on the dimmed background moves the script on, and that is what opens the
			// nickname input.
			PopTutorialScript.instance.OnClickDimmed(null);
			m_Host.Until(() => Find<PopNickNameInput>() != null, "the nickname input");
			PopNickNameInput nickname = Find<PopNickNameInput>();
			// A blank name is refused by the client itself, so the box is checked at once, with no
			// wait.
			nickname.m_Input.value = " ";
			nickname.OnClickOK();
			Assert.Equal(LM.Tr("KEY_NickNameError"), Find<PopTitleMsgBox>()._msg.text);
			UI_Utill.Destroy<PopTitleMsgBox>();
			// The random suffixes give names that no earlier run has used.
			string taken = "taken_" + UI_Utill.RandomString(6), name = "hero_" + UI_Utill.RandomString(6);
			lock (m_Host.Web.StateLock)
				m_Host.Web.NewAccount("Guest", "other_" + taken).NickName = taken;
			nickname.m_Input.value = taken;
			nickname.OnClickOK();
			// A taken name needs the server's answer, hence this wait, unlike the blank one.
			m_Host.Until(() => Find<PopTitleMsgBox>() != null, "the refusal");
			Assert.Equal(LocalizeManager.GetErrorString(203), Find<PopTitleMsgBox>()._msg.text);
			Assert.Equal("???", PlayerHeros.Player.Status.NAME);
			UI_Utill.Destroy<PopTitleMsgBox>();
			nickname.m_Input.value = name;
			nickname.OnClickOK();
			// The accepted name shows only as the script moving past the line saved before the
			// first tap.
			m_Host.Until(() => PopTutorialScript.instance.m_lblScript.text != line, "the tutorial's next line");
			PopTutorialScript.instance.OnClickDimmed(null);
			// The lobby's real-time login comes only after this tap, so both the client socket and
			// the server's session are awaited.
			m_Host.Until(() => ClientNet.webSocket.IsConnectSocket && m_Host.Realtime.FindSession(UserAccount.USN) != null, "the lobby's real-time login");
			Assert.NotNull(m_Host.Realtime.FindSession(UserAccount.USN));

			// The server's hero table and the client's hero data must hold the same number of
			// heroes.
			Assert.Equal(m_Host.Web.Tables.Rows("hero_lists").Count, HeroData.InfoList.Count);	// the downloaded game data
			Assert.Equal(name, PlayerHeros.Player.Status.NAME);
			Assert.Equal("BlackKnight", PlayerHeros.Player.Status.JOB);
			Assert.Equal("Man", PlayerHeros.Player.Feature.Gender);
			Assert.Equal("face_02", PlayerHeros.Player.Feature.FaceType);
			foreach (var equip in GameData_EX<HeroData, HeroInfo>.GetData("H003").BaseEquipment)	// the hero comes wearing its base equipment
				Assert.Contains(PlayerInventory.InvenItemList, i => i.Id == equip.ItemId);
			// The main tutorial must be marked complete in the client here, and in the account's
			// tutorial option on the server below.
			Assert.Equal(TutorialManager.MainTutorialCompleteID, PlayerHeros.Account.tutorialOption.currMainTutorial);
			lock (m_Host.Web.StateLock)
			{
				// The stored account is read back to show that the choices were saved on the
				// server, not only shown.
				GameServer.Account account = m_Host.Web.FindByUsn(UserAccount.USN);
				Assert.Equal(name, account.NickName);
				Assert.Equal("BlackKnight", account.Character.GetString("job_id"));
				Assert.Equal("face_02", account.Character.GetObject("appearance").GetString("face_type"));
				Assert.Contains(TutorialManager.MainTutorialCompleteID.ToString(), account.Option.GetString("tutorial"));
			}
		}

		/// <summary>
		/// After the Login's cache clear, a touch with no network offers a retry that goes on once the
		/// network is back; the bundle download with no network stops, the bundles not counted as loaded,
		/// and the next touch downloads them.
		/// </summary>
		[Fact]
		public void LoadingWithoutTheNetworkIsRetried()
		{
			// Matches a box by the start of its text, so a message with more text after the key's
			// own text is still found.
			Func<string, PopTitleMsgBox> box = key => UnityEngine.Object.FindObjectsOfType<PopTitleMsgBox>().FirstOrDefault(b => b._msg.text.StartsWith(LM.Tr(key)));
			m_Host.SignIn();
			m_Host.Start();
			m_Host.Until(() => LoginScene.Instance != null && !AutoFade.isFading, "the Login scene");
			// The cache clear drops the downloaded data, so the next touch must load everything
			// again.
			LoginScene.Instance.m_LoginPanel.OnBtnCacheClear();
			Find<PopTitleMsgBox>().OnOK();
			Find<PopTitleMsgBox>().OnOK();	// both confirmations
			try
			{
				// With no network the touch stops at the retry prompt; the network comes back
				// before its OK, so the retry goes on.
				Application.internetReachability = NetworkReachability.NotReachable;
				LoginScene.Instance.m_LoginPanel.OnClick_TouchScreen();
				m_Host.Until(() => box("KEY_NetworkMsg_RetryConnect") != null, "the retry prompt");
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				box("KEY_NetworkMsg_RetryConnect").OnOK();
				m_Host.Until(() => box("KEY_Download_Warning") != null, "the download prompt");

				// The network drops again just before the download is accepted, so the download
				// times out.
				Application.internetReachability = NetworkReachability.NotReachable;
				box("KEY_Download_Warning").OnOK();
				m_Host.Until(() => box("KEY_PatchTimeOut") != null, "the time-out");
				// Ten more frames pass, and still no assets count as loaded and the v_file
				// preference stays empty.
				UnityHost.Run(10);
				Assert.False(ResourceDB.IsLoadedAssets);
				Assert.Equal("", ExtendPlayerPrefs.GetString("v_file", ""));
			}
			finally
			{
				// This runs even when a check fails, so later tests never start without network.
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			}
			m_Host.Until(() =>
			{
				// Each time-out box found is confirmed inside the wait, which ends back at Login
				// with no box left and no fade.
				box("KEY_PatchTimeOut")?.OnOK();
				return LoginScene.Instance != null && box("KEY_PatchTimeOut") == null && !AutoFade.isFading;
			}, "back to Login");
			// This sign-in downloads the bundles, as the next check shows.
			m_Host.SignIn();
			Assert.True(ResourceDB.IsLoadedAssets);
		}
	}
}
