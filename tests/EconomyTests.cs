using System;
using System.Collections.Generic;
using System.Linq;
using ClientCommon;
using fastJSON;
using GameServer;
using OnePF;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Growth, evolution, skills, items, shop, gacha, billing and mail: the game's requests, with the
	/// reply handling of the popups that send them, on a signed-in account.
	/// </summary>
	[Collection("game")]
	public class EconomyTests
	{
		readonly GameHost m_Host;
		public EconomyTests(GameHost host) { m_Host = host; m_Host.SignIn(); }

		Account Server { get { return m_Host.Web.FindByUsn(UserAccount.USN); } }

		(int rcode, JsonData data) Send(Action<Action<int, JsonData>> request)
		{
			int rcode = -1;
			JsonData data = null;
			request((r, d) => { rcode = r; data = d; });
			m_Host.Until(() => rcode != -1, "the reply");
			return (rcode, data);
		}

		// Arranging: the server grants, and the client learns it as its item list would.
		InvenItem Give(string type, string id, int count = 1)
		{
			JsonData json;
			lock (m_Host.Web.StateLock)
				json = JSON.Parse(Server.AddItem(type, id, count, null).ToString());
			InvenItem item = PlayerHeros.JsonToItem(json);
			PlayerInventory.AddItem(item, true);
			return PlayerInventory.GetItemByUID(item.UID);
		}

		CAlly GiveAlly(string id)
		{
			JsonData json;
			lock (m_Host.Web.StateLock)
				json = JSON.Parse(Server.AddAlly(id).ToString());
			CAlly ally = PlayerHeros.JsonToAllyCharacter(json);
			PlayerAllyCharacterList.Add(ally, false);
			return ally;
		}

		void SetWallet(int gold, int crystal)
		{
			lock (m_Host.Web.StateLock)
			{
				Server.Gold = gold;
				Server.FreeCrystal = crystal;
				Server.CashCrystal = 0;
			}
			PlayerHeros.Gold = gold;
			PlayerHeros.FreeCrystal = crystal;
			PlayerHeros.CashCrystal = 0;
		}

		// PopItemGetList.SetDataAndRecv's and PopMailGet's bookkeeping (their icons need prefabs).
		void Receive(JsonData data, params string[] tags)
		{
			var goods = new List<object>();
			PopItemGetList.MakeItemList(data, tags.Length > 0 ? tags : new[] { "items", "list", "inven_items" }, ref goods);
			foreach (object g in goods)
				if (g is InvenItem)
					PlayerInventory.AddItem((InvenItem)g);
				else
					PlayerAllyCharacterList.Add((CAlly)g);
			PlayerHeros.Account.SetData(data.GetObject("account"), true);
		}

		int Count(string materialId)
		{
			return PlayerInventory.GetMaterialCount(materialId);
		}

		[Fact]
		public void HeroGrowthSpendsExpMaterialAndGold()
		{
			CPlayer hero = PlayerHeros.Player;
			SetWallet(3000, 0);
			InvenItem potion = Give("Material", "exp_potion_1");
			int potions = potion.Count, exp = hero.Status.EXP;
			potion.Count--;	// GrowUpSlot takes one a press
			var (rcode, data) = Send(cb => ClientNet.webServer.REQ_CharGrow(hero, potion.UID, 1, cb));
			Assert.Equal(0, rcode);
			// GrowUpSlot.StartReinforce's handling
			PlayerHeros.Account.SetData(data.GetObject("account"));
			UI_Utill.MakeDeleteItemList(data);
			JsonData json = data.GetObject("character");
			hero.Status.EXP = json.GetInt("exp");
			hero.Status.LV = json.GetInt("level");
			PlayerHeros.UpdateCharStat(hero, json.GetArray("stats"));

			Assert.Equal(exp + 100, hero.Status.EXP);
			Assert.Equal(LevelExpData.GetLvFromExp(hero.Status.EXP), hero.Status.LV);
			Assert.Equal(2000, PlayerHeros.Gold);	// 100 exp at EXP_GROW_CHARGE_CONST 10
			Assert.Equal(potions - 1, Count("exp_potion_1"));
		}

		[Fact]
		public void AllyEvolutionSpendsNextGradeSoulstonesAndGold()
		{
			CAlly ally = GiveAlly("A001");
			SoulStoneInfo cost = SoulStoneData.GetData(ally.Status.GRADE + 1);
			SetWallet(cost.EvolveGold + 100, 0);
			int stones = Give("Material", "soul_a001", cost.EvolveSoulstone).Count;
			var (rcode, data) = Send(cb => ClientNet.webServer.REQ_Evolve(ally, cb));
			Assert.Equal(0, rcode);
			// PopEvolutionConfirm.OnClickOk's handling
			PlayerHeros.Account.SetData(data.GetObject("account"), true);
			PlayerHeros.JsonToAllyCharacter(data.GetObject("ally"), true, ally);
			UI_Utill.MakeDeleteItemList(data, true);

			Assert.Equal(2, ally.Status.GRADE);
			Assert.Equal(100, PlayerHeros.Gold);
			Assert.Equal(stones - cost.EvolveSoulstone, Count("soul_a001"));
		}

		[Fact]
		public void SkillUpgradeRaisesTheHeroSkill()
		{
			CPlayer hero = PlayerHeros.Player;
			CSkill skill = hero.Skill.ActiveSkills.Values.First();
			int level = skill.Level;
			SkillUpgradeChargeInfo cost = SkillUpgradeChargeData.GetData(level + 1);
			SetWallet(5000, 0);
			int books = Give("Material", "skill_book_1", 5).Count;
			var (rcode, data) = Send(cb => ClientNet.webServer.REQ_SkillUpgrade(hero, skill.SkillInfo.ActivationType, skill.Index.ToString(), cb));
			Assert.Equal(0, rcode);
			// PopSkillUpgrade.OnClickUpgrade's handling
			UI_Utill.MakeDeleteItemList(data, true);
			PlayerHeros.Account.SetData(data.GetObject("account"), true);
			PlayerHeros.HeroSkillSetting(hero, data.GetObject("character"));

			Assert.Equal(level + 1, hero.Skill.GetActiveSkill(skill.Index).Level);
			Assert.Equal(5000 - cost.Gold, PlayerHeros.Gold);
			Assert.Equal(books - cost.Materials[0].Count, Count("skill_book_1"));
		}

		[Fact]
		public void ItemListLoadsEveryPage()
		{
			var extra = new List<string>();
			lock (m_Host.Web.StateLock)
				while (Server.Items.Values.Count(i => i.GetString("type") == "Weapon") <= 30)
					extra.Add(Server.AddItem("Weapon", "w_archer_1", 1, null).GetString("item_id"));
			try
			{
				GiveAlly("A002");
				var (rcode, login) = Send(cb => ClientNet.webServer.REQ_CharacterLogin(cb));
				Assert.Equal(0, rcode);
				PlayerInventory.Clear();
				PlayerAllyCharacterList.Clear();
				bool loaded = false;
				PlayerHeros.InitializePlayer(login, () => loaded = true);	// equipment, materials and allies, page by page
				m_Host.Until(() => loaded, "the item and ally lists");

				lock (m_Host.Web.StateLock)
				{
					Assert.Equal(Server.Items.Keys.OrderBy(k => k), PlayerInventory.InvenItemList.Select(i => i.UID).OrderBy(k => k));
					Assert.Equal(Server.Allies.Keys.OrderBy(k => k), PlayerAllyCharacterList.AllyCharacterList.Select(a => a.Status.CHARID).OrderBy(k => k));
				}
				Assert.NotNull(PlayerHeros.Player.GetEquipedItem(EquipSlot.Weapon));
			}
			finally
			{
				lock (m_Host.Web.StateLock)
					extra.ForEach(uid => Server.Items.Remove(uid));
				extra.ForEach(PlayerInventory.RemoveItem);
			}
		}

		[Fact]
		public void ItemUpgradeRaisesTheLevelForGoldAndStones()
		{
			var weapon = (WeaponItem)Give("Weapon", "w_archer_1");
			ItemUpgradeGradeInfo cost = ItemUpgradeData.GetData(weapon.ItemLv + 1, weapon.Grade);
			int gold = PopItemReinforce.calcReinforcePrice(weapon);
			SetWallet(gold + 50, 0);
			Give("Material", "upgrade_stone_1", cost.Materials[0].Count);
			var (rcode, data) = Send(cb => ClientNet.webServer.REQ_ItemUpgrade(weapon.UID, string.Empty, cb));
			Assert.Equal(0, rcode);
			// PopItemReinforce.OnClickReinforce's handling
			UI_Utill.MakeDeleteItemList(data);
			PlayerHeros.Account.SetData(data.GetObject("account"));
			PlayerHeros.JsonToEquipItem<WeaponItem>(data.GetObject("item"), weapon);

			Assert.Equal(2, weapon.ItemLv);
			Assert.Equal(50, PlayerHeros.Gold);
		}

		[Fact]
		public void SaleTurnsItemsIntoGold()
		{
			SetWallet(0, 0);
			InvenItem weapon = Give("Weapon", "w_archer_1");
			InvenItem bread = Give("Material", "rye_bread", 5);
			int left = bread.Count - 2;
			var (rcode, data) = Send(cb => ClientNet.webServer.REQ_ItemSellOne(weapon, 1, cb));
			Assert.Equal(0, rcode);
			// PopEquipItemInfo.OnClickSell's handling
			PlayerInventory.RemoveItem(weapon.UID);
			Receive(data);
			int gold = PlayerHeros.Gold;
			(rcode, data) = Send(cb => ClientNet.webServer.REQ_ItemSellOne(bread, 2, cb));
			Assert.Equal(0, rcode);
			// PopSellMaterialItem.OnClickSell's handling
			PlayerInventory.RemoveMaterialItem(bread.UID, 2);
			Receive(data);

			Assert.Null(PlayerInventory.GetItemByUID(weapon.UID));
			Assert.Equal(weapon.GetPrice(), gold);
			Assert.Equal(gold + 2 * bread.GetStaticInfo().SalePrice, PlayerHeros.Gold);
			Assert.Equal(left, Count("rye_bread"));
		}

		[Fact]
		public void EquipChangePutsTheItemOnTheHero()
		{
			CPlayer hero = PlayerHeros.Player;
			var weapon = (EquipInvenItem)Give("Weapon", hero.GetEquipedItem(EquipSlot.Weapon).Id);
			var equipInfo = new GameObject("equip").AddComponent<DetailInfo_EquipInfo>();
			equipInfo.Initialize(hero);
			int rcode = -1;
			equipInfo.EquipItem(weapon, (r, d) => rcode = r);
			m_Host.Until(() => rcode != -1, "the equip reply");

			Assert.Equal(0, rcode);
			Assert.Same(weapon, hero.GetEquipedItem(EquipSlot.Weapon));
			Assert.True(weapon.is_equip);
			Assert.Same(hero, weapon.GetEquipedActor());
		}

		[Fact]
		public void ShopListsItsStockAndSellsForGold()
		{
			SetWallet(1000, 0);
			var (rcode, listed) = Send(cb => ClientNet.webServer.REQ_ShopList("ItemShop", cb));
			Assert.Equal(0, rcode);
			// ShopProductList.OnRecv's handling
			JsonData rows = listed.ListData.Cast<JsonData>().First(c => c.GetString("category_id") == "ItemShop").GetObject("list");
			var slot = new ShopItemInfo();
			((JsonData)rows[0]).FillObject(slot);
			Assert.True(slot.quantity > 0);
			ProductInfo product = ProductData.GetData(slot.product_id);
			int held = Count(product.Items[0].Id);
			JsonData data;
			(rcode, data) = Send(cb => ClientNet.webServer.REQ_ShopBuy("ItemShop", slot.product_id, slot.product_idx, cb));
			Assert.Equal(0, rcode);
			// ShopProductCard.BuyProduct's handling, goods in place
			Receive(data);

			Assert.Equal(held + product.Items[0].Amount, Count(product.Items[0].Id));
			Assert.Equal(1000 - product.Prices[0].Price, PlayerHeros.Gold);
		}

		[Fact]
		public void GachaDrawsForCrystals()
		{
			SetWallet(0, 100);
			GachaProductInfo once = GachaProductData.GetData("Weapon_Once");
			int weapons = PlayerInventory.MakeWeaponList().Count;
			var (rcode, data) = Send(cb => ClientNet.webServer.REQ_Gacha(once.GachaId, once.Id, string.Empty, cb));
			Assert.Equal(0, rcode);
			// PopGacha.SetResultPop's handling
			Receive(data);

			Assert.Equal(100 - once.Cost, PlayerHeros.Crystal);
			Assert.Equal(weapons + 1, PlayerInventory.MakeWeaponList().Count);
		}

		[Fact]
		public void MailListAndReceiveGrantTheGoods()
		{
			SetWallet(0, 0);
			string mailId;
			lock (m_Host.Web.StateLock)
				mailId = Server.AddMail("gift", "Material", "rye_bread", 3, 500, 0).GetString("id");
			int bread = Count("rye_bread");
			// PopPost.GetAllMailList's handling, page by page
			var mails = new List<PopPost.PostMsg>();
			for (int page = 1, pages = 1; page <= pages; page++)
			{
				var (r, d) = Send(cb => ClientNet.webServer.REQ_MailList(page, 10, cb));
				foreach (JsonData m in d.GetArray("list").ListData)
				{
					var msg = new PopPost.PostMsg { MetaData = m.GetObject("metadata") };
					m.FillObject(msg);
					mails.Add(msg);
				}
				pages = d.GetInt("pages");
			}
			PopPost.PostMsg gift = mails.Single(m => m.id == mailId);
			Assert.Equal(500, gift.gold);

			var (rcode, data) = Send(cb => ClientNet.webServer.REQ_MailReceive(gift.id, cb));
			Assert.Equal(0, rcode);
			Receive(data, "items", "list");	// PopPost.OnClickRecv through PopMailGet.SetDataAndRecv

			Assert.Equal(500, PlayerHeros.Gold);
			Assert.Equal(bread + 3, Count("rye_bread"));
		}

		[Fact]
		public void BillingAnswersUnpaidAndGrantsNothing()
		{
			SetWallet(0, 0);
			CashProductInfo cash = CashProductData.GetData("Crystal_100");
			PurchaseResult? result = null;
			// The store has nothing paid; then a receipt the server cannot verify.
			ShopProductCard.CheckGuestBuy(cash, r => result = r);
			m_Host.Until(() => result != null, "the purchase result");
			Assert.Equal(PurchaseResult.PurchaseFail, result);
			result = null;
			OpenIAB.SetTestPurchase(cash.StoreCode, "{\"orderId\":\"test\"}", "signature");
			ShopProductCard.CheckGuestBuy(cash, r => result = r);
			m_Host.Until(() => result != null, "the purchase result");
			Assert.Equal(PurchaseResult.PurchaseFail, result);
			Assert.Empty(OpenIAB.Consumed);
			// Cash products are not sold for goods either.
			Assert.Equal(ApiError.Unpaid, Send(cb => ClientNet.webServer.REQ_ShopBuy(cash.CategoryId, cash.Id, 0, cb)).rcode);
			Assert.Equal(ApiError.Unpaid, Send(cb => ClientNet.webServer.REQ_BillingTest(cash.Id, cb)).rcode);
			Assert.Equal(0, PlayerHeros.Crystal);
		}

		[Fact]
		public void ShortGoldCrystalsOrMaterialsAreRefused()
		{
			SetWallet(0, 0);
			InvenItem potion = Give("Material", "exp_potion_1");
			var weapon = (WeaponItem)Give("Weapon", "w_archer_1");
			Give("Material", "upgrade_stone_1", 50);
			CSkill skill = PlayerHeros.Player.Skill.ActiveSkills.Values.First();
			string books;
			lock (m_Host.Web.StateLock)
				Server.Items.Remove(books = Server.FindMaterial("skill_book_1")?.GetString("item_id") ?? "");
			PlayerInventory.RemoveItem(books);

			Assert.Equal(ApiError.NotEnoughGold, Send(cb => ClientNet.webServer.REQ_CharGrow(PlayerHeros.Player, potion.UID, 1, cb)).rcode);
			Assert.Equal(ApiError.NotEnoughGold, Send(cb => ClientNet.webServer.REQ_ItemUpgrade(weapon.UID, string.Empty, cb)).rcode);
			Assert.Equal(ApiError.NotEnoughCrystal, Send(cb => ClientNet.webServer.REQ_Gacha("Weapon", "Weapon_Once", string.Empty, cb)).rcode);
			SetWallet(10000, 0);
			Assert.Equal(ApiError.MaterialLack, Send(cb => ClientNet.webServer.REQ_SkillUpgrade(PlayerHeros.Player, skill.SkillInfo.ActivationType, skill.Index.ToString(), cb)).rcode);
			// Nothing was taken: the growth and the upgrade go through once paid for.
			Assert.Equal(0, Send(cb => ClientNet.webServer.REQ_CharGrow(PlayerHeros.Player, potion.UID, 1, cb)).rcode);
			var (rcode, data) = Send(cb => ClientNet.webServer.REQ_ItemUpgrade(weapon.UID, string.Empty, cb));
			Assert.Equal(2, data.GetObject("item").GetInt("level"));
		}

		[Fact]
		public void FullInventorySendsGoodsToMailAndKeepsTheMail()
		{
			SetWallet(0, 100);
			var fillers = new List<string>();
			lock (m_Host.Web.StateLock)
				while (Server.HasRoom("Weapon", "w_archer_1"))
					fillers.Add(Server.AddItem("Weapon", "w_archer_1", 1, null).GetString("item_id"));
			try
			{
				int weapons = PlayerInventory.MakeWeaponList().Count;
				var (rcode, data) = Send(cb => ClientNet.webServer.REQ_Gacha("Weapon", "Weapon_Once", string.Empty, cb));
				Assert.Equal(0, rcode);
				Receive(data);
				Assert.Equal(weapons, PlayerInventory.MakeWeaponList().Count);
				Assert.Equal(1, data.GetObject("mail_items").Count);

				string mailId;
				lock (m_Host.Web.StateLock)
					mailId = Server.Mails.Last().GetString("id");
				Assert.Equal(ApiError.InventoryFull, Send(cb => ClientNet.webServer.REQ_MailReceive(mailId, cb)).rcode);
				lock (m_Host.Web.StateLock)
					Assert.Contains(Server.Mails, m => m.GetString("id") == mailId);
			}
			finally
			{
				lock (m_Host.Web.StateLock)
					fillers.ForEach(uid => Server.Items.Remove(uid));
			}
		}

		[Fact]
		public void FreeGachaOncePerDayAndLockedOrWornItemsAreNotSold()
		{
			SetWallet(0, 0);
			var (rcode, data) = Send(cb => ClientNet.webServer.REQ_GachaFree("Ally", "Ally_Free", string.Empty, true, cb));
			Assert.Equal(0, rcode);
			Receive(data);
			JsonData shown = (JsonData)data.GetArray("show_gachas")[0];	// a new ally, or an owned one's soulstones
			Assert.True(shown.GetString("sub_id") == "" ? PlayerAllyCharacterList.FindByID(shown.GetString("id")) != null : Count(shown.GetString("sub_id")) > 0);
			Assert.Equal(ApiError.InvalidRequest, Send(cb => ClientNet.webServer.REQ_GachaFree("Ally", "Ally_Free", string.Empty, true, cb)).rcode);

			InvenItem weapon = Give("Weapon", "w_archer_1");
			Assert.Equal(0, Send(cb => ClientNet.webServer.REQ_ItemLock("Weapon", weapon.UID, true, cb)).rcode);
			Assert.NotEqual(0, Send(cb => ClientNet.webServer.REQ_ItemSellOne(weapon, 1, cb)).rcode);
			EquipInvenItem worn = PlayerHeros.Player.GetEquipedItem(EquipSlot.Armor_Body);
			Assert.NotEqual(0, Send(cb => ClientNet.webServer.REQ_ItemSellOne(worn, 1, cb)).rcode);
			Assert.Equal(0, PlayerHeros.Gold);
		}
	}
}
