// Stand-in for the game's server: items, inventory, growth, evolution, skills, book, costumes and groups of the web API.
using System;
using System.Collections.Generic;
using System.Linq;
using fastJSON;

namespace GameServer
{
	public partial class WebApiServer
	{
		private const int PageSize = 30;

		private static JsonData Item(Account acc, string uid)
		{
			JsonData item;
			if (uid == null || !acc.Items.TryGetValue(uid, out item))
				throw new ApiError(ApiError.NotFound, "no item " + uid);
			return item;
		}

		private static IEnumerable<JsonData> Costs(JsonData row, string key)
		{
			JsonData list = row == null ? null : row.GetArray(key);
			return list == null || list.ListData == null ? Enumerable.Empty<JsonData>() : list.ListData.Cast<JsonData>();
		}

		/// <summary>Pays a row's Gold and Materials (after checking all of them), noting the change in reply.</summary>
		private static void PayRow(Account acc, JsonData row, JsonData reply, IEnumerable<JsonData> materials = null, int times = 1)
		{
			materials = materials ?? Costs(row, "Materials");
			acc.CheckMaterials(materials, times);
			acc.Pay("Gold", row.GetInt("Gold") * times);
			foreach (JsonData m in materials)
				acc.UseMaterial(m.GetString("Id"), m.GetInt("Count") * times, reply);
		}

		private static JsonData ActorReply(Account acc, JsonData actor, JsonData reply)
		{
			reply[actor == acc.Character ? "character" : "ally"] = actor;
			reply["account"] = acc.ToJson();
			return reply;
		}

		private const int PartyGroup = 100;	// the party game's own group, beside the five

		private void RegisterItems()
		{
			// Equipment, Material or Ally, a page at a time.
			Route("/item/list", r =>
			{
				Account acc = Player(r);
				string type = r.Str("type");
				IEnumerable<JsonData> all = type == "Ally" ? acc.Allies.Values
					: acc.Items.Values.Where(i => type == "Material" ? i.GetString("type") == "Material" : new[] { "Weapon", "Armor", "Accessory" }.Contains(i.GetString("type")));
				List<JsonData> list = all.ToList();
				int page = Math.Max(1, r.Int("page", 1));
				return Obj("list", Arr(list.Skip((page - 1) * PageSize).Take(PageSize)), "page", page, "pages", (list.Count + PageSize - 1) / PageSize);
			});
			Route("/item/changeCharacter", r => ChangeItem(r, Player(r).Character));
			Route("/item/changeAlly", r => ChangeItem(r, Player(r).Actor(r.Str("ally_id"))));
			Route("/item/lock", r =>
			{
				JsonData item = Item(Player(r), r.Str("item_uid"));
				item["is_lock"] = r.Bool("is_lock");
				return Obj("item", item);
			});
			Route("/item/checkUpgrade", r =>
			{
				Account acc = Player(r);
				JsonData item = Item(acc, r.Str("item_id"));
				UpgradeRow(item);
				JsonData after = JSON.Parse(item.ToString());
				after["level"] = item.GetInt("level") + 1;
				acc.SetEquipStats(after);
				return after;
			});
			// Level + 1 for the gold and materials of the next level's row (by the item's grade).
			Route("/item/upgrade", r =>
			{
				Account acc = Player(r);
				JsonData item = Item(acc, r.Str("item_id"));
				JsonData row = UpgradeRow(item);
				if (item.GetInt("reinforce_count") >= item.GetInt("max_reinforce_count"))
					throw new ApiError(ApiError.InvalidRequest, "no upgrades left");
				JsonData table = Tables.Row(Account.TableOf(item.GetString("type")), item.GetString("id"));
				int grade = table == null ? 1 : table.GetInt("Grade");
				JsonData byGrade = Costs(row, "Grades").FirstOrDefault(g => g.GetInt("Grade") == grade) ?? Costs(row, "Grades").FirstOrDefault();
				var reply = new JsonData();
				PayRow(acc, row, reply, Costs(byGrade, "Materials"));
				item["level"] = item.GetInt("level") + 1;
				item["reinforce_count"] = item.GetInt("reinforce_count") + 1;
				acc.SetEquipStats(item);
				foreach (JsonData actor in new[] { acc.Character }.Concat(acc.Allies.Values))
				{
					JsonData worn = actor.GetObject("appearance")[SlotOf(item)] as JsonData;
					if (worn != null && worn.GetString("item_id") == item.GetString("item_id"))
					{
						worn["level"] = item.GetInt("level");
						actor["stats"] = acc.Stats(actor);
					}
				}
				reply["item"] = item;
				reply["account"] = acc.ToJson();
				return reply;
			});
			Route("/item/trade", r =>
			{
				Account acc = Player(r);
				JsonData row = Tables.Row("trade_lists", r.Str("trade_id"));
				int amount = r.Int("amount");
				if (row == null || amount <= 0)
					throw new ApiError(ApiError.InvalidRequest, "bad trade");
				var reply = new JsonData();
				var costs = Costs(row, "GiveMaterials").Select(m => Obj("Id", m.GetString("Id"), "Count", m.GetInt("Amount"))).ToList();
				if (!acc.HasRoom("Material", row.GetString("TakeItemId")))
					throw new ApiError(ApiError.InventoryFull, "inventory full");
				acc.CheckMaterials(costs, amount);
				acc.Pay("Gold", row.GetInt("GiveGold") * amount);
				foreach (JsonData m in costs)
					acc.UseMaterial(m.GetString("Id"), m.GetInt("Count") * amount, reply);
				reply["new_material"] = acc.AddItem("Material", row.GetString("TakeItemId"), amount, null);
				reply["account"] = acc.ToJson();
				return reply;
			});
			// Each entry sells count of an item for its table SalePrice; locked or worn ones are refused.
			Route("/item/sale", r =>
			{
				Account acc = Player(r);
				var sales = r.Json("sale_list").ListData.Cast<JsonData>().ToList();
				int gold = 0;
				foreach (JsonData s in sales)
				{
					JsonData item = Item(acc, s.GetString("item_id"));
					JsonData row = Tables.Row(Account.TableOf(item.GetString("type")), item.GetString("id"));
					int count = item.GetString("type") == "Material" ? s.GetInt("count") : 1;
					if (item.GetBool("is_lock") || item.GetBool("is_equip") || row == null || !row.GetBool("IsSaleable") || count <= 0)
						throw new ApiError(ApiError.InvalidRequest, "cannot sell " + item.GetString("id"));
					gold += row.GetInt("SalePrice") * count;
				}
				var reply = new JsonData();
				foreach (JsonData s in sales)
				{
					JsonData item = acc.Items[s.GetString("item_id")];
					if (item.GetString("type") == "Material")
						acc.UseMaterial(item.GetString("id"), s.GetInt("count"), reply);
					else
					{
						acc.Items.Remove(s.GetString("item_id"));
						Account.List(reply, "delete_items").Add(s.GetString("item_id"));
					}
				}
				acc.Grant("Gold", "", "", gold, reply);
				reply["account"] = acc.ToJson();
				return reply;
			});
			Route("/item/counts", r =>
			{
				string id = r.Str("id");
				return Obj("material_infos", Arr(r.Json("usns").ListData.Select(u => FindByUsn((string)u)).Where(a => a != null)
					.Select(a => (object)Obj("usn", a.Usn, "id", id, "count", a.MaterialCount(id)))));
			});
			Route("/inven/expand", r =>
			{
				Account acc = Player(r);
				string type = r.Str("inven_type").ToLowerInvariant();
				int step;
				acc.ExpandSteps.TryGetValue(type, out step);
				JsonData next = Costs(Tables.Row("inven_expand_lists", type), "Steps").FirstOrDefault(s => s.GetInt("Step") == step + 1);
				if (next == null)
					throw new ApiError(ApiError.InvalidRequest, "no more expansion");
				acc.Pay("Crystal", next.GetInt("Cost"));
				acc.ExpandSteps[type] = step + 1;
				return Obj("account", acc.ToJson());
			});

			// Exp materials: GrowExp each, EXP_GROW_CHARGE_CONST gold per exp; the account's level caps the actor's.
			Func<WebRequest, JsonData, object> grow = (r, actor) =>
			{
				Account acc = Player(r);
				JsonData item = Item(acc, r.Str("item_id"));
				JsonData row = Tables.Row("material_lists", item.GetString("id"));
				int num = r.Int("item_num");
				if (row == null || row.GetInt("GrowExp") <= 0 || num <= 0)
					throw new ApiError(ApiError.InvalidRequest, "not an exp material");
				JsonData charge = Tables.Row("game_variable_lists", "EXP_GROW_CHARGE_CONST");
				int gold = row.GetInt("GrowExp") * (charge == null ? 0 : int.Parse(charge.GetString("Value"))) * num;
				if (acc.Gold < gold)
					throw new ApiError(ApiError.NotEnoughGold, "not enough Gold");
				var reply = new JsonData();
				acc.UseMaterial(item.GetString("id"), num, reply);
				acc.Pay("Gold", gold);
				JsonData top = Tables.Rows("level_exp_lists").FirstOrDefault(l => l.GetInt("Level") == acc.Level);	// growth stops one exp short of passing the account's level
				acc.AddActorExp(actor, Math.Min(row.GetInt("GrowExp") * num, top == null ? int.MaxValue : Math.Max(0, top.GetInt("Exp") - 1 - actor.GetInt("exp"))));
				return ActorReply(acc, actor, reply);
			};
			Route("/grow/useExpCharacter", r => grow(r, Player(r).Character));
			Route("/grow/useExpAlly", r => grow(r, Player(r).Actor(r.Str("ally_id"))));

			// Grade + 1 for the soulstone row of that next grade (as the client prices it): EvolveGold and (allies) their EvolveSoulstone.
			Func<WebRequest, JsonData, object> evolve = (r, actor) =>
			{
				Account acc = Player(r);
				JsonData row = Tables.Rows("soulstone_lists").FirstOrDefault(s => s.GetInt("Grade") == actor.GetInt("grade") + 1);
				if (row == null)
					throw new ApiError(ApiError.InvalidRequest, "highest grade");
				var reply = new JsonData();
				var stones = actor == acc.Character ? new JsonData[0] : new[] { Obj("Id", SoulstoneOf(actor.GetString("id")), "Count", row.GetInt("EvolveSoulstone")) };
				acc.CheckMaterials(stones);
				acc.Pay("Gold", row.GetInt("EvolveGold"));
				foreach (JsonData s in stones)
					acc.UseMaterial(s.GetString("Id"), s.GetInt("Count"), reply);
				actor["grade"] = actor.GetInt("grade") + 1;
				actor["stats"] = acc.Stats(actor);
				if (actor == acc.Character)
					reply["groups"] = Arr(acc.Groups.OrderBy(g => g.Key).Select(g => (object)g.Value));
				return ActorReply(acc, actor == acc.Character ? CharacterJson(acc) : actor, reply);
			};
			Route("/evolve/character", r => evolve(r, Player(r).Character));
			Route("/evolve/ally", r => evolve(r, Player(r).Actor(r.Str("ally_id"))));

			// Skill level + 1 for the next level's charge row.
			Func<WebRequest, JsonData, object> skillUp = (r, actor) =>
			{
				Account acc = Player(r);
				string key = r.Str("skill_type") == "Passive" ? "skill_passives" : "skill_actives";
				JsonData skill = actor.GetArray(key).ListData.Cast<JsonData>().FirstOrDefault(s => s.GetInt("idx") == r.Int("skill_idx", -1));
				if (skill == null)
					throw new ApiError(ApiError.NotFound, "no skill " + r.Str("skill_idx"));
				JsonData row = Tables.Row("skill_upgrade_charge_lists", (skill.GetInt("lv") + 1).ToString());
				if (row == null)
					throw new ApiError(ApiError.InvalidRequest, "highest level");
				var reply = new JsonData();
				PayRow(acc, row, reply);
				skill["lv"] = skill.GetInt("lv") + 1;
				return ActorReply(acc, actor == acc.Character ? CharacterJson(acc) : actor, reply);
			};
			Route("/skill/upgradeCharacter", r => skillUp(r, Player(r).Character));
			Route("/skill/upgradeAlly", r => skillUp(r, Player(r).Actor(r.Str("ally_id"))));
			Route("/skill/openTeam", r =>
			{
				Account acc = Player(r);
				JsonData row = Tables.Row("team_skill_lists", r.Str("team_skill_id"));
				if (row == null || acc.TeamSkills.ContainsKey(row.GetString("Id")))
					throw new ApiError(ApiError.InvalidRequest, "cannot open " + r.Str("team_skill_id"));
				var reply = new JsonData();
				PayRow(acc, Obj("Gold", 0), reply, Costs(row, "OpenMaterials"));
				acc.TeamSkills[row.GetString("Id")] = 1;
				return ActorReply(acc, CharacterJson(acc), reply);
			});
			Route("/skill/upgradeTeam", r =>
			{
				Account acc = Player(r);
				int lv;
				if (!acc.TeamSkills.TryGetValue(r.Str("team_skill_id"), out lv))
					throw new ApiError(ApiError.NotFound, "team skill not open");
				JsonData row = Tables.Row("team_skill_upgrade_charge_lists", (lv + 1).ToString());
				if (row == null)
					throw new ApiError(ApiError.InvalidRequest, "highest level");
				var reply = new JsonData();
				PayRow(acc, row, reply);
				acc.TeamSkills[r.Str("team_skill_id")] = lv + 1;
				return ActorReply(acc, CharacterJson(acc), reply);
			});
			Route("/skill/selectTeam", r =>
			{
				Account acc = Player(r);
				string id = r.Str("team_skill_id");
				JsonData group;
				if (!acc.Groups.TryGetValue(r.Int("group_num"), out group))
					throw new ApiError(ApiError.NotFound, "no group");
				if (id != "" && !acc.TeamSkills.ContainsKey(id))
					throw new ApiError(ApiError.NotFound, "team skill not open");
				group["team_skill"] = id;
				return Obj("group", group);
			});
			Route("/group/change", r =>
			{
				Account acc = Player(r);
				int num = r.Int("group_num");
				if ((num < 1 || num > 5) && num != PartyGroup)
					throw new ApiError(ApiError.InvalidRequest, "no group " + num);
				var monsters = JsonData.Empty;
				foreach (JsonData m in r.Json("monsters").ListData)
				{
					string id = m.GetString("id");
					if (id == "")
						continue;
					acc.Actor(id);
					monsters.Add(Obj("idx", m.GetInt("idx"), "id", id, "is_hero", m.GetBool("is_hero"), "is_viewer", m.GetBool("is_viewer")));
				}
				JsonData old;
				acc.Groups.TryGetValue(num, out old);
				acc.Groups[num] = Obj("group_num", num, "monsters", monsters, "team_skill", old == null ? "" : old.GetString("team_skill"));
				if (num != PartyGroup)	// the party game's group is not the one the player picks
					acc.GroupNum = num;
				return Obj("groups", Arr(acc.Groups.OrderBy(g => g.Key).Select(g => (object)g.Value)), "account", acc.ToJson());
			});

			// An ally comes from its soulstones (SummonSoulstone of its grade's row).
			Route("/book/summon", r =>
			{
				Account acc = Player(r);
				JsonData ally = Tables.Row("monster_ally_lists", r.Str("ally_id"));
				JsonData row = ally == null ? null : Tables.Rows("soulstone_lists").FirstOrDefault(s => s.GetInt("Grade") == Math.Max(1, ally.GetInt("Grade")));
				if (row == null)
					throw new ApiError(ApiError.NotFound, "no ally " + r.Str("ally_id"));
				var reply = new JsonData();
				var stones = new[] { Obj("Id", SoulstoneOf(ally.GetString("Id")), "Count", row.GetInt("SummonSoulstone")) };
				PayRow(acc, Obj("Gold", 0), reply, stones);
				reply["ally"] = acc.AddAlly(ally.GetString("Id"));
				reply["account"] = acc.ToJson();
				return reply;
			});
			// An ally's first-level look at its table row, for the book.
			Route("/book/ally", r =>
			{
				JsonData row = Tables.Row("monster_ally_lists", r.Str("ally_id"));
				if (row == null)
					throw new ApiError(ApiError.NotFound, "no ally " + r.Str("ally_id"));
				var probe = Obj("level", 1, "grade", Math.Max(1, row.GetInt("Grade")), "appearance", new JsonData());
				return Obj("id", row.GetString("Id"), "stats", Player(r).Stats(probe));
			});
			Route("/book/list", r =>
			{
				Account acc = Player(r);
				string type = r.Str("type");
				string table = Account.TableOf(type) ?? "monster_ally_lists";
				return Arr(acc.Owned.Where(id => Tables.Row(table, id) != null).Select(id => (object)Obj("id", id)));
			});

			Route("/costume/list", r => Arr(Player(r).Items.Values.Where(i => i.GetString("type") == "Costume")));
			Route("/costume/buy", r =>
			{
				Account acc = Player(r);
				JsonData row = Tables.Row("costume_lists", r.Str("costume_id"));
				if (row == null)
					throw new ApiError(ApiError.NotFound, "no costume");
				if (acc.Items.Values.Any(i => i.GetString("type") == "Costume" && i.GetString("id") == row.GetString("Id") && i.GetString("char_id") == r.Str("char_id")))
					throw new ApiError(ApiError.InvalidRequest, "costume owned");
				acc.Actor(r.Str("char_id"));
				acc.Pay(row.GetString("SaleType"), row.GetInt("Price"));
				var costume = Obj("type", "Costume", "id", row.GetString("Id"), "item_id", acc.NewUid("c"), "char_id", r.Str("char_id"), "char_type", r.Str("char_type"), "created", Account.Now);
				acc.Items[costume.GetString("item_id")] = costume;
				return Obj("costume", costume, "account", acc.ToJson());
			});
			Route("/costume/changeCharacter", r => ChangeCostume(r, Player(r).Character));
			Route("/costume/changeAlly", r => ChangeCostume(r, Player(r).Actor(r.Str("ally_id"))));

			// The open-field bag: what digging found, taken home when the field is left.
			Route("/freeField/list", r =>
			{
				Account acc = Player(r);
				return Arr(Tables.Rows("free_field_lists").Select(f => (object)Obj("free_field_id", f.GetString("Id"),
					"is_open", acc.Level >= f.GetInt("OpenRankLevel"), "events", JsonData.Empty)));
			});
			Route("/freeField/start", r =>
			{
				Account acc = Player(r);
				JsonData field = Tables.Row("free_field_lists", r.Str("free_field_id"));
				JsonData bag = Tables.Row("inven_bag_lists", r.Str("bag_id"));
				if (field == null || bag == null)
					throw new ApiError(ApiError.NotFound, "no field or bag");
				var reply = new JsonData();
				JsonData entry = field.GetObject("EntryItem");
				PayRow(acc, Obj("Gold", 0), reply, new[] { Obj("Id", entry.GetString("Id"), "Count", entry.GetInt("Amount") * Math.Max(1, bag.GetInt("RuneValue"))) });
				acc.Bag = Obj("is_status", true, "field_id", field.GetString("Id"), "bag_id", bag.GetString("Id"), "gold", 0, "elite_point", 0,
					"max_count", bag.GetInt("SlotCount"), "is_confirm", false, "items", JsonData.Empty);
				reply["account"] = acc.ToJson();
				return reply;
			});
			Route("/invenBag/list", r =>
			{
				Account acc = Player(r);
				return acc.Bag == null ? JsonData.Empty : acc.Bag.GetArray("items");
			});
			Route("/invenBag/extend", r =>
			{
				Account acc = Player(r);
				if (acc.Bag == null || !acc.Bag.GetBool("is_status"))
					throw new ApiError(ApiError.InvalidRequest, "no bag in use");
				if (r.Bool("is_extend"))
				{
					JsonData bag = Tables.Row("inven_bag_lists", acc.Bag.GetString("bag_id"));
					acc.Pay("Crystal", bag.GetInt("ExtendPrice"));
					acc.Bag["max_count"] = acc.Bag.GetInt("max_count") + bag.GetInt("ExtendSlot");
				}
				return Obj("account", acc.ToJson());
			});
			Route("/invenBag/recevieItem", r =>
			{
				Account acc = Player(r);
				var reply = new JsonData();
				if (acc.Bag != null)
				{
					foreach (JsonData found in acc.Bag.GetArray("items").ListData)
						acc.Grant(found.GetString("type"), "", found.GetString("id"), Math.Max(1, found.GetInt("count")), reply, "inven_items");
					acc.Grant("Gold", "", "", acc.Bag.GetInt("gold"), reply);
					acc.Grant("ElitePoint", "", "", acc.Bag.GetInt("elite_point"), reply);
				}
				acc.Bag = null;
				reply["account"] = acc.ToJson();
				return reply;
			});
		}

		private string SoulstoneOf(string allyId)
		{
			JsonData row = Tables.Rows("material_lists").FirstOrDefault(m => m.GetString("SubType") == "AllySoulstone" && m.GetString("SubTypeTwo") == allyId);
			return row == null ? "" : row.GetString("Id");
		}

		private JsonData UpgradeRow(JsonData item)
		{
			if (item.GetString("type") == "Material")
				throw new ApiError(ApiError.InvalidRequest, "not equipment");
			JsonData row = Tables.Rows("item_upgrade_lists").FirstOrDefault(u => u.GetInt("Level") == item.GetInt("level") + 1);
			if (row == null)
				throw new ApiError(ApiError.InvalidRequest, "highest level");
			return row;
		}

		private object ChangeItem(WebRequest r, JsonData actor)
		{
			Account acc = Player(r);
			JsonData item = Item(acc, r.Str("item_id"));
			if (item.GetString("type") != r.Str("type"))
				throw new ApiError(ApiError.InvalidRequest, "type mismatch");
			Wear(acc, actor, item, r.Bool("equip"));
			var reply = Obj("item", item);
			return ActorReply(acc, actor == acc.Character ? CharacterJson(acc) : actor, reply);
		}

		private object ChangeCostume(WebRequest r, JsonData actor)
		{
			Account acc = Player(r);
			JsonData look = actor.GetObject("appearance");
			if (r.Bool("is_equip"))
			{
				JsonData costume = acc.Items.Values.FirstOrDefault(i => i.GetString("type") == "Costume" && i.GetString("id") == r.Str("costume_id"));
				if (costume == null)
					throw new ApiError(ApiError.NotFound, "costume not owned");
				look["costume"] = Obj("id", costume.GetString("id"), "item_id", costume.GetString("item_id"));
			}
			else
				look["costume"] = Obj("id", "", "item_id", "");
			return ActorReply(acc, actor == acc.Character ? CharacterJson(acc) : actor, new JsonData());
		}
	}
}
