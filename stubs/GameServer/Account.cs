// Stand-in for the game's server: one player's account kept in memory (currencies, hero, allies, items, mails, quests, friends).
using System;
using System.Collections.Generic;
using System.Linq;
using fastJSON;

namespace GameServer
{
	/// <summary>A refused request: the rcode and message the client gets.</summary>
	public class ApiError : Exception
	{
		public const int NoSession = 100, NameInUse = 203, DeviceEmpty = 1000, AccountEmpty = 1100, CharacterEmpty = 1200,
			GuestCodeInvalid = 1700, NotEnoughCrystal = 2000, MaterialLack = 2201, NotEnoughGold = 2300,
			NotEnoughPoint = 2301, NotFound = 2400, InvalidRequest = 2401, InventoryFull = 1903, Unpaid = 2500;
		public int Code { get; private set; }
		public ApiError(int code, string message) : base(message) { Code = code; }
	}

	/// <summary>
	/// Items, allies and the hero are kept in the JSON form the client reads (type, id, item_id ...);
	/// the operations below change them and note what changed in a reply (increment, items,
	/// mail_items, materials, delete_items).
	/// </summary>
	public class Account
	{
		public const int StartSlots = 50;
		public static readonly string[] Slots = { "weapon", "armor_helmet", "armor_body", "armor_pants", "armor_hand", "armor_foot", "accessory" };

		public GameTables Tables;
		public string Usn, AuthToken, Platform, PlatformId, GuestCode, NickName, SessionId, InviterUsn, PaymentCode, HelperGachaCode;
		public bool HasAccount, IsFirstUser = true, IsReview;
		public int Level = 1, Exp, Gold = 1000, FreeCrystal = 100, CashCrystal, FriendPoint, ElitePoint, GroupNum = 1, PaymentCount;
		public DateTime Created = DateTime.UtcNow, LastLogin = DateTime.UtcNow;
		public JsonData Option = WebApiServer.Obj("is_helmet", true, "battle_speed", 1.0, "hello", "", "tutorial", "", "payment", "", "is_intrude_deny", false);
		public JsonData Character;
		public readonly Dictionary<string, JsonData> Items = new Dictionary<string, JsonData>();
		public readonly Dictionary<string, JsonData> Allies = new Dictionary<string, JsonData>();
		public readonly Dictionary<int, JsonData> Groups = new Dictionary<int, JsonData>();
		public readonly List<JsonData> Mails = new List<JsonData>();
		public readonly Dictionary<string, JsonData> Quests = new Dictionary<string, JsonData>();
		public string LastQuestId = "";
		public readonly HashSet<string> Followings = new HashSet<string>();
		public readonly Dictionary<string, bool> NewFollowers = new Dictionary<string, bool>();
		public readonly HashSet<string> Owned = new HashSet<string>();
		public readonly HashSet<string> AchievementsRewarded = new HashSet<string>();
		public readonly Dictionary<string, int> TeamSkills = new Dictionary<string, int>();
		public readonly Dictionary<string, int> ExpandSteps = new Dictionary<string, int>();
		public readonly Dictionary<string, JsonData> Shops = new Dictionary<string, JsonData>();
		public readonly Dictionary<string, int> ShopRenewSteps = new Dictionary<string, int>();
		public readonly Dictionary<string, int> GachaSteps = new Dictionary<string, int>();
		public readonly Dictionary<string, int> PartyClears = new Dictionary<string, int>();
		public readonly Dictionary<string, int> Tickets = new Dictionary<string, int>();
		public readonly Dictionary<string, DateTime> FreeGachaAt = new Dictionary<string, DateTime>();
		public readonly Dictionary<string, DateTime> ProducedAt = new Dictionary<string, DateTime>();
		public readonly Dictionary<string, int> AttendDays = new Dictionary<string, int>();
		public readonly Dictionary<string, DateTime> AttendAt = new Dictionary<string, DateTime>();
		/// <summary>The end of a bought month or newbie card ("month", "newbie").</summary>
		public readonly Dictionary<string, DateTime> CardEnds = new Dictionary<string, DateTime>();
		public int HelpsToday, KillsToday;
		public JsonData Bag;
		private int m_NextUid = 1;

		public string NewUid(string prefix)
		{
			return prefix + Usn + "_" + (m_NextUid++);
		}

		/// <summary>Creation times in milliseconds, as the client keeps them (long).</summary>
		public static long Now
		{
			get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
		}

		#region Account JSON

		/// <summary>A card as the client reads it: applied while its end is ahead, with the days left.</summary>
		private JsonData Card(string kind)
		{
			DateTime end;
			bool on = CardEnds.TryGetValue(kind, out end) && end > DateTime.UtcNow;
			return WebApiServer.Obj("is_apply", on, "end_date", on ? end.ToString("yyyy-MM-dd HH:mm:ss") : "", "daily_count", on ? (int)Math.Ceiling((end - DateTime.UtcNow).TotalDays) : 0);
		}

		public JsonData ToJson()
		{
			var j = new JsonData();
			j["usn"] = Usn;
			j["nick_name"] = NickName;
			j["leader"] = Character == null ? "" : Leader();
			j["group_num"] = GroupNum;
			j["level"] = Level;
			j["exp"] = Exp;
			j["gold"] = Gold;
			j["free_crystal"] = FreeCrystal;
			j["cash_crystal"] = CashCrystal;
			j["friend_point"] = FriendPoint;
			j["elite_point"] = ElitePoint;
			j["max_mana"] = 100;
			j["max_follow"] = 30 + ExpandAdd("follow");
			j["followings"] = Followings.Count;
			j["created_at"] = Created.ToString("yyyy-MM-dd HH:mm:ss");
			j["login_at"] = LastLogin.ToString("yyyy-MM-dd HH:mm:ss");
			j["is_review"] = IsReview;
			j["inven_weapon"] = InvenCount("weapon");
			j["inven_armor"] = InvenCount("armor");
			j["inven_material"] = InvenCount("material");
			var daily = new JsonData();
			JsonData level = Tables.Row("account_level_exp_lists", Level.ToString());
			daily["helps"] = Math.Max(0, (level == null ? 0 : level.GetInt("DailyHelpCount")) - HelpsToday);	// the helps left today, as the client counts them down
			j["daily_reset"] = daily;
			var monthly = new JsonData();
			monthly["accrue_cash"] = 0;
			j["monthly_reset"] = monthly;
			j["option"] = Option;
			j["month_card"] = Card("month");
			j["newbie_card"] = Card("newbie");
			j["inven_bag"] = Bag ?? EmptyBag();
			var gachas = JsonData.Empty;
			foreach (JsonData row in Tables.Rows("gacha_product_lists").Where(r => r.GetString("Type") == "Free"))
			{
				var g = new JsonData();
				g["gacha_type"] = row.GetString("GachaId");
				DateTime at;
				g["next_free_sec"] = FreeGachaAt.TryGetValue(row.GetString("GachaId"), out at) ? Math.Max(0, (int)(at - DateTime.UtcNow).TotalSeconds) : 0;
				gachas.Add(g);
			}
			j["free_gachas"] = gachas;
			j["gachas"] = WebApiServer.Arr(Tickets.Select(t => (object)WebApiServer.Obj("gacha_type", t.Key, "count", t.Value)));
			var produces = JsonData.Empty;
			foreach (JsonData row in Tables.Rows("item_produce_lists"))	// each producer, from the last receipt or the account's start
			{
				DateTime at;
				var o = new JsonData();
				o["produce_id"] = row.GetString("Id");
				o["last_at"] = (ProducedAt.TryGetValue(row.GetString("Id"), out at) ? at : Created).ToString("yyyy-MM-dd HH:mm:ss");
				produces.Add(o);
			}
			j["item_produces"] = produces;
			return j;
		}

		private static JsonData EmptyBag()
		{
			var bag = new JsonData();
			bag["is_status"] = false;
			bag["field_id"] = "";
			bag["bag_id"] = "";
			bag["gold"] = 0;
			bag["elite_point"] = 0;
			bag["max_count"] = 0;
			bag["is_confirm"] = true;
			return bag;
		}

		private string Leader()
		{
			JsonData group;
			if (Groups.TryGetValue(GroupNum, out group))
				foreach (JsonData m in group.GetArray("monsters").ListData)
					if (((JsonData)m).GetBool("is_viewer") && !((JsonData)m).GetBool("is_hero"))
						return ((JsonData)m).GetString("id");
			return "";	// the hero's own look: no leader to show
		}

		public int ExpandAdd(string type)
		{
			int step;
			ExpandSteps.TryGetValue(type, out step);
			JsonData row = Tables.Row("inven_expand_lists", type);
			if (row == null)
				return 0;
			return row.GetArray("Steps").ListData.Cast<JsonData>().Where(s => s.GetInt("Step") <= step).Sum(s => s.GetInt("Add"));
		}

		private JsonData InvenCount(string type)
		{
			var c = new JsonData();
			c["count"] = StartSlots;
			c["expand_count"] = ExpandAdd(type);
			int step;
			ExpandSteps.TryGetValue(type, out step);
			c["expand_step"] = step;
			return c;
		}

		#endregion

		#region Items

		/// <summary>Which inventory an item type fills: weapons (and accessories), armor, materials.</summary>
		public static string InvenOf(string itemType)
		{
			return itemType == "Material" ? "material" : itemType == "Armor" ? "armor" : itemType == "Costume" ? "costume" : "weapon";
		}

		public bool HasRoom(string itemType, string id)
		{
			string inven = InvenOf(itemType);
			if (itemType == "Material" && FindMaterial(id) != null)
				return true;
			int used = Items.Values.Count(i => InvenOf(i.GetString("type")) == inven);
			return used < StartSlots + ExpandAdd(inven);
		}

		public JsonData FindMaterial(string id)
		{
			return Items.Values.FirstOrDefault(i => i.GetString("type") == "Material" && i.GetString("id") == id);
		}

		public int MaterialCount(string id)
		{
			JsonData m = FindMaterial(id);
			return m == null ? 0 : m.GetInt("count");
		}

		public static string TableOf(string itemType)
		{
			switch (itemType)
			{
				case "Weapon": return "weapon_lists";
				case "Armor": return "armor_lists";
				case "Accessory": return "accessory_lists";
				case "Material": return "material_lists";
				case "Costume": return "costume_lists";
				default: return null;
			}
		}

		/// <summary>The item type of an id, found in the item tables ("" when none holds it).</summary>
		public string TypeOfId(string id)
		{
			foreach (string t in new[] { "Weapon", "Armor", "Accessory", "Material" })
				if (Tables.Row(TableOf(t), id) != null)
					return t;
			return "";
		}

		/// <summary>A new equipment piece: its main stat grows with the table grade and the level.</summary>
		public JsonData NewEquip(string type, string id, string quality = "Normal")
		{
			JsonData row = Tables.Row(TableOf(type), id);
			if (row == null)
				throw new ApiError(ApiError.NotFound, "no item " + id);
			var item = new JsonData();
			item["type"] = type;
			item["id"] = id;
			item["item_id"] = NewUid("i");
			item["level"] = 1;
			item["reinforce_count"] = 0;
			item["max_reinforce_count"] = 10;
			item["created"] = Now;
			item["quality"] = quality;
			item["is_lock"] = false;
			item["is_equip"] = false;
			item["sub_stats"] = JsonData.Empty;
			SetEquipStats(item);
			return item;
		}

		public void SetEquipStats(JsonData item)
		{
			string type = item.GetString("type");
			JsonData row = Tables.Row(TableOf(type), item.GetString("id"));
			int grade = row == null ? 1 : Math.Max(1, row.GetInt("Grade"));
			string stat = type == "Weapon" ? "Attack" : type == "Armor" ? "Defence" : "Critical";
			int basis = type == "Weapon" ? 10 : type == "Armor" ? 6 : 2;
			var main = new JsonData();
			main["id"] = stat;
			main["value"] = (double)(basis * grade * (10 + item.GetInt("level")) / 10);
			var stats = JsonData.Empty;
			stats.Add(main);
			item["main_stats"] = stats;
		}

		/// <summary>
		/// Adds to the inventory (materials stack by id); with no room the item goes to a mail and
		/// is listed in the reply's mail_items. Returns the item as kept.
		/// </summary>
		public JsonData AddItem(string type, string id, int count, JsonData reply, string tag = "items")
		{
			if (count <= 0)
				return null;
			if (TableOf(type) == null || Tables.Row(TableOf(type), id) == null)
				throw new ApiError(ApiError.NotFound, "no " + type + " " + id);
			Owned.Add(id);
			if (!HasRoom(type, id))
			{
				AddMail("Inventory full", type, id, count, 0, 0);
				var m = new JsonData();
				m["type"] = type;
				m["id"] = id;
				m["amount"] = count;
				List(reply, "mail_items").Add(m);
				return null;
			}
			JsonData item;
			if (type == "Material")
			{
				item = FindMaterial(id);
				if (item == null)
				{
					item = new JsonData();
					item["type"] = "Material";
					item["id"] = id;
					item["item_id"] = NewUid("m");
					item["count"] = 0;
					item["created"] = Now;
					item["is_lock"] = false;
					Items[item.GetString("item_id")] = item;
				}
				item["count"] = item.GetInt("count") + count;
			}
			else
			{
				item = null;
				for (int n = 0; n < count; n++)
				{
					item = NewEquip(type, id);
					Items[item.GetString("item_id")] = item;
					if (reply != null && n + 1 < count)
						List(reply, tag).Add(item);
				}
			}
			if (reply != null)
				List(reply, tag).Add(item);
			return item;
		}

		/// <summary>Takes count of a material; lacking ones refuse with MaterialLack. Noted in materials/delete_items.</summary>
		public void UseMaterial(string id, int count, JsonData reply)
		{
			if (count <= 0)
				return;
			JsonData m = FindMaterial(id);
			if (m == null || m.GetInt("count") < count)
				throw new ApiError(ApiError.MaterialLack, "not enough " + id);
			int left = m.GetInt("count") - count;
			m["count"] = left;
			var note = new JsonData();
			note["uid"] = m.GetString("item_id");
			note["count"] = left;
			List(reply, "materials").Add(note);
			if (left == 0)
			{
				Items.Remove(m.GetString("item_id"));
				List(reply, "delete_items").Add(m.GetString("item_id"));
			}
		}

		/// <summary>Checks every cost before taking any, so a refused request changes nothing.</summary>
		public void CheckMaterials(IEnumerable<JsonData> costs, int times = 1)
		{
			foreach (JsonData c in costs)
				if (MaterialCount(c.GetString("Id")) < c.GetInt("Count") * times)
					throw new ApiError(ApiError.MaterialLack, "not enough " + c.GetString("Id"));
		}

		public static JsonData List(JsonData reply, string key)
		{
			if (reply == null)
				return JsonData.Empty;
			if (!(reply[key] is JsonData))
				reply[key] = JsonData.Empty;
			return (JsonData)reply[key];
		}

		#endregion

		#region Currencies

		public int Balance(string type)
		{
			switch (type)
			{
				case "Gold": return Gold;
				case "Crystal": return FreeCrystal + CashCrystal;
				case "FriendPoint": return FriendPoint;
				case "ElitePoint": return ElitePoint;
				default: throw new ApiError(ApiError.InvalidRequest, "unknown price " + type);
			}
		}

		/// <summary>Crystals are paid from free ones first. Refuses with the client's codes for each kind.</summary>
		public void Pay(string type, int amount)
		{
			if (amount <= 0)
				return;
			if (Balance(type) < amount)
				throw new ApiError(type == "Gold" ? ApiError.NotEnoughGold : type == "Crystal" ? ApiError.NotEnoughCrystal : ApiError.NotEnoughPoint, "not enough " + type);
			switch (type)
			{
				case "Gold": Gold -= amount; break;
				case "FriendPoint": FriendPoint -= amount; break;
				case "ElitePoint": ElitePoint -= amount; break;
				case "Crystal":
					int free = Math.Min(FreeCrystal, amount);
					FreeCrystal -= free;
					CashCrystal -= amount - free;
					break;
			}
		}

		/// <summary>
		/// One reward (Gold, Crystal, FriendPoint, ElitePoint, AccountExp, Item/Material/Weapon/Armor/
		/// Accessory, Ally): currencies go into increment, goods into the reply's list under tag.
		/// </summary>
		public void Grant(string type, string subType, string id, int amount, JsonData reply, string tag = "items")
		{
			if (amount <= 0)
				return;
			JsonData inc = reply == null ? new JsonData() : (reply["increment"] as JsonData ?? (JsonData)(reply["increment"] = new JsonData()));
			Func<string, int> add = key => { inc[key] = (inc.ContainsKey(key) ? inc.GetInt(key) : 0) + amount; return amount; };
			switch (type)
			{
				case "Gold": Gold += add("gold"); return;
				case "Crystal": FreeCrystal += add("free_crystal"); return;
				case "FriendPoint": FriendPoint += add("friend_point"); return;
				case "ElitePoint": ElitePoint += add("elite_point"); return;
				case "AccountExp":
				case "Exp":
					Exp += add("exp");
					Level = Tables.LevelOf("account_level_exp_lists", Exp);
					return;
				case "Ally":
				case "Monster":
					for (int n = 0; n < amount; n++)
						List(reply, tag).Add(AddAlly(id));
					return;
				case "Item":
					type = string.IsNullOrEmpty(subType) ? TypeOfId(id) : subType;
					break;
			}
			if (TableOf(type) == null)
				type = TypeOfId(id);
			AddItem(type, id, amount, reply, tag);
		}

		public void GrantAll(IEnumerable<JsonData> rewards, JsonData reply, string amountKey = "Count", string tag = "items")
		{
			foreach (JsonData r in rewards)
				Grant(r.GetString("Type"), r.GetString("SubType"), r.GetString("Id"), r.GetInt(amountKey), reply, tag);
		}

		#endregion

		#region Hero and allies

		public static JsonData Stat(string id, double value)
		{
			var s = new JsonData();
			s["id"] = id;
			s["value"] = value;
			return s;
		}

		/// <summary>Base stats grow with level and grade; equipped items add their stats.</summary>
		public JsonData Stats(JsonData actor)
		{
			int lv = Math.Max(1, actor.GetInt("level")), grade = Math.Max(1, actor.GetInt("grade"));
			var sums = new Dictionary<string, double> { { "Attack", 10 + 3 * lv + 5 * grade }, { "Defence", 5 + 2 * lv + 3 * grade }, { "Health", 100 + 20 * lv + 30 * grade }, { "Critical", 5 } };
			JsonData look = actor.GetObject("appearance");
			foreach (string slot in Slots)
			{
				JsonData worn = look == null ? null : look[slot] as JsonData;
				JsonData item;
				if (worn != null && worn.ContainsKey("item_id") && Items.TryGetValue(worn.GetString("item_id"), out item))
					foreach (string key in new[] { "main_stats", "sub_stats" })
						foreach (JsonData s in (item.GetArray(key) ?? JsonData.Empty).ListData ?? new List<object>())
							sums[s.GetString("id")] = (sums.ContainsKey(s.GetString("id")) ? sums[s.GetString("id")] : 0) + s.GetFloat("value");
			}
			var stats = JsonData.Empty;
			foreach (var kv in sums)
				stats.Add(Stat(kv.Key, kv.Value));
			return stats;
		}

		public static JsonData SkillList(JsonData row, string key)
		{
			var list = JsonData.Empty;
			foreach (JsonData s in (row.GetArray(key) ?? JsonData.Empty).ListData ?? new List<object>())
			{
				var o = new JsonData();
				o["idx"] = s.GetInt("Index");
				o["lv"] = 1;
				list.Add(o);
			}
			return list;
		}

		public JsonData AddAlly(string allyId)
		{
			JsonData row = Tables.Row("monster_ally_lists", allyId);
			if (row == null)
				throw new ApiError(ApiError.NotFound, "no ally " + allyId);
			var ally = new JsonData();
			ally["type"] = "Ally";
			ally["id"] = allyId;
			ally["item_id"] = NewUid("a");
			ally["created"] = Now;
			ally["exp"] = 0;
			ally["level"] = 1;
			ally["grade"] = Math.Max(1, row.GetInt("Grade"));
			ally["appearance"] = WebApiServer.Obj("costume", WebApiServer.Obj("id", "", "item_id", ""));	// the client reads an ally's costume entry unchecked
			ally["skill_actives"] = SkillList(row, "SkillActives");
			ally["skill_passives"] = SkillList(row, "SkillPassives");
			ally["stats"] = Stats(ally);
			Allies[ally.GetString("item_id")] = ally;
			Owned.Add(allyId);
			return ally;
		}

		/// <summary>The hero or an ally by its char id / ally item_id.</summary>
		public JsonData Actor(string charId)
		{
			JsonData ally;
			if (string.IsNullOrEmpty(charId) || (Character != null && Character.GetString("char_id") == charId))
				return Character;
			if (Allies.TryGetValue(charId, out ally))
				return ally;
			throw new ApiError(ApiError.NotFound, "no ally " + charId);
		}

		/// <summary>Exp with level-ups from the level table; the stats follow.</summary>
		public void AddActorExp(JsonData actor, int exp)
		{
			actor["exp"] = actor.GetInt("exp") + exp;
			actor["level"] = Tables.LevelOf("level_exp_lists", actor.GetInt("exp"));
			actor["stats"] = Stats(actor);
		}

		#endregion

		#region Mail

		public JsonData AddMail(string desc, string goodsType, string id, int amount, int gold, int crystal)
		{
			var mail = new JsonData();
			mail["id"] = NewUid("mail");
			mail["type"] = "System";
			mail["sub_type"] = "";
			mail["desc"] = desc;
			mail["goods_type"] = goodsType;
			var item = new JsonData();
			item["amount"] = amount;
			item["quality"] = "Normal";
			item["id"] = id ?? "";
			item["item_type"] = goodsType;
			item["level"] = 0;
			item["grade"] = 1;
			mail["item"] = item;
			mail["gold"] = gold;
			mail["crystal"] = crystal;
			mail["friend_point"] = 0;
			mail["elite_point"] = 0;
			mail["limited_time"] = DateTime.UtcNow.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss");
			mail["is_new"] = true;
			mail["metadata"] = new JsonData();
			Mails.Add(mail);
			return mail;
		}

		/// <summary>Grants a mail's goods; one that no longer fits stays in the box (InventoryFull).</summary>
		public void ReceiveMail(JsonData mail, JsonData reply)
		{
			JsonData item = mail.GetObject("item");
			string type = mail.GetString("goods_type");
			if (TableOf(type) != null && !HasRoom(type, item.GetString("id")))
				throw new ApiError(ApiError.InventoryFull, "inventory full");
			Mails.Remove(mail);
			Grant("Gold", "", "", mail.GetInt("gold"), reply);
			Grant("Crystal", "", "", mail.GetInt("crystal"), reply);
			if (type != "Gold" && type != "Crystal")
				Grant(type, "", item.GetString("id"), item.GetInt("amount"), reply);
		}

		#endregion
	}
}
