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
	/// <summary>The world's jobs: quests, attendance, dungeon battle and open field.</summary>
	[Collection("game")]
	public class WorldTests
	{
		readonly GameHost m_Host;
		public WorldTests(GameHost host) { m_Host = host; }

		static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		/// <summary>
		/// The Lobby's attendance button, twice the same day: the attendance event's popup and its stamp
		/// come first, then the daily one; the event's and the day's rewards wait in the post box once each,
		/// and the day's gives its gold.
		/// </summary>
		[Fact]
		public void AttendanceByMailOnceADay()
		{
			m_Host.Start(newDevice: true);	// a new account, not yet attended today
			m_Host.SignIn();
			EventAttendInfo row = EventAttendData.InfoList.First(e => e.Cards.Count == 1);
			for (int visit = 0; visit < 2; visit++)
			{
				LobbyUIPanel.instance.OnBtnAttendance();
				PopAttendanceEvent attend = null;
				PopAttendanceResult stamp = null;
				m_Host.Until(() => (attend = Find<PopAttendanceEvent>()) != null && (stamp = Find<PopAttendanceResult>()) != null, "the event's attendance and its stamp");
				Assert.Equal(row.Desc, attend.m_lblTopDesc.text);
				stamp.OnClose();
				attend.OnClose();
				PopAttendance daily = null;
				m_Host.Until(() => (daily = Find<PopAttendance>()) != null && daily.m_gridReward.transform.childCount > 0, "the daily attendance's rewards after it");
				daily.OnClose();
				m_Host.Until(() => Find<PopAttendance>() == null && Find<PopAttendanceEvent>() == null, "the attendance closed");
			}
			int gold = PlayerHeros.Gold;
			LobbyUIPanel.instance.onClickPost();
			m_Host.Until(() => UnityEngine.Object.FindObjectsOfType<PostSlot>().Any(p => p.m_noti != null), "the post box");
			Assert.Single(UnityEngine.Object.FindObjectsOfType<PostSlot>(), p => p.m_noti != null && p.m_noti.desc == row.Title);
			PostSlot slot = Assert.Single(UnityEngine.Object.FindObjectsOfType<PostSlot>(), p => p.m_noti != null && p.m_noti.desc == "Daily Attendance");
			slot.SendMessage("OnClick");	// its receive button
			m_Host.Until(() => PlayerHeros.Gold == gold + 500, "the day's gold");
		}

		/// <summary>A new player; goods given on its server account come at its next sign-in, as the game loads them.</summary>
		void NewPlayer(Action<GameServer.Account> give = null)
		{
			m_Host.Start(newDevice: true);
			m_Host.SignIn();
			if (give == null)
				return;
			lock (m_Host.Web.StateLock)
				give(m_Host.Web.FindByUsn(UserAccount.USN));
			m_Host.Start();
			m_Host.Until(() => LoginScene.Instance != null, "the Login scene");
			m_Host.SignIn();
		}

		/// <summary>The quest detail's start, up to the quest's dungeon under the player's control.</summary>
		void StartQuest(PopQuestDetail detail)
		{
			DungeonScene old = DungeonScene.Instance;
			UnityHost.SceneLoader = Program.MakeScene;
			detail.OnClickStart();
			m_Host.Until(() => DungeonScene.Instance != null && DungeonScene.Instance != old && RandomTile.ms_Instance != null && PlayerControlManager.IsControl, "the quest's dungeon", 4000);
		}

		/// <summary>The hero reaches what the player touched (the touch's walk ends in its collision).</summary>
		static void Touch(GameObject target)
		{
			PlayerHeros.Player.On_ColliderHit(target);
		}

		/// <summary>A field item's own child the hero collides with (tagged Item, as the prefab holds it).</summary>
		static GameObject Hit(RandomTile.FieldItemDropData item)
		{
			return item.go.GetComponentsInChildren<Transform>().First(t => t.CompareTag("Item")).gameObject;
		}

		/// <summary>
		/// The quest's dungeon's gatherables (its map row's), with the hoe given: the box touched without its
		/// key is not dug; the herb touched with the inventory full is refused (2201, the herb stays); then
		/// dug, it spends the hoe.
		/// </summary>
		[Fact]
		public void FieldDigRefusals()
		{
			NewPlayer(acc => acc.AddItem("Material", "hoe", 1, null));
			StartQuest(QuestDetail(false));
			List<RandomTile.FieldItemDropData> items = RandomTile.ms_Instance.m_MapInfo.field_objects;
			m_Host.Until(() => items.Count == 2, "the field items' spawn");
			RandomTile.FieldItemDropData box = items.Single(i => i.type == Dalsanex.Net.Constants.FieldObjectTypes.Box), herb = items.Single(i => i.type == Dalsanex.Net.Constants.FieldObjectTypes.Herb);
			Touch(Hit(box));
			Assert.False(WebSocket.IsSendedPacket(PacketIds.ZP_DIG));	// no box key
			Assert.Contains(box, items);

			var full = new List<string>();	// a full material inventory: the server answers 2201, the herb stays to dig
			lock (m_Host.Web.StateLock)
			{
				var acc = m_Host.Web.FindByUsn(UserAccount.USN);
				for (int i = 0; acc.HasRoom("Material", herb.Id); i++)
				{
					full.Add("filler" + i);
					acc.Items[full[i]] = GameServer.WebApiServer.Obj("type", "Material", "id", full[i]);
				}
			}
			Touch(Hit(herb));
			m_Host.Until(() => Find<PopTitleMsgBox>() != null, "the refused dig");
			Find<PopTitleMsgBox>().OnOK();
			Assert.True(herb.go.GetComponent<Collider>().enabled);
			Assert.Contains(herb, items);
			lock (m_Host.Web.StateLock)
				full.ForEach(f => m_Host.Web.FindByUsn(UserAccount.USN).Items.Remove(f));
			Touch(Hit(herb));
			m_Host.Until(() => PlayerInventory.GetItemByID("hoe") == null && !items.Contains(herb), "the dig");
		}

		/// <summary>
		/// The open field from the Lobby's quest button: the field menu's open field, the world map's
		/// field, its detail's start, then the bag: the large one the runes do not pay for is marked
		/// and refused, the small one is bought with the field's runes and the field entered. A herb
		/// dug with the hoe and a won duel's gold go into the bag; the field menu's exit shows them in the
		/// result and takes them home, and the Lobby reopens the world map.
		/// </summary>
		[Fact]
		public void OpenFieldWithABag()
		{
			FreeFieldInfo field = null;
			int runes = 0;
			NewPlayer(acc =>
			{
				field = FreeFieldData.InfoList[0];
				runes = InvenBagData.InfoList[1].RuneValue * field.EntryItem.Amount - 1;	// one short of the large bag
				acc.AddItem("Material", field.EntryItem.Id, runes - acc.MaterialCount(field.EntryItem.Id), null);
				acc.AddItem("Material", "hoe", 1, null);
			});
			UnityHost.SceneLoader = Program.MakeScene;
			m_Host.FieldMenu().OnClickFreeField();
			PopOpenField map = null;
			m_Host.Until(() => (map = UnityEngine.Object.FindObjectOfType<PopOpenField>()) != null && !AutoFade.isFading, "the world map");
			map.m_WorldButtons.Single(b => b.FieldId == field.Id).OnBtnClick();
			UnityEngine.Object.FindObjectOfType<PopOpenFieldDetail>().OnClickStart();
			PopOpenFieldCharge charge = UnityEngine.Object.FindObjectOfType<PopOpenFieldCharge>();
			UnityHost.Run(1);	// the popup's first frame: its toggles start
			Action<int> pick = i => charge.m_btnBags[i].SendMessage("OnClick");	// the bag's toggle
			pick(1);
			Assert.Equal(Color.red, charge.m_lblCurMaterial.color);	// too few runes
			var shown = UnityEngine.Object.FindObjectsOfType<PopTitleMsgBox>();
			charge.OnClickStart();	// pressed all the same: the server refuses it
			PopTitleMsgBox refusal = null;
			m_Host.Until(() => (refusal = UnityEngine.Object.FindObjectsOfType<PopTitleMsgBox>().Except(shown).FirstOrDefault()) != null, "the refused start");
			refusal.OnOK();
			Assert.Equal(runes, PlayerInventory.GetMaterialCount(field.EntryItem.Id));

			pick(0);
			Assert.Equal(Color.white, charge.m_lblCurMaterial.color);
			charge.OnClickStart();
			m_Host.Until(() => DungeonScene.Instance != null && DungeonScene.IsOpenField && RandomTile.ms_Instance != null && PlayerControlManager.IsControl, "the open field", 4000);
			Assert.Equal(runes - field.EntryItem.Amount, PlayerInventory.GetMaterialCount(field.EntryItem.Id));
			List<RandomTile.FieldItemDropData> items = RandomTile.ms_Instance.m_MapInfo.field_objects;
			m_Host.Until(() => items.Count == 2, "the field items' spawn");
			RandomTile.FieldItemDropData herb = items.Single(i => i.type == Dalsanex.Net.Constants.FieldObjectTypes.Herb);
			Assert.Equal(0, PlayerInventory.GetMaterialCount(herb.Id));	// a new material
			Touch(Hit(herb));
			m_Host.Until(() => PlayerOpenFieldInventory.ItemList.Any(i => i.GetStaticInfo().Id == herb.Id) && PlayerInventory.GetItemByID("hoe") == null && PlayerControlManager.IsControl, "the herb in the bag");
			int gold = PlayerHeros.Gold;
			Duel(1);
			do
				TouchCell(LivingEnemyCell());
			while (NextTurn());
			m_Host.Until(() => !BattleManager.IsBattleMode && PlayerControlManager.IsControl && !AutoFade.isFading, "the field after the duel", 4000);
			Assert.Equal(gold, PlayerHeros.Gold);	// not yet home

			// The field menu's exit: the bag's finds go home, and the Lobby reopens the world map.
			FieldMenuRow("KEY_ExitDungeon");
			Find<PopTitleMsgBox>().OnOK();
			PopOpenFieldExit exit = null;
			m_Host.Until(() => (exit = Find<PopOpenFieldExit>()) != null && !AutoFade.isFading && exit.m_gridReward.GetComponentsInChildren<MaterialIcon>().Any(i => i.m_info.Id == herb.Id), "the field's result with the herb", 4000);
			Assert.Equal(1, PlayerInventory.GetMaterialCount(herb.Id));
			int gathered = int.Parse(exit.m_lblGold.text);
			Assert.True(gathered > 0, "the duel's gold in the result");
			lock (m_Host.Web.StateLock)
				Assert.Equal(gold + gathered, m_Host.Web.FindByUsn(UserAccount.USN).Gold);
			exit.OnClosePopup();
			m_Host.Until(() => UnityEngine.Object.FindObjectOfType<PopRecommendShop>() != null || (SceneManager.GetActiveScene().name == "Lobby" && (map = UnityEngine.Object.FindObjectOfType<PopOpenField>()) != null), "the Lobby's world map", 4000);
			if (UnityEngine.Object.FindObjectOfType<PopRecommendShop>() != null)	// the shop the game recommends at random on the way
				UnityEngine.Object.FindObjectOfType<PopRecommendShop>().OnBtnClose();
			m_Host.Until(() => SceneManager.GetActiveScene().name == "Lobby" && (map = UnityEngine.Object.FindObjectOfType<PopOpenField>()) != null && !AutoFade.isFading, "the Lobby's world map", 4000);
			Assert.False(DungeonScene.IsOpenField);
			map.OnClickTown();
			m_Host.Until(() => UnityEngine.Object.FindObjectOfType<PopOpenField>() == null && !AutoFade.isFading, "the Lobby");
		}

		/// <summary>
		/// A new player's way to a quest: the quest popup from the field menu, open on its scenario tab's
		/// chapter (or its event tab pressed), the first scene, its quest's row; the detail, its start button's
		/// guide tapped (the handler is the caller's).
		/// </summary>
		PopQuestDetail QuestDetail(bool isEvent, int row = 0)
		{
			m_Host.FieldMenu().OnClickScenario();
			PopQuest quests = null;
			m_Host.Until(() => (quests = UnityEngine.Object.FindObjectOfType<PopQuest>()) != null && !AutoFade.isFading, "the quest popup");
			m_Host.Until(() => quests.m_sceneList.m_ListView.GetItem(0)?.activeSelf == true, "the scenes");	// of the opening tab's chapter
			if (isEvent)
			{
				quests.m_EventTab.SendMessage("OnClick");
				string first = LocalizeManager.Translate(GameData_EX<QuestChapterData, QuestChapterInfo>.GetData("Event").Scenes[0].Name);
				m_Host.Until(() => quests.m_sceneList.m_ListView.GetItem(0).GetComponent<SceneSlot>().m_lblName.text == first, "the event's scenes");
			}
			quests.m_sceneList.m_ListView.GetItem(0).SendMessage("OnClick");
			m_Host.Until(() => quests.m_questList.GetItem(row)?.activeSelf == true, "the scene's quest");
			quests.m_questList.GetItem(row).SendMessage("OnClick");
			m_Host.Until(() => TutorialManager.curID == "FirstQuestStart" && UnityEngine.Object.FindObjectOfType<TutorialFocus>() != null, "the start's guide");
			TutorialFocus.Get().RaiseClickEvent();	// the tap on the focused start button
			return UnityEngine.Object.FindObjectOfType<PopQuestDetail>();
		}

		/// <summary>The quest result's (or retire's) close, which leaves the battle's scene for the Lobby (past the shop the game recommends at random on the way).</summary>
		void CloseQuestResult(PopResultBase result)
		{
			result.OnClosePopup();
			m_Host.Until(() => UnityEngine.Object.FindObjectOfType<PopRecommendShop>() != null || SceneManager.GetActiveScene().name == "Lobby", "the Lobby", 4000);
			if (UnityEngine.Object.FindObjectOfType<PopRecommendShop>() != null)
				UnityEngine.Object.FindObjectOfType<PopRecommendShop>().OnBtnClose();
			m_Host.Until(() => DungeonScene.Instance == null && ContinuousBattleScene.Instance == null && SceneManager.GetActiveScene().name == "Lobby" && GameHost.InLobby(), "the Lobby", 4000);
		}

		/// <summary>The field's menu (the panel's option button), then its row of that label.</summary>
		void FieldMenuRow(string key)
		{
			DungeonPanel.Instance.OnClick_Option();
			PopMenu menu = Find<PopMenu>();
			GameObject row = null;
			m_Host.Until(() => (row = menu.m_ListView.CurList.Select(i => i.m_GameObject).FirstOrDefault(g => g.activeSelf && g.GetComponentInChildren<UILabel>().text == LM.Tr(key))) != null, "the menu's row " + key);
			row.SendMessage("OnClick");
		}

		static PlayerGroup Group { get { return (PlayerGroup)BattleManager.instance.GetGroup<PlayerGroup>(); } }

		/// <summary>Touches the field monster of the map group into a duel and waits for the player's turn on the battle panel.</summary>
		RandomTile.FieldMonsterData Duel(int groupId)
		{
			m_Host.Until(() => PlayerControlManager.IsControl, "the field control");
			RandomTile.FieldMonsterData mob = RandomTile.ms_Instance.m_MapInfo.field_monsters.First(m => !m.WasBattled && m.GroupID == groupId);
			m_TurnsReady = m_TurnsTaken = 0;
			EventManager.addEventListener(BattleManager.BEvents.PlayerTurnAttackReady, e => m_TurnsReady++);
			Touch(mob.Monster.gameObject);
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
		/// a basic attack on an enemy cell hits its monster and earns mana and fury, the skill then costs its
		/// gauge, the monsters' turn hits the team; with the last monster left one hit from its end, the full
		/// fury's team skill button casts on a cell, hits every living monster, and its kill ends the duel,
		/// which pays gold and counts the quest.
		/// </summary>
		[Fact]
		public void DungeonDuelOnTheBattlePanel()
		{
			NewPlayer();	// its first quest
			PopQuestDetail detail = QuestDetail(false);
			Assert.Equal("Slime Hunt", detail.m_lblTitle.text);
			StartQuest(detail);
			Duel(1);
			CActor hero = PlayerHeros.Player;
			CSkill skill = hero.Skill.GetActiveSkill(1);
			BattleSkillButton button = BattlePanel.Instance.m_SkillBtns[0];
			Assert.Equal(skill.ID, button.SkillIcon.ID);	// the hero's first skill on the first button
			button.SendMessage("OnClick");	// refused for mana: the touch below stays a basic attack

			int gold = PlayerHeros.Gold, heroHp = hero.Stats.HP, dealt = 0;
			Action attack = () =>
			{
				BattleCell cell = LivingEnemyCell();
				int hp = cell.Member.Actor.Stats.HP, mana = hero.Stats.Mana;
				TouchCell(cell);
				m_Host.Until(() => hero.Stats.Mana == mana + 1 && cell.Member.Actor.Stats.HP < hp, "the attack's hit and mana");
				dealt = Math.Max(dealt, hp - cell.Member.Actor.Stats.HP);
				Assert.True(NextTurn());
			};
			while (hero.Stats.Mana < skill.SkillInfo.NeedGauge)
				attack();
			Assert.True(hero.Stats.HP < heroHp, "the monsters hit the hero");
			button.SendMessage("OnClick");	// its click reaches its icon
			BattleCell target = LivingEnemyCell();
			int before = target.Member.Actor.Stats.HP;
			TouchCell(target);
			m_Host.Until(() => hero.Stats.Mana == 0, "the skill's cost");
			m_Host.Until(() => target.Member.Actor.Stats.HP < before || target.Member.IsDied, "the skill's hit");
			Assert.True(NextTurn());
			Func<List<BattleCell>> living = () => BattleManager.instance.GetCellList(BattleCell.TeamTypes.Enemy).Values.Where(c => c.Member != null && !c.Member.IsDied).ToList();
			while (living().Count > 1 || LivingEnemyCell().Member.Actor.Stats.HP > dealt)	// the team skill hits harder than an attack
				attack();
			Assert.True(Group.MaxFury > 0 && Group.Fury == Group.MaxFury, "the attacks filled the fury");
			BattlePanel.Instance.OnBtnTeamSKill();
			var hit = living().ToDictionary(c => c.Member, c => c.Member.Actor.Stats.HP);
			TouchCell(LivingEnemyCell());
			m_Host.Until(() => Group.Fury == 0 && hit.All(m => m.Key.IsDied || m.Key.Actor.Stats.HP < m.Value), "the team skill's cost and its hit on every living monster");
			Assert.False(NextTurn());	// its kill ended the duel
			m_Host.Until(() => PlayerHeros.Gold > gold, "the duel's gold");
			m_Host.Until(() => QuestManager.m_progressQuestInfoFromG.GetObjective(0).count == 2, "the quest's count");	// both slimes of the duel

			// The field's menu offers the quest's completion; its row's click pays the first rewards.
			m_Host.Until(() => !BattleManager.IsBattleMode && PlayerControlManager.IsControl && !AutoFade.isFading, "the field after the duel", 4000);
			int crystal = PlayerHeros.Crystal;
			FieldMenuRow("KEY_QuestComplete");
			m_Host.Until(() => UnityEngine.Object.FindObjectOfType<PopQuestResult>() != null && !AutoFade.isFading, "the quest's result", 4000);
			Assert.Equal(crystal + 10, PlayerHeros.Crystal);	// the first clear's crystals
			Assert.True(QuestManager.m_progressQuestInfo.is_completed);
			CloseQuestResult(Find<PopQuestResult>());
		}

		/// <summary>
		/// The second quest, its first one cleared: its detail's start shows its lines, and their close
		/// starts it, into its dungeon.
		/// </summary>
		[Fact]
		public void GoblinKingStartsAfterItsLines()
		{
			NewPlayer(acc => acc.Quests["Q1_1"] = GameServer.WebApiServer.Obj("quest_id", "Q1_1", "success_count", 1, "dead_prog_count", 0, "is_completed", true, "is_new", false, "status", "Completed", "objectives", JsonData.Empty));
			QuestDetail(false, 1).OnClickStart();
			PopScenarioScript lines = null;
			m_Host.Until(() => (lines = Find<PopScenarioScript>()) != null, "the quest's lines");
			Assert.Equal("The king waits deep in the forest.", lines.m_lblScript.text);
			Assert.Null(DungeonScene.Instance);
			UnityHost.SceneLoader = Program.MakeScene;
			lines.OnClickNext();	// its only line read
			m_Host.Until(() => DungeonScene.Instance != null && RandomTile.ms_Instance != null && PlayerControlManager.IsControl, "the quest's dungeon", 4000);
			Assert.Equal("Q1_2", QuestManager.m_curQuestInfo.Id);
		}

		/// <summary>
		/// A duel against the map's boss group wipes the team out: the battle panel's leave is refused
		/// while wiped out, the retry panel's revive pays its crystals and gives the turn back, and
		/// then the leave (confirmed) retires the quest, back to the Lobby.
		/// </summary>
		[Fact]
		public void WipeOutReviveAndLeave()
		{
			NewPlayer();
			StartQuest(QuestDetail(false));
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
			m_Host.Until(() => Find<PopQuestRetire>() != null && !AutoFade.isFading, "the quest's retire", 4000);
			CloseQuestResult(Find<PopQuestRetire>());
		}

		/// <summary>
		/// An event quest's continuous battle (its Challenge map's groups are the waves): the help
		/// button shows on the last wave only; its press calls the player's online friend (a second
		/// press while pending sends nothing); the friend joins and acts in the turns, and the won
		/// battle offers the helper its cards and completes the quest.
		/// </summary>
		[Fact]
		public void ContinuousBattleHelpRequest()
		{
			m_Host.Start(newDevice: true);	// a new player, its first quest an event's trial
			m_Host.SignIn();
			string[] other = m_Host.OtherPlayer();
			lock (m_Host.Web.StateLock)
				m_Host.Web.FindByUsn(UserAccount.USN).Followings.Add(other[0]);
			var peer = new Peer(other[0], other[1], m_Host.Realtime.Port);
			try
			{
				Assert.Equal(0, peer.WaitFor(PacketIds.ZSP_LOGIN).ReturnCode);
				UnityHost.SceneLoader = Program.MakeScene;
				PopQuestDetail detail = QuestDetail(true);
				Assert.Equal("Slime Trial", detail.m_lblTitle.text);
				m_TurnsReady = m_TurnsTaken = 0;
				EventManager.addEventListener(BattleManager.BEvents.PlayerTurnAttackReady, e => m_TurnsReady++);
				detail.OnClickStart();
				m_Host.Until(() => ContinuousBattleScene.Instance != null && BattleManager.instance != null && BattleManager.instance.ContinuousBattleCount == 1, "the first wave", 4000);
				NextTurn();
				Assert.Equal(2, BattleManager.instance.ContinuousBattleCountMax);
				Assert.False(BattlePanel.Instance.m_HelpButton.activeSelf);
				do
					TouchCell(LivingEnemyCell());
				while (NextTurn());
				m_Host.Until(() => BattleManager.instance.ContinuousBattleCount == 2, "the last wave", 4000);
				m_Host.Until(() =>
				{
					TutorialImage guide = UnityEngine.Object.FindObjectOfType<TutorialImage>();	// the help button's guide, its pages tapped through
					if (guide != null)
						guide.OnClick();
					return guide == null && m_TurnsReady > m_TurnsTaken && BattleManager.IsPlayerTurn;
				}, "the last wave's turn", 4000);
				m_TurnsTaken = m_TurnsReady;
				Assert.True(BattlePanel.Instance.m_HelpButton.activeSelf);

				BattlePanel.Instance.OnBtnHelp();
				BattlePanel.Instance.OnBtnHelp();	// pending: not sent again
				JsonData request = peer.WaitFor(PacketIds.ZSP_PLAYER_BATTLE_HELP_ME).Data;
				Assert.Equal(UserAccount.USN, request.GetString("help_usn"));
				Assert.Equal("C1", request.GetString("map_id"));
				m_Host.Until(() => !BattlePanel.Instance.m_HelpButton.activeSelf, "the request's answer");

				// The friend takes it: its members come into the battle, and each turn waits for its end too.
				var join = new JsonData();
				foreach (string key in new[] { "server_key", "field_id", "help_usn", "map_id" })
					join[key] = request[key];
				join["group_id"] = 1;
				peer.Client.SendBattleMsg(PacketIds.ZP_ENTER_FIELD_SERVICE, join);
				Assert.Equal(0, peer.WaitFor(PacketIds.ZSP_ENTER_FIELD_SERVICE).ReturnCode);
				var spawn = new JsonData();
				spawn["loc"] = new JsonData();
				peer.Client.SendBattleMsg(PacketIds.ZP_FIELD_PLAYER_SPAWN, spawn);
				JsonData duel = peer.WaitFor(PacketIds.ZSP_DUEL_START).Data;
				Assert.Equal(UserAccount.USN, duel.GetString("dueler"));
				var attack = new Dalsanex.Net.Protobuf.ZP_BASIC_ATTACK { ActorObjectId = duel.GetArray("plrs").ListData.Cast<JsonData>().Single(x => x.GetString("usn") == other[0]).GetInt("object_id"), TargetObjectId = 1 };
				var bytes = new System.IO.MemoryStream();
				new DalsanexMsgSerializer().Serialize(bytes, attack);
				peer.Client.SendBattleMsg(PacketIds.ZP_DUEL_READY, new JsonData());
				m_Host.Until(() => Group.m_BattleMembers.Count == 2, "the helper in the battle");
				Assert.Null(UnityEngine.Object.FindObjectOfType<PopTitleMsgBox>());	// the second press sent nothing (the server refuses a second call, 13501)
				JsonData end = new JsonData(), played = new JsonData();
				end["turn_type"] = (int)Dalsanex.Net.Constants.BattleTurnTypes.PLAYER_TURN;
				played["turn_type"] = (int)Dalsanex.Net.Constants.BattleTurnTypes.MONSTER_TURN;
				do
				{
					TouchCell(LivingEnemyCell());
					peer.Client.RawSendBattleMsg(PacketIds.ZP_BASIC_ATTACK, bytes.ToArray());	// the friend's hero on the monster's cell
					peer.Client.SendBattleMsg(PacketIds.ZP_ATTACK_END, end);
					peer.Client.SendBattleMsg(PacketIds.ZP_ATTACK_END, played);	// it plays no monsters' turn out: its end comes at once
				}
				while (NextTurn());
				JsonData helper = peer.WaitFor(PacketIds.ZSP_DUEL_END).Data.GetArray("plrs").ListData.Cast<JsonData>().Single(x => x.GetBool("is_helper"));
				Assert.Equal(new object[] { "p_help_1" }, helper.GetObject("helper_gacha").GetArray("product_ids").ListData);
				m_Host.Until(() => UnityEngine.Object.FindObjectOfType<PopQuestResult>() != null && !AutoFade.isFading, "the quest's result", 4000);
				Assert.True(QuestManager.m_progressQuestInfo.is_completed);
				CloseQuestResult(Find<PopQuestResult>());
			}
			finally
			{
				peer.Client.Client.Shutdown("");
			}
		}
	}
}
