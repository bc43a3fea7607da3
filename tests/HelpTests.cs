using System.Linq;
using ClientCommon;
using Dalsanex.Net.Client;
using fastJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>A friend's call for help in a continuous battle, taken from the game's request window.</summary>
	[Collection("game")]
	public class HelpTests
	{
		readonly GameHost m_Host;
		public HelpTests(GameHost host) { m_Host = host; }

		int m_TurnsReady, m_TurnsTaken;

		/// <summary>
		/// A friend (followed by the player) wins the first wave of the Challenge map by packets and calls for
		/// help on the last; the Lobby's request window shows it, its OK takes the player into the help
		/// battle, the player's attacks win it with the friend, the result's card pays its Help product, and
		/// the close leads back to the Lobby. With no helps left today the request shows no window.
		/// </summary>
		[Fact]
		public void HelpAFriendFromTheRequestWindow()
		{
			m_Host.SignIn();
			string[] other = m_Host.OtherPlayer();
			lock (m_Host.Web.StateLock)
				m_Host.Web.FindByUsn(UserAccount.USN).Followings.Add(other[0]);
			var peer = new Peer(other[0], other[1], m_Host.Realtime.Port);
			try
			{
				Assert.Equal(0, peer.WaitFor(PacketIds.ZSP_LOGIN).ReturnCode);
				int friend = CallForHelp(peer);
				ElNotifyPanel panel = LobbyUIPanel.instance.m_ElNotifyPanel;
				m_Host.Until(() => panel.m_RequestHelpWindow.activeSelf, "the friend's request");
				int helps = PlayerHeros.Account.daily_reset.helps, potions = Potions();
				m_TurnsReady = m_TurnsTaken = 0;
				EventManager.addEventListener(BattleManager.BEvents.PlayerTurnAttackReady, e => m_TurnsReady++);
				panel.OnBtnHelpOK();
				m_Host.Until(() => HelpBattleScene.Instance != null && BattleManager.instance != null && BattleManager.instance.GetGroup<PlayerGroup>() != null, "the help battle", 4000);
				Assert.Equal(helps - 1, PlayerHeros.Account.daily_reset.helps);
				while (NextTurn())
				{
					TouchCell();
					Attack(peer, friend, 1);	// the friend's hero on the monster's cell, and its turn's end
					Send(peer, PacketIds.ZP_ATTACK_END, "turn_type", (int)Dalsanex.Net.Constants.BattleTurnTypes.PLAYER_TURN);
					Send(peer, PacketIds.ZP_ATTACK_END, "turn_type", (int)Dalsanex.Net.Constants.BattleTurnTypes.MONSTER_TURN);	// it plays no monsters' turn out: its end comes at once
				}
				Assert.True(peer.WaitFor(PacketIds.ZSP_DUEL_END).Data.GetBool("is_player_win"));
				PopHelpResult result = null;
				m_Host.Until(() => (result = Object.FindObjectOfType<PopHelpResult>()) != null, "the help's cards", 4000);
				result.SelectOne(result.SelectPanel.transform.Find("1").gameObject);	// the first card (cards are named by their number)
				m_Host.Until(() => !result.SelectPanel.activeSelf, "the picked card's face");
				Assert.Equal(potions + 1, Potions());	// the Help product's exp potion, paid on the server (the client reads only the crystals back)
				result.OnBtnClose();
				m_Host.Until(() => SceneManager.GetActiveScene().name == "Lobby" && GameHost.InLobby() && HelpBattleScene.Instance == null, "the Lobby", 4000);

				// With the day's helps used up, the next call shows no window.
				lock (m_Host.Web.StateLock)
					m_Host.Web.FindByUsn(UserAccount.USN).HelpsToday = AccountLevelExpData.GetData(PlayerHeros.Account.level).DailyHelpCount;
				m_Host.Start();	// the next sign-in reads the account again
				m_Host.Until(() => LoginScene.Instance != null, "the Login scene");
				m_Host.SignIn();
				Assert.Equal(0, PlayerHeros.Account.daily_reset.helps);
				CallForHelp(peer);
				m_Host.Until(() => RequestManager.GetRequestCount() == 1, "the second request");
				Assert.False(LobbyUIPanel.instance.m_ElNotifyPanel.m_RequestHelpWindow.activeSelf);
			}
			finally
			{
				RequestManager.Clear();	// the refused request left queued
				peer.Client.Client.Shutdown("");
			}
		}

		/// <summary>The player's exp potions as the server keeps them.</summary>
		int Potions()
		{
			lock (m_Host.Web.StateLock)
				return m_Host.Web.FindByUsn(UserAccount.USN).MaterialCount("exp_potion_1");
		}

		/// <summary>The friend's continuous battle on the Challenge map: its first wave won, its call for help on the last (its hero's id).</summary>
		static int CallForHelp(Peer peer)
		{
			Send(peer, PacketIds.ZP_ENTER_FIELD_SERVICE, "map_id", "C1", "group_id", 1);
			Assert.Equal(0, peer.WaitFor(PacketIds.ZSP_ENTER_FIELD_SERVICE).ReturnCode);
			Send(peer, PacketIds.ZP_FIELD_PLAYER_SPAWN, "loc", new JsonData());
			JsonData wave = peer.WaitFor(PacketIds.ZSP_DUEL_START).Data;
			int hero = wave.GetArray("plrs").ListData.Cast<JsonData>().Single().GetInt("object_id");
			for (int cell = 1; cell <= wave.GetArray("monsters").Count; cell++)
				for (int i = 0; i < 20; i++)	// the service counts no attacks a turn
					Attack(peer, hero, cell);
			Send(peer, PacketIds.ZP_ATTACK_END, "turn_type", (int)Dalsanex.Net.Constants.BattleTurnTypes.PLAYER_TURN);
			Assert.True(peer.WaitFor(PacketIds.ZSP_DUEL_END).Data.GetBool("is_player_win"));
			Send(peer, PacketIds.ZP_FIELD_PLAYER_READY);
			Assert.Equal(2, peer.WaitFor(PacketIds.ZSP_DUEL_START).Data.GetInt("challenge"));
			Send(peer, PacketIds.ZP_PLAYER_HELP_ME);
			Assert.Equal(0, peer.WaitFor(PacketIds.ZSP_BATTLE_HELP_ME).ReturnCode);
			return hero;
		}

		static void Attack(Peer peer, int actor, int cell)
		{
			var bytes = new System.IO.MemoryStream();
			new DalsanexMsgSerializer().Serialize(bytes, new Dalsanex.Net.Protobuf.ZP_BASIC_ATTACK { ActorObjectId = actor, TargetObjectId = cell });
			peer.Client.RawSendBattleMsg(PacketIds.ZP_BASIC_ATTACK, bytes.ToArray());
		}

		static void Send(Peer peer, PacketIds id, params object[] pairs)
		{
			var data = new JsonData();
			for (int i = 0; i < pairs.Length; i += 2)
				data.Add((string)pairs[i], pairs[i + 1]);
			peer.Client.SendBattleMsg(id, data);
		}

		bool NextTurn()
		{
			m_Host.Until(() => BattleManager.IsBattleEnd || (m_TurnsReady > m_TurnsTaken && BattleManager.IsPlayerTurn), "the player's turn", 4000);
			m_TurnsTaken = m_TurnsReady;
			return !BattleManager.IsBattleEnd;
		}

		/// <summary>The player's touch on a living monster's cell (where the raycast on its collider ends).</summary>
		static void TouchCell()
		{
			BattleCell cell = BattleManager.instance.GetCellList(BattleCell.TeamTypes.Enemy).Values.First(c => c.Member != null && !c.Member.IsDied);
			typeof(PlayerGroup).GetMethod("SelectTargetCell", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(BattleManager.instance.GetGroup<PlayerGroup>(), new object[] { cell });
		}
	}
}
