using System;
using System.Collections.Generic;
using System.Linq;
using ClientCommon;
using Dalsanex.Net.Client;
using Dalsanex.Net.Constants;
using fastJSON;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>A party, through its screens, from the field menu to the cleared dungeon and back.</summary>
	[Collection("game")]
	public class PartyTests
	{
		readonly GameHost m_Host;
		public PartyTests(GameHost host) { m_Host = host; }

		static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		T Wait<T>(string what) where T : UnityEngine.Object
		{
			T found = null;
			m_Host.Until(() => (found = Find<T>()) != null && !AutoFade.isFading, what, 4000);
			return found;
		}

		/// <summary>The party map from the field menu, its first field's create dialog.</summary>
		PartyDungeonCreateDialog CreateDialog()
		{
			m_Host.FieldMenu().OnClickParty();
			PopPartyField map = Wait<PopPartyField>("the party map");
			m_Host.Until(() => map.m_WorldButtons.Any(b => b.FieldId == "PF1"), "the party fields");
			map.OnClickWorldBtn(map.m_WorldButtons.First(b => b.FieldId == "PF1"));
			Find<PartyDungeonInfoDialog>().OnBtnCreateParty();
			return Find<PartyDungeonCreateDialog>();
		}

		/// <summary>
		/// A new player (no ally to take along): its create is refused without the field's rune; with the
		/// rune given, its party room opens, whose team skill tab picks the party's team skill; a friend
		/// invited and matched joins and sees it; the room's setting closes the room, an untouched one keeps
		/// it closed; both ready enter the party dungeon, whose boss touched wipes the team out once; the
		/// retry panel's revive pays its crystals at the players' turn, and the boss beaten gives the party's
		/// result, back to the room and the Lobby.
		/// </summary>
		[Fact]
		public void PartyCreateJoinEnterClearAndLeave()
		{
			m_Host.Start(newDevice: true);
			m_Host.SignIn();
			PartyDungeonCreateDialog create = CreateDialog();
			create.m_DifficultyUI.m_DifficultRightButton.SendMessage("OnClick");	// the field's two steps: up to the top, and back
			Assert.True(create.m_DifficultyUI.m_DifficultLeftButton.isEnabled, "the left arrow enabled at the top step");
			create.m_DifficultyUI.m_DifficultLeftButton.SendMessage("OnClick");
			Assert.Equal(1, create.m_DifficultyUI.Difficulty);
			create.OnBtnCreate();	// no rune: refused before any request
			Find<PopTitleMsgBox>().OnOK();
			Assert.False(PartyGameManager.IsPartyGame);
			string teamSkill;
			lock (m_Host.Web.StateLock)	// the rune; the teams without their team skill, picked in the room
			{
				GameServer.Account acc = m_Host.Web.FindByUsn(UserAccount.USN);
				acc.AddItem("Material", "event_rune", 1, null);
				teamSkill = acc.Groups[100].GetString("team_skill");
				foreach (JsonData group in acc.Groups.Values)
					group["team_skill"] = "";
			}
			m_Host.Start();	// the next sign-in reads the account again
			m_Host.Until(() => LoginScene.Instance != null, "the Login scene");
			m_Host.SignIn();
			Assert.Null(PlayerAllyCharacterList.Find(a => true));
			CreateDialog().OnBtnCreate();
			PartyRoomPanel room = Wait<PartyRoomPanel>("the party room");
			PartyRoomData party = PartyGameManager.PartyRoomData;
			Assert.Equal(UserAccount.USN, party.leader_usn);
			m_Host.Until(() => !WaitPrgs.isShow(), "the room's own requests");
			room.OnBtnTeamskillSetting();	// its tab opened, the skill's card pressed, its OK
			PartyTeamSettingDialog setting = Wait<PartyTeamSettingDialog>("the team setting");
			UnityHost.Run(1);	// shown
			UnityEngine.Object.FindObjectsOfType<TeamSkillCard>().First(c => c.m_teamSkill?.Id == teamSkill).SendMessage("OnClick");
			setting.OnBtnOK();
			m_Host.Until(() => Find<PartyTeamSettingDialog>() == null, "the team skill sent");
			lock (m_Host.Web.StateLock)	// the teams' own back, for the next sign-in
				foreach (JsonData group in m_Host.Web.FindByUsn(UserAccount.USN).Groups.Values)
					group["team_skill"] = teamSkill;

			string[] other = m_Host.OtherPlayer();
			lock (m_Host.Web.StateLock)	// a friend, each following the other, at the party's level
			{
				GameServer.Account friend = m_Host.Web.FindByUsn(other[0]);
				friend.Level = GameVarData.PARTY_OPEN_RANK_LEVEL;
				friend.Followings.Add(UserAccount.USN);
				m_Host.Web.FindByUsn(UserAccount.USN).Followings.Add(other[0]);
			}
			lock (m_Host.Web.StateLock)
				m_Host.Web.FindByUsn(other[0]).AddItem("Material", "event_rune", 1, null);
			var peer = new Peer(other[0], other[1], m_Host.Realtime.Port);
			int level;
			lock (m_Host.Web.StateLock)
				level = m_Host.Web.FindByUsn(UserAccount.USN).Character.GetInt("level");
			try
			{
				Assert.Equal(0, peer.WaitFor(PacketIds.ZSP_LOGIN).ReturnCode);
				UnityEngine.Object.FindObjectsOfType<PartyMemberSlot>().First(slot => slot.Player == null).OnBtnAdd();
				PartyInviteFriendDialog invite = Wait<PartyInviteFriendDialog>("the invite dialog");
				m_Host.Until(() => ((PartyInviteFriendList)invite.m_FriendList).SelectList.ContainsKey(other[0]), "the friend in the list");
				invite.OnBtnAllInvite();
				invite.OnBtnOK();
				Assert.Equal(party.party_id, peer.WaitFor(PacketIds.ZSP_PARTY_EVENT_INVITED).Data.GetInt("party_id"));
				var matching = new JsonData();	// the friend's matching finds the open party
				matching["party_field_id"] = "PF1";
				matching["difficulty"] = 1;
				matching["level"] = GameVarData.PARTY_OPEN_RANK_LEVEL;
				peer.Client.SendPartyMsg(PacketIds.ZP_PARTY_REG_MATCHING, matching);
				JsonData matched = peer.WaitFor(PacketIds.ZSP_PARTY_MATCHING).Data.GetObject("party");
				Assert.Equal(party.party_id, matched.GetInt("party_id"));
				Assert.Equal(teamSkill, ((JsonData)matched.GetArray("players")[0]).GetObject("meta").GetObject("team_skill").GetString("team_skill_id"));	// the leader's
				m_Host.Until(() => party.GetPlayer(other[0])?.PlayerActor != null, "the member in the room");
				foreach (bool press in new[] { true, false })	// the room's edit: closed by its toggle, then kept closed untouched
				{
					room.OnBtnRoomSetting();
					PartyDungeonCreateDialog edit = Wait<PartyDungeonCreateDialog>("the room's setting");
					UnityHost.Run(1);	// shown
					Assert.NotEqual(press, edit.m_CloseRoomToggle.value);	// the room as it is
					if (press)
						edit.m_CloseRoomToggle.SendMessage("OnClick");
					edit.OnBtnCreate();
					m_Host.Until(() => Find<PartyDungeonCreateDialog>() == null && party.public_type == 2, "the room's update");	// its event too, which may come a frame after the reply
					Assert.Equal(2, peer.WaitFor(PacketIds.ZSP_PARTY_EVENT_UPDATE).Data.GetObject("party").GetInt("public_type"));
				}

				room.OnBtnEnter();	// the member is not ready: asked, and cancelled
				Find<PopTitleMsgBox>().OnCancel();
				var ready = new JsonData();
				ready["status"] = (int)PartyPlayerStatus.READY;
				peer.Client.SendPartyMsg(PacketIds.ZP_MEMBER_UPDATE_PARTY, ready);
				m_Host.Until(() => party.GetPlayer(other[0]).status == (int)PartyPlayerStatus.READY, "the member's ready");
				Assert.Null(Find<PartyFieldEnterTimer>());

				lock (m_Host.Web.StateLock)	// a hero the boss wipes out once and that beats it after a revive, for the field's making
					SetLevel(m_Host.Web.FindByUsn(UserAccount.USN), 3);
				UnityHost.SceneLoader = Program.MakeScene;
				room.OnBtnEnter();
				m_Host.Until(() => DungeonScene.Instance != null && RandomTile.ms_Instance != null && PlayerControlManager.IsControl, "the party dungeon", 4000);
			}
			finally
			{
				peer.Client.Client.Shutdown("");
				lock (m_Host.Web.StateLock)
					SetLevel(m_Host.Web.FindByUsn(UserAccount.USN), level);
			}

			int turns = 0, taken = 0, crystal = PlayerHeros.Crystal;
			EventManager.addEventListener(BattleManager.BEvents.NextHeroSelected, e => turns++);	// a member awaits its touch
			int playerTurns = 0, monsterTurns = 0;
			Func<bool> tally = () =>	// the turns the client is sent, update by update
			{
				playerTurns += WebSocket.lobbyClient.IncomingUserMsgStats.GetValueOrDefault(PacketIds.ZSP_PLAYER_TURN);
				monsterTurns += WebSocket.lobbyClient.IncomingUserMsgStats.GetValueOrDefault(PacketIds.ZSP_MONSTER_TURN);
				return false;
			};
			PlayerHeros.Player.On_ColliderHit(RandomTile.ms_Instance.m_MapInfo.field_monsters.First().Monster.gameObject);	// the boss touched
			while (true)
			{
				RetryPanelInPartyField retry = null;
				m_Host.Until(() => tally() || BattleManager.IsBattleEnd || (retry = Find<RetryPanelInPartyField>()) != null || (turns > taken && BattleManager.IsPlayerTurn), "a member's turn or the wipe-out", 4000);
				if (retry != null)
				{
					retry.OnRetry();	// pressed as its panel shows
					m_Host.Until(() => tally() || Find<RetryPanelInPartyField>() == null, "the retry panel closed");
					Assert.DoesNotContain(PlayerHeros.CrystalModifier?.GetInvocationList() ?? new Delegate[0], h => h.Target is RetryPanel);	// nor its crystal label's update
					continue;
				}
				taken = turns;
				if (BattleManager.IsBattleEnd)
					break;
				BattleCell cell = BattleManager.instance.GetCellList(BattleCell.TeamTypes.Enemy).Values.First(c => c.Member != null && !c.Member.IsDied);
				typeof(PlayerGroup).GetMethod("SelectTargetCell", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(BattleManager.instance.GetGroup<PlayerGroup>(), new object[] { cell });	// the touch on the cell
			}
			Assert.Equal(playerTurns - 1, monsterTurns);	// one monsters' turn a players' turn, the revive's too
			Assert.Equal(crystal - GameVarData.ALL_REVIVE_CRYSTAL_CHARGE, PlayerHeros.Crystal);	// one revive paid
			Assert.Equal(PlayerHeros.Crystal / GameVarData.ALL_REVIVE_CRYSTAL_CHARGE, PartyGameManager.MyPartyRoomPlayer.battle_meta.revival_count);	// the revives left
			Wait<PartyGameResult>("the party's result").OnClosePopup();
			room = Wait<PartyRoomPanel>("the party room again");
			Assert.Equal(0, PlayerInventory.GetRuneCount());	// paid at the entry
			lock (m_Host.Web.StateLock)	// the party's end, counted for the field's ranks
				Assert.Equal(1, m_Host.Web.FindByUsn(UserAccount.USN).PartyClears["PF1/1"]);
			room.OnBtnClose();
			Find<PopTitleMsgBox>().OnOK();
			Wait<PopPartyField>("the party map again").OnClickTown();
			m_Host.Until(() => Find<PopPartyField>() == null && !AutoFade.isFading, "the Lobby");
			Assert.False(PartyGameManager.IsPartyGame);
			Assert.True(GameHost.InLobby() && LobbyUIPanel.instance.IsVisibleUI);
		}

		static void SetLevel(GameServer.Account acc, int level)
		{
			acc.Character["level"] = level;
			acc.Character["stats"] = acc.Stats(acc.Character);
		}
	}
}
