// Stand-in for the game's server: shop, gacha, billing (always unpaid), events and achievements of the web API.
using System;
using System.Collections.Generic;
using System.Linq;
using fastJSON;

namespace GameServer
{
	public partial class WebApiServer
	{
		private readonly Random m_Random = new Random();

		/// <summary>The client's item-shop names and the product/category table ids they sell.</summary>
		private static readonly Dictionary<string, string[]> ItemShops = new Dictionary<string, string[]>
		{
			{ "ItemShop", new[] { "ETC", "ItemShop" } }, { "FriendShop", new[] { "Friend", "Friend" } }, { "EliteShop", new[] { "Help", "Help" } },
		};
		private const int ShopSlots = 6;

		/// <summary>An item shop's stock: its products, 1 to 3 of each, until renewed.</summary>
		private JsonData Stock(Account acc, string category, bool renew)
		{
			JsonData stock;
			if (!renew && acc.Shops.TryGetValue(category, out stock))
				return stock;
			var products = Tables.Rows("product_lists").Where(p => p.GetString("CategoryId") == ItemShops[category][0]).ToList();
			var list = JsonData.Empty;
			for (int i = 0; i < Math.Min(ShopSlots, products.Count); i++)
				list.Add(Obj("product_idx", i, "product_id", products[i].GetString("Id"), "quantity", 1 + m_Random.Next(3), "quality", "Normal"));
			JsonData row = Tables.Row("shop_category_lists", ItemShops[category][1]);
			int hour = DateTime.Now.Hour;
			var hours = row == null ? new List<int> { 0 } : row.GetArray("RenewHours").ListData.Select(h => Convert.ToInt32(h)).OrderBy(h => h).ToList();
			int next = hours.FirstOrDefault(h => h > hour, hours[0] + 24);
			int step;
			acc.ShopRenewSteps.TryGetValue(category, out step);
			stock = Obj("category_id", category, "list", list, "next_renew_time", DateTime.Today.AddHours(next).ToString("yyyy-MM-dd HH:mm:ss"), "next_renew_step", step);
			acc.Shops[category] = stock;
			return stock;
		}

		private static JsonData Price(JsonData product)
		{
			JsonData prices = product.GetArray("Prices");
			return prices == null || prices.Count == 0 ? Obj("Type", "Gold", "Price", 0) : (JsonData)prices[0];
		}

		private void RegisterShop()
		{
			Route("/shop/list", r =>
			{
				Account acc = Player(r);
				var result = JsonData.Empty;
				foreach (string category in r.Json("category_ids").ListData.Cast<string>())
				{
					if (ItemShops.ContainsKey(category))
					{
						result.Add(Stock(acc, category, false));
						continue;
					}
					var rows = Tables.Rows("product_lists").Concat(Tables.Rows("cash_product_lists")).Where(p => p.GetString("CategoryId") == category);
					result.Add(Obj("category_id", category, "list", Arr(rows.Select(p => (object)Obj("product_id", p.GetString("Id"), "product_status", "Active",
						"discount_rate", 0, "daily_count", 0, "is_first_buy", acc.PaymentCount == 0)))));
				}
				return result;
			});
			// Goods for the price; cash products are sold through billing only.
			Route("/shop/buy", r =>
			{
				Account acc = Player(r);
				string category = r.Str("category_id");
				JsonData product = Tables.Row("product_lists", r.Str("product_id"));
				if (product == null)
				{
					if (Tables.Row("cash_product_lists", r.Str("product_id")) != null)
						throw new ApiError(ApiError.Unpaid, "cash products are bought through billing; no purchase was made");
					throw new ApiError(ApiError.NotFound, "no product " + r.Str("product_id"));
				}
				JsonData slot = null;
				if (ItemShops.ContainsKey(category))
				{
					slot = Stock(acc, category, false).GetArray("list").ListData.Cast<JsonData>()
						.FirstOrDefault(s => s.GetInt("product_idx") == r.Int("product_idx", -1) && s.GetString("product_id") == product.GetString("Id"));
					if (slot == null || slot.GetInt("quantity") <= 0)
						throw new ApiError(ApiError.InvalidRequest, "sold out");
				}
				JsonData price = Price(product);
				acc.Pay(price.GetString("Type"), price.GetInt("Price"));
				if (slot != null)
					slot["quantity"] = slot.GetInt("quantity") - 1;
				var reply = new JsonData();
				acc.GrantAll(Costs(product, "Items"), reply, "Amount", "list");
				reply["is_send_mail"] = reply.ContainsKey("mail_items");
				reply["account"] = acc.ToJson();
				return reply;
			});
			Route("/shop/renew", r =>
			{
				Account acc = Player(r);
				string category = r.Str("category_id");
				if (!ItemShops.ContainsKey(category))
					throw new ApiError(ApiError.InvalidRequest, "not renewable");
				int step;
				acc.ShopRenewSteps.TryGetValue(category, out step);
				JsonData pay = Tables.Rows("shop_renew_pay_lists").LastOrDefault(p => p.GetInt("Step") <= step);
				acc.Pay("Crystal", pay == null ? 0 : pay.GetInt("Cost"));
				acc.ShopRenewSteps[category] = step + 1;
				return Obj("products", Stock(acc, category, true), "account", acc.ToJson());
			});

			Route("/shop/gacha", r => Gacha(r, "Paid"));
			Route("/shop/gachaFree", r => Gacha(r, "Free"));
			Route("/shop/gachaTicket", r => Gacha(r, "Ticket"));
			Route("/shop/gachaStep", r => Obj("gacha_step", Arr(Player(r).GachaSteps.Select(s =>
				(object)Obj("gacha_id", s.Key.Split('/')[0], "product_id", s.Key.Split('/')[1], "step", s.Value)))));
			// A helper card offered after a battle: the code the real-time service handed out, paid as its product.
			Route("/helper/selectCard", r =>
			{
				Account acc = Player(r);
				if (string.IsNullOrEmpty(acc.HelperGachaCode) || acc.HelperGachaCode != r.Str("helper_gacha_code"))
					throw new ApiError(ApiError.InvalidRequest, "no helper card offered");
				JsonData product = Tables.Row("product_lists", r.Str("product_id"));	// the card picked of the Help products offered
				if (product == null || product.GetString("CategoryId") != "Help")
					throw new ApiError(ApiError.NotFound, "no help card " + r.Str("product_id"));
				acc.HelperGachaCode = null;
				var reply = new JsonData();
				acc.GrantAll(Costs(product, "Items"), reply, "Amount", "list");
				reply["account"] = acc.ToJson();
				return reply;
			});

			// The stand-in has no store to verify a receipt with: nothing is ever paid.
			Route("/billing/paymentRequest", r =>
			{
				Account acc = Player(r);
				acc.PaymentCode = NewToken();
				return Obj("payment_code", acc.PaymentCode);
			});
			Route("/billing/paymentCheck", r =>
			{
				Player(r);
				if (Tables.Row("cash_product_lists", r.Str("product_id")) == null)
					throw new ApiError(ApiError.NotFound, "no product " + r.Str("product_id"));
				return Obj("product_id", r.Str("product_id"), "is_paid", false, "buy_count", 0);
			});
			Route("/billing/google", r =>
			{
				Account acc = Player(r);
				if (acc.PaymentCode == null || acc.PaymentCode != r.Str("payment_code"))
					throw new ApiError(ApiError.InvalidRequest, "unknown payment code");
				throw new ApiError(ApiError.Unpaid, "receipt not verified; no purchase was made");
			});
			Route("/test/billing", r => { Player(r); throw new ApiError(ApiError.Unpaid, "no purchase was made"); });

			// An attendance row of step cards is the daily attendance (its popup pages the steps), one of a single card an event's (its popup reads that card).
			Route("/event/list", r => Arr(Tables.Rows("event_attend_lists").Select(e => (object)Obj("id", "ev_" + e.GetString("Id"), "type", Costs(e, "Cards").Count() > 1 ? "DailyAttend" : "EventAttend",
				"status", "Active", "start_date", DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss"), "end_date", DateTime.Today.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss"),
				"ui_banner", Obj("is_display", false), "ribbon_banner", Obj("is_display", false), "metadata", Obj("AttendId", e.GetString("Id"))))));
			// One step of the attendance cards a day; its reward goes to the post box on the first visit of the day.
			Route("/event/attend", r =>
			{
				Account acc = Player(r);
				string eventId = r.Str("event_id");
				JsonData row = eventId.StartsWith("ev_") ? Tables.Row("event_attend_lists", eventId.Substring(3)) : null;
				if (row == null)
					throw new ApiError(ApiError.NotFound, "no event " + eventId);
				var days = Costs(row, "Cards").SelectMany(c => Costs(c, "Rewards").Select(d => new { Step = c.GetInt("Step"), Reward = d })).ToList();
				int done;
				acc.AttendDays.TryGetValue(eventId, out done);
				DateTime at;
				bool today = acc.AttendAt.TryGetValue(eventId, out at) && at.Date == DateTime.UtcNow.Date;
				var reply = new JsonData();
				if (!today && done < days.Count)
				{
					JsonData reward = days[done].Reward;
					string type = reward.GetString("Type");
					int amount = reward.GetInt("Amount");
					acc.AddMail(row.GetString("Title"), type == "Item" ? reward.GetString("SubType") : type, reward.GetString("Id"),
						type == "Gold" || type == "Crystal" ? 0 : amount, type == "Gold" ? amount : 0, type == "Crystal" ? amount : 0);
					acc.AttendDays[eventId] = ++done;
					acc.AttendAt[eventId] = DateTime.UtcNow;
				}
				var cards = JsonData.Empty;
				int n = 0;
				foreach (var card in days.GroupBy(d => d.Step))
					cards.Add(Obj("step", card.Key, "dailys", Arr(card.Select(d => { n++; return (object)Obj("daily", d.Reward.GetInt("Daily"), "is_reward", n <= done, "is_today", n == done && acc.AttendAt.ContainsKey(eventId) && acc.AttendAt[eventId].Date == DateTime.UtcNow.Date); }))));
				reply["event_id"] = eventId;
				reply["attend_id"] = row.GetString("Id");
				reply["cards"] = cards;
				reply["account"] = acc.ToJson();
				return reply;
			});

			Route("/achievement/list", r => Arr(Achievements(Player(r))));
			Route("/achievement/reward", r =>
			{
				Account acc = Player(r);
				JsonData a = Achievements(acc).FirstOrDefault(x => x.GetString("id") == r.Str("achievement_id"));
				if (a == null || !a.GetBool("is_completed") || a.GetBool("is_rewarded"))
					throw new ApiError(ApiError.InvalidRequest, "no reward to take");
				acc.AchievementsRewarded.Add(a.GetString("id"));
				var reply = new JsonData();
				acc.GrantAll(Costs(Tables.Row("achievement_lists", a.GetString("id")), "Rewards"), reply);
				reply["account"] = acc.ToJson();
				return reply;
			});
		}

		/// <summary>Daily: the row's Count of battles won today; Ally: its Count of allies; others are reached by no play the stand-in tracks.</summary>
		private List<JsonData> Achievements(Account acc)
		{
			return Tables.Rows("achievement_lists").Select(a =>
			{
				string type = a.GetString("Type");
				bool done = type == "Daily" ? acc.KillsToday >= a.GetInt("Count") : type == "Ally" ? acc.Allies.Count >= a.GetInt("Count") : false;
				return Obj("id", a.GetString("Id"), "type", type, "is_completed", done, "is_rewarded", acc.AchievementsRewarded.Contains(a.GetString("Id")));
			}).ToList();
		}

		/// <summary>
		/// Pulls of a gacha's product (its kind): Ten gives ten, others one; Rare/ThreeGrade/FourGrade only draw
		/// rows of at least that grade. The day's free pull is the single one; products costing nothing are
		/// drawn with tickets. An ally already owned turns into its soulstones.
		/// </summary>
		private object Gacha(WebRequest r, string kind)
		{
			Account acc = Player(r);
			JsonData product = Tables.Rows("gacha_product_lists").FirstOrDefault(p => p.GetString("GachaId") == r.Str("gacha_id") && p.GetString("Id") == r.Str("product_id"));
			if (product == null)
				throw new ApiError(ApiError.NotFound, "no gacha product " + r.Str("product_id"));
			string gacha = product.GetString("GachaId"), type = product.GetString("Type");
			if (kind == "Free")
			{
				DateTime at;
				if (type != "Once" || (acc.FreeGachaAt.TryGetValue(gacha, out at) && at > DateTime.UtcNow))
					throw new ApiError(ApiError.InvalidRequest, "no free pull now");
				acc.FreeGachaAt[gacha] = DateTime.UtcNow.AddDays(1);
			}
			else if (kind == "Ticket")
			{
				int tickets;
				string ticket = (type == "FourGrade" ? "FourGradeTicket" : "FreeTicket") + gacha;	// the account's ticket kinds, as the client names them
				if (!acc.Tickets.TryGetValue(ticket, out tickets) || tickets <= 0)
					throw new ApiError(ApiError.InvalidRequest, "no ticket");
				acc.Tickets[ticket] = tickets - 1;
			}
			else
			{
				if (product.GetInt("Cost") <= 0)
					throw new ApiError(ApiError.InvalidRequest, "a ticket product");
				acc.Pay("Crystal", product.GetInt("Cost"));
				int step;
				acc.GachaSteps.TryGetValue(gacha + "/" + product.GetString("Id"), out step);
				acc.GachaSteps[gacha + "/" + product.GetString("Id")] = step + 1;
			}
			int minGrade = type == "FourGrade" ? 4 : type == "ThreeGrade" ? 3 : type == "Rare" ? 2 : 1;
			bool allies = gacha == "Ally" || gacha == "Collabo";
			string table = allies ? "monster_ally_lists" : Account.TableOf(gacha);
			var pool = Tables.Rows(table).Where(x => !allies || (gacha == "Collabo" ? x.GetString("CollaboId") == r.Str("collabo_id") : string.IsNullOrEmpty(x.GetString("CollaboId")))).ToList();
			if (allies && r.Bool("own_ally_exclude") && pool.Any(x => acc.Allies.Values.All(a => a.GetString("id") != x.GetString("Id"))))
				pool = pool.Where(x => acc.Allies.Values.All(a => a.GetString("id") != x.GetString("Id"))).ToList();
			if (pool.Count == 0)
				pool = Tables.Rows(table);
			var best = pool.Where(x => x.GetInt("Grade") >= minGrade).ToList();
			if (best.Count > 0)
				pool = best;
			var reply = new JsonData();
			var show = JsonData.Empty;
			for (int n = type == "Ten" ? 10 : 1; n > 0; n--)
			{
				JsonData row = pool[m_Random.Next(pool.Count)];
				string id = row.GetString("Id");
				if (!allies)
				{
					acc.AddItem(gacha, id, 1, reply, "list");
					show.Add(Obj("id", id, "sub_id", "", "add_count", 0));
				}
				else if (acc.Allies.Values.Any(a => a.GetString("id") == id) && SoulstoneOf(id) != "")
				{
					JsonData stone = Tables.Rows("soulstone_lists").FirstOrDefault(s => s.GetInt("Grade") == Math.Max(1, row.GetInt("Grade")));
					int count = stone == null ? 1 : stone.GetInt("SummonSoulstone");
					bool room = acc.HasRoom("Material", SoulstoneOf(id));
					acc.AddItem("Material", SoulstoneOf(id), count, reply, "list");
					show.Add(Obj("id", id, "sub_id", SoulstoneOf(id), "add_count", count, "is_inven", room, "is_mail", !room));
				}
				else
				{
					Account.List(reply, "list").Add(acc.AddAlly(id));
					show.Add(Obj("id", id, "sub_id", "", "add_count", 0));
				}
			}
			reply["show_gachas"] = show;
			reply["account"] = acc.ToJson();
			return reply;
		}
	}
}
