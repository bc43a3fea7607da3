using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using ClientCommon;
using fastJSON;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The world's jobs: quests, friends, achievements, book, attendance, dungeon battle, open field and parties.</summary>
	[Collection("game")]
	public class WorldTests
	{
		readonly GameHost m_Host;
		public WorldTests(GameHost host) { m_Host = host; }

		/// <summary>Another player with a character, made over the web API as its own client would (usn, auth token).</summary>
		string[] OtherPlayer()
		{
			var http = new HttpClient();
			Func<string, string[], JsonData> post = (path, form) =>
			{
				var fields = new Dictionary<string, string>();
				for (int i = 0; i < form.Length; i += 2)
					fields[form[i]] = form[i + 1];
				string text = http.PostAsync(m_Host.Web.BaseUrl + path, new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
				JsonData reply = JSON.Parse(text);
				Assert.Equal(0, reply.GetInt("rcode"));
				return reply.GetObject("data");
			};
			string id = post("/account/deviceCreate", new[] { "platform", "Guest", "platform_id", "" }).GetString("platform_id");
			JsonData auth = post("/account/auth", new[] { "platform", "Guest", "platform_id", id });
			string[] me = { "usn", auth.GetString("usn"), "auth_token", auth.GetString("auth_token") };
			post("/account/create", me.Concat(new[] { "nick_name", "other_" + auth.GetString("usn") }).ToArray());
			post("/character/create", me.Concat(new[] { "hero_id", HeroData.InfoList[1].Id }).ToArray());
			return new[] { me[1], me[3] };
		}

		void Wait(Action<Action<int, JsonData>> request, string what, out int rcode)
		{
			int rc = -1;
			request((r, d) => rc = r);
			m_Host.Until(() => rc != -1, what);
			rcode = rc;
		}

		[Fact]
		public void QuestStartsAndCompletes()
		{
			m_Host.SignIn();
			QuestInfo info = QuestData.GetData("Q1_1");
			bool started = false;
			QuestManager.StartQuest(info, (r, d) => started = true);
			m_Host.Until(() => started, "quest start");
			Assert.Same(info, QuestManager.m_curQuestInfo);
			Assert.Equal("Q1_1", QuestManager.m_progressQuestInfo.quest_id);
			Assert.Equal("Q1_1", ExtendPlayerPrefs.GetString("lastPlayQuestID", ""));

			int wins = QuestManager.m_progressQuestInfo.success_count, wealth = PlayerHeros.Gold + PlayerHeros.Crystal;
			QuestManager.QuestComplete();
			m_Host.Until(() => QuestManager.m_progressQuestInfo.success_count == wins + 1, "quest complete");
			Assert.True(QuestManager.m_progressQuestInfo.is_completed);
			Assert.True(PlayerHeros.Gold + PlayerHeros.Crystal > wealth, "the quest's rewards reach the account");
		}

		[Fact]
		public void FriendFollowAndUnfollow()
		{
			m_Host.SignIn();
			string usn = OtherPlayer()[0];
			bool done = false;
			FriendManager.Follow(usn, () => FriendManager.RequestFollowList(0, false, () => done = true));
			m_Host.Until(() => done, "follow");
			Assert.True(FriendManager.isFollow(usn));
			Assert.Equal("other_" + usn, FriendManager.GetList(FriendListType.Follow).First(f => f.account.usn == usn).account.nick_name);

			done = false;
			FriendManager.Unfollow(usn, () => FriendManager.RequestFollowList(0, false, () => done = true));
			m_Host.Until(() => done, "unfollow");
			Assert.False(FriendManager.isFollow(usn));
		}

		[Fact]
		public void AchievementRewardBookAndAttendance()
		{
			m_Host.SignIn();
			lock (m_Host.Web.StateLock)
				m_Host.Web.FindByUsn(UserAccount.USN).KillsToday = 3;	// three wins today complete the daily one
			AchievementInfo daily = AchievementData.InfoList.First(a => a.Type == "Daily");
			bool got = false;
			AchievementManager.ReqData(false, () => got = true);
			m_Host.Until(() => got, "achievement list");
			Assert.True(AchievementManager.isHaveReward("Daily"));
			var slot = (AchievementSlot)UnityHost.AddBlank(new GameObject("slot"), typeof(AchievementSlot));
			slot.SetData(daily);
			Assert.True(slot.m_btnReward.activeSelf);
			UIButton button = slot.m_btnReward.AddComponent<UIButton>();	// the slot's reward button, clicked
			button.onClick.Add(new EventDelegate(PopAchievement.Pop().OnClickReward));
			int crystal = PlayerHeros.Crystal;
			button.SendMessage("OnClick");
			m_Host.Until(() => AchievementManager.CurState(daily) == AC_CurType.PROGRESS, "achievement reward");
			Assert.True(PlayerHeros.Crystal > crystal);
			Assert.False(AchievementManager.isHaveReward("Daily"));

			List<string> weapons = null;
			PlayerInventory.GetOwnedWeaponList(l => weapons = l);
			m_Host.Until(() => weapons != null, "book list");
			Assert.Contains(HeroData.InfoList[0].BaseEquipment.First(e => e.Type == "Weapon").ItemId, weapons);

			got = false;
			MonoSingleton<GameEventManager>.instance.ReqData(() => got = true);
			m_Host.Until(() => got, "event list");
			GameEventManager.DailyAttendMeta attend = GameEventManager.GetDailyAttendInfo();
			Assert.Equal("attend_1", attend.AttendId);
			PopAttendance pop = null;
			bool answered = false;
			MonoSingleton<PlayerHeros>.instance.StartCoroutine(PopAttendance.Pop(p => { pop = p; answered = true; }));
			m_Host.Until(() => answered, "attendance");
			Assert.NotNull(pop);
			Assert.Equal("Daily Attendance", pop.m_lblTitle.text);
		}

		/// <summary>The real-time lobby login the lobby starts (LobbyConnect, then the chat service).</summary>
		void LobbyLogin()
		{
			m_Host.SignIn();
			if (!ClientNet.webSocket.IsConnectSocket)
				ClientNet.webSocket.LobbyConnect();
			m_Host.Until(() => ClientNet.webSocket.IsConnectSocket, "the lobby login");
		}

		/// <summary>The map's scenes as the engine holds them: the field scene's DungeonSceneAttacher, the battle scene's "Battle/Battle".</summary>
		void EnterDungeon(string mapId)
		{
			MapInfo map = MapData.GetData(mapId);
			UnityHost.SceneLoader = name =>
			{
				if (name == map.SceneName)
				{
					Program.MakeScene("Blank");
					UnityHost.AddBlank(new GameObject(name), typeof(DungeonSceneAttacher));
				}
				else if (name == map.BattleSceneName)
					new GameObject("Battle").transform.parent = null;
				else
					Program.MakeScene(name);
			};
			LobbyScene.GoToDungeon(mapId);
			m_Host.Until(() => DungeonScene.Instance != null && PlayerHeros.Player.BattleObjectId != 0, "the field spawn");
		}
	}
}
