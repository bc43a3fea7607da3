// Stand-in for the game's server: mail, quests, friends, helpers and party lists of the web API.
using System;
using System.Collections.Generic;
using System.Linq;
using fastJSON;

namespace GameServer
{
	public partial class WebApiServer
	{
		private JsonData FriendJson(Account me, Account other)
		{
			bool isNew;
			me.NewFollowers.TryGetValue(other.Usn, out isNew);
			JsonData account = other.ToJson();
			account["is_online"] = IsOnline(other.Usn);
			return Obj("account", account, "character", CharacterJson(other), "last_login", (float)(DateTime.UtcNow - other.LastLogin).TotalSeconds,
				"friend", Obj("is_follow", me.Followings.Contains(other.Usn), "is_follower", other.Followings.Contains(me.Usn), "is_new", isNew));
		}

		private IEnumerable<Account> Players(Account me)
		{
			return Accounts.Where(a => a != me && a.HasAccount && a.Character != null);
		}

		/// <summary>A quest's record as the client fills RecvQuestInfo: counts, state and objectives.</summary>
		private static JsonData QuestRecord(Account acc, string questId)
		{
			JsonData q;
			if (!acc.Quests.TryGetValue(questId, out q))
				acc.Quests[questId] = q = Obj("quest_id", questId, "success_count", 0, "dead_prog_count", 0, "is_completed", false, "is_new", true,
					"status", "None", "objectives", JsonData.Empty);
			return q;
		}

		private JsonData Quest(string questId)
		{
			JsonData row = Tables.Row("quest_lists", questId);
			if (row == null)
				throw new ApiError(ApiError.NotFound, "no quest " + questId);
			return row;
		}

		/// <summary>A scene's quests open one after another: the first, then each whose previous one is completed.</summary>
		private List<JsonData> OpenQuests(Account acc, string sceneId)
		{
			var open = new List<JsonData>();
			foreach (JsonData row in Tables.Rows("quest_lists").Where(q => q.GetString("SceneId") == sceneId))
			{
				open.Add(QuestRecord(acc, row.GetString("Id")));
				if (!open[open.Count - 1].GetBool("is_completed"))
					break;
			}
			return open;
		}

		private void RegisterSocial()
		{
			Route("/mail/list", r =>
			{
				Account acc = Player(r);
				int page = Math.Max(1, r.Int("page", 1)), limit = Math.Max(1, r.Int("limit", 10));
				var list = acc.Mails.Skip((page - 1) * limit).Take(limit).ToList();
				var data = Obj("list", Arr(list), "page", page, "pages", (acc.Mails.Count + limit - 1) / limit);
				list.ForEach(m => m["is_new"] = false);
				return data;
			});
			Route("/mail/receive", r =>
			{
				Account acc = Player(r);
				JsonData mail = acc.Mails.FirstOrDefault(m => m.GetString("id") == r.Str("mail_id"));
				if (mail == null)
					throw new ApiError(ApiError.NotFound, "no mail " + r.Str("mail_id"));
				var reply = new JsonData();
				acc.ReceiveMail(mail, reply);
				reply["account"] = acc.ToJson();
				return reply;
			});
			// Receives up to limit mails from offset; ones that do not fit stay, and the next offset skips them.
			Route("/mail/receiveAll", r =>
			{
				Account acc = Player(r);
				int offset = Math.Max(0, r.Int("offset")), limit = Math.Max(1, r.Int("limit", 10));
				var reply = new JsonData();
				var batch = acc.Mails.Skip(offset).Take(limit).ToList();
				foreach (JsonData mail in batch)
				{
					try { acc.ReceiveMail(mail, reply); }
					catch (ApiError) { offset++; }
				}
				reply["offset"] = offset;
				reply["receive_flag"] = acc.Mails.Count > offset && batch.Count == limit;
				reply["account"] = acc.ToJson();
				return reply;
			});

			Route("/quest/chapterList", r =>
			{
				Account acc = Player(r);
				JsonData chapter = Tables.Row("quest_chapter_lists", r.Str("chapter_id"));
				if (chapter == null)
					throw new ApiError(ApiError.NotFound, "no chapter " + r.Str("chapter_id"));
				var scenes = JsonData.Empty;
				bool open = true;
				foreach (JsonData scene in Costs(chapter, "Scenes"))
				{
					scenes.Add(Obj("id", scene.GetString("Id"), "is_active", open));
					open = open && Tables.Rows("quest_lists").Where(q => q.GetString("SceneId") == scene.GetString("Id")).All(q => QuestRecord(acc, q.GetString("Id")).GetBool("is_completed"));
				}
				return scenes;
			});
			Route("/quest/list", r => Arr(OpenQuests(Player(r), r.Str("scene_id"))));
			Route("/quest/last", r => Obj("last_quest_id", Player(r).LastQuestId));
			Route("/quest/start", r =>
			{
				Account acc = Player(r);
				JsonData row = Quest(r.Str("quest_id"));
				if (!OpenQuests(acc, row.GetString("SceneId")).Any(q => q.GetString("quest_id") == row.GetString("Id")))
					throw new ApiError(ApiError.InvalidRequest, "quest not open");
				if (!acc.Groups.ContainsKey(r.Int("group_num", acc.GroupNum)))
					throw new ApiError(ApiError.NotFound, "no group");
				var reply = new JsonData();
				JsonData entry = row.GetObject("EntryItem");
				if (entry != null && entry.GetString("Id") != "")
					PayRow(acc, Obj("Gold", 0), reply, new[] { Obj("Id", entry.GetString("Id"), "Count", entry.GetInt("Amount")) });
				JsonData q = QuestRecord(acc, row.GetString("Id"));
				q["status"] = "Progress";
				q["dead_prog_count"] = 0;
				q["objectives"] = Arr(Costs(row, "Objectives").Select(o => (object)Obj("idx", o.GetInt("Index"), "count", 0, "is_clear", false)));
				acc.LastQuestId = row.GetString("Id");
				reply["quest"] = q;
				reply["account"] = acc.ToJson();
				return reply;
			});
			// Counts one step of the objective that matches type and id.
			Route("/quest/update", r =>
			{
				Account acc = Player(r);
				JsonData row = Quest(r.Str("quest_id"));
				JsonData q = QuestRecord(acc, row.GetString("Id"));
				if (q.GetString("status") != "Progress")
					throw new ApiError(ApiError.InvalidRequest, "quest not started");
				JsonData goal = Costs(row, "Objectives").FirstOrDefault(o => o.GetString("Type") == r.Str("objective_type") && o.GetString("Id") == r.Str("sub_id"));
				if (goal == null)
					throw new ApiError(ApiError.NotFound, "no such objective");
				JsonData p = q.GetArray("objectives").ListData.Cast<JsonData>().First(o => o.GetInt("idx") == goal.GetInt("Index"));
				p["count"] = Math.Min(goal.GetInt("Count"), p.GetInt("count") + 1);
				p["is_clear"] = p.GetInt("count") >= goal.GetInt("Count");
				return Obj("quest", q, "objectives", q.GetArray("objectives"));
			});
			// First clear gives FirstRewards, later ones Rewards; goods come back under new_items.items.
			Route("/quest/complete", r =>
			{
				Account acc = Player(r);
				JsonData row = Quest(r.Str("quest_id"));
				JsonData q = QuestRecord(acc, row.GetString("Id"));
				if (q.GetString("status") != "Progress")
					throw new ApiError(ApiError.InvalidRequest, "quest not started");
				if (q.GetArray("objectives").ListData.Cast<JsonData>().Any(o => !o.GetBool("is_clear")))
					throw new ApiError(ApiError.InvalidRequest, "objectives not clear");
				q["status"] = "Completed";
				q["is_completed"] = true;
				q["success_count"] = q.GetInt("success_count") + 1;
				var reply = new JsonData();
				acc.GrantAll(Costs(row, q.GetInt("success_count") == 1 ? "FirstRewards" : "Rewards"), reply);
				reply["new_items"] = Obj("items", reply["items"] ?? JsonData.Empty);
				reply.Data.Remove("items");
				reply["quest"] = q;
				reply["account"] = acc.ToJson();
				return reply;
			});
			Route("/quest/giveUp", r =>
			{
				Account acc = Player(r);
				JsonData q = QuestRecord(acc, Quest(r.Str("quest_id")).GetString("Id"));
				if (q.GetString("status") != "Progress")
					throw new ApiError(ApiError.InvalidRequest, "quest not started");
				q["status"] = "GiveUp";
				return Obj("quest", q, "account", acc.ToJson());
			});
			Route("/quest/confirm", r =>
			{
				JsonData q = QuestRecord(Player(r), Quest(r.Str("quest_id")).GetString("Id"));
				q["is_new"] = false;
				return Obj("quest", q);
			});
			// The quest left unfinished gives its entry item back.
			Route("/quest/reset", r =>
			{
				Account acc = Player(r);
				var reply = new JsonData();
				JsonData q;
				if (acc.Quests.TryGetValue(acc.LastQuestId, out q) && (q.GetString("status") == "Progress" || q.GetString("status") == "GiveUp"))
				{
					q["status"] = "None";
					JsonData entry = Quest(acc.LastQuestId).GetObject("EntryItem");
					if (entry != null && entry.GetString("Id") != "")
						acc.Grant(entry.GetString("Type"), "", entry.GetString("Id"), entry.GetInt("Amount"), reply, "inven_items");
				}
				reply["account"] = acc.ToJson();
				return reply;
			});

			Route("/friend/follow", r =>
			{
				Account me = Player(r);
				Account other = FindByUsn(r.Str("following"));
				if (other == null || other == me)
					throw new ApiError(ApiError.NotFound, "no such player");
				if (!me.Followings.Contains(other.Usn) && me.Followings.Count >= me.ToJson().GetInt("max_follow"))
					throw new ApiError(ApiError.InvalidRequest, "following list full");
				me.Followings.Add(other.Usn);
				other.NewFollowers[me.Usn] = true;
				return Obj("account", me.ToJson(), "friend", FriendJson(me, other));
			});
			Route("/friend/unfollow", r =>
			{
				Account me = Player(r);
				if (!me.Followings.Remove(r.Str("unfollow_usn")))
					throw new ApiError(ApiError.NotFound, "not following");
				return Obj("account", me.ToJson());
			});
			Route("/following/list", r =>
			{
				Account me = Player(r);
				var list = me.Followings.Select(FindByUsn).Where(a => a != null && a.Character != null);
				return Arr((r.Int("sort") == 1 ? list.OrderByDescending(a => a.Level) : list.OrderByDescending(a => a.LastLogin)).Select(a => (object)FriendJson(me, a)));
			});
			Route("/follower/list", r =>
			{
				Account me = Player(r);
				var list = Players(me).Where(a => a.Followings.Contains(me.Usn)).Skip(r.Int("offset")).Take(Math.Max(1, r.Int("limit", 20)))
					.Select(a => (object)FriendJson(me, a)).ToList();
				me.NewFollowers.Clear();
				return Arr(list);
			});
			Route("/friend/recommend", r =>
			{
				Account me = Player(r);
				int limit = Math.Max(1, r.Int("limit", 10));
				return Arr(Players(me).Where(a => !me.Followings.Contains(a.Usn)).OrderBy(a => Math.Abs(a.Level - me.Level))
					.Skip((Math.Max(1, r.Int("page", 1)) - 1) * limit).Take(limit).Select(a => (object)FriendJson(me, a)));
			});
			Route("/friend/helpeds", r =>
			{
				Player(r);
				return Arr(r.Str("helped_usns").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(FindByUsn).Where(a => a != null)
					.Select(a => (object)Obj("usn", a.Usn, "helps", a.HelpsToday)));
			});
			// Who can help in battle: followings first, then other players.
			Route("/helper/list", r =>
			{
				Account me = Player(r);
				return Arr(Players(me).OrderBy(a => me.Followings.Contains(a.Usn) ? 0 : 1).Take(10).Select(a => (object)FriendJson(me, a)));
			});

			Route("/party/fieldList", r =>
			{
				Account acc = Player(r);
				// Open from two levels under the first step's; the last step is the highest cleared one (the first before any); the table names no days, so every day.
				return Arr(Tables.Rows("party_field_lists").Select(f => (object)Obj("party_field_id", f.GetString("Id"),
					"is_open", acc.Level >= Costs(f, "Steps").First().GetInt("RecommendLevel") - 2,
					"last_step", Costs(f, "Steps").Select(s => s.GetInt("Step")).Where(n => acc.PartyClears.ContainsKey(f.GetString("Id") + "/" + n)).DefaultIfEmpty(1).Max(),
					"weekly", Arr(Enumerable.Range(0, 7).Select(d => (object)d)))));
			});
			// The allies the players who cleared the field's step took along (their party group's), the most taken first.
			Route("/party/ranks", r =>
			{
				string key = r.Str("party_field_id") + "/" + r.Str("step_id");
				var clearers = Accounts.Where(a => a.PartyClears.ContainsKey(key)).ToList();
				var taken = clearers.Where(a => a.Groups.ContainsKey(PartyGroup)).SelectMany(a => a.Groups[PartyGroup].GetArray("monsters").ListData.Cast<JsonData>()
						.Where(m => !m.GetBool("is_hero") && a.Allies.ContainsKey(m.GetString("id"))).Select(m => new { Id = a.Allies[m.GetString("id")].GetString("id"), Count = a.PartyClears[key] }).ToList())
					.GroupBy(x => x.Id).Select(g => new { Id = g.Key, Count = g.Sum(x => x.Count) }).OrderByDescending(x => x.Count);
				return Obj("total_count", clearers.Sum(a => a.PartyClears[key]), "ranks", Arr(taken.Select(x => (object)Obj("ally_id", x.Id, "count", x.Count))));
			});
		}
	}
}
