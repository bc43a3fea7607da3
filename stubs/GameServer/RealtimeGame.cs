// Stand-in for the game's server: the real-time service's game packets (channels, fields, dig, battles, turns, skills, revive, parties).
using System;
using System.Collections.Generic;
using System.Linq;
using Dalsanex.Net.Client;
using Dalsanex.Net.Constants;
using Dalsanex.Net.Protobuf;
using fastJSON;

namespace GameServer
{
	/// <summary>
	/// Game rules of the real-time service over the web API's accounts: a field is built from its
	/// map row (a monster a group, the group's field items to dig), a duel is fought in turns
	/// (the player's members attack, then every living monster), and its end pays the account.
	/// Handlers run on the real-time thread under the web API's lock.
	/// </summary>
	public class RealtimeGame
	{
		private class Fighter
		{
			public int ObjectId, Hp, MaxHp, Mana, Attack, Defence, Level = 1, Grade = 1;
			public string Id, ItemId, SkillId = "s_basic";
			public Dictionary<string, int> Skills = new Dictionary<string, int>();	// learned active skills and their levels
			public bool IsDead { get { return Hp <= 0; } }
		}

		private class FieldMob { public int ObjectId, Level, Grade, GroupId; public string Id; public double[] Pos; public bool Battled; public List<JsonData> Battle; }
		private class FieldItem { public int ObjectId, Index, Count; public string Id; public bool Dug; public FieldObjectTypes Type; }

		private class Field
		{
			public int Id;
			public string MapId;
			public List<FieldMob> Mobs = new List<FieldMob>();
			public List<FieldItem> Items = new List<FieldItem>();
			public bool Continuous;	// a Challenge map: its groups are the waves of one battle
		}

		private class Duel
		{
			public FieldMob Mob;
			public List<Fighter> Players = new List<Fighter>(), Monsters = new List<Fighter>();
			public int Tick = 1, Challenge, MaxChallenge;
			public bool HelpAsked;
			public RealtimeSession Dueler, Helper;	// the helper a friend who took the call for help
			public HashSet<RealtimeSession> Ended = new HashSet<RealtimeSession>();	// the players who ended this players' turn, until the next
			public HashSet<RealtimeSession> MonstersPlayed = new HashSet<RealtimeSession>();	// the players who played this turn's monsters out
		}

		private class Party
		{
			public int Id, PublicType, Difficulty, MinLevel, MaxLevel, Status;
			public string FieldId;
			public List<RealtimeSession> Members = new List<RealtimeSession>();
			public Dictionary<RealtimeSession, JsonData> Meta = new Dictionary<RealtimeSession, JsonData>();
			public Dictionary<RealtimeSession, int> States = new Dictionary<RealtimeSession, int>();	// a member's ready state, until the party goes in
		}

		/// <summary>What the service keeps of one connected player.</summary>
		private class Player
		{
			public string Channel;
			public double[] Pos = { 0, 0, 0 };
			public Field Field;
			public Fighter Hero;
			public List<Fighter> Allies = new List<Fighter>();
			public Duel Duel;
			public Party Party;
			public string Matching;
			public int Dungeon = -1;
			public int NextWave;	// a won wave's next one, started when the player is ready
			public int Fury;
			public string TeamSkill = "";
		}

		private static readonly string[] Channels = { "Channel 1", "Channel 2", "Channel 3" };
		private const int ChannelSize = 50;
		private readonly RealtimeServer m_Server;
		private readonly WebApiServer m_Web;
		private readonly Dictionary<RealtimeSession, Player> m_Players = new Dictionary<RealtimeSession, Player>();
		private readonly List<Party> m_Parties = new List<Party>();
		private readonly Random m_Random = new Random();
		private int m_NextId = 1;

		public RealtimeGame(RealtimeServer server, WebApiServer web)
		{
			m_Server = server;
			m_Web = web;
		}

		public void Register()
		{
			On(PacketIds.ZP_ENTER_CHAT_SERVICE, (s, p, d) => Reply(s, p, PacketIds.ZSP_ENTER_CHAT_SERVICE, Ok()));
			On(PacketIds.ZP_GET_CHANNEL_LIST, OnChannelList);
			m_Server.Register(PacketIds.ZP_CHAT_EVENT, (s, p) => Locked(() => OnChat(s, p)));	// in place of the bare service's relay to all
			On(PacketIds.ZP_JOIN_CHANNEL, OnJoinChannel);
			On(PacketIds.ZP_CHANNEL_INFO, (s, p, d) => Reply(s, p, PacketIds.ZSP_CHANNEL_INFO, Ok("channel", WebApiServer.Obj("ch_id", d.GetString("ch_id"),
				"user_list", WebApiServer.Arr(Others(x => x.Channel == d.GetString("ch_id"), s).Select(o => (object)UserJson(o)))))));
			On(PacketIds.ZP_ENTER_FIELD_SERVICE, OnEnterField);
			On(PacketIds.ZP_LEAVE_FIELD_SERVICE, (s, p, d) => { Leave(s); Reply(s, p, PacketIds.ZSP_LEAVE_FIELD_SERVICE, Ok()); });
			On(PacketIds.ZP_FIELD_PLAYER_SPAWN, OnSpawn);
			On(PacketIds.ZP_FIELD_INFO, (s, p, d) => Reply(s, p, PacketIds.ZSP_FIELD_INFO, Ok("plrs", FieldPlayers(Get(s).Field, s))));
			On(PacketIds.ZP_DIG, OnDig);
			On(PacketIds.ZP_ENTER_DUNGEON, (s, p, d) => { Get(s).Dungeon = d.GetInt("field_id"); Reply(s, p, PacketIds.ZSP_ENTER_DUNGEON, Ok("field_id", d.GetInt("field_id"))); });
			On(PacketIds.ZP_EXIT_DUNGEON, (s, p, d) => { Get(s).Dungeon = -1; Reply(s, p, PacketIds.ZSP_EXIT_DUNGEON, Ok()); });
			On(PacketIds.ZP_DUEL_REQUEST, OnDuelRequest);
			On(PacketIds.ZP_DUEL_READY, OnDuelReady);
			On(PacketIds.ZP_FIELD_PLAYER_READY, (s, p, d) => { Player me = Get(s); if (me.NextWave > 0 && me.Field != null) StartWave(s, p, me.NextWave); });
			On(PacketIds.ZP_PLAYER_HELP_ME, OnHelpMe);
			On(PacketIds.ZP_ATTACK_END, OnAttackEnd);
			On(PacketIds.ZP_DUEL_LEAVE, (s, p, d) => { EndDuel(s, p, false); Reply(s, p, PacketIds.ZSP_DUEL_LEAVE, Ok("leave_type", d.GetInt("leave_type"))); });
			On(PacketIds.ZP_REVIVE, OnRevive);
			On(PacketIds.ZP_REVIVE_ALL, OnRevive);
			On(PacketIds.ZP_PLAYER_OPTION, OnPlayerOption);
			m_Server.Register(PacketIds.ZP_MOVE_TARGET, (s, p) => Locked(() => OnMove(s, p, PacketIds.ZSP_MOVE_TARGET)));
			m_Server.Register(PacketIds.ZP_MOVE_STOP, (s, p) => Locked(() => OnMove(s, p, PacketIds.ZSP_MOVE_STOP)));
			m_Server.Register(PacketIds.ZP_BASIC_ATTACK, (s, p) => Locked(() => OnAttack(s, p)));
			m_Server.Register(PacketIds.ZP_CAST_SKILL, (s, p) => Locked(() => OnSkill(s, p)));
			m_Server.Register(PacketIds.ZP_CAST_TEAM_SKILL, (s, p) => Locked(() => OnTeamSkill(s, p)));
			m_Server.Register(PacketIds.ZP_QUEST_NPC_HELLO, (s, p) => Locked(() =>
			{
				var hello = m_Server.ReadProto<ZP_QUEST_NPC_HELLO>(p);
				m_Server.SendProto(s, (DALSANEX_MESSAGE_TYPES)p.PacketType, PacketIds.ZSP_QUEST_NPC_HELLO, new ZSP_QUEST_NPC_HELLO { NPCId = hello.NPCId, NPCStatus = Account(s) == null ? 0 : 1 });
			}));
			m_Web.IsOnline = usn => m_Server.FindSession(usn) != null;	// a friend invited to a party is online
			On(PacketIds.ZP_CREATE_PARTY, OnCreateParty);
			On(PacketIds.ZP_JOIN_PARTY, (s, p, d) => JoinParty(s, p, m_Parties.FirstOrDefault(x => x.Id == d.GetInt("party_id")), d, PacketIds.ZSP_JOIN_PARTY));
			On(PacketIds.ZP_LEAVE_PARTY, (s, p, d) => { LeaveParty(s, p); Reply(s, p, PacketIds.ZSP_LEAVE_PARTY, Ok("service_type", (int)ServiceTypes.SERVICE_TYPE_PARTY)); });
			On(PacketIds.ZP_UPDATE_PARTY, OnUpdateParty);
			On(PacketIds.ZP_MEMBER_UPDATE_PARTY, OnMemberUpdate);
			On(PacketIds.ZP_PARTY_REG_MATCHING, OnRegMatching);
			On(PacketIds.ZP_PARTY_UNREG_MATCHING, (s, p, d) => { Get(s).Matching = null; Reply(s, p, PacketIds.ZSP_PARTY_UNREG_MATCHING, Ok()); });
			On(PacketIds.ZP_INVITE_PARTY, OnInvite);
			On(PacketIds.ZP_DUNGEON_ENTER_PARTY, OnPartyDungeon);
			On(PacketIds.ZP_DUNGEON_END_PARTY, (s, p, d) =>
			{
				Party party = Get(s).Party;
				if (party != null && party.Status == 1)
				{
					party.Status = 0;
					Account acc = Account(s);
					int n;
					acc.PartyClears.TryGetValue(party.FieldId + "/" + party.Difficulty, out n);
					acc.PartyClears[party.FieldId + "/" + party.Difficulty] = n + 1;
				}
				Reply(s, p, PacketIds.ZSP_DUNGEON_END_PARTY, party == null ? Fail(ErrorCodes.ERR_PARTY_DUNGEON_END_FAILED) : Ok("party", PartyJson(party)));
			});
		}

		#region Plumbing

		/// <summary>Runs a handler under the state lock, first dropping the players whose connection is gone.</summary>
		private void Locked(Action a)
		{
			lock (m_Web.StateLock)
			{
				var live = m_Server.Sessions;
				foreach (RealtimeSession gone in m_Players.Keys.Where(k => !live.Contains(k)).ToList())
				{
					Party party = m_Players[gone].Party;
					if (party != null)
					{
						party.Members.Remove(gone);
						if (party.Members.Count == 0)
							m_Parties.Remove(party);
					}
					m_Players.Remove(gone);
				}
				a();
			}
		}

		private void On(PacketIds id, Action<RealtimeSession, DalsanexPacket, JsonData> handler)
		{
			m_Server.Register(id, (s, p) => Locked(() =>
			{
				JsonData data = p.Data == null || p.Data.Length == 0 ? new JsonData() : m_Server.ReadJson(p) ?? new JsonData();
				handler(s, p, data);
			}));
		}

		private Player Get(RealtimeSession s)
		{
			Player player;
			if (!m_Players.TryGetValue(s, out player))
				m_Players[s] = player = new Player();
			return player;
		}

		private Account Account(RealtimeSession s)
		{
			return m_Web.FindByUsn(s.USN);
		}

		private void Reply(RealtimeSession s, DalsanexPacket p, PacketIds id, JsonData data)
		{
			m_Server.SendJson(s, (DALSANEX_MESSAGE_TYPES)p.PacketType, id, data);
		}

		private static JsonData Ok(params object[] pairs)
		{
			JsonData j = WebApiServer.Obj(pairs);
			j["rcode"] = 0;
			return j;
		}

		private static JsonData Fail(ErrorCodes code)
		{
			return WebApiServer.Obj("rcode", (int)code);
		}

		private static JsonData Vec(double[] v)
		{
			return WebApiServer.Arr(v.Select(x => (object)x));
		}

		private static double[] ToVec(JsonData j)
		{
			return j == null || j.ListData == null ? new double[3] : j.ListData.Select(Convert.ToDouble).Concat(new double[3]).Take(3).ToArray();
		}

		private IEnumerable<RealtimeSession> Others(Func<Player, bool> where, RealtimeSession except)
		{
			return m_Server.Sessions.Where(x => x != except && x.IsLoggedIn && m_Players.ContainsKey(x) && where(m_Players[x]));
		}

		#endregion

		#region Channels

		private JsonData UserJson(RealtimeSession s)
		{
			Account acc = Account(s);
			var j = WebApiServer.Obj("usn", s.USN, "nick_name", s.Name, "pos", Vec(Get(s).Pos));
			if (acc != null && acc.Character != null)
			{
				j["account"] = acc.ToJson();
				j["character"] = acc.Character;
			}
			return j;
		}

		private void OnChannelList(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			JsonData reply = Ok("channels", WebApiServer.Arr(Channels.Select(c => (object)WebApiServer.Obj("ch_id", c, "name", c,
				"count", m_Players.Count(kv => kv.Value.Channel == c), "max_count", ChannelSize))));
			if (d.ContainsKey("auto_join"))
				reply["auto_join"] = true;
			Reply(s, p, PacketIds.ZSP_GET_CHANNEL_LIST, reply);
		}

		/// <summary>Joining tells the old channel's players of the leave and the new one's of the join.</summary>
		private void OnJoinChannel(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			string ch = d.GetString("ch_id");
			if (!Channels.Contains(ch))
			{
				Reply(s, p, PacketIds.ZSP_JOIN_CHANNEL, Fail(ErrorCodes.ERR_CHANNEL_JOIN_NOT_EXIST));
				return;
			}
			if (m_Players.Count(kv => kv.Value.Channel == ch) >= ChannelSize)
			{
				Reply(s, p, PacketIds.ZSP_JOIN_CHANNEL, Fail(ErrorCodes.ERR_CHANNEL_JOIN_FULL));
				return;
			}
			Player me = Get(s);
			string old = me.Channel;
			foreach (RealtimeSession o in Others(x => x.Channel == old && old != null, s))
				Reply(o, p, PacketIds.ZSP_CHANNEL_EVENT_LEAVE, Ok("usn", s.USN, "ch_id", old));
			me.Channel = ch;
			me.Pos = ToVec(d.GetArray("pos"));
			foreach (RealtimeSession o in Others(x => x.Channel == ch, s))
				Reply(o, p, PacketIds.ZSP_CHANNEL_EVENT_JOIN, Ok("ch_id", ch, "user", UserJson(s)));
			Reply(s, p, PacketIds.ZSP_JOIN_CHANNEL, Ok("ch_id", ch, "name", ch, "user_list", WebApiServer.Arr(Others(x => x.Channel == ch, s).Select(o => (object)UserJson(o)))));
		}

		/// <summary>
		/// A whisper goes to the player named TargetName and back to the sender as WHISPERSENT (an unknown
		/// name comes back as CHAT_ERROR); party chat to the party; any other chat to the sender's channel.
		/// </summary>
		private void OnChat(RealtimeSession session, DalsanexPacket packet)
		{
			var chat = m_Server.ReadProto<ZP_CHAT_EVENT>(packet);
			Func<byte, ZSP_CHAT_EVENT> relay = chatType => new ZSP_CHAT_EVENT
			{
				Type = chatType, SourceUSN = chat.SourceUSN, SourceName = chat.SourceName, Message = chat.Message,
				TargetName = chat.TargetName, CharType = chat.CharType, CharId = chat.CharId, CharGender = chat.CharGender
			};
			Player me = Get(session);
			IEnumerable<RealtimeSession> to = chat.Type == (byte)ChatTypes.CHAT_WHISPER ? m_Server.Sessions.Where(s => s.IsLoggedIn && s.Name == chat.TargetName).ToList()
				: chat.Type == (byte)ChatTypes.CHAT_TALK_PARTY ? (me.Party == null ? new List<RealtimeSession> { session } : me.Party.Members.ToList())
				: m_Server.Sessions.Where(s => s.IsLoggedIn && (s == session || (m_Players.ContainsKey(s) && m_Players[s].Channel == me.Channel))).ToList();
			foreach (RealtimeSession s in to)
				m_Server.SendProto(s, (DALSANEX_MESSAGE_TYPES)packet.PacketType, PacketIds.ZSP_CHAT_EVENT, relay(chat.Type));
			if (chat.Type == (byte)ChatTypes.CHAT_WHISPER)
				m_Server.SendProto(session, (DALSANEX_MESSAGE_TYPES)packet.PacketType, PacketIds.ZSP_CHAT_EVENT, relay((byte)(to.Any() ? ChatTypes.CHAT_WHISPERSENT : ChatTypes.CHAT_ERROR)));
		}

		/// <summary>A move goes to the players of the same field, or else of the same channel, with the mover's usn.</summary>
		private void OnMove(RealtimeSession s, DalsanexPacket p, PacketIds replyId)
		{
			var move = m_Server.ReadProto<PB_REQ_MOVE>(p);
			Player me = Get(s);
			me.Pos = new double[] { move.TargetX, move.TargetY, move.TargetZ };
			var relay = new PB_PLAYER_MOVE { USN = s.USN, LocalX = move.LocalX, LocalY = move.LocalY, LocalZ = move.LocalZ,
				TargetX = move.TargetX, TargetY = move.TargetY, TargetZ = move.TargetZ, MoveTime = move.MoveTime };
			foreach (RealtimeSession o in Others(x => me.Field != null ? x.Field == me.Field : x.Channel == me.Channel && me.Channel != null, s))
				m_Server.SendProto(o, (DALSANEX_MESSAGE_TYPES)p.PacketType, replyId, relay);
		}

		#endregion

		#region Fields and dig

		/// <summary>The entered group's hero and allies as battle members with their stats.</summary>
		private void MakeMembers(Account acc, Player me, int groupNum)
		{
			Func<JsonData, Fighter> make = actor =>
			{
				var stats = actor.GetArray("stats").ListData.Cast<JsonData>().ToDictionary(x => x.GetString("id"), x => (int)x.GetFloat("value"));
				int hp = stats.ContainsKey("Health") ? stats["Health"] : 100;
				JsonData row = actor.ContainsKey("hero_id") ? m_Web.Tables.Row("hero_lists", actor.GetString("hero_id")) : m_Web.Tables.Row("monster_ally_lists", actor.GetString("id"));
				var skills = row == null ? new Dictionary<string, int>() : actor.GetArray("skill_actives").ListData.Cast<JsonData>()
					.Join(row.GetArray("SkillActives").ListData.Cast<JsonData>(), l => l.GetInt("idx"), r => r.GetInt("Index"), (l, r) => new { Id = r.GetString("SkillId"), Lv = l.GetInt("lv") })
					.GroupBy(x => x.Id).ToDictionary(g => g.Key, g => g.First().Lv);
				return new Fighter { Skills = skills, ObjectId = m_NextId++, Id = actor.GetString(actor.ContainsKey("hero_id") ? "hero_id" : "id"), ItemId = actor.GetString(actor.ContainsKey("char_id") ? "char_id" : "item_id"),
					Hp = hp, MaxHp = hp, Attack = stats.ContainsKey("Attack") ? stats["Attack"] : 10, Defence = stats.ContainsKey("Defence") ? stats["Defence"] : 0, Level = actor.GetInt("level") };
			};
			me.Hero = make(acc.Character);
			me.Allies.Clear();
			JsonData group;
			me.TeamSkill = "";
			if (acc.Groups.TryGetValue(groupNum, out group) || acc.Groups.TryGetValue(acc.GroupNum, out group))
			{
				me.TeamSkill = group.GetString("team_skill") ?? "";
				foreach (JsonData m in group.GetArray("monsters").ListData)
					if (!m.GetBool("is_hero") && acc.Allies.ContainsKey(m.GetString("id")))
						me.Allies.Add(make(acc.Allies[m.GetString("id")]));
			}
		}

		private JsonData FighterJson(Fighter f, int cell)
		{
			return WebApiServer.Obj("object_id", f.ObjectId, "id", f.Id, "item_id", f.ItemId ?? "", "hp", Math.Max(0, f.Hp), "max_hp", f.MaxHp,
				"mana", f.Mana, "max_mana", 100, "level", f.Level, "grade", f.Grade, "cell_index", cell, "is_died", f.IsDead, "effects", WebApiServer.Arr(new object[0]),
				"skills", WebApiServer.Arr(f.Skills.Select(k => (object)WebApiServer.Obj("id", k.Key, "level", k.Value))));
		}

		private JsonData MeJson(RealtimeSession s, int cell = 1)
		{
			Player me = Get(s);
			Account acc = Account(s);
			JsonData quest = null;
			if (acc != null)
				acc.Quests.TryGetValue(acc.LastQuestId, out quest);
			JsonData j = FighterJson(me.Hero, cell);
			j["usn"] = s.USN;
			j["nick_name"] = s.Name;
			j["pos"] = Vec(me.Pos);
			j["dungeon_id"] = me.Dungeon;
			j["is_wipeout"] = me.Hero.IsDead && me.Allies.All(a => a.IsDead);
			j["quest"] = WebApiServer.Obj("objectives", quest == null ? JsonData.Empty : quest.GetArray("objectives"));
			j["ally_mobs"] = WebApiServer.Arr(me.Allies.Select((a, i) => (object)FighterJson(a, cell + i + 1)));
			j["fury"] = me.Fury;
			j["max_fury"] = me.TeamSkill == "" ? 0 : 100;
			// What other clients build this player's hero from (the hero shows as itself).
			j["is_viewer"] = true;
			j["rank_level"] = acc == null ? 1 : acc.Level;
			if (acc != null && acc.Character != null)
				j["data"] = WebApiServer.Obj("usn", s.USN, "nick_name", s.Name, "level", acc.Character.GetInt("level"), "job_id", acc.Character.GetString("job_id"),
					"element_id", acc.Character.GetString("element_id"), "appearance", acc.Character.GetObject("appearance"));
			return j;
		}

		/// <summary>The other players of the field.</summary>
		private JsonData FieldPlayers(Field field, RealtimeSession except)
		{
			return WebApiServer.Arr(m_Players.Where(kv => field != null && kv.Value.Field == field && kv.Value.Hero != null && kv.Key != except).Select(kv => (object)MeJson(kv.Key)));
		}

		private JsonData MobJson(FieldMob m)
		{
			return WebApiServer.Obj("object_id", m.ObjectId, "id", m.Id, "status", m.Battled ? 1 : 0, "group_id", m.GroupId, "is_first_attack", false,
				"level", m.Level, "pos", Vec(m.Pos), "tpos", Vec(m.Pos), "move_time", 0.0, "move_type", 0, "move_toward_type", 0, "in_battle", false, "is_help_me", false);
		}

		/// <summary>A field of the map row: each group's first monster at its CustomData point, its item rewards to dig.</summary>
		private void OnEnterField(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			if (!string.IsNullOrEmpty(d.GetString("help_usn")))
			{
				JoinHelp(s, p, d);
				return;
			}
			Account acc = Account(s);
			JsonData map = m_Web.Tables.Row("map_lists", d.GetString("map_id"));
			if (acc == null || acc.Character == null || map == null)
			{
				Reply(s, p, PacketIds.ZSP_ENTER_FIELD_SERVICE, Fail(ErrorCodes.ERR_ENTER_SERVICE_NO_FIELD));
				return;
			}
			Player me = Get(s);
			var field = new Field { Id = m_NextId++, MapId = map.GetString("Id"), Continuous = map.GetString("BattleType") == "Challenge" };
			var points = map.GetArray("CustomData").ListData.Cast<JsonData>().ToList();
			int index = 0;
			foreach (JsonData g in map.GetArray("Groups").ListData)
			{
				JsonData point = points.FirstOrDefault(c => c.GetInt("Id") == g.GetInt("Id"));
				double[] pos = point == null ? new double[3] : new[] { point.GetFloat("X"), point.GetFloat("Y"), (double)point.GetFloat("Z") };
				foreach (JsonData mob in g.GetArray("Monsters").ListData)
					field.Mobs.Add(new FieldMob { ObjectId = m_NextId++, Id = mob.GetString("Id"), GroupId = g.GetInt("Id"), Level = g.GetInt("MonsterMaxLv"), Grade = g.GetInt("Grade"), Pos = pos,
						Battle = mob.GetArray("BattleMonsters").ListData.Cast<JsonData>().ToList() });
				foreach (JsonData r in g.GetArray("FieldItemRewards").ListData)
					field.Items.Add(new FieldItem { ObjectId = m_NextId++, Index = index++, Id = r.GetString("Id"), Count = Math.Max(1, r.GetInt("Count")),
						Type = (FieldObjectTypes)Enum.Parse(typeof(FieldObjectTypes), r.GetString("ObjectType") ?? "Herb") });
			}
			me.Field = field;
			me.Dungeon = -1;
			MakeMembers(acc, me, d.GetInt("group_id"));
			s.Services.Add(ServiceTypes.SERVICE_TYPE_BATTLE);
			Reply(s, p, PacketIds.ZSP_ENTER_FIELD_SERVICE, FieldJson(field, s));
		}

		/// <summary>
		/// A friend's call for help taken: the helper enters the caller's field and its asked duel
		/// (one helper a duel), within the account level's daily helps, which it counts.
		/// </summary>
		private void JoinHelp(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			Account acc = Account(s);
			RealtimeSession caller = m_Server.FindSession(d.GetString("help_usn"));
			Player them = caller == null ? null : Get(caller);
			Duel duel = them == null || them.Field == null || them.Field.Id != d.GetInt("field_id") ? null : them.Duel;
			JsonData level = acc == null ? null : m_Web.Tables.Row("account_level_exp_lists", acc.Level.ToString());
			if (acc == null || acc.Character == null || duel == null || !duel.HelpAsked || duel.Helper != null)
			{
				Reply(s, p, PacketIds.ZSP_ENTER_FIELD_SERVICE, Fail(ErrorCodes.ERR_ENTER_SERVICE_NO_FIELD));
				return;
			}
			if (level == null || acc.HelpsToday >= level.GetInt("DailyHelpCount"))
			{
				Reply(s, p, PacketIds.ZSP_ENTER_FIELD_SERVICE, Fail(ErrorCodes.ERR_ENTER_SERVICE_NOT_HELP_COUNT));
				return;
			}
			acc.HelpsToday++;
			Player me = Get(s);
			me.Field = them.Field;
			me.Dungeon = -1;
			MakeMembers(acc, me, d.GetInt("group_id"));
			me.Duel = duel;
			duel.Helper = s;
			s.Services.Add(ServiceTypes.SERVICE_TYPE_BATTLE);
			Reply(s, p, PacketIds.ZSP_ENTER_FIELD_SERVICE, FieldJson(me.Field, s));
		}

		private JsonData FieldJson(Field field, RealtimeSession s)
		{
			return Ok("server_key", "field" + field.Id, "field_id", field.Id, "map_id", field.MapId,
				"state", (int)FieldState.ENTERING, "monsters", WebApiServer.Arr(field.Mobs.Select(m => (object)MobJson(m))),
				"items", JsonData.Empty,
				"portals", JsonData.Empty, "plrs", FieldPlayers(field, s), "events", JsonData.Empty);
		}

		private void OnSpawn(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			Player me = Get(s);
			if (me.Field == null || me.Hero == null)
			{
				Reply(s, p, PacketIds.ZSP_FIELD_PLAYER_SPAWN, Fail(ErrorCodes.ERR_NO_SERVICE));
				return;
			}
			me.Pos = ToVec(d.GetArray("loc"));
			Reply(s, p, PacketIds.ZSP_FIELD_PLAYER_SPAWN, Ok("state", (int)FieldState.PLAY));
			Reply(s, p, PacketIds.ZSP_PLAYER_INFO, Ok("me", MeJson(s), "plrs", FieldPlayers(me.Field, s),
				"monsters", WebApiServer.Arr(me.Field.Mobs.Select(m => (object)MobJson(m)))));
			// The field's gatherables spawn on the player's dummies (the map data's items are dungeon tiles).
			foreach (FieldItem i in me.Field.Items.Where(i => !i.Dug))
				Reply(s, p, PacketIds.ZP_FIELD_ITEM_RESPAWN, Ok("index", i.Index, "id", i.Id, "type", (int)i.Type));
			foreach (RealtimeSession o in Others(x => x.Field == me.Field, s))
				Reply(o, p, PacketIds.ZSP_FIELD_EVENT_JOIN, Ok("plr", MeJson(s)));
			if (me.Field.Continuous && me.Duel == null)
				StartWave(s, p, 1);
			else if (me.Duel != null && me.Duel.Helper == s)	// the helper comes into the caller's duel
			{
				Reply(s, p, PacketIds.ZSP_DUEL_START, DuelJson(me.Duel));
				Reply(me.Duel.Dueler, p, PacketIds.ZSP_BATTLE_PLAYER_ENTER, MeJson(s, HelperCell(me.Duel)));
			}
		}

		/// <summary>
		/// A field item once, with one of its dig tool: the tool's stack left comes as "material", the
		/// dug item into the inventory (ZSP_CREATE_ITEM) or, in the open field, into its bag
		/// (ZSP_CREATE_BAG_ITEM, taken home at the exit); a full inventory refuses with 2201, the item left to dig.
		/// </summary>
		private void OnDig(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			Player me = Get(s);
			Account acc = Account(s);
			FieldItem item = me.Field == null ? null : me.Field.Items.FirstOrDefault(i => i.Index == d.GetInt("index"));
			if (item == null || item.Dug || acc == null)
			{
				Reply(s, p, PacketIds.ZSP_DIG, Fail(ErrorCodes.ERR_FIELD_DIG_NOT_FOUND));
				return;
			}
			string type = acc.TypeOfId(item.Id), tool = item.Type == FieldObjectTypes.Herb ? "hoe" : item.Type == FieldObjectTypes.Stone ? "pickax" : "box_key";
			JsonData bag = acc.Bag != null && acc.Bag.GetBool("is_status") ? acc.Bag : null;
			if (type == "" || acc.MaterialCount(tool) == 0)
			{
				Reply(s, p, PacketIds.ZSP_DIG, Fail(ErrorCodes.ERR_FIELD_DIG_FAILED));
				return;
			}
			if (bag == null && !acc.HasRoom(type, item.Id))
			{
				Reply(s, p, PacketIds.ZSP_DIG, WebApiServer.Obj("rcode", 2201));	// the item stays: the client keeps it touchable
				return;
			}
			item.Dug = true;
			var used = new JsonData();
			acc.UseMaterial(tool, 1, used);
			JsonData left = (JsonData)used.GetArray("materials")[0];
			Reply(s, p, PacketIds.ZSP_DIG, Ok("index", item.Index, "object_id", item.ObjectId, "material", WebApiServer.Obj("item_id", left.GetString("uid"), "count", left.GetInt("count")),
				"item", WebApiServer.Obj("id", item.Id, "num", item.Count)));
			if (bag == null)
				Reply(s, p, PacketIds.ZSP_CREATE_ITEM, Ok("item", acc.AddItem(type, item.Id, item.Count, null)));
			else
			{
				List<object> found = bag.GetArray("items").ListData;	// a material stacks by id; a new one takes a slot while the bag has one
				JsonData held = found.Cast<JsonData>().FirstOrDefault(i => i.GetString("id") == item.Id && type == "Material");
				if (held == null && found.Count < bag.GetInt("max_count"))
					found.Add(held = WebApiServer.Obj("type", type, "id", item.Id, "item_id", "bag" + item.ObjectId, "count", 0, "is_added", true));
				if (held != null)
					held["count"] = held.GetInt("count") + item.Count;
				Reply(s, p, PacketIds.ZSP_CREATE_BAG_ITEM, Ok("items", WebApiServer.Arr(new object[] { held ?? WebApiServer.Obj("type", type, "id", item.Id, "count", item.Count, "is_added", false) })));
			}
			foreach (RealtimeSession o in Others(x => x.Field == me.Field, s))
				Reply(o, p, PacketIds.ZSP_EVENT_DIG, Ok("object_id", me.Hero.ObjectId, "index", item.Index));
		}

		private void Leave(RealtimeSession s)
		{
			Player me = Get(s);
			if (me.Duel != null && me.Duel.Helper == s)
				me.Duel.Helper = null;
			foreach (RealtimeSession o in Others(x => x.Field == me.Field && me.Field != null, s))
				m_Server.SendJson(o, DALSANEX_MESSAGE_TYPES.BATTLE_PACKET, PacketIds.ZSP_FIELD_EVENT_LEAVE, Ok("usn", s.USN));
			me.Field = null;
			me.Duel = null;
			s.Services.Remove(ServiceTypes.SERVICE_TYPE_BATTLE);
		}

		#endregion

		#region Duels

		private JsonData DuelJson(Duel duel)
		{
			var plrs = new List<object> { MeJson(duel.Dueler) };
			if (duel.Helper != null)
				plrs.Add(MeJson(duel.Helper, HelperCell(duel)));
			return Ok("mob_object_id", duel.Mob.ObjectId, "dueler", duel.Dueler.USN, "type", "Normal", "challenge", duel.Challenge, "max_challenge", duel.MaxChallenge, "turn_tick", duel.Tick,
				"battle_speed", 1.0, "plrs", WebApiServer.Arr(plrs), "monsters", WebApiServer.Arr(duel.Monsters.Select((m, i) => (object)FighterJson(m, i + 1))));
		}

		/// <summary>The touched monster's battle line-up (its map row's BattleMonsters) against the player's group.</summary>
		private void OnDuelRequest(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			Player me = Get(s);
			FieldMob mob = me.Field == null ? null : me.Field.Mobs.FirstOrDefault(m => m.ObjectId == d.GetInt("object_id"));
			if (mob == null)
			{
				Reply(s, p, PacketIds.ZSP_DUEL_REQUEST, WebApiServer.Obj("rcode", 11902));
				return;
			}
			if (mob.Battled)
			{
				Reply(s, p, PacketIds.ZSP_DUEL_REQUEST, WebApiServer.Obj("rcode", 12505));
				return;
			}
			if (me.Hero.IsDead && me.Allies.All(a => a.IsDead))
			{
				Reply(s, p, PacketIds.ZSP_DUEL_REQUEST, Fail(ErrorCodes.ERR_BATTLE_REQUEST_DEAD));
				return;
			}
			me.Duel = NewDuel(mob, s);
			Reply(s, p, PacketIds.ZSP_DUEL_REQUEST, Ok("object_id", mob.ObjectId));
			Reply(s, p, PacketIds.ZSP_DUEL_START, DuelJson(me.Duel));
			foreach (RealtimeSession o in Others(x => x.Field == me.Field, s))
				Reply(o, p, PacketIds.ZSP_DUEL_EVENT_START, Ok("plr_object_id", me.Hero.ObjectId, "monster_object_id", mob.ObjectId, "pos", Vec(mob.Pos)));
		}

		/// <summary>A wave of a continuous battle: its map group's monster, started without a touch.</summary>
		private void StartWave(RealtimeSession s, DalsanexPacket p, int wave)
		{
			Player me = Get(s);
			me.NextWave = 0;
			me.Duel = NewDuel(me.Field.Mobs[wave - 1], s);
			me.Duel.Challenge = wave;
			me.Duel.MaxChallenge = me.Field.Mobs.Count;
			Reply(s, p, PacketIds.ZSP_DUEL_START, DuelJson(me.Duel));
		}

		/// <summary>The monster's battle line-up (its map row's BattleMonsters).</summary>
		private Duel NewDuel(FieldMob mob, RealtimeSession dueler)
		{
			mob.Battled = true;
			var duel = new Duel { Mob = mob, Dueler = dueler };
			foreach (JsonData b in mob.Battle)
			{
				int lv = Math.Max(1, b.GetInt("Level")), grade = Math.Max(1, b.GetInt("Grade")), hp = 40 + 20 * lv * grade;
				JsonData row = m_Web.Tables.Row("monster_enemy_lists", b.GetString("Id"));
				duel.Monsters.Add(new Fighter { ObjectId = m_NextId++, Id = b.GetString("Id"), Level = lv, Grade = grade, Hp = hp, MaxHp = hp, Attack = 6 + 4 * lv * grade, Defence = 2 * lv,
					Skills = row == null ? new Dictionary<string, int>() : row.GetArray("ActiveSkills").ListData.Cast<JsonData>().Where(k => k.GetInt("Grade") <= grade).ToDictionary(k => k.GetString("SkillId"), k => k.GetInt("SkillLevel")) });
			}
			return duel;
		}

		// The player's option packet carries one option: the intrude refusal is kept, the battle speed answered.
		private void OnPlayerOption(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			if (d.ContainsKey("is_intrude_deny") && Account(s) != null)
				Account(s).Option["is_intrude_deny"] = d.GetBool("is_intrude_deny");
			if (d.ContainsKey("battle_speed"))
				Reply(s, p, PacketIds.ZSP_BATTLE_SPEED, Ok("battle_speed", d.GetFloat("battle_speed")));
		}

		/// <summary>
		/// The last wave's call for help goes to the player's online friends and followers (once a
		/// battle: 13501 again, 13502 with none online); each is told where to join.
		/// </summary>
		private void OnHelpMe(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			Player me = Get(s);
			Account acc = Account(s);
			Duel duel = me.Duel;
			if (acc == null || duel == null || duel.MaxChallenge == 0 || duel.Challenge < duel.MaxChallenge)
			{
				Reply(s, p, PacketIds.ZSP_BATTLE_HELP_ME, Fail(ErrorCodes.ERR_PLAYER_HELP_ME_FAILED));
				return;
			}
			if (duel.HelpAsked)
			{
				Reply(s, p, PacketIds.ZSP_BATTLE_HELP_ME, Fail(ErrorCodes.ERR_PLAYER_HELP_ME_REQUESTED));
				return;
			}
			var friends = m_Server.Sessions.Where(x => x != s && x.IsLoggedIn && (acc.Followings.Contains(x.USN) || (Account(x) != null && Account(x).Followings.Contains(s.USN)))).ToList();
			if (friends.Count == 0)
			{
				Reply(s, p, PacketIds.ZSP_BATTLE_HELP_ME, Fail(ErrorCodes.ERR_PLAYER_HELP_LACK_FRIEND));
				return;
			}
			duel.HelpAsked = true;
			foreach (RealtimeSession f in friends)
				Reply(f, p, PacketIds.ZSP_PLAYER_BATTLE_HELP_ME, Ok("server_key", "field" + me.Field.Id, "field_id", me.Field.Id, "map_id", me.Field.MapId, "help_usn", s.USN,
					"help_name", s.Name, "help_gender", acc.Character.GetObject("appearance").GetString("gender"), "help_jobid", acc.Character.GetString("job_id")));
			Reply(s, p, PacketIds.ZSP_BATTLE_HELP_ME, Ok("object_id", duel.Mob.ObjectId));
		}

		private void OnDuelReady(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			Duel duel = Get(s).Duel;
			if (duel == null)
			{
				Reply(s, p, PacketIds.ZSP_DUEL_READY, Fail(ErrorCodes.ERR_DUEL_READY_FAILED));
				return;
			}
			Reply(s, p, PacketIds.ZSP_DUEL_READY, DuelJson(duel));
			Reply(s, p, PacketIds.ZSP_PLAYER_TURN, Ok("turn_tick", duel.Tick, "turn_type", BattleTurnTypes.PLAYER_TURN.ToString()));
			if (duel.Helper == s)	// the caller places the helper's members
			{
				Player me = Get(s);
				int cell = HelperCell(duel);
				Reply(duel.Dueler, p, PacketIds.ZSP_DUEL_EVENT_READY, Ok("object_id", me.Hero.ObjectId, "cell_index", cell,
					"ally_mobs", WebApiServer.Arr(me.Allies.Select((a, i) => (object)WebApiServer.Obj("object_id", a.ObjectId, "cell_index", cell + i + 1)))));
			}
		}

		/// <summary>The helper's first cell: after the caller's hero and allies.</summary>
		private int HelperCell(Duel duel)
		{
			return 2 + Get(duel.Dueler).Allies.Count;
		}

		/// <summary>The duel's players still connected: its dueler and its helper.</summary>
		private List<RealtimeSession> InDuel(Duel duel)
		{
			return new[] { duel.Dueler, duel.Helper }.Where(x => x != null && m_Players.ContainsKey(x)).ToList();
		}

		private Fighter Member(Player me, int objectId)
		{
			return new[] { me.Hero }.Concat(me.Allies).Concat(me.Duel == null ? new List<Fighter>() : me.Duel.Monsters).FirstOrDefault(f => f != null && f.ObjectId == objectId);
		}

		/// <summary>The monster on an enemy cell (the client's attack and skill targets are cell indexes, from 1).</summary>
		private Fighter Target(Player me, int cell)
		{
			return me.Duel == null || cell < 1 ? null : me.Duel.Monsters.ElementAtOrDefault(cell - 1);
		}

		/// <summary>The skill row's effect value for its level (a percent of the attack; 100 when none).</summary>
		private int Power(string skillId, int level, string table = "skill_lists")
		{
			JsonData row = m_Web.Tables.Row(table, skillId);
			JsonData lv = row == null ? null : row.GetArray("LevelEffects").ListData.Cast<JsonData>().FirstOrDefault(e => e.GetInt("Level") == level)
				?? (row == null ? null : row.GetArray("LevelEffects").ListData.Cast<JsonData>().FirstOrDefault());
			JsonData effect = lv == null ? null : lv.GetArray("Effects").ListData.Cast<JsonData>().FirstOrDefault();
			return effect == null ? 100 : Math.Max(1, effect.GetInt("IntValue1"));
		}

		private PB_TARGET_RESULT Hit(Fighter attacker, Fighter target, int power)
		{
			int damage = Math.Max(1, attacker.Attack * power / 100 - target.Defence / 2);
			target.Hp = Math.Max(0, target.Hp - damage);
			return new PB_TARGET_RESULT { ObjectId = target.ObjectId, EffectIndex = 0, IsTarget = true, IsActualApply = true,
				ExtJson = WebApiServer.Obj("damage", damage, "hp", target.Hp, "is_died", target.IsDead, "is_resist", false, "is_fury_dirty", false).ToString() };
		}

		/// <summary>A member's mana, or the team's fury (only with a team skill), changed as the client reads it.</summary>
		private void SendMana(RealtimeSession s, DalsanexPacket p, Fighter f, int change, ManaModTypes type)
		{
			f.Mana = Math.Max(0, Math.Min(100, f.Mana + change));
			Reply(s, p, PacketIds.ZSP_STAT_UPDATE_MANA, Ok("object_id", f.ObjectId, "mana", f.Mana, "effect_mana", change, "type", type.ToString()));
		}

		private void SendFury(RealtimeSession s, DalsanexPacket p, Player me, int change, FuryModTypes type)
		{
			if (me.TeamSkill == "")
				return;
			me.Fury = Math.Max(0, Math.Min(100, me.Fury + change));
			Reply(s, p, PacketIds.ZSP_STAT_UPDATE_FURY, Ok("fury", me.Fury, "max_fury", 100, "effect_fury", change, "type", type.ToString()));
		}

		private void OnAttack(RealtimeSession s, DalsanexPacket p)
		{
			var req = m_Server.ReadProto<ZP_BASIC_ATTACK>(p);
			Player me = Get(s);
			Fighter actor = Member(me, req.ActorObjectId), target = Target(me, req.TargetObjectId);
			var reply = new ZSP_BASIC_ATTACK { ActorObjectId = req.ActorObjectId, TargetObjectId = req.TargetObjectId, SkillId = "s_basic", SkillLevel = 1, TurnType = (byte)BattleTurnTypes.PLAYER_TURN };
			if (me.Duel == null || actor == null || target == null || actor.IsDead || !me.Duel.Monsters.Contains(target))
				reply.ReturnCode = (int)ErrorCodes.ERR_BATTLE_REQUEST_FAILED;
			else if (target.IsDead)
				reply.ReturnCode = (int)ErrorCodes.ERR_BATTLE_AREADY_DEAD_MONSTER;
			else
				reply.AddTarget(Hit(actor, target, Power(actor.SkillId, 1)));
			foreach (RealtimeSession x in reply.ReturnCode == 0 ? InDuel(me.Duel) : new List<RealtimeSession> { s })	// a hit is seen by the duel's players
				m_Server.SendProto(x, (DALSANEX_MESSAGE_TYPES)p.PacketType, PacketIds.ZSP_BASIC_ATTACK, reply);
			if (reply.ReturnCode == 0)
			{
				SendMana(s, p, actor, 1, ManaModTypes.NONE);	// a basic attack earns one mana and half the team's fury
				SendFury(s, p, me, 50, FuryModTypes.NONE);
			}
		}

		/// <summary>A learned skill of the member (its skill_actives level) costs its row's NeedGauge mana and hits with its level's power.</summary>
		private void OnSkill(RealtimeSession s, DalsanexPacket p)
		{
			var req = m_Server.ReadProto<ZP_CAST_SKILL>(p);
			Player me = Get(s);
			Fighter actor = Member(me, req.ActorObjectId), target = Target(me, req.TargetObjectId);
			JsonData row = m_Web.Tables.Row("skill_lists", req.SkillId);
			int level = 0;
			var reply = new ZSP_CAST_SKILL { ActorObjectId = req.ActorObjectId, TargetObjectId = req.TargetObjectId, SkillId = req.SkillId, TurnType = (byte)BattleTurnTypes.PLAYER_TURN };
			if (me.Duel == null || actor == null || target == null || row == null || !actor.Skills.TryGetValue(req.SkillId, out level))
				reply.ReturnCode = (int)ErrorCodes.ERR_CAST_SKILL_FAILED;
			else if (actor.IsDead || target.IsDead)
				reply.ReturnCode = (int)ErrorCodes.ERR_CAST_SKILL_DEAD;
			else if (actor.Mana < row.GetInt("NeedGauge"))
				reply.ReturnCode = (int)ErrorCodes.ERR_CAST_SKILL_MANA_ENOUGH;
			else
			{
				reply.SkillLevel = level;
				reply.AddTarget(Hit(actor, target, Power(req.SkillId, level)));
			}
			m_Server.SendProto(s, (DALSANEX_MESSAGE_TYPES)p.PacketType, PacketIds.ZSP_CAST_SKILL, reply);
			if (reply.ReturnCode == 0)
				SendMana(s, p, actor, -row.GetInt("NeedGauge"), ManaModTypes.SKILL);
		}

		/// <summary>
		/// The group's team skill (the client names none), at the account's level, hits every living monster
		/// for a full fury; its kill of the last monster ends the duel (the client ends no turn after it).
		/// </summary>
		private void OnTeamSkill(RealtimeSession s, DalsanexPacket p)
		{
			var req = m_Server.ReadProto<ZP_CAST_TEAM_SKILL>(p);
			Player me = Get(s);
			Account acc = Account(s);
			int level = 0;
			string id = string.IsNullOrEmpty(req.TeamSkillId) ? me.TeamSkill : req.TeamSkillId;
			var reply = new ZSP_CAST_TEAM_SKILL { Target = req.Target, TeamSkillId = id };
			if (me.Duel == null || acc == null || string.IsNullOrEmpty(id) || !acc.TeamSkills.TryGetValue(id, out level))
				reply.ReturnCode = (int)ErrorCodes.ERR_CAST_TEAM_SKILL_NO_ACTIVE;
			else if (me.Fury < 100)
				reply.ReturnCode = (int)ErrorCodes.ERR_CAST_TEAM_SKILL_MANA_ENOUGH;
			else
			{
				reply.TeamSkillLevel = level;
				reply.Casters.Add(me.Hero.ObjectId);
				foreach (Fighter m in me.Duel.Monsters.Where(m => !m.IsDead))
					reply.AddTarget(Hit(me.Hero, m, Power(id, level, "team_skill_lists")));
			}
			m_Server.SendProto(s, (DALSANEX_MESSAGE_TYPES)p.PacketType, PacketIds.ZSP_CAST_TEAM_SKILL, reply);
			if (reply.ReturnCode == 0)
			{
				SendFury(s, p, me, -100, FuryModTypes.TEAM_SKILL);
				if (me.Duel.Monsters.All(m => m.IsDead))
					EndDuel(me.Duel.Dueler, p, true);
			}
		}

		/// <summary>
		/// A player's turn ends (once a players' turn); once every player of the duel ended it, a won duel
		/// ends, otherwise each living monster hits a living member of either player (or the team is wiped
		/// out), and the players' turn comes back once every player played the monsters' turn out (its end
		/// of the monsters' turn), so no client is sent the next turn while it still plays the last one.
		/// </summary>
		private void OnAttackEnd(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			Player me = Get(s);
			Duel duel = me.Duel;
			if (duel == null)
			{
				Reply(s, p, PacketIds.ZSP_ATTACK_END, Fail(ErrorCodes.ERR_ATTACK_END_FAILED));
				return;
			}
			List<RealtimeSession> players = InDuel(duel);
			if (d.GetInt("turn_type") == (int)BattleTurnTypes.MONSTER_TURN)
			{
				duel.MonstersPlayed.Add(s);
				if (players.Any(x => !duel.MonstersPlayed.Contains(x)))
					return;
				duel.MonstersPlayed.Clear();
				duel.Ended.Clear();
				duel.Tick++;
				players.ForEach(x => Reply(x, p, PacketIds.ZSP_PLAYER_TURN, Ok("turn_tick", duel.Tick, "turn_type", BattleTurnTypes.PLAYER_TURN.ToString())));
				return;
			}
			foreach (RealtimeSession x in players)
				Reply(x, p, PacketIds.ZSP_ATTACK_END, Ok("object_id", me.Hero.ObjectId, "turn_type", d.GetInt("turn_type")));
			if (!duel.Ended.Add(s) || players.Any(x => !duel.Ended.Contains(x)))
				return;	// a player's second end of one players' turn ends no other
			if (duel.Monsters.All(m => m.IsDead))
			{
				EndDuel(duel.Dueler, p, true);
				return;
			}
			Action<PacketIds, JsonData> all = (id, data) => players.ForEach(x => Reply(x, p, id, data));
			all(PacketIds.ZSP_PLAYER_TURN_END, Ok("turn_tick", duel.Tick));
			all(PacketIds.ZSP_MONSTER_TURN, Ok("turn_tick", duel.Tick, "turn_type", BattleTurnTypes.MONSTER_TURN.ToString()));
			var team = players.SelectMany(x => new[] { Get(x).Hero }.Concat(Get(x).Allies)).ToList();
			bool standing = team.Any(f => !f.IsDead);
			foreach (Fighter m in duel.Monsters.Where(m => !m.IsDead))
			{
				var alive = team.Where(f => !f.IsDead).ToList();
				if (alive.Count == 0)
					break;
				Fighter target = alive[m_Random.Next(alive.Count)];
				var hit = new ZSP_BASIC_ATTACK { ActorObjectId = m.ObjectId, TargetObjectId = target.ObjectId, SkillId = "s_basic", SkillLevel = 1, TurnType = (byte)BattleTurnTypes.MONSTER_TURN };
				hit.AddTarget(Hit(m, target, 100));
				players.ForEach(x => m_Server.SendProto(x, (DALSANEX_MESSAGE_TYPES)p.PacketType, PacketIds.ZSP_BASIC_ATTACK, hit));
			}
			all(PacketIds.ZSP_MONSTER_TURN_END, Ok("turn_tick", duel.Tick));
			if (standing && team.All(f => f.IsDead))
			{
				all(PacketIds.ZSP_WIPEOUT, Ok("usn", duel.Dueler.USN, "object_id", Get(duel.Dueler).Hero.ObjectId));
				if (!InPartyDungeon(duel.Dueler))	// a solo duel waits for a revive or a give-up; a party's turns go on, its revive sent at its players' turn
					return;
			}
			all(PacketIds.ZSP_MONSTER_ACTION_END, Ok("turn_tick", duel.Tick));
		}

		/// <summary>
		/// A win pays gold (in the open field into the bag) and exp by the monsters' levels, counts the day's
		/// wins and the quest's kill objectives.
		/// </summary>
		private void EndDuel(RealtimeSession s, DalsanexPacket p, bool win)
		{
			Player me = Get(s);
			Duel duel = me.Duel;
			if (duel == null)
				return;
			me.Duel = null;
			if (duel.Helper == s)	// a helper's leave leaves the caller's duel going
			{
				duel.Helper = null;
				return;
			}
			if (win && duel.Challenge < duel.MaxChallenge)
				me.NextWave = duel.Challenge + 1;
			JsonData end = Ok("mob_object_id", duel.Mob.ObjectId, "is_player_win", win, "plrs", WebApiServer.Arr(new object[] { WebApiServer.Obj("usn", s.USN, "is_helper", false) }));
			if (duel.Helper != null)	// a won help offers the helper its cards: the Help products, paid with the code
			{
				Get(duel.Helper).Duel = null;
				Account helper = Account(duel.Helper);
				JsonData plr = WebApiServer.Obj("usn", duel.Helper.USN, "is_helper", true);
				if (win && helper != null)
				{
					helper.HelperGachaCode = WebApiServer.NewToken();
					plr["helper_gacha"] = WebApiServer.Obj("code", helper.HelperGachaCode, "product_ids", WebApiServer.Arr(m_Web.Tables.Rows("product_lists")
						.Where(r => r.GetString("CategoryId") == "Help").Select(r => (object)r.GetString("Id"))));
				}
				end.GetArray("plrs").Add(plr);
			}
			Account acc = Account(s);
			if (win && acc != null)
			{
				var reply = new JsonData();
				int levels = duel.Monsters.Sum(m => m.Level);
				JsonData bag = acc.Bag != null && acc.Bag.GetBool("is_status") ? acc.Bag : null;
				if (bag == null)
					acc.Grant("Gold", "", "", 10 * levels, reply);
				else	// in the open field the gold goes into the bag, taken home at the exit
				{
					bag["gold"] = bag.GetInt("gold") + 10 * levels;
					Reply(s, p, PacketIds.ZSP_DROP_GOLD, Ok("object_id", duel.Monsters.Last().ObjectId, "gold", 10 * levels));
				}
				acc.Grant("AccountExp", "", "", 5 * levels, reply);
				foreach (Fighter f in new[] { me.Hero }.Concat(me.Allies).Where(f => !f.IsDead))
				{
					acc.AddActorExp(acc.Actor(f.ItemId), 5 * levels);
					var fields = new ZSP_UPDATE_FIELDS { ObjectId = f.ObjectId };	// the gold and exp as the client reads them
					fields.Fields.Add(new PB_UPDATE_FIELD { FieldId = (ushort)CharacterStatus.EXP, ValueInt = acc.Actor(f.ItemId).GetInt("exp") });
					fields.Fields.Add(new PB_UPDATE_FIELD { FieldId = (ushort)CharacterStatus.GOLD, ValueInt = acc.Balance("Gold") });
					m_Server.SendProto(s, (DALSANEX_MESSAGE_TYPES)p.PacketType, PacketIds.ZSP_UPDATE_FIELDS, fields);
				}
				acc.KillsToday++;
				JsonData quest;
				JsonData row = m_Web.Tables.Row("quest_lists", acc.LastQuestId);
				if (row != null && acc.Quests.TryGetValue(acc.LastQuestId, out quest) && quest.GetString("status") == "Progress")
					foreach (JsonData goal in row.GetArray("Objectives").ListData.Cast<JsonData>().Where(o => o.GetString("Type") == "MonsterKill"))
					{
						JsonData prog = quest.GetArray("objectives").ListData.Cast<JsonData>().First(o => o.GetInt("idx") == goal.GetInt("Index"));
						prog["count"] = Math.Min(goal.GetInt("Count"), prog.GetInt("count") + duel.Monsters.Count(m => m.Id == goal.GetString("Id")));
						prog["is_clear"] = prog.GetInt("count") >= goal.GetInt("Count");
						Reply(s, p, PacketIds.ZSP_QUEST_UPDATE, Ok("quest", quest));
					}
				end["increment"] = reply["increment"];
				end["account"] = acc.ToJson();
			}
			Reply(s, p, PacketIds.ZSP_DUEL_END, end);
			foreach (RealtimeSession o in Others(x => x.Field == me.Field, s))
				Reply(o, p, PacketIds.ZSP_DUEL_END, end);
		}

		/// <summary>Revives a dead member (or all) at full health for REVIVE_CRYSTAL_CHARGE crystals each.</summary>
		private void OnRevive(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			bool all = p.PacketId == (ushort)PacketIds.ZP_REVIVE_ALL;
			Player me = Get(s);
			Account acc = Account(s);
			PacketIds replyId = all ? PacketIds.ZSP_REVIVE_ALL : PacketIds.ZSP_REVIVE;
			var dead = me.Hero == null ? new List<Fighter>() : new[] { me.Hero }.Concat(me.Allies).Where(f => f.IsDead && (all || f.ObjectId == d.GetInt("object_id"))).ToList();
			JsonData charge = m_Web.Tables.Row("game_variable_lists", all ? "ALL_REVIVE_CRYSTAL_CHARGE" : "REVIVE_CRYSTAL_CHARGE");
			int cost = charge == null ? 0 : int.Parse(charge.GetString("Value"));
			if (acc == null || dead.Count == 0)
			{
				Reply(s, p, replyId, Fail(all ? ErrorCodes.ERR_BATTLE_REVIVAL_ALL_NO_COUNT : ErrorCodes.ERR_BATTLE_REVIVAL_FAILED));
				return;
			}
			if (acc.Balance("Crystal") < cost)
			{
				Reply(s, p, replyId, Fail(ErrorCodes.ERR_BATTLE_INSUFFICIENT_CRYSTAL_FAILED));
				return;
			}
			acc.Pay("Crystal", cost);
			dead.ForEach(f => f.Hp = f.MaxHp);
			JsonData plrs = WebApiServer.Arr(dead.Select(f => (object)WebApiServer.Obj("object_id", f.ObjectId, "hp", f.Hp, "max_hp", f.MaxHp, "is_died", false)));
			Reply(s, p, replyId, Ok("object_id", dead[0].ObjectId, "hp", dead[0].Hp, "plrs", plrs, "free_crystal", acc.FreeCrystal, "cash_crystal", acc.CashCrystal));
			Reply(s, p, PacketIds.ZSP_STAT_UPDATE_CRYSTAL, Ok("free_crystal", acc.FreeCrystal, "cash_crystal", acc.CashCrystal));
			JsonData revived = Ok("object_id", dead[0].ObjectId, "plrs", plrs, "available_count", acc.Balance("Crystal") / Math.Max(1, cost));	// the revives left
			Reply(s, p, all ? PacketIds.ZSP_REVIVE_ALL_EVENT : PacketIds.ZSP_REVIVE_EVENT, revived);
			if (all && me.Party != null)
				Tell(me.Party, s, p, PacketIds.ZSP_REVIVE_ALL_EVENT, revived);	// the members see it back
			if (all && me.Duel != null && !InPartyDungeon(s))	// a wiped-out duel goes on with the player's turn (a party's is already under way)
			{
				me.Duel.Ended.Clear();
				Reply(s, p, PacketIds.ZSP_PLAYER_TURN, Ok("turn_tick", ++me.Duel.Tick, "turn_type", BattleTurnTypes.PLAYER_TURN.ToString()));
			}
		}

		#endregion

		#region Parties

		/// <summary>The party; its players but the one it answers (a creator or joiner adds itself).</summary>
		private JsonData PartyJson(Party party, RealtimeSession except = null)
		{
			RealtimeSession leader = party.Members.FirstOrDefault();
			return WebApiServer.Obj("party_id", party.Id, "public_type", party.PublicType, "party_field_id", party.FieldId, "difficulty", party.Difficulty,
				"min_level", party.MinLevel, "max_level", party.MaxLevel, "status", party.Status, "leader_usn", leader == null ? "" : leader.USN, "leader_name", leader == null ? "" : leader.Name,
				"players", WebApiServer.Arr(party.Members.Where(m => m != except).Select(m => (object)PlayerJson(party, m))));
		}

		private JsonData PlayerJson(Party party, RealtimeSession m)
		{
			JsonData meta;
			party.Meta.TryGetValue(m, out meta);
			// The revives left: as many revives of all as the member's crystals pay.
			JsonData charge = m_Web.Tables.Row("game_variable_lists", "ALL_REVIVE_CRYSTAL_CHARGE");
			Account acc = Account(m);
			int revives = acc == null || charge == null ? 0 : acc.Balance("Crystal") / Math.Max(1, int.Parse(charge.GetString("Value")));
			int state;
			party.States.TryGetValue(m, out state);
			return WebApiServer.Obj("usn", m.USN, "nick_name", m.Name, "is_leader", party.Members[0] == m, "status", state, "move_type", 0,
				"pos", Vec(Get(m).Pos), "tpos", Vec(Get(m).Pos), "meta", meta ?? new JsonData(), "battle_meta", WebApiServer.Obj("revival_count", revives));
		}

		private void Tell(Party party, RealtimeSession except, DalsanexPacket p, PacketIds id, JsonData data)
		{
			foreach (RealtimeSession m in party.Members.Where(m => m != except).ToList())
				Reply(m, p, id, data);
		}

		/// <summary>The player's party is in its dungeon (entered, not yet ended).</summary>
		private bool InPartyDungeon(RealtimeSession s)
		{
			Party party = Get(s).Party;
			return party != null && party.Status == 1;
		}

		/// <summary>The party field's step of the difficulty (its Step, from 1), or null.</summary>
		private JsonData Step(string fieldId, int difficulty)
		{
			JsonData row = m_Web.Tables.Row("party_field_lists", fieldId);
			return row == null ? null : row.GetArray("Steps").ListData.Cast<JsonData>().FirstOrDefault(x => x.GetInt("Step") == difficulty);
		}

		/// <summary>The party field's step (difficulty) asks its entry item's count of runes from each member.</summary>
		private bool HasEntry(RealtimeSession s, string fieldId, int difficulty)
		{
			JsonData step = Step(fieldId, difficulty);
			Account acc = Account(s);
			if (step == null || acc == null)
				return false;
			JsonData entry = step.GetObject("EntryItem");
			return acc.MaterialCount(entry.GetString("Id")) >= entry.GetInt("Amount");
		}

		private void OnCreateParty(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			Player me = Get(s);
			if (me.Party != null || m_Web.Tables.Row("party_field_lists", d.GetString("party_field_id")) == null)
			{
				Reply(s, p, PacketIds.ZSP_CREATE_PARTY, Fail(ErrorCodes.ERR_PARTY_CREATE_FAILED));
				return;
			}
			if (!HasEntry(s, d.GetString("party_field_id"), d.GetInt("difficulty")))
			{
				Reply(s, p, PacketIds.ZSP_CREATE_PARTY, Fail(ErrorCodes.ERR_PARTY_CREATE_MATERIAL_LACK));
				return;
			}
			var party = new Party { Id = m_NextId++, FieldId = d.GetString("party_field_id"), Difficulty = d.GetInt("difficulty"), PublicType = d.GetInt("public_party"),
				MinLevel = d.GetInt("min_level"), MaxLevel = d.GetInt("max_level") };
			party.Members.Add(s);
			party.Meta[s] = d.GetObject("meta");
			m_Parties.Add(party);
			me.Party = party;
			Reply(s, p, PacketIds.ZSP_CREATE_PARTY, Ok("party", PartyJson(party, s)));
		}

		private void JoinParty(RealtimeSession s, DalsanexPacket p, Party party, JsonData d, PacketIds replyId)
		{
			Player me = Get(s);
			Account acc = Account(s);
			ErrorCodes error = party == null ? ErrorCodes.ERR_PARTY_JOIN_NOT_FOUND
				: party.Members.Count >= 4 ? ErrorCodes.ERR_PARTY_JOIN_FULL
				: party.Status != 0 ? ErrorCodes.ERR_PARTY_JOIN_NOT_READY
				: party.PublicType == 2 && string.IsNullOrEmpty(d.GetString("invite_usn")) ? ErrorCodes.ERR_PARTY_JOIN_PRIVATE
				: acc == null || (party.MaxLevel > 0 && (acc.Level < party.MinLevel || acc.Level > party.MaxLevel)) ? ErrorCodes.ERR_PARTY_JOIN_LIMIT_LEVEL
				: !HasEntry(s, party.FieldId, party.Difficulty) ? ErrorCodes.ERR_PARTY_JOIN_MATERIAL_LACK
				: ErrorCodes.MSG_SUCCESS;
			if (error != ErrorCodes.MSG_SUCCESS || me.Party != null)
			{
				Reply(s, p, replyId, Fail(error == ErrorCodes.MSG_SUCCESS ? ErrorCodes.ERR_PARTY_JOIN_FAILED : error));
				return;
			}
			party.Members.Add(s);
			party.Meta[s] = d.GetObject("meta");
			me.Party = party;
			me.Matching = null;
			Reply(s, p, replyId, Ok("party", PartyJson(party, s)));
			Tell(party, s, p, PacketIds.ZSP_PARTY_EVENT_JOIN, Ok("plr", PlayerJson(party, s), "party", PartyJson(party)));
		}

		private void LeaveParty(RealtimeSession s, DalsanexPacket p)
		{
			Player me = Get(s);
			Party party = me.Party;
			if (party == null)
				return;
			bool wasLeader = party.Members[0] == s;
			party.Members.Remove(s);
			party.Meta.Remove(s);
			party.States.Remove(s);
			me.Party = null;
			if (party.Members.Count == 0)
			{
				m_Parties.Remove(party);
				return;
			}
			Tell(party, s, p, PacketIds.ZSP_PARTY_EVENT_LEAVE, Ok("usn", s.USN, "party", PartyJson(party)));
			if (wasLeader)
				Tell(party, s, p, PacketIds.ZSP_PARTY_EVENT_CHANGE_LEADER, Ok("plr", PlayerJson(party, party.Members[0]), "party", PartyJson(party)));
		}

		private void OnUpdateParty(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			Party party = Get(s).Party;
			if (party == null || party.Members[0] != s)
			{
				Reply(s, p, PacketIds.ZSP_UPDATE_PARTY, Fail(party == null ? ErrorCodes.ERR_PARTY_UPDATE_FAILED : ErrorCodes.ERR_PARTY_UPDATE_NO_LEADER));
				return;
			}
			party.PublicType = d.GetInt("public_party");
			party.Difficulty = d.GetInt("difficulty");
			party.MinLevel = d.GetInt("min_level");
			party.MaxLevel = d.GetInt("max_level");
			Reply(s, p, PacketIds.ZSP_UPDATE_PARTY, Ok("party", PartyJson(party)));
			Tell(party, null, p, PacketIds.ZSP_PARTY_EVENT_UPDATE, Ok("party", PartyJson(party)));
		}

		private void OnMemberUpdate(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			Party party = Get(s).Party;
			if (party == null)
			{
				Reply(s, p, PacketIds.ZSP_MEMBER_UPDATE_PARTY, Fail(ErrorCodes.ERR_PARTY_MEMBER_UPDATE_FAILED));
				return;
			}
			party.Meta[s] = d.GetObject("meta");
			party.States[s] = d.GetInt("status");
			JsonData plr = PlayerJson(party, s);
			Reply(s, p, PacketIds.ZSP_MEMBER_UPDATE_PARTY, Ok("plr", plr));
			Tell(party, s, p, PacketIds.ZSP_PARTY_EVENT_MEMBER_UPDATE, Ok("plr", plr));
		}

		/// <summary>Matching joins the first open public party of the field and step, else waits registered.</summary>
		private void OnRegMatching(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			Player me = Get(s);
			if (me.Party != null || !HasEntry(s, d.GetString("party_field_id"), d.GetInt("difficulty")))
			{
				Reply(s, p, PacketIds.ZSP_PARTY_REG_MATCHING, Fail(me.Party != null ? ErrorCodes.ERR_PARTY_REG_MATCHING_FAILED : ErrorCodes.ERR_PARTY_REG_MATCHING_MATERIAL_LACK));
				return;
			}
			me.Matching = d.GetString("party_field_id") + "/" + d.GetInt("difficulty");
			Reply(s, p, PacketIds.ZSP_PARTY_REG_MATCHING, Ok());
			Party party = m_Parties.FirstOrDefault(x => x.PublicType == 1 && x.Status == 0 && x.Members.Count < 4 && x.FieldId == d.GetString("party_field_id") && x.Difficulty == d.GetInt("difficulty"));
			if (party != null)
				JoinParty(s, p, party, d, PacketIds.ZSP_PARTY_MATCHING);
		}

		private void OnInvite(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			Party party = Get(s).Party;
			if (party == null || party.Members[0] != s)
			{
				Reply(s, p, PacketIds.ZSP_INVITE_PARTY, Fail(party == null ? ErrorCodes.ERR_PARTY_INVITE_FAILED : ErrorCodes.ERR_PARTY_INVITE_NO_LEADER));
				return;
			}
			var usns = (d.GetArray("invite_usns") ?? JsonData.Empty).ListData.Select(u => u.ToString()).ToList();
			var targets = m_Server.Sessions.Where(x => x.IsLoggedIn && usns.Contains(x.USN)).ToList();
			foreach (RealtimeSession t in targets)
				Reply(t, p, PacketIds.ZSP_PARTY_EVENT_INVITED, Ok("party_id", party.Id, "usn", s.USN, "nick_name", s.Name, "party_field_id", party.FieldId, "difficulty", party.Difficulty));
			Reply(s, p, PacketIds.ZSP_INVITE_PARTY, Ok("invited", WebApiServer.Arr(targets.Select(t => (object)t.USN))));
		}

		/// <summary>The leader takes the party in: each member pays its runes, then all are told to enter.</summary>
		private void OnPartyDungeon(RealtimeSession s, DalsanexPacket p, JsonData d)
		{
			Party party = Get(s).Party;
			ErrorCodes error = party == null ? ErrorCodes.ERR_PARTY_DUNGEON_ENTER_FAILED
				: party.Members[0] != s ? ErrorCodes.ERR_PARTY_DUNGEON_ENTER_NO_LEADER
				: party.Members.Any(m => Get(m).Duel != null) ? ErrorCodes.ERR_PARTY_DUNGEON_ENTER_IN_BATTLE_PLAYER
				: party.Members.Any(m => !HasEntry(m, party.FieldId, party.Difficulty)) ? ErrorCodes.ERR_PARTY_DUNGEON_ENTER_MATERIAL_LACK
				: ErrorCodes.MSG_SUCCESS;
			if (error != ErrorCodes.MSG_SUCCESS)
			{
				Reply(s, p, PacketIds.ZSP_DUNGEON_ENTER_PARTY, Fail(error));
				return;
			}
			JsonData entry = Step(party.FieldId, party.Difficulty).GetObject("EntryItem");
			foreach (RealtimeSession m in party.Members)
			{
				var paid = new JsonData();
				Account(m).UseMaterial(entry.GetString("Id"), entry.GetInt("Amount"), paid);
				Reply(m, p, PacketIds.ZSP_UPDATE_ITEM, Ok("type", "Material", "items", WebApiServer.Arr(paid.GetArray("materials").ListData.Cast<JsonData>()
					.Select(x => (object)WebApiServer.Obj("item_id", x.GetString("uid"), "count", x.GetInt("count"))))));	// the runes left, as the client keeps them
			}
			party.Status = 1;
			party.States.Clear();
			Reply(s, p, PacketIds.ZSP_DUNGEON_ENTER_PARTY, Ok("party", PartyJson(party)));
			Tell(party, null, p, PacketIds.ZSP_PARTY_EVENT_DUNGEON_ENTER, Ok("party", PartyJson(party)));
		}

		#endregion
	}
}
