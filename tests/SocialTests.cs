using System;
using System.Collections.Generic;
using System.Linq;
using ClientCommon;
using Dalsanex.Net.Client;
using Dalsanex.Net.Constants;
using Dalsanex.Net.Protobuf;
using fastJSON;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The social jobs through the Lobby's screens: friends, chat, achievements, the illustrated book and events.</summary>
	[Collection("game")]
	public class SocialTests
	{
		readonly GameHost m_Host;
		public SocialTests(GameHost host) { m_Host = host; }

		static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		/// <summary>The screen's tab of that name pressed: its toggle's own click runs its handler.</summary>
		static void Tab(Component screen, string name) { screen.transform.Find(name).SendMessage("OnClick"); }

		/// <summary>The message box the screen shows, closed.</summary>
		void Refused(string what, string key)
		{
			PopTitleMsgBox box = null;
			m_Host.Until(() => (box = Find<PopTitleMsgBox>()) != null, what);
			Assert.Equal(key, box._msg.text);
			box.OnOK();
			m_Host.Until(() => Find<PopTitleMsgBox>() == null, what + " closed");
		}

		/// <summary>The profile the list's row of the player opens.</summary>
		PopOtherInfo Profile(string usn)
		{
			FriendSimpleInfo row = null;
			m_Host.Until(() => (row = UnityEngine.Object.FindObjectsOfType<FriendSimpleInfo>().FirstOrDefault(s => s.GetFriendInfo != null && s.GetFriendInfo.account.usn == usn)) != null, "the player's row");
			Assert.Equal("other_" + usn, row.m_NickNameLabel.text);
			row.OnClick();
			PopOtherInfo profile = null;
			m_Host.Until(() => (profile = Find<PopOtherInfo>()) != null, "the player's profile");
			return profile;
		}

		/// <summary>
		/// The friends screen with another player who follows: a search by nickname finds it, its profile's
		/// follow puts it in the follow list, its unfollow takes it out; the recent helpers, followers and
		/// recommended lists hold it; a search without a name, too short a name or an unknown name is refused.
		/// </summary>
		[Fact]
		public void FriendsSearchFollowAndHelpers()
		{
			m_Host.SignIn();
			string[] other = m_Host.OtherPlayer();
			string usn = other[0], nick = "other_" + usn;
			var follow = new Dictionary<string, string> { { "usn", usn }, { "auth_token", other[1] }, { "following", UserAccount.USN } };
			using (var http = new System.Net.Http.HttpClient())	// the other player follows, from its own client
				Assert.Contains("\"rcode\":0", http.PostAsync(m_Host.Web.BaseUrl + "/friend/follow", new System.Net.Http.FormUrlEncodedContent(follow)).Result.Content.ReadAsStringAsync().Result);
			LobbyUIPanel.instance.OnBtnFriends();
			PopFriends friends = null;
			m_Host.Until(() => (friends = Find<PopFriends>()) != null, "the friends screen");

			Tab(friends, "SearchTab");
			friends.m_SearchFriendLabel.text = "";
			friends.OnClickSearchFriend();
			Refused("no name", LM.Tr("KEY_InputNickName"));
			friends.m_SearchFriendLabel.text = "x";
			friends.OnClickSearchFriend();
			Refused("too short a name", LM.Tr("KEY_NickNameSearchLengthError", 2));
			friends.m_SearchFriendLabel.text = "nobody_" + usn;
			friends.OnClickSearchFriend();
			Refused("no search result", LM.Tr("KEY_SearchResultMessage"));

			friends.m_SearchFriendLabel.text = nick;
			friends.OnClickSearchFriend();
			Profile(usn).OnFollow();
			m_Host.Until(() => Find<PopOtherInfo>() == null && FriendManager.isFollow(usn), "the follow");

			Tab(friends, "HelperTab");
			m_Host.Until(() => friends.m_FriendList.friendList.Any(f => f.account.usn == usn), "the helpers list");
			Tab(friends, "PartyHelperTab");
			m_Host.Until(() => FriendManager.GetList(FriendListType.Helper_Party).Any(f => f.account.usn == usn), "the party helpers list");
			Tab(friends, "FollowerTab");
			m_Host.Until(() => friends.m_FriendList.friendList.Any(f => f.account.usn == usn && f.friend.is_follow), "the followers list");

			Tab(friends, "FollowTab");
			m_Host.Until(() => friends.m_FriendList.friendList.Any(f => f.account.usn == usn), "the follow list");
			Assert.Contains("(" + FriendManager.GetList(FriendListType.Follow).Count + "/", friends.m_lblFollow.text);
			Profile(usn).OnUnfollow();
			m_Host.Until(() => Find<PopOtherInfo>() == null && !FriendManager.isFollow(usn), "the unfollow");
			Assert.DoesNotContain(friends.m_FriendList.friendList, f => f.account.usn == usn);
			Tab(friends, "RecommendTab");
			m_Host.Until(() => friends.m_FriendList.friendList.Any(f => f.account.usn == usn), "the recommended players");
			friends.OnClosePopup();
			m_Host.Until(() => Find<PopFriends>() == null, "the friends screen closed");
		}

		/// <summary>What the chat's input sends, as the player types it and presses enter.</summary>
		static void Say(ChatDialog chat, string text)
		{
			chat.m_Input.value = text;
			chat.OnSubmit_ChatInput();
		}

		/// <summary>A line of the chat dialog's list.</summary>
		static bool Shown(ChatDialog chat, string text) { return chat.m_ChatLists.GetComponentsInChildren<UILabel>().Any(l => l.text == text); }

		static ZSP_CHAT_EVENT Heard(Peer peer) { return WebSocket.CastPacket<ZSP_CHAT_EVENT>(peer.WaitFor(PacketIds.ZSP_CHAT_EVENT)); }

		/// <summary>
		/// The Lobby's chat with another player of the channel: the line typed reaches it and its line shows
		/// in the chat's list; the channel list moves the player to another channel (the current one is
		/// refused with a notice); a whisper reaches the other player there, one to an unknown name comes
		/// back as the server's error line.
		/// </summary>
		[Fact]
		public void ChatChannelAndWhisper()
		{
			m_Host.SignIn();
			string[] other = m_Host.OtherPlayer();
			string nick = "other_" + other[0];
			var peer = new Peer(other[0], other[1], m_Host.Realtime.Port);
			ChatDialog chat = LobbyUIPanel.instance.m_chatDlg;
			try
			{
				Assert.Equal(0, peer.WaitFor(PacketIds.ZSP_LOGIN).ReturnCode);
				m_Host.Until(() => !string.IsNullOrEmpty(WebSocket.channelId), "the lobby's channel");
				string channel = WebSocket.channelId;
				var join = new JsonData();
				join["ch_id"] = channel;
				peer.Client.SendChannelMsg(PacketIds.ZP_JOIN_CHANNEL, join);
				Assert.Equal(0, peer.WaitFor(PacketIds.ZSP_JOIN_CHANNEL).ReturnCode);

				chat.m_SimpleChat.OnBtnOpenChat();	// the Lobby's one-line chat, touched
				Assert.True(ChatDialog.IsOpened());
				chat.m_ToggleAll.SendMessage("OnClick");	// the tab of every line
				Say(chat, "hello all");
				Assert.Equal("hello all", Heard(peer).Message);
				peer.Client.SendObject(DALSANEX_MESSAGE_TYPES.CHANNEL_PACKET, PacketIds.ZP_CHAT_EVENT,
					new ZP_CHAT_EVENT { Type = (byte)ChatTypes.CHAT_TALK, SourceUSN = other[0], SourceName = nick, Message = "hi there" });
				m_Host.Until(() => Shown(chat, "hi there"), "the other's line");
				Assert.Equal("hi there", Heard(peer).Message);	// its own line, as the channel's

				chat.OnBtnChannel();
				PopChannelList list = null;
				m_Host.Until(() => (list = Find<PopChannelList>()) != null, "the channel list");
				list.ChangeChannel();	// the current channel, selected as the list opens
				Assert.Null(Find<PopTitleMsgBox>());
				ChannelSlot slot = list.GetComponentsInChildren<ChannelSlot>().First(c => c._info.ch_id != channel);
				slot.OnClick();
				list.ChangeChannel();
				Find<PopTitleMsgBox>().OnOK();
				m_Host.Until(() => Find<PopChannelList>() == null && WebSocket.channelId == slot._info.ch_id, "the channel change");
				Assert.Equal("CH : " + slot._info.ch_id, chat.m_ChannelLabel.text);
				Assert.Equal(0, peer.WaitFor(PacketIds.ZSP_CHANNEL_EVENT_LEAVE).ReturnCode);

				Say(chat, "/d " + nick + " psst");
				ZSP_CHAT_EVENT whisper = Heard(peer);
				Assert.Equal((byte)ChatTypes.CHAT_WHISPER, whisper.Type);
				Assert.Equal("psst", whisper.Message);
				List<ChatData> lines = ChatManager.ms_ChatDataList[ChatListType.All];
				m_Host.Until(() => lines.Last().chatType == ChatTypes.CHAT_WHISPERSENT && lines.Last().target_name == nick, "the whisper sent");

				Say(chat, "/d nobody_" + other[0] + " anyone there");
				m_Host.Until(() => lines.Last().chatType == ChatTypes.CHAT_ERROR && Shown(chat, "anyone there"), "the unknown name's error");
			}
			finally
			{
				peer.Client.Client.Shutdown("");
				chat.OnBtnClose();
			}
		}

		static AchievementSlot Slot(AchievementInfo info) { return UnityEngine.Object.FindObjectsOfType<AchievementSlot>().FirstOrDefault(s => s.m_info == info); }

		/// <summary>The book's icon of an item, and whether it is shown as owned (not greyed).</summary>
		static bool Owned(string id)
		{
			EquipBookIcon icon = UnityEngine.Object.FindObjectsOfType<EquipBookIcon>().First(i => i.ItemInfo != null && i.ItemInfo.Id == id);
			return icon.GetComponentsInChildren<UIWidget>(true).All(w => w.color == Color.white);
		}

		/// <summary>
		/// A new player's achievements: the daily one completed (three wins today) gives its crystals on its
		/// row's button and then shows no button; the unfinished one shows none. The illustrated book (the El guide's
		/// summon row, with soul stones enough): its weapon tab shows another job's weapon greyed (not owned), its armor tab the hero's own armor as owned,
		/// its ally tab the allies.
		/// </summary>
		[Fact]
		public void AchievementRewardAndIllustratedBook()
		{
			m_Host.Start(newDevice: true);
			m_Host.SignIn();
			AllyCharacterInfo summoned = AllyCharacterData.InfoList.First(a => PlayerAllyCharacterList.FindByID(a.Id) == null);
			lock (m_Host.Web.StateLock)
			{
				GameServer.Account acc = m_Host.Web.FindByUsn(UserAccount.USN);
				acc.KillsToday = 3;	// the day's wins its row counts
				acc.AddItem("Material", SoulStoneData.GetMaterialInfo(summoned).Id, SoulStoneData.GetData(summoned.Grade).SummonSoulstone, null);	// soul stones enough to summon an ally
			}
			m_Host.Start();	// the next sign-in reads the account again
			m_Host.Until(() => LoginScene.Instance != null, "the Login scene");
			m_Host.SignIn();
			AchievementInfo daily = AchievementData.InfoList.First(a => a.Type == "Daily"), ally = AchievementData.InfoList.First(a => a.Type == "Ally");
			LobbyUIPanel.instance.OnBtnAchievement();
			m_Host.Until(() => Slot(daily) != null && Slot(daily).m_btnReward.activeSelf, "the daily achievement's reward");
			Assert.False(Slot(ally).m_btnReward.activeSelf);	// unfinished: no reward to take
			int crystal = PlayerHeros.Crystal;
			Slot(daily).m_btnReward.SendMessage("OnClick");
			m_Host.Until(() => PlayerHeros.Crystal == crystal + 10 && !Slot(daily).m_btnReward.activeSelf, "the reward taken");
			Find<PopAchievement>().OnClosePopup();
			m_Host.Until(() => Find<PopAchievement>() == null, "the achievements closed");

			// The soul stones: the El guide's list offers the summon, whose row opens the book.
			LobbyUIPanel.instance.OnClickEl();
			PopGuideList guides = Find<PopGuideList>();
			int index = PopGuideList.CurrList.FindIndex(f => f.title == "summon");
			guides.m_ListView.SetFocus(index, true);	// scrolled to its row
			m_Host.Until(() => guides.m_ListView.GetItem(index) != null, "the summon's row");
			GameObject row = guides.m_ListView.GetItem(index);
			Assert.Equal("summon", UI_Utill.findGameObjectRecursively(row, "LabelTitle").GetComponent<UILabel>().text);
			row.transform.Find("Button").SendMessage("OnClick");
			PopIllustBook book = null;
			m_Host.Until(() => (book = Find<PopIllustBook>()) != null && !AutoFade.isFading, "the illustrated book");
			List<HeroBaseEquip> gear = HeroData.GetDataByJob(PlayerHeros.Player.Status.JOB).BaseEquipment;
			Tab(book, "WeaponTab");
			m_Host.Until(() => UnityEngine.Object.FindObjectsOfType<EquipBookIcon>().Any(i => i.ItemInfo is WeaponInfo), "the weapons");
			Assert.False(Owned(UnityEngine.Object.FindObjectsOfType<EquipBookIcon>().First(i => i.ItemInfo is WeaponInfo && gear.All(e => e.ItemId != i.ItemInfo.Id)).ItemInfo.Id));
			Tab(book, "ArmorTab");
			m_Host.Until(() => UnityEngine.Object.FindObjectsOfType<EquipBookIcon>().Any(i => i.ItemInfo is ArmorInfo), "the armors");
			Assert.True(Owned(gear.First(e => e.Type == "Armor").ItemId));
			Tab(book, "AllyTab");
			m_Host.Until(() => UnityEngine.Object.FindObjectsOfType<CharBookIcon>().Any(i => i.gameObject.activeInHierarchy), "the allies");
			book.OnClosePopup();
			m_Host.Until(() => Find<PopIllustBook>() == null && !AutoFade.isFading, "the book closed");
		}
	}
}
