using System;
using System.Collections.Generic;
using System.Linq;
using ClientCommon;
using Dalsanex.Net.Client;
using fastJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>The world's jobs: quests, friends, achievements, book, attendance, dungeon battle and open field.</summary>
	[Collection("game")]
	public class WorldTests
	{
		readonly GameHost m_Host;
		public WorldTests(GameHost host) { m_Host = host; }

		[Fact]
		public void FriendFollowAndUnfollow()
		{
			m_Host.SignIn();
			string usn = m_Host.OtherPlayer()[0];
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

		[Fact]
		public void AttendanceRewardComesByMail()
		{
			m_Host.Start(newDevice: true);	// a new account, not yet attended today
			m_Host.SignIn();
			int gold = PlayerHeros.Gold;
			LobbyUIPanel.instance.OnBtnAttendance();
			PopAttendance attendance = null;
			m_Host.Until(() => (attendance = UnityEngine.Object.FindObjectOfType<PopAttendance>()) != null, "the attendance");
			attendance.OnClose();
			LobbyUIPanel.instance.onClickPost();
			PostSlot slot = null;
			m_Host.Until(() => (slot = UnityEngine.Object.FindObjectsOfType<PostSlot>().FirstOrDefault(p => p.m_noti != null && p.m_noti.desc == "Daily Attendance")) != null, "the day's reward in the post box");
			UIButton.current = slot.GetComponent<UIButton>();	// its receive button
			UnityEngine.Object.FindObjectOfType<PopPost>().OnClickRecv();
			UIButton.current = null;
			m_Host.Until(() => PlayerHeros.Gold == gold + 500, "the day's gold");
		}

		/// <summary>The real-time lobby login the lobby starts (LobbyConnect, then the chat service).</summary>
		void LobbyLogin()
		{
			m_Host.SignIn();
			if (!ClientNet.webSocket.IsConnectSocket)
				ClientNet.webSocket.LobbyConnect();
			m_Host.Until(() => ClientNet.webSocket.IsConnectSocket, "the lobby login");
		}

		/// <summary>The map's scenes, as the start makes them.</summary>
		void EnterDungeon(string mapId)
		{
			UnityHost.SceneLoader = Program.MakeScene;
			DungeonScene old = DungeonScene.Instance;
			LobbyScene.GoToDungeon(mapId);
			m_Host.Until(() => DungeonScene.Instance != null && DungeonScene.Instance != old && RandomTile.ms_Instance != null && PlayerControlManager.IsControl, "the field spawn", 4000);
		}

		/// <summary>A material the server grants, as the client learns it from its item list.</summary>
		void Give(string id, int count)
		{
			JsonData json;
			lock (m_Host.Web.StateLock)
				json = JSON.Parse(m_Host.Web.FindByUsn(UserAccount.USN).AddItem("Material", id, count, null).ToString());
			PlayerInventory.AddItem(PlayerHeros.JsonToItem(json), true);
		}

		/// <summary>The player touches a field item (its collider child tagged Item, as the prefab holds it).</summary>
		static void Touch(RandomTile.FieldItemDropData item)
		{
			item.go.AddComponent<BoxCollider>();
			var hit = new GameObject("hit") { tag = "Item" };
			hit.transform.parent = item.go.transform;
			DungeonScene.Instance.SendMessage("OnCollision", hit);
		}

		/// <summary>
		/// The field's gatherables of its map row: a box touched without its key is not dug (the notice of
		/// the missing tool), with its key into a full bag it is refused (2201, the box stays), a herb with
		/// the hoe is dug into the inventory.
		/// </summary>
		[Fact]
		public void FieldSpawnAndDig()
		{
			LobbyLogin();
			EnterDungeon("M1");
			List<RandomTile.FieldItemDropData> items = RandomTile.ms_Instance.m_MapInfo.field_objects;
			m_Host.Until(() => items.Count == 2 && PlayerControlManager.IsControl, "the field items' spawn");
			RandomTile.FieldItemDropData box = items.Single(i => i.type == Dalsanex.Net.Constants.FieldObjectTypes.Box), herb = items.Single(i => i.type == Dalsanex.Net.Constants.FieldObjectTypes.Herb);
			Touch(box);
			Assert.False(WebSocket.IsSendedPacket(PacketIds.ZP_DIG));	// no box key
			Assert.Contains(box, items);

			Give("box_key", 1);
			var full = new List<string>();	// a full material bag: the server answers 2201, the item stays to dig
			lock (m_Host.Web.StateLock)
			{
				var acc = m_Host.Web.FindByUsn(UserAccount.USN);
				foreach (string held in acc.Items.Where(p => p.Value.GetString("id") == box.Id).Select(p => p.Key).ToList())
					acc.Items.Remove(held);	// no stack of the box's goods to add to
				for (int i = 0; acc.HasRoom("Material", box.Id); i++)
				{
					full.Add("filler" + i);
					acc.Items[full[i]] = GameServer.WebApiServer.Obj("type", "Material", "id", full[i]);
				}
			}
			try
			{
				Touch(box);
				m_Host.Until(() => UnityEngine.Object.FindObjectOfType<PopTitleMsgBox>() != null, "the refused dig");
				UnityEngine.Object.FindObjectOfType<PopTitleMsgBox>().OnOK();
				Assert.True(box.go.GetComponent<Collider>().enabled);
				Assert.Contains(box, items);
			}
			finally
			{
				lock (m_Host.Web.StateLock)
					full.ForEach(f => m_Host.Web.FindByUsn(UserAccount.USN).Items.Remove(f));
			}
			Give("hoe", 1);
			Give(herb.Id, 1);
			int had = PlayerInventory.GetMaterialCount(herb.Id);
			Touch(herb);
			m_Host.Until(() => PlayerInventory.GetMaterialCount(herb.Id) == had + 1, "the dig");
		}

		static PlayerGroup Group { get { return (PlayerGroup)BattleManager.instance.GetGroup<PlayerGroup>(); } }

		/// <summary>Touches the field monster of the map group into a duel and waits for the player's turn on the battle panel.</summary>
		RandomTile.FieldMonsterData Duel(int groupId)
		{
			m_Host.Until(() => PlayerControlManager.IsControl, "the field control");
			RandomTile.FieldMonsterData mob = RandomTile.ms_Instance.m_MapInfo.field_monsters.First(m => !m.WasBattled && m.GroupID == groupId);
			m_TurnsReady = m_TurnsTaken = 0;
			EventManager.addEventListener(BattleManager.BEvents.PlayerTurnAttackReady, e => m_TurnsReady++);
			DungeonScene.Instance.Req_BattleRequest(mob.Monster);
			NextTurn();
			return mob;
		}

		int m_TurnsReady, m_TurnsTaken;

		/// <summary>Waits for the player's next turn (its member ready for input) or the battle's end; true while the battle goes on.</summary>
		bool NextTurn()
		{
			m_Host.Until(() => BattleManager.IsBattleEnd || (m_TurnsReady > m_TurnsTaken && BattleManager.IsPlayerTurn), "the player's turn", 4000);
			m_TurnsTaken = m_TurnsReady;
			return !BattleManager.IsBattleEnd;
		}

		/// <summary>Where the player's touch on a cell ends (the touch itself is a raycast on the cell's collider).</summary>
		static void TouchCell(BattleCell cell)
		{
			typeof(PlayerGroup).GetMethod("SelectTargetCell", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Group, new object[] { cell });
		}

		static BattleCell LivingEnemyCell()
		{
			return BattleManager.instance.GetCellList(BattleCell.TeamTypes.Enemy).Values.First(c => c.Member != null && !c.Member.IsDied);
		}

		/// <summary>
		/// A dungeon duel on the battle panel: the skill's icon with too little mana selects nothing,
		/// a basic attack on an enemy cell hits its monster and earns mana, the skill then costs its
		/// gauge, the monsters' turn hits the team, and the won duel pays gold and counts the quest.
		/// </summary>
		[Fact]
		public void DungeonDuelOnTheBattlePanel()
		{
			LobbyLogin();
			DungeonScene old = DungeonScene.Instance;
			PopQuestDetail.StartQuest(QuestData.GetData("Q1_1"));
			m_Host.Until(() => DungeonScene.Instance != null && DungeonScene.Instance != old && RandomTile.ms_Instance != null, "the quest's dungeon", 4000);
			Duel(1);
			CActor hero = PlayerHeros.Player;
			CSkill skill = hero.Skill.GetActiveSkill(1);
			BattleSkillIcon icon = BattlePanel.Instance.m_SkillBtns[0].SkillIcon;
			Assert.Equal(skill.ID, icon.ID);	// the hero's first skill on the first button
			icon.OnClickIcon();	// refused for mana: the touch below stays a basic attack

			int gold = PlayerHeros.Gold, heroHp = hero.Stats.HP;
			while (hero.Stats.Mana < skill.SkillInfo.NeedGauge)
			{
				BattleCell cell = LivingEnemyCell();
				int hp = cell.Member.Actor.Stats.HP, mana = hero.Stats.Mana;
				TouchCell(cell);
				m_Host.Until(() => hero.Stats.Mana == mana + 1 && cell.Member.Actor.Stats.HP < hp, "the attack's hit and mana");
				Assert.True(NextTurn());
			}
			Assert.True(hero.Stats.HP < heroHp, "the monsters hit the hero");
			icon.OnClickIcon();
			BattleCell target = LivingEnemyCell();
			int before = target.Member.Actor.Stats.HP;
			TouchCell(target);
			m_Host.Until(() => hero.Stats.Mana == 0, "the skill's cost");
			m_Host.Until(() => target.Member.Actor.Stats.HP < before || target.Member.IsDied, "the skill's hit");
			while (NextTurn())
				TouchCell(LivingEnemyCell());
			m_Host.Until(() => PlayerHeros.Gold > gold, "the duel's gold");
			m_Host.Until(() => QuestManager.m_progressQuestInfoFromG.GetObjective(0).count == 2, "the quest's count");	// both slimes of the duel

			// The field's menu offers the quest's completion; its row's click pays the first rewards.
			m_Host.Until(() => !BattleManager.IsBattleMode && PlayerControlManager.IsControl && !AutoFade.isFading, "the field after the duel", 4000);
			DungeonPanel.Instance.OnClick_Option();
			PopMenu menu = UnityEngine.Object.FindObjectOfType<PopMenu>();
			UILabel row = null;
			m_Host.Until(() => (row = UnityEngine.Object.FindObjectsOfType<UILabel>().FirstOrDefault(l => l.text == LM.Tr("KEY_QuestComplete"))) != null, "the menu's quest row");
			UIButton button = row.gameObject.AddComponent<UIButton>();
			button.onClick.Add(new EventDelegate(menu.OnClickBtn));
			int crystal = PlayerHeros.Crystal;
			button.SendMessage("OnClick");
			m_Host.Until(() => UnityEngine.Object.FindObjectOfType<PopQuestResult>() != null && !AutoFade.isFading, "the quest's result", 4000);
			Assert.Equal(crystal + 10, PlayerHeros.Crystal);	// the first clear's crystals
			Assert.True(QuestManager.m_progressQuestInfo.is_completed);
			UnityEngine.Object.FindObjectOfType<PopQuestResult>().OnClosePopup();	// the result's close leaves for the Lobby
			m_Host.Until(() => UnityEngine.Object.FindObjectOfType<PopRecommendShop>() != null || SceneManager.GetActiveScene().name == "Lobby", "the Lobby", 4000);
			if (UnityEngine.Object.FindObjectOfType<PopRecommendShop>() != null)	// the shop the game recommends at random on the way
				UnityEngine.Object.FindObjectOfType<PopRecommendShop>().OnBtnClose();
			m_Host.Until(() => DungeonScene.Instance == null && SceneManager.GetActiveScene().name == "Lobby", "the Lobby", 4000);
		}

		/// <summary>
		/// A duel against the map's boss group wipes the team out: the battle panel's leave is refused
		/// while wiped out, the retry panel's revive pays its crystals and gives the turn back, and
		/// then the leave (confirmed) takes the player back to the field.
		/// </summary>
		[Fact]
		public void WipeOutReviveAndLeave()
		{
			LobbyLogin();
			EnterDungeon("M1");
			Duel(2);
			while (RetryPanel.ms_Instace == null)
			{
				TouchCell(LivingEnemyCell());
				m_Host.Until(() => RetryPanel.ms_Instace != null || (m_TurnsReady > m_TurnsTaken && BattleManager.IsPlayerTurn), "the next turn or the wipe-out", 4000);
				m_TurnsTaken = m_TurnsReady;
			}
			Assert.True(PlayerHeros.Player.Status.IsDie);
			BattlePanel.Instance.OnBtnOut();
			UnityEngine.Object.FindObjectOfType<PopTitleMsgBox>().OnOK();
			Assert.False(WebSocket.IsSendedPacket(PacketIds.ZP_DUEL_LEAVE));	// no leave while wiped out

			int crystal = PlayerHeros.Crystal;
			RetryPanel.ms_Instace.OnRetry();
			Assert.True(NextTurn());
			Assert.Equal(crystal - GameVarData.ALL_REVIVE_CRYSTAL_CHARGE, PlayerHeros.Crystal);
			Assert.False(PlayerHeros.Player.Status.IsDie);

			BattlePanel.Instance.OnBtnOut();
			UnityEngine.Object.FindObjectOfType<PopTitleMsgBox>().OnOK();
			m_Host.Until(() => !BattleManager.IsBattleMode && PlayerControlManager.IsControl, "the field after the leave", 4000);
		}
	}
}
