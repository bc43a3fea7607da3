using System;
using System.IO;
using System.Linq;
using ClientCommon;
using Dalsanex.Net.Client;
using fastJSON;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Sign-in, game data, account and character, lobby with channel chat, options and tutorial: the
	/// game's requests and the handlers that keep their answers.
	/// </summary>
	[Collection("game")]
	public class AccountTests
	{
		readonly GameHost m_Host;
		public AccountTests(GameHost host) { m_Host = host; }

		(int rcode, JsonData data) Send(Action<Action<int, JsonData>> request)
		{
			int rcode = -1;
			JsonData data = null;
			request((r, d) => { rcode = r; data = d; });
			m_Host.Until(() => rcode != -1, "the reply");
			return (rcode, data);
		}

		static PopTitleMsgBox NewestBox() { return UnityEngine.Object.FindObjectsOfType<PopTitleMsgBox>().LastOrDefault(); }

		// A new device: no stored account, no social sign-in.
		void NewGuest()
		{
			m_Host.SignIn();
			if (LoginScene.Instance == null)	// a returning player's sign-in goes on to the Lobby
			{
				UnityHost.LoadScene("Splash");
				m_Host.Until(() => LoginScene.Instance != null && (LoginScene.Instance.m_LoginPanel.m_StartButtons.activeSelf || LoginScene.Instance.m_LoginPanel.m_TouchBg.activeSelf), "the Login scene");
			}
			UI_Utill.Destroy<PopTitleMsgBox>();
			PlatformServiceInst.ClearSocialInstance();
			UserAccount.accountID = UserAccount.accountTYPE = UserAccount.AuthToken = UserAccount.USN = string.Empty;
			LoginScene.CharacterLoginRcode = -1;
			FirstLoginDialog.GuestLogin();
			m_Host.Until(() => LoginScene.CharacterLoginRcode != -1, "the guest's character login");
		}

		[Fact]
		public void VersionCheckAndGameDataDownloadFillTheTables()
		{
			m_Host.SignIn();
			ClientNet.webServer.BaseURL = null;
			File.Delete(Application.temporaryCachePath + "/client_game_data.json");
			ResourceDB.ClearFlag();
			GameData<HeroData, HeroInfo>.Create("hero_lists", null);
			ResourceDB.Download();
			m_Host.Until(() => ResourceDB.IsLoadedFinish, "the game data");

			Assert.Equal(m_Host.Web.BaseUrl, ClientNet.webServer.BaseURL);	// the version check's service_url
			Assert.Equal(m_Host.Web.Tables.Rows("hero_lists").Count, HeroData.InfoList.Count);
			Assert.Equal("Paladin", GameData_EX<HeroData, HeroInfo>.GetData("H001").JobId);
			Assert.Equal(m_Host.Web.Tables.Number, ExtendPlayerPrefs.GetInt("game_data_num"));
		}

		[Fact]
		public void GuestSignInMakesTheDeviceAccountThenTheAccount()
		{
			NewGuest();	// auth answers 1000 (no device account): device create, then auth again

			Assert.StartsWith("guest_", UserAccount.accountID);
			Assert.Equal("Guest", UserAccount.accountTYPE);
			Assert.Equal(m_Host.Realtime.Port, UserAccount.LobbyPORT);
			Assert.True(LoginScene.IsThisNewAccount);
			Assert.Equal(1100, LoginScene.CharacterLoginRcode);	// no account yet: character creation
			lock (m_Host.Web.StateLock)
				Assert.Equal(UserAccount.accountID, m_Host.Web.FindByUsn(UserAccount.USN).PlatformId);

			var (rcode, data) = Send(cb => ClientNet.webServer.REQ_AccountCreate("acc_" + UI_Utill.RandomString(6), true, cb));
			Assert.Equal(0, rcode);
			Assert.Equal(103, Send(cb => ClientNet.webServer.REQ_AccountCreate("again", true, cb)).rcode);	// one account a device
			Assert.Equal(1200, Send(ClientNet.webServer.REQ_CharacterLogin).rcode);	// now only the character is missing
		}

		[Fact]
		public void CharacterCreateAndLoginMakeThePlayer()
		{
			NewGuest();
			string nick = "hero_" + UI_Utill.RandomString(6);
			Assert.Equal(0, Send(cb => ClientNet.webServer.REQ_AccountCreate(nick, true, cb)).rcode);
			HeroInfo hero = HeroData.InfoList[1];
			var feature = new CFeature { Gender = "Woman", FaceType = "face_02", HairStyle = "hair_02", BodyColorId = "skin_01", HairColorId = "hair_color_02" };
			Assert.Equal(0, Send(cb => ClientNet.webServer.REQ_CharacterCreate(hero.Id, feature, cb)).rcode);

			bool made = false;
			ClientNet.webServer.REQ_CharacterLogin((r, d) => PlayerHeros.InitializePlayer(d, () => made = true));
			m_Host.Until(() => made, "the player");

			Assert.Equal(UserAccount.USN, PlayerHeros.Account.usn);
			Assert.Equal(nick, PlayerHeros.Player.Status.NAME);
			Assert.Equal(hero.JobId, PlayerHeros.Player.Status.JOB);
			Assert.Equal("Woman", PlayerHeros.Player.Feature.Gender);
			foreach (var equip in hero.BaseEquipment)	// the hero comes wearing its base equipment
				Assert.Contains(PlayerInventory.InvenItemList, i => i.Id == equip.ItemId);
		}

		[Fact]
		public void LobbyEnterAndRealtimeLobbyLoginWithChannelChat()
		{
			m_Host.SignIn();
			var (rcode, data) = Send(ClientNet.webServer.REQ_LobbyEnter);
			Assert.Equal(0, rcode);
			PlayerHeros.Account.SetData(data.GetObject("account"));	// as the lobby scene keeps it
			Assert.Equal(UserAccount.USN, PlayerHeros.Account.usn);

			ChatManager.Initialize();
			ClientNet.webSocket.Disconnect();
			WebSocket.channelId = null;
			ClientNet.webSocket.LobbyConnect();
			m_Host.Until(() => ClientNet.webSocket.IsConnectSocket && WebSocket.channelId != null, "lobby login and the first channel");

			string line = "hello " + UI_Utill.RandomString(4);
			ClientNet.webSocket.REQ_Chat(line);
			m_Host.Until(() => ChatManager.ms_ChatDataList.Values.Any(l => l.Any(c => c.msg == line)), "the chat line relayed back");
			ChatData chat = ChatManager.ms_ChatDataList.Values.SelectMany(l => l).First(c => c.msg == line);
			Assert.Equal(UserAccount.USN, chat.usn);
			Assert.Equal(WebSocket.channelId, chat.channel);
		}

		[Fact]
		public void OptionUpdateIsKeptForTheNextLogin()
		{
			m_Host.SignIn();
			bool deny = !PlayerHeros.Account.option.is_intrude_deny;
			PlayerHeros.Account.option.is_intrude_deny = deny;
			Assert.Equal(0, Send(ClientNet.webServer.REQ_OptionUpdate).rcode);
			Assert.Equal(PlayerHeros.Account.option.ToString(), PlayerHeros.Account.option.CachedOptionString);

			PlayerHeros.Account.option.is_intrude_deny = !deny;
			var (rcode, data) = Send(ClientNet.webServer.REQ_CharacterLogin);
			PlayerHeros.JsonToAccountInfo(data.GetObject("account"));
			Assert.Equal(deny, PlayerHeros.Account.option.is_intrude_deny);
		}

		[Fact]
		public void TutorialStepIsSavedAndAFinishedEventTutorialDoesNotRestart()
		{
			m_Host.SignIn();
			TutorialManager tutorial = MonoSingleton<TutorialManager>.instance;
			bool saved = false;
			tutorial.SaveTutorial(200, "", () => saved = true);
			m_Host.Until(() => saved, "the tutorial save");
			saved = false;
			tutorial.SaveTutorial(10001, "", () => saved = true);	// an event tutorial
			m_Host.Until(() => saved, "the event tutorial save");

			PlayerHeros.Account.tutorialOption.currMainTutorial = 0;
			var (rcode, data) = Send(ClientNet.webServer.REQ_CharacterLogin);
			PlayerHeros.JsonToAccountInfo(data.GetObject("account"));
			Assert.Equal(200, PlayerHeros.Account.tutorialOption.currMainTutorial);
			Assert.Contains(10001, PlayerHeros.Account.tutorialOption.eventTutorial);
			Assert.False(TutorialManager.TutorialStart(10001));

			saved = false;
			tutorial.SaveTutorial(0, "MainTutorialComplete", () => saved = true);
			m_Host.Until(() => saved, "the tutorial completion");
			Assert.Equal(TutorialManager.MainTutorialCompleteID, PlayerHeros.Account.tutorialOption.currMainTutorial);
		}

		[Fact]
		public void ServerBlockStopsRequestsUntilItsMessageIsConfirmed()
		{
			m_Host.SignIn();
			UI_Utill.Destroy<PopTitleMsgBox>();
			m_Host.Web.Block = "Maintenance until noon";
			try
			{
				Assert.Equal(900, Send(ClientNet.webServer.REQ_LobbyEnter).rcode);
				Assert.True(WebServer.isServerStop);
				PopTitleMsgBox box = NewestBox();
				Assert.Equal("Maintenance until noon", box._msg.text);

				int dropped = -1;
				ClientNet.webServer.REQ_LobbyEnter((r, d) => dropped = r);	// not sent while the block shows
				UnityHost.RunUntil(() => dropped != -1, 40);
				Assert.Equal(-1, dropped);

				m_Host.Web.Block = null;
				box.OnOK();	// on the Login scene: the social sign-in is cleared, sending resumes
				Assert.False(WebServer.isServerStop);
				Assert.Null(PlatformServiceInst.GetSocial());
				Assert.Equal(0, Send(ClientNet.webServer.REQ_LobbyEnter).rcode);
			}
			finally { m_Host.Web.Block = null; WebServer.isServerStop = false; }
		}

		[Fact]
		public void GuestCodeRestoresTheAccountAndABadOneIsRefused()
		{
			m_Host.SignIn();
			string id = UserAccount.accountID;
			var (rcode, data) = Send(ClientNet.webServer.REQ_GuestCode);
			Assert.Equal(0, rcode);
			string code = data.GetString("guest_code");

			UI_Utill.Destroy<PopTitleMsgBox>();
			GuestCodeInputDialog.Create();
			GuestCodeInputDialog dialog = UnityEngine.Object.FindObjectsOfType<GuestCodeInputDialog>().Last();
			dialog.m_UserIDInput.value = id;
			dialog.m_GuestCodeInput.value = "not-a-code";
			dialog.OnBtnGetGameData();
			m_Host.Until(() => NewestBox() != null, "the refusal");
			Assert.Equal(LocalizeManager.GetErrorString(1700), NewestBox()._msg.text);

			UI_Utill.Destroy<PopTitleMsgBox>();
			dialog.m_GuestCodeInput.value = code;
			dialog.OnBtnGetGameData();
			m_Host.Until(() => NewestBox() != null, "the restore");
			Assert.Equal(LocalizeManager.Translate("KEY_GetGameDataSuccessMsg"), NewestBox()._msg.text);
			Assert.True(dialog == null);	// closed; the box's OK goes on as a sign-in
			Assert.Equal(id, UserAccount.accountID);
			UI_Utill.Destroy<PopTitleMsgBox>();
		}

		[Fact]
		public void NicknameInUseIsRefusedAndAFreeOneTaken()
		{
			m_Host.SignIn();
			string taken = "taken_" + UI_Utill.RandomString(6), free = "free_" + UI_Utill.RandomString(6);
			lock (m_Host.Web.StateLock)
				m_Host.Web.NewAccount("Guest", "other_" + taken).NickName = taken;
			string ended = null;
			PopNickNameInput pop = PopNickNameInput.Pop(null, n => ended = n);

			UI_Utill.Destroy<PopTitleMsgBox>();
			pop.m_Input.value = taken;
			pop.OnClickOK();
			m_Host.Until(() => NewestBox() != null, "the refusal");
			Assert.Equal(LocalizeManager.GetErrorString(203), NewestBox()._msg.text);
			Assert.Null(ended);

			pop.m_Input.value = free;
			pop.OnClickOK();
			m_Host.Until(() => ended != null, "the new name");
			Assert.Equal(free, PlayerHeros.Player.Status.NAME);
		}
	}
}
