/*
 * xUnit tests in the shared "game" collection that drive the client through its screens. Each test
 * signs in or restarts through the host, presses handlers directly or sends "OnClick" to a
 * button's object, and runs frames with the host's Until or UnityHost.RunUntil until a condition
 * holds. It then checks the client's statics and the server's account record, which it reads under
 * the web server's StateLock. Menu, Server, Restart and Last are the shared steps. Most tests
 * destroy the PopMenu or message boxes they opened before returning.
 */
using System;
using System.Linq;
using ClientCommon;
using Dalsanex.Net.Client;
using Facebook.Unity;
using GooglePlayGames;
using TwitterKit.Unity;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A returning player's touch, the Lobby's first tutorials, the option menu (game options, account
	/// link, logout), the guest code and the server block, through the screens.
	/// </summary>
	[Collection("game")]
	public class AccountTests
	{
		/// <summary>
		/// One instance is shared by every test in the collection, so each test begins by calling
		/// Start or SignIn on it rather than relying on a fresh host.
		/// </summary>
		readonly GameHost m_Host;
		public AccountTests(GameHost host) { m_Host = host; }

		/// <summary>
		/// The last object FindObjectsOfType lists, or null when there is none; the tests use it to
		/// get the popup that was just opened.
		/// </summary>
		static T Last<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(); }

		// The Lobby's option button, then the menu's row of that label (scrolled to, as a player does).
		PopMenu Menu(string key)
		{
			LobbyUIPanel.instance.OnBtnOption();
			PopMenu menu = Last<PopMenu>();
			// Evaluated again on every call, because the rows the list shows change as it scrolls;
			// a row matches only if it is active and its label equals the translated key.
			Func<GameObject> row = () => menu.m_ListView.CurList.Select(i => i.m_GameObject)
				.FirstOrDefault(go => go.activeSelf && go.GetComponentInChildren<UILabel>().text == LM.Tr(key));
			m_Host.Until(() => menu.m_ListView.IsInit, "the menu");
			// Focuses item 0, 1, 2 … and gives each step up to three frames to show the row. It
			// stops once the row is found or SetFocus returns null, past the list's end; the
			// assert after it then fails if no row matched.
			for (int i = 0; row() == null && menu.m_ListView.SetFocus(i, true) != null; i++)
				UnityHost.RunUntil(() => row() != null, 3);
			Assert.NotNull(row());
			row().SendMessage("OnClick");
			return menu;
		}

		GameServer.Account Server()
		{
			// Callers that change the account also take this lock; Monitor locks are reentrant, so
			// Server() can be called inside their lock.
			lock (m_Host.Web.StateLock)
				return m_Host.Web.FindByUsn(UserAccount.USN);
		}

		// The game from its first scene with the stored account, to the touch.
		void Restart()
		{
			m_Host.Start();
			// The Login scene is ready for a touch only once the instance exists and the web
			// server has a base URL.
			m_Host.Until(() => LoginScene.Instance != null && !string.IsNullOrEmpty(ClientNet.webServer.BaseURL), "the Login scene");
		}

		[Fact]
		public void ReturningPlayerTouchGoesToTheLobbyWithItsCards()
		{
			m_Host.SignIn();
			string usn = UserAccount.USN, name = PlayerHeros.Player.Status.NAME;
			lock (m_Host.Web.StateLock)
				Server().CardEnds["newbie"] = DateTime.UtcNow.AddDays(2.5);	// as a bought newbie card

			Restart();
			// UntilLobby presses the touch and runs frames until the Lobby is up with its
			// real-time login.
			m_Host.UntilLobby(LoginScene.Instance.m_LoginPanel.OnClick_TouchScreen, "the Lobby and its real-time login");

			Assert.Equal(usn, UserAccount.USN);
			Assert.Equal(name, PlayerHeros.Player.Status.NAME);
			Assert.True(PlayerHeros.Account.newbie_card.is_apply);
			Assert.True(LobbyUIPanel.instance.m_btnNewbiePackage.activeSelf);
			Assert.Equal(LM.Tr("KEY_PostRemainDayTime", 3), LobbyUIPanel.instance.m_btnNewbiePackage.GetComponentInChildren<UILabel>().text);
			Assert.False(PlayerHeros.Account.month_card.is_apply);

			// The account logged in again elsewhere: this client shows the duplicate login box and stays off, the other stays on.
			var elsewhere = new Peer(usn, UserAccount.AuthToken, m_Host.Realtime.Port);
			try
			{
				// A return code of 0 is the successful login.
				Assert.Equal(0, elsewhere.WaitFor(PacketIds.ZSP_LOGIN).ReturnCode);
				GameServer.RealtimeSession other = m_Host.Realtime.FindSession(usn);
				m_Host.Until(() => Last<PopTitleMsgBox>()?._msg.text == LM.Tr("KEY_DuplicateLogin"), "the duplicate login box");
				var clock = System.Diagnostics.Stopwatch.StartNew();
				// Two seconds of real time pass, so a relogin by this client would have happened
				// by now. The session must still be the other client's. The last argument extends
				// this wait's limit.
				m_Host.Until(() => clock.Elapsed.TotalSeconds > 2, "two seconds for a relogin", 20000);
				Assert.Same(other, m_Host.Realtime.FindSession(usn));
			}
			finally
			{
				// Shuts the extra peer down and removes the box, even when an assert failed.
				elsewhere.Client.Client.Shutdown("");
				UI_Utill.Destroy<PopTitleMsgBox>();
			}
		}

		[Fact]
		public void LobbyTutorialsPostBoxThenFirstQuestOpenTheFieldMenuOnce()
		{
			// A new device gives a new account, so the post-box and first-quest tutorials run.
			m_Host.Start(newDevice: true);	// a new account: its welcome mail unread, its lobby tutorials ahead
			m_Host.SignIn();
			LobbyUIPanel lobby = LobbyUIPanel.instance;
			Assert.True(RedDotMgr.isNewMail());	// the welcome mail

			lobby.OnBtnQuest();
			m_Host.Until(() => TutorialManager.curID == "PostBox" && TutorialFocus.Get().GetComponentsInChildren<UILabel>().Any(l => l.text.Contains("post box")), "the post box focus");
			GameObject post = UI_Utill.findGameObjectRecursively(lobby.gameObject, "ButtonPost");
			post.SendMessage("OnClick");	// the focused post button
			m_Host.Until(() => TutorialManager.curID == "FirstQuest" && PopTutorialScript.instance != null, "the first quest's lines");
			// On every frame it taps the tutorial's dimmed area to advance its lines. It stops
			// when the field menu is open and curType is 0, meaning no tutorial is running.
			m_Host.Until(() => { PopTutorialScript.instance?.OnClickDimmed(null); return Last<PopFieldMenu>() != null && TutorialManager.curType == 0; }, "the field menu");

			Assert.True(TutorialManager.isCompleteEventTutorial("PostBox"));
			Assert.True(TutorialManager.isCompleteEventTutorial("FirstQuest"));
			// The completed tutorial's key must be saved in the server's "tutorial" option.
			Assert.Contains(GameData_EX<TutorialData, TutorialInfo>.GetData("FirstQuest").PK.ToString(), Server().Option.GetString("tutorial"));
			UI_Utill.Destroy<PopFieldMenu>();
			lobby.OnBtnQuest();		// done: the quest button opens the field menu itself
			Assert.NotNull(Last<PopFieldMenu>());
			Assert.Equal(0, TutorialManager.curType);
			UI_Utill.Destroy<PopFieldMenu>();
		}

		[Fact]
		public void GameOptionPopupKeepsTheNicknameSetting()
		{
			m_Host.SignIn();
			Menu("KEY_GameOption");
			PopGameOptionLobby option = Last<PopGameOptionLobby>();
			Assert.NotNull(option);
			// One frame lets the popup start and set its controls from the stored options.
			UnityHost.Run(1);	// shown, its toggles and sliders set from the options
			Assert.True(option._togNickName.value);
			option._togNickName.SendMessage("OnClick");
			option._bgmSlider.value = 0.25f;	// its drag
			// The three quality toggles form one group: choosing high clears mid and low.
			option._toghigh.SendMessage("OnClick");	// the qualities are one choice
			Assert.Equal(new[] { true, false, false }, new[] { option._toghigh.value, option._togMid.value, option._togLow.value });
			option._togMid.SendMessage("OnClick");	// back to the one the options hold
			// Mutes the music, so on reopening the popup must show it still muted.
			option.OnClickBgm();	// the music muted
			option.OnClose();
			m_Host.Until(() => Last<PopGameOptionLobby>() == null, "the option popup closed");
			Assert.Equal(0.25f, ExtendPlayerPrefs.GetFloat("bgm_vol"));	// the music's volume kept
			Menu("KEY_GameOption");
			UnityHost.Run(1);
			Assert.True(AudioLive.muteBgm);	// opened again, the music stays muted
			// Unmutes the music again before closing.
			Last<PopGameOptionLobby>().OnClickBgm();
			Last<PopGameOptionLobby>().OnClose();
			m_Host.Until(() => Last<PopGameOptionLobby>() == null, "the option popup closed");

			// Sets the static to true and reloads, so the false read back must come from the
			// stored setting.
			PopGameOptionLobby.showNickName = true;
			PopGameOptionLobby.LoadGameOption();	// as the next start reads it
			Assert.False(PopGameOptionLobby.showNickName);
			// Puts both the static and the stored value back to showing nicknames.
			PopGameOptionLobby.showNickName = true;
			ExtendPlayerPrefs.SetBool("showNickName", true);
			UI_Utill.Destroy<PopMenu>();
		}

		[Fact]
		public void MenuRowsOpenTheOptionPopupOnTheirTab()
		{
			m_Host.SignIn();
			// Each menu row opens PopOption with only its own tab active; the popup is closed
			// before the next row.
			foreach (var (key, tab) in new[] { ("KEY_Account", "account"), ("KEY_Support", "support"), ("KEY_ETC_Info", "etc_info") })
			{
				Menu(key);
				PopOption option = Last<PopOption>();
				Assert.Equal(new[] { tab }, option.m_Tabs.Where(t => t.activeSelf).Select(t => t.name));
				option.OnClosePopup();
				m_Host.Until(() => Last<PopOption>() == null, "the option popup closed");
				UI_Utill.Destroy<PopMenu>();
			}
		}

		[Fact]
		public void AccountLinkWithFacebookGoogleAndTwitterHeldByAnother()
		{
			m_Host.SignIn();
			string usn = UserAccount.USN;
			lock (m_Host.Web.StateLock)
				m_Host.Web.NewAccount("Twitter", TwitterSettings.UserId);	// another account holds this Twitter id

			foreach (var link in new (string type, string id, Action<AccountLinkDialog> press)[] {
				("Facebook", FacebookSettings.UserId, d => d.OnBtnFacebook()),
				("Google", PlayGamesSettings.UserId, d => d.OnBtnGoogle()),
				("Twitter", TwitterSettings.UserId, d => d.OnBtnTwitter()) })
			{
				// After a link the client signs in again, so each round waits for the Lobby and
				// clears any leftover box.
				m_Host.Until(() => GameHost.InLobby(), "the Lobby");
				UI_Utill.Destroy<PopTitleMsgBox>();
				Menu("KEY_DataBackup");
				AccountLinkDialog dialog = Last<AccountLinkDialog>();
				link.press(dialog);
				// Confirms the first question, whether to link this account.
				Last<PopTitleMsgBox>().OnOK();		// link this account?
				if (link.type == "Twitter")
				{
					m_Host.Until(() => Last<PopTitleMsgBox>()?._msg.text == LocalizeManager.Translate("KEY_AccountChangeConfirmMsg"), "the used account's confirmation");
					Last<PopTitleMsgBox>().OnOK();
				}
				// Waits until the client reports the new link type. Then the id, the unchanged USN
				// and the server's record must all match.
				m_Host.Until(() => UserAccount.accountTYPE == link.type, "the link to " + link.type);
				Assert.Equal(link.id, UserAccount.accountID);
				Assert.Equal(usn, UserAccount.USN);
				lock (m_Host.Web.StateLock)
				{
					Assert.Equal(link.type, Server().Platform);
					Assert.Equal(link.id, Server().PlatformId);
				}
				UI_Utill.Destroy<PopMenu>();
			}
		}

		[Fact]
		public void LogoutAsksForTheCodeThenGoesBackToLogin()
		{
			m_Host.SignIn();
			Menu("KEY_Logout");
			LogOutDialog dialog = Last<LogOutDialog>();
			dialog.OnBtnLogout1();
			// A wrong code leaves the player signed in and shows the input error.
			dialog.m_Input.value = "0";
			dialog.OnBtnLogout2();
			Assert.Equal(LocalizeManager.Translate("KEY_LogoutInputError"), Last<PopTitleMsgBox>()._msg.text);
			Assert.NotNull(PlayerHeros.Player);
			UI_Utill.Destroy<PopTitleMsgBox>();

			// The code to type is the one the dialog displays.
			dialog.m_Input.value = dialog.m_RandomCount.text;
			dialog.OnBtnLogout2();
			m_Host.Until(() => LoginScene.Instance != null && LobbyScene.Instance == null, "the Login scene");
			// After logout the stored account id is empty and the real-time socket is closed.
			Assert.Equal(string.Empty, UserAccount.accountID);
			Assert.False(ClientNet.webSocket.IsConnectSocket);
			m_Host.Until(() => LoginScene.Instance.IsFirstLogin, "the first start's buttons");
		}

		[Fact]
		public void ServerBlockShowsItsMessageAndTheTouchGoesOnOnceLifted()
		{
			m_Host.SignIn();
			Restart();
			UI_Utill.Destroy<PopTitleMsgBox>();
			// While Block is set, the web server answers requests with this message.
			m_Host.Web.Block = "Maintenance until noon";
			try
			{
				LoginScene.Instance.m_LoginPanel.OnClick_TouchScreen();
				m_Host.Until(() => Last<PopTitleMsgBox>() != null, "the block's message");
				PopTitleMsgBox[] boxes = UnityEngine.Object.FindObjectsOfType<PopTitleMsgBox>();
				Assert.Contains(boxes, b => b._msg.text == "Maintenance until noon");
				Assert.True(WebServer.isServerStop);
				Assert.Null(LobbyScene.Instance);

				m_Host.Web.Block = null;
				// Closing every box, not only the block's box, runs the OK path that clears
				// isServerStop.
				foreach (PopTitleMsgBox box in boxes)
					box.OnClosePopup();	// the back key, an OK-only box's OK: on the Login scene the social sign-in is cleared, sending resumes
				Assert.False(WebServer.isServerStop, "sending still stopped: the box's OK did not run");
				m_Host.UntilLobby(LoginScene.Instance.m_LoginPanel.OnClick_TouchScreen, "the Lobby");
			}
			finally { m_Host.Web.Block = null; WebServer.isServerStop = false; }
		}

		[Fact]
		public void GuestCodeRestoresOnlyTheAccountOfTheGivenId()
		{
			m_Host.SignIn();
			string id = UserAccount.accountID;
			Menu("KEY_DataBackup");
			Last<AccountLinkDialog>().OnBtnGuestCode();
			GuestCodeIssuedDialog issued = Last<GuestCodeIssuedDialog>();
			issued.OnBtnGetGusetCode();
			// The label fills in once the server's answer arrives in a later frame.
			m_Host.Until(() => !string.IsNullOrEmpty(issued.m_GuestCodeLabel.text), "the issued guest code");
			string code = issued.m_GuestCodeLabel.text;
			UI_Utill.Destroy<GuestCodeIssuedDialog>();
			UI_Utill.Destroy<PopMenu>();

			Restart();
			LoginScene.Instance.m_LoginPanel.OnBtnContinueGame();
			Last<ContinueLoginDialog>().OnBtnGuestCodeLogin();
			GuestCodeInputDialog dialog = Last<GuestCodeInputDialog>();
			// A wrong code for the right id, then the right code for another id: both are refused
			// with the same error text.
			foreach (var (userId, guestCode) in new[] { (id, "not-a-code"), ("guest_someone_else", code) })
			{
				UI_Utill.Destroy<PopTitleMsgBox>();
				dialog.m_UserIDInput.value = userId;
				dialog.m_GuestCodeInput.value = guestCode;
				dialog.OnBtnGetGameData();
				m_Host.Until(() => Last<PopTitleMsgBox>() != null, "the refusal");
				Assert.Equal(LocalizeManager.GetErrorString(1700), Last<PopTitleMsgBox>()._msg.text);
			}

			UI_Utill.Destroy<PopTitleMsgBox>();
			dialog.m_UserIDInput.value = id;
			dialog.m_GuestCodeInput.value = code;
			dialog.OnBtnGetGameData();
			m_Host.Until(() => Last<PopTitleMsgBox>() != null, "the restore");
			Assert.Equal(LocalizeManager.Translate("KEY_GetGameDataSuccessMsg"), Last<PopTitleMsgBox>()._msg.text);
			// Once the restore succeeds the input dialog is gone, and the box's OK continues as a
			// sign-in.
			Assert.True(dialog == null);	// closed; the box's OK goes on as a sign-in
			Assert.Equal(id, UserAccount.accountID);
			m_Host.UntilLobby(Last<PopTitleMsgBox>().OnOK, "the Lobby of the restored account");
		}

		[Fact]
		public void EquipItemTutorialLeadsToTheHerosDetailAndIsSaved()
		{
			m_Host.Start(newDevice: true);	// a new account: its lobby tutorials ahead
			m_Host.SignIn();
			lock (m_Host.Web.StateLock)
				Server().AddItem("Armor", "a_helmet_1", 1, null);	// a helmet the hero does not wear
			Restart();
			// The Lobby's start count before the touch; the count must not rise while the tutorial
			// holds the start.
			int inits = m_Host.LobbyInits;
			LoginScene.Instance.m_LoginPanel.OnClick_TouchScreen();
			m_Host.Until(() =>
			{
				// Closes the attendance and web popups that can open on entering the Lobby, so the
				// tutorial focus can appear.
				foreach (A2X_PopupBase pop in new A2X_PopupBase[] { Last<PopAttendanceEvent>(), Last<PopAttendance>(), Last<PopWebView>() })
					pop?.OnClose();
				return TutorialManager.curID == "equipItem" && TutorialFocus.Get().GetComponentsInChildren<UILabel>().Any(l => l.text.Contains("Open your info"));
			}, "the my-info focus", 4000);
			Assert.Equal(inits, m_Host.LobbyInits);	// the Lobby's start waits for the tutorial

			UI_Utill.findGameObjectRecursively(LobbyUIPanel.instance.gameObject, "MyPage").SendMessage("OnClick");	// the focused button
			LobbyUIPanel.instance.OnBtnMyInfo();
			m_Host.Until(() => Last<ActorInfo>() != null && !AutoFade.isFading, "MyInfo's cards");
			// Long-presses only the card whose actor is the player's hero; Single fails if there
			// is no such card or more than one.
			UnityEngine.Object.FindObjectsOfType<ActorInfo>().Single(a => a.m_Actor == PlayerHeros.Player).OnClickActorLong();	// the long press on the hero's card
			m_Host.Until(() => PopTutorialScript.instance != null, "the equipment line");
			PopTutorialScript.instance.OnClickDimmed(null);
			// The tutorial ends and the Lobby's start, which it held back, then runs.
			m_Host.Until(() => TutorialManager.curType == 0 && m_Host.LobbyInits > inits, "the Lobby's start");

			Assert.Equal(PlayerHeros.Player, Last<PopMyDetailInfo>().Actor);
			Assert.True(TutorialManager.isCompleteEventTutorial("equipItem"));
			Assert.Contains(GameData_EX<TutorialData, TutorialInfo>.GetData("equipItem").PK.ToString(), Server().Option.GetString("tutorial"));
			Last<PopMyDetailInfo>().OnClickHome();
			m_Host.Until(() => Last<MyInfo>() == null && GameHost.InLobby(), "the Lobby");
		}
	}
}
