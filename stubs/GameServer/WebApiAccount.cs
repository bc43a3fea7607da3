// Stand-in for the game's server: system, account, character, lobby, option and log paths of the web API.
using System;
using System.Collections.Generic;
using System.Linq;
using fastJSON;

namespace GameServer
{
	public partial class WebApiServer
	{
		public static JsonData Obj(params object[] pairs)
		{
			var j = new JsonData();
			for (int i = 0; i + 1 < pairs.Length; i += 2)
				j[(string)pairs[i]] = pairs[i + 1];
			return j;
		}

		public static JsonData Arr(IEnumerable<object> items)
		{
			var a = JsonData.Empty;
			foreach (object o in items)
				a.Add(o);
			return a;
		}

		/// <summary>The caller with a character made, as the in-game paths need.</summary>
		private static Account Player(WebRequest r)
		{
			Account acc = r.Acc;
			if (!acc.HasAccount)
				throw new ApiError(ApiError.AccountEmpty, "no account");
			if (acc.Character == null)
				throw new ApiError(ApiError.CharacterEmpty, "no character");
			return acc;
		}

		private void RegisterSystem()
		{
			Route("/system/versionCheck", r =>
			{
				long version;
				long.TryParse(r.Str("version"), out version);
				return Obj("is_store_update", version < m_Settings.MinClientVersion, "store_url", m_Settings.StoreUrl,
					"service_type", m_Settings.ServiceType, "service_url", BaseUrl, "ip", r.RemoteIp);
			});
			Route("/system/getServerData", r => Obj("asset_bundle_cdn", BaseUrl + "/bundles/", "game_data_number", Tables.Number,
				"game_data_crc", Tables.Crc, "game_data_cdn", BaseUrl + "/gameData/" + Tables.Number));
			Route("/log/client", r => Obj("length", r.Str("client_log").Length));
			Route("/log/guide", r => Obj("guide_id", r.Str("guide_id"), "action_type", r.Str("action_type")));
			// Pushes go to devices; the stand-in has none, so it only answers whom they would reach.
			Route("/push/party_new", r => Obj("dungeon_id", r.Str("dungeon_id"), "targets", Player(r).Followings.Count));
			Route("/push/party_invite", r => Obj("target_usn", r.Str("target_usn"), "targets", FindByUsn(r.Str("target_usn")) == null ? 0 : 1));
			Route("/push/guild_msg", r => Obj("msg", r.Str("msg"), "targets", 0));
		}

		private void RegisterAccount()
		{
			// A guest gets its platform id here; other platforms bring theirs.
			Route("/account/deviceCreate", r =>
			{
				string platform = r.Str("platform"), id = r.Str("platform_id");
				if (platform == "Guest")
					id = "guest_" + NewToken();
				Account acc = Accounts.FirstOrDefault(a => a.Platform == platform && a.PlatformId == id) ?? NewAccount(platform, id);
				acc.InviterUsn = r.Str("inviter");
				return Obj("platform", platform, "platform_id", id, "usn", acc.Usn);
			});
			Route("/account/auth", r =>
			{
				Account acc = r.Bool("is_guest_code")
					? Accounts.FirstOrDefault(a => a.GuestCode != null && a.GuestCode == r.Str("guest_code") && a.PlatformId == r.Str("platform_id"))
					: Accounts.FirstOrDefault(a => a.Platform == r.Str("platform") && a.PlatformId == r.Str("platform_id"));
				if (acc == null && r.Bool("is_guest_code"))
					throw new ApiError(ApiError.GuestCodeInvalid, "unknown guest code");
				if (acc == null)
					throw new ApiError(ApiError.DeviceEmpty, "no device account");
				acc.AuthToken = NewToken();
				acc.SessionId = NewToken();
				acc.IsFirstUser = acc.Character == null;
				r.SetSessionId = acc.SessionId;
				r.Account = acc;
				return Obj("usn", acc.Usn, "auth_token", acc.AuthToken, "lobby_host", m_Settings.Host, "lobby_port", RealtimePort,
					"grade", 0, "is_developer", false, "is_first_user", acc.IsFirstUser, "service_type", m_Settings.ServiceType,
					"platform", acc.Platform, "platform_id", acc.PlatformId);
			});
			Route("/account/guestCode", r =>
			{
				Account acc = r.Acc;
				acc.GuestCode = NewToken().Substring(0, 12);
				return Obj("guest_code", acc.GuestCode, "guest_code_time", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
			});
			Route("/account/checkPlatform", r =>
			{
				Account acc = Accounts.FirstOrDefault(a => a.Platform == r.Str("platform") && a.PlatformId == r.Str("platform_id"));
				if (acc == null)
					throw new ApiError(ApiError.DeviceEmpty, "no account on this platform");
				return Obj("usn", acc.Usn, "nick_name", acc.NickName);
			});
			Route("/account/changePlatform", r =>
			{
				Account acc = r.Acc;
				string platform = r.Str("change_platform"), id = r.Str("change_platform_id");
				// The player confirmed linking an id another account holds: that account loses it.
				foreach (Account other in Accounts.Where(a => a != acc && a.Platform == platform && a.PlatformId == id))
					other.PlatformId = null;
				acc.Platform = platform;
				acc.PlatformId = id;
				return Obj("platform", platform, "platform_id", id);
			});
			Route("/account/review", r => { r.Acc.IsReview = true; return Obj("is_review", true); });
			Route("/account/nickname", r =>
			{
				Account acc = r.Acc;
				SetNickName(acc, r.Str("nick_name"));
				return Obj("account", acc.ToJson());
			});
			Route("/account/create", r =>
			{
				Account acc = r.Acc;
				if (acc.HasAccount)
					throw new ApiError(103, "account exists");
				SetNickName(acc, r.Str("nick_name"));
				acc.HasAccount = true;
				acc.AddMail("Welcome", "Crystal", "", 0, 1000, 50);
				return Obj("account", acc.ToJson());
			});

			Route("/character/create", r =>
			{
				Account acc = r.Acc;
				if (!acc.HasAccount)
					throw new ApiError(ApiError.AccountEmpty, "no account");
				if (acc.Character != null)
					throw new ApiError(ApiError.InvalidRequest, "character exists");
				CreateCharacter(acc, r);
				return Obj("character", CharacterJson(acc), "account", acc.ToJson());
			});
			Route("/character/login", r =>
			{
				Account acc = Player(r);
				acc.LastLogin = DateTime.UtcNow;
				var data = Obj("account", acc.ToJson(), "payment", Obj("total_count", acc.PaymentCount), "character", CharacterJson(acc),
					"groups", Arr(acc.Groups.OrderBy(g => g.Key).Select(g => (object)g.Value)));
				JsonData quest;
				if (acc.Quests.TryGetValue(acc.LastQuestId, out quest) && quest.GetString("status") == "Progress")
					data["quest_confirm"] = Obj("quest_id", acc.LastQuestId, "status", "Progress");
				return data;
			});
			Route("/character/firstSetting", r => Obj("account", Player(r).ToJson()));
			Route("/character/stats", r =>
			{
				Account acc = Player(r);
				return Arr(r.Json("ids").ListData.Select(id => (object)Obj("id", id, "stats", acc.Stats(acc.Actor((string)id)))));
			});
			Route("/character/helmet", r =>
			{
				Account acc = Player(r);
				acc.Option["is_helmet"] = r.Bool("helmet");
				return Obj("account", acc.ToJson());
			});
			Route("/character/infoSummary", r => Arr(r.Json("usn_list").ListData.Select(u => FindByUsn((string)u)).Where(a => a != null && a.Character != null)
				.Select(a => (object)OtherJson(a, r.Str("group_num") != ""))));
			Route("/character/infoDetail", r =>
			{
				Account other = FindByUsn(r.Str("target_usn"));
				if (other == null || other.Character == null)
					throw new ApiError(ApiError.NotFound, "no such player");
				return OtherJson(other, true);
			});
			Route("/character/search", r =>
			{
				Account me = Player(r);	// the players of that nickname; none is an empty list, the client's "no result"
				return Arr(Players(me).Where(a => a.NickName == r.Str("nick_name")).Select(a => (object)FriendJson(me, a)));
			});

			Route("/lobby/enter", r =>
			{
				Account acc = Player(r);
				return Obj("account", acc.ToJson(), "is_new_mail", acc.Mails.Any(m => m.GetBool("is_new")),
					"is_achievement_reward", Achievements(acc).Any(a => a.GetBool("is_completed") && !a.GetBool("is_rewarded")));
			});
			// An item producer makes Amount per GenMinute, up to AmountMax, since the last receipt.
			Route("/lobby/receiveItem", r =>
			{
				Account acc = Player(r);
				JsonData row = Tables.Row("item_produce_lists", r.Str("item_produce_id"));
				if (row == null)
					throw new ApiError(ApiError.NotFound, "no producer");
				DateTime last;
				if (!acc.ProducedAt.TryGetValue(row.GetString("Id"), out last))
					last = acc.Created;
				int count = Math.Min(row.GetInt("AmountMax"), (int)((DateTime.UtcNow - last).TotalMinutes / Math.Max(1, row.GetInt("GenMinute"))) * row.GetInt("Amount"));
				if (count <= 0)
					throw new ApiError(ApiError.InvalidRequest, "nothing produced yet");
				var data = new JsonData();
				string material = row.GetString("MaterialId");
				if (row.GetString("BuildType") == "Crystal")
					acc.Grant("Crystal", "", "", count, data);
				else
				{
					if (!acc.HasRoom("Material", material))
						throw new ApiError(ApiError.InventoryFull, "inventory full");
					data["new_material"] = acc.AddItem("Material", material, count, null);
				}
				acc.ProducedAt[row.GetString("Id")] = DateTime.UtcNow;
				data["produce_count"] = count;
				data["account"] = acc.ToJson();
				return data;
			});
			// The client posts the whole option object as JSON text.
			Route("/option/update", r =>
			{
				Account acc = r.Acc;
				acc.Option = r.Json("option");
				return Obj("option", acc.Option);
			});
		}

		private void SetNickName(Account acc, string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ApiError(ApiError.InvalidRequest, "empty name");
			if (Accounts.Any(a => a != acc && a.NickName == name))
				throw new ApiError(ApiError.NameInUse, "name in use");
			acc.NickName = name;
		}

		/// <summary>The hero of the hero table row, wearing its base equipment; five groups with the hero leading and the first team skill.</summary>
		private void CreateCharacter(Account acc, WebRequest r)
		{
			JsonData hero = Tables.Row("hero_lists", r.Str("hero_id"));
			if (hero == null)
				throw new ApiError(ApiError.NotFound, "no hero " + r.Str("hero_id"));
			var look = Obj("gender", r.Str("gender"), "face_type", r.Str("face_type"), "body_color", r.Str("body_color"),
				"hair_style", r.Str("hair_style"), "hair_color", r.Str("hair_color"));
			acc.Character = Obj("char_id", "c" + acc.Usn, "hero_id", hero.GetString("Id"), "class_id", hero.GetString("ClassId") ?? "",
				"job_id", hero.GetString("JobId"), "element_id", hero.GetString("ElementId") ?? "", "grade", 1, "exp", 0, "level", 1,
				"appearance", look, "skill_actives", Account.SkillList(hero, "SkillActives"), "skill_passives", Account.SkillList(hero, "SkillPassives"));
			foreach (JsonData eq in hero.GetArray("BaseEquipment").ListData)
			{
				JsonData item = acc.AddItem(eq.GetString("Type"), eq.GetString("ItemId"), 1, null);
				if (item != null)
					Wear(acc, acc.Character, item, true);
			}
			acc.Character["stats"] = acc.Stats(acc.Character);
			string teamSkill = Tables.Rows("team_skill_lists").Select(t => t.GetString("Id")).FirstOrDefault() ?? "";
			if (teamSkill != "")
				acc.TeamSkills[teamSkill] = 1;
			foreach (int g in new[] { 1, 2, 3, 4, 5, 100 })	// the five teams and the party game's (PARTY_INDEX)
			{
				var monsters = JsonData.Empty;
				monsters.Add(Obj("idx", 0, "id", acc.Character.GetString("char_id"), "is_hero", true, "is_viewer", true));
				acc.Groups[g] = Obj("group_num", g, "monsters", monsters, "team_skill", teamSkill);
			}
		}

		/// <summary>The appearance slot an item fills: weapon, accessory, or armor_ + the armor's table type.</summary>
		private string SlotOf(JsonData item)
		{
			string type = item.GetString("type");
			if (type != "Armor")
				return type.ToLowerInvariant();
			JsonData row = Tables.Row("armor_lists", item.GetString("id"));
			string sub = row == null ? "body" : row.GetString("Type").ToLowerInvariant();
			return sub == "shield" ? "accessory" : "armor_" + sub;
		}

		/// <summary>Puts on (taking off what the slot held) or takes off an item; stats follow.</summary>
		private void Wear(Account acc, JsonData actor, JsonData item, bool equip)
		{
			string slot = SlotOf(item);
			JsonData look = actor.GetObject("appearance");
			JsonData worn = look[slot] as JsonData;
			JsonData old;
			if (worn != null && acc.Items.TryGetValue(worn.GetString("item_id"), out old))
				old["is_equip"] = false;
			if (equip)
			{
				foreach (JsonData other in new[] { acc.Character }.Concat(acc.Allies.Values))
				{
					JsonData l = other == null ? null : other.GetObject("appearance");
					JsonData w = l == null ? null : l[slot] as JsonData;
					if (w != null && w.GetString("item_id") == item.GetString("item_id"))
						l.Data.Remove(slot);
				}
				look[slot] = Obj("id", item.GetString("id"), "item_id", item.GetString("item_id"), "level", item.GetInt("level"));
				item["is_equip"] = true;
			}
			else
			{
				look.Data.Remove(slot);
				item["is_equip"] = false;
			}
			actor["stats"] = acc.Stats(actor);
		}

		private JsonData CharacterJson(Account acc)
		{
			JsonData c = acc.Character;
			c["stats"] = acc.Stats(c);
			c["team_skills"] = Arr(acc.TeamSkills.Select(t => (object)Obj("id", t.Key, "lv", t.Value)));
			return c;
		}

		/// <summary>Another player as lists show them; with the group, its allies too.</summary>
		private JsonData OtherJson(Account other, bool withGroup)
		{
			var j = Obj("account", other.ToJson(), "character", CharacterJson(other), "usn", other.Usn);
			JsonData group;
			if (withGroup && other.Groups.TryGetValue(other.GroupNum, out group))
			{
				j["group"] = group;
				j["allys"] = Arr(group.GetArray("monsters").ListData.Cast<JsonData>().Where(m => !m.GetBool("is_hero") && other.Allies.ContainsKey(m.GetString("id")))
					.Select(m => (object)other.Allies[m.GetString("id")]));
			}
			return j;
		}
	}
}
