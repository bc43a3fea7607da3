using System;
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
	/// Heroes, items, shop, gacha, mail and packages on a signed-in account, through their screens:
	/// the Lobby's button, the popup it opens, the handlers its buttons are wired to.
	/// </summary>
	[Collection("game")]
	public class EconomyTests
	{
		readonly GameHost m_Host;
		public EconomyTests(GameHost host) { m_Host = host; m_Host.SignIn(); }

		Account Server { get { return m_Host.Web.FindByUsn(UserAccount.USN); } }

		/// <summary>The Lobby, entered afresh; the popups of its entry (attendance, notice ...) closed as a player does.</summary>
		LobbyUIPanel Lobby()
		{
			bool init = false;
			EventManager.addEventListener("LobbyScene init", e => { init = true; EventManager.removeEventListener(e); });
			m_Host.Until(() => !AutoFade.isFading, "the last screen's fade");
			AutoFade.LoadLevelWithLoadingScene("Lobby", 0, 1f, 0, Color.black, null);
			m_Host.Until(() =>
			{
				A2X_UI_Base top = A2X_UI_Base.UIList.LastOrDefault(ui => ui.UseBackKey && ui.gameObject.activeInHierarchy);
				if (!init && !AutoFade.isFading && top != null && Time.frameCount % 10 == 0)
					top.OnClosePopup();	// the newest one, by its close button
				return init;
			}, "the Lobby");
			return LobbyUIPanel.instance;
		}

		T Opened<T>(string what, Func<T, bool> match = null) where T : Component
		{
			T found = null;
			m_Host.Until(() => (found = UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(t => match == null || match(t))) != null && !AutoFade.isFading, what);
			return found;
		}

		void Frames(int n = 30) { UnityHost.Run(n); }

		// The end of the gacha room's clip (a draw, Evolve_Result): its animation event, which the engine stand-in does not play.
		void GachaClipEnd()
		{
			m_Host.Until(() => GachaScene.Instance != null && !AutoFade.isFading, "the gacha room");
			Frames(5);
			GachaScene.Instance.m_Animator.GetComponent<GachAniEvent>().OnGachaOneEnd();
		}

		// The end of the alchemy (skill upgrade) or forge (item upgrade) room's clip, then the result popup closed.
		void ResultAfterClip<TResult>(Func<Animator> room) where TResult : A2X_UI_Base
		{
			m_Host.Until(() => room() != null && !AutoFade.isFading, "the room's clip");
			Frames(5);
			room().GetComponent<CustomAnimationEvent>().OnAnimationFinish();
			Opened<TResult>("the result").OnClosePopup();
			m_Host.Until(() => UnityEngine.Object.FindObjectOfType<TResult>() == null && !AutoFade.isFading, "the result closed");
		}

		// A toggle checked (or cleared), its handler run as NGUI runs onChange.
		static void Check(UIToggle toggle, Action handler, bool value = true)
		{
			toggle.value = value;
			UIToggle previous = UIToggle.current;
			UIToggle.current = toggle;
			try { handler(); }
			finally { UIToggle.current = previous; }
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

		// A button pressed: NGUI sets UIButton.current to it while its onClick runs.
		static void Press(GameObject button, Action handler)
		{
			UIButton previous = UIButton.current;
			UIButton.current = button.GetComponent<UIButton>();
			try { handler(); }
			finally { UIButton.current = previous; }
		}

		// A tab told by its caption (the prefab's label under the toggle, here given its text).
		static void Tab(UIToggle toggle, string captionKey, Action handler)
		{
			UI_Utill.GetComponentRecursively<UILabel>(toggle.gameObject).text = LM.Tr(captionKey);
			Check(toggle, handler);
		}

		void Ok() { Opened<PopTitleMsgBox>("the message box").OnOK(); }

		int Count(string materialId) { return PlayerInventory.GetMaterialCount(materialId); }

		/// <summary>MyInfo from the Lobby, then the actor's detail (the long press on the actor there).</summary>
		PopMyDetailInfo Detail(CAlly actor)
		{
			Lobby().OnBtnMyInfo();
			MyInfo info = Opened<MyInfo>("MyInfo");
			PopMyDetailInfo.Pop(actor, info.gameObject);
			return Opened<PopMyDetailInfo>("the detail");
		}

		[Fact]
		public void HeroGrowthSpendsAnExpPotionAndGold()
		{
			m_Host.Start(newDevice: true);	// a new hero, below the top level whatever the other tests' duels gave
			m_Host.SignIn();
			CPlayer hero = PlayerHeros.Player;
			int exp = hero.Status.EXP;
			PopMyDetailInfo detail = Detail(hero);
			SetWallet(1500, 0);	// one potion: 100 exp at 10 gold each
			int potions = Give("Material", "exp_potion_1", 2).Count;
			Check(detail.m_GrowUpToggle, detail.OnToggleReinforce);
			GrowUpSlot slot = detail.m_GrowUpList.m_ListView.GetItem(0).GetComponent<GrowUpSlot>();
			slot.On_Click();
			m_Host.Until(() => hero.Status.EXP != exp, "the growth");

			Assert.Equal(exp + 100, hero.Status.EXP);
			Assert.Equal(500, PlayerHeros.Gold);
			Assert.Equal(potions - 1, Count("exp_potion_1"));
			slot.On_Click();	// not enough gold: the slot sends nothing
			Frames();
			Assert.Equal(exp + 100, hero.Status.EXP);
			Assert.Equal(potions - 1, Count("exp_potion_1"));
			lock (m_Host.Web.StateLock)
				Assert.Equal(500, Server.Gold);
		}

		[Fact]
		public void AllyEvolutionShowsItsResult()
		{
			CAlly ally = GiveAlly("A001");
			SoulStoneInfo cost = SoulStoneData.GetData(ally.Status.GRADE + 1);
			PopMyDetailInfo detail = Detail(ally);
			SetWallet(cost.EvolveGold + 100, 0);
			int stones = Give("Material", "soul_a001", cost.EvolveSoulstone + 5).Count;
			detail.m_SimpleInfo.OnClickEvolve();
			Opened<PopEvolutionConfirm>("the evolution confirm").OnClickOk();
			GachaClipEnd();
			PopCharEvolveResult result = Opened<PopCharEvolveResult>("the evolution result");

			Assert.Equal(2, ally.Status.GRADE);
			Assert.True(result.m_Stars[1].activeSelf);
			Assert.Equal(100, PlayerHeros.Gold);
			Assert.Equal(stones - cost.EvolveSoulstone, Count("soul_a001"));
		}

		[Fact]
		public void SkillAndTeamSkillUpgrades()
		{
			CPlayer hero = PlayerHeros.Player;
			CSkill skill = hero.Skill.ActiveSkills.Values.First();
			int level = skill.Level;
			SkillUpgradeChargeInfo cost = SkillUpgradeChargeData.GetData(level + 1);
			PopMyDetailInfo detail = Detail(hero);
			SetWallet(10000, 0);
			int books = Give("Material", cost.Materials[0].Id, 10).Count;
			Check(detail.m_SkillToggle, detail.OnToggleSkill);
			Frames();
			detail.m_SkillInfo.OnClickSkillUp();
			PopSkillUpgrade upgrade = Opened<PopSkillUpgrade>("the skill upgrade");
			upgrade.OnClickUpgrade();
			m_Host.Until(() => hero.Skill.GetActiveSkill(skill.Index).Level == level + 1, "the skill upgrade");
			ResultAfterClip<PopSkillReinforceResult>(() => AlchemyScene.Instance?.m_Animator);
			m_Host.Until(() => upgrade == null, "the skill upgrade closed");
			Assert.Equal(10000 - cost.Gold, PlayerHeros.Gold);
			Assert.Equal(books - cost.Materials[0].Count, Count(cost.Materials[0].Id));

			// The team's skill, from the team setting's team skill tab.
			TeamSkill team = PlayerTeamSkillList.GetCurrentTeamSkill();
			SkillUpgradeChargeInfo teamCost = TeamSkillUpgradeChargeData.GetData(team.Level + 1);
			int teamLevel = team.Level, gold = PlayerHeros.Gold;
			detail.OnOpenTeamSetting();
			PopMyInfoTeamSetting setting = Opened<PopMyInfoTeamSetting>("the team setting");
			Check(setting.m_TeamSkillToggle, setting.OnToggleTeamskillList);
			setting.m_SkillList.GetItem(0).GetComponent<TeamSkillCard>().OnClickCard();
			Opened<PopTeamSkillInfo>("the team skill info").OnClickUpgrade();
			Opened<PopSkillUpgrade>("the team skill upgrade", p => p != upgrade).OnClickUpgrade();
			m_Host.Until(() => team.Level == teamLevel + 1, "the team skill upgrade");
			ResultAfterClip<PopSkillReinforceResult>(() => AlchemyScene.Instance?.m_Animator);
			Assert.Equal(gold - teamCost.Gold, PlayerHeros.Gold);
		}

		[Fact]
		public void EquipUpgradeAndUnequipFromTheEquipTab()
		{
			CPlayer hero = PlayerHeros.Player;
			EquipInvenItem worn = hero.GetEquipedItem(EquipSlot.Weapon);
			PopMyDetailInfo detail = Detail(hero);
			var weapon = (EquipInvenItem)Give("Weapon", worn.Id);
			Check(detail.m_EquipToggle, detail.OnToggleEquip);
			Func<PopEquipItemInfo> item = () => PopEquipItemInfo.Pop(weapon, "MyInfo", detail);	// an item of the tab's list pressed
			item().OnClickEquip();
			m_Host.Until(() => hero.GetEquipedItem(EquipSlot.Weapon) == weapon, "the equip");
			Assert.True(weapon.is_equip);
			Assert.False(worn.is_equip);	// the replaced one is taken off
			Assert.Null(worn.GetEquipedActor());

			// The upgrade, refused for gold once.
			int price = PopItemReinforce.calcReinforcePrice(weapon);
			int stones = Give("Material", "upgrade_stone_1", 5).Count;
			SetWallet(price - 1, 0);
			item().OnClickReinforce();
			PopItemReinforce reinforce = Opened<PopItemReinforce>("the upgrade");
			reinforce.OnClickUpgrade();
			Opened<PopTitleMsgBox>("the gold shortage").OnOK();
			Assert.Equal(1, weapon.ItemLv);
			reinforce.OnClosePopup();
			m_Host.Until(() => reinforce == null && !AutoFade.isFading, "the upgrade closed");
			SetWallet(price, 0);
			item().OnClickReinforce();
			Opened<PopItemReinforce>("the upgrade").OnClickUpgrade();
			m_Host.Until(() => weapon.ItemLv == 2, "the upgrade");
			ResultAfterClip<PopItemReinforceResult>(() => ForgeScene.Instance?.m_Animator);
			Assert.Equal(0, PlayerHeros.Gold);
			Assert.Equal(stones - ItemUpgradeData.GetData(2, weapon.Grade).Materials[0].Count, Count("upgrade_stone_1"));
			UI_Utill.Destroy<PopItemReinforce>(false);

			item().OnClickEquip();	// worn by the shown hero: taken off
			m_Host.Until(() => hero.GetEquipedItem(EquipSlot.Weapon) == null, "the unequip");
			Assert.False(weapon.is_equip);
			PopEquipItemInfo.Pop(worn, "MyInfo", detail).OnClickEquip();	// the hero's own weapon back
			m_Host.Until(() => hero.GetEquipedItem(EquipSlot.Weapon) == worn, "the weapon back");
		}

		[Fact]
		public void TeamAutoSetUpPutsTheAlliesInTheTeam()
		{
			CAlly ally = GiveAlly("A002");
			PopMyDetailInfo detail = Detail(PlayerHeros.Player);
			detail.OnOpenTeamSetting();
			PopMyInfoTeamSetting setting = Opened<PopMyInfoTeamSetting>("the team setting");
			setting.OnClickAutoSetUpTeam();
			setting.OnClosePopup();	// the team is sent as it leaves
			m_Host.Until(() => PlayerHeros.partyGroup.Members.Contains(ally), "the team change");
			Assert.Same(PlayerHeros.Player, PlayerHeros.partyGroup.Members[0]);
			lock (m_Host.Web.StateLock)
				Assert.Contains(Server.Groups[PlayerHeros.Account.group_num].GetArray("monsters").ListData.Cast<JsonData>(), m => m.GetString("id") == ally.Status.CHARID);
		}

		[Fact]
		public void CostumeTabListsTheCostumesTheHeroCanWear()
		{
			PopMyDetailInfo detail = Detail(PlayerHeros.Player);
			Check(detail.m_CostumeToggle, detail.OnToggleCostume);
			Assert.True(detail.m_CostumeList.gameObject.activeSelf);
			Assert.Equal(CostumeData.GetList(PlayerHeros.Player, false).Single().Id, detail.m_CostumeList.m_ListView.GetItem(0).GetComponent<CostumeCard>().m_info.Id);
		}

		// The inventory's slot showing the item (its icon is the slot's button).
		static GameObject Slot(InvenItemList list, InvenItem item)
		{
			for (int i = 0; i < list.GetItemCount(); i++)
			{
				GameObject slot = list.GetItem(i);
				if (slot == null)
					continue;
				GameObject icon = slot.transform.Find(item is EquipInvenItem ? "EquipInvenIcon" : "MaterialIcon").gameObject;
				if (item is EquipInvenItem ? icon.GetComponent<EquipInvenIcon>().Item == item : icon.GetComponent<MaterialIcon>().m_item == item)
					return icon;
			}
			return null;
		}

		[Fact]
		public void InventoryLockSaleAndTrade()
		{
			LobbyUIPanel lobby = Lobby();
			SetWallet(1000, 0);
			var weapon = (EquipInvenItem)Give("Weapon", "w_archer_1");
			EquipInvenItem worn = PlayerHeros.Player.GetEquipedItem(EquipSlot.Armor_Body);
			int stones = Give("Material", "upgrade_stone_1", 6).Count, books = Count("skill_book_1");
			lobby.OnBtnInven();
			PopInvenItemList inven = Opened<PopInvenItemList>("the inventory");
			Tab(inven.transform.Find("EquipmentTab").GetComponent<UIToggle>(), "KEY_Equipment", inven.OnClickToggle);
			Assert.Equal(PlayerInventory.InvenItemList.OfType<EquipInvenItem>().Count(), inven.m_itemList.GetItemCount());

			// A worn or a locked item is not sold (its sale button greyed; pressed anyway, the sale is refused and the item kept).
			Action refused = () =>
			{
				Opened<PopTitleMsgBox>("the refusal").OnOK();
				Assert.Equal(1000, PlayerHeros.Gold);
			};
			Press(Slot(inven.m_itemList, worn), inven.m_itemList.OnClickItem);
			Opened<PopEquipItemInfo>("the worn armor").OnClickSell();
			refused();
			Assert.Same(worn, PlayerInventory.GetItemByUID(worn.UID));
			UI_Utill.Destroy<PopEquipItemInfo>(false);
			Press(Slot(inven.m_itemList, weapon), inven.m_itemList.OnClickItem);
			PopEquipItemInfo info = Opened<PopEquipItemInfo>("the weapon");
			Check(info.m_togLock, info.OnToggleLock);
			m_Host.Until(() => weapon.is_lock, "the lock");
			info.OnClickSell();
			refused();
			Assert.Same(weapon, PlayerInventory.GetItemByUID(weapon.UID));
			Check(info.m_togLock, info.OnToggleLock, false);
			m_Host.Until(() => !weapon.is_lock, "the unlock");
			info.OnClickSell();
			m_Host.Until(() => PlayerInventory.GetItemByUID(weapon.UID) == null, "the sale");
			Assert.Equal(1000 + weapon.GetPrice(), PlayerHeros.Gold);

			// Two skill books at the exchange, each for three stones and 500 gold.
			inven.OnClickExchange();
			PopExchangeShop exchange = Opened<PopExchangeShop>("the exchange");
			Press(exchange.m_exchangeList.m_ListView.GetItem(0), exchange.OnClickSlot);
			exchange.OnClickPlus();
			Frames();
			int gold = PlayerHeros.Gold;
			exchange.OnClickExchange();
			m_Host.Until(() => Count("skill_book_1") == books + 2, "the trade");
			Assert.Equal(stones - 6, Count("upgrade_stone_1"));
			Assert.Equal(gold - 1000, PlayerHeros.Gold);

			// The weapon bag's next step, for crystals (the expand the inventory's bag count offers).
			ExpandInfo step = InvenExpandData.GetNext("Weapon");
			int slots = PlayerHeros.Account.inven_weapon.MaxSize;
			SetWallet(PlayerHeros.Gold, step.Cost);
			PopSlotExpand.Pop("Weapon", inven).OnClickByCrystal();
			m_Host.Until(() => PlayerHeros.Account.inven_weapon.MaxSize == slots + step.Add, "the bag expand");
			Assert.Equal(0, PlayerHeros.Crystal);
		}

		[Fact]
		public void ShopSellsForGoldAndCrystalsUntilSoldOut()
		{
			Lobby().OnBtnShop();
			SetWallet(5000, 20);
			PopShop shop = Opened<PopShop>("the shop");
			Tab(shop.m_togETC, "KEY_ShopETC", shop.OnClickToggle);
			m_Host.Until(() => shop.m_EtcList.m_ListView.GetItem(0)?.GetComponent<ShopProductCardETC>().m_Info != null, "the item shop's stock");
			var card = shop.m_EtcList.m_ListView.GetItem(0).GetComponent<ShopProductCardETC>();
			var slot = (ShopItemInfo)card.m_Info;
			ProductInfo rune = ProductData.GetData(slot.product_id);
			int runes = Count(rune.Items[0].Id), stock = slot.quantity;
			for (int n = stock; n > 0; n--)
			{
				card.OnClickBuy();
				Ok();
				m_Host.Until(() => ((ShopItemInfo)card.m_Info).quantity == n - 1, "the purchase");
				Frames(25);	// the card's double-tap guard
			}
			Assert.Equal(runes + stock * rune.Items[0].Amount, Count(rune.Items[0].Id));
			Assert.Equal(5000 - stock * rune.Prices[0].Price, PlayerHeros.Gold);
			card.OnClickBuy();	// sold out: the card tells so and sends nothing
			Opened<PopTitleMsgBox>("the sold-out box").OnOK();
			Frames();
			Assert.Equal(runes + stock * rune.Items[0].Amount, Count(rune.Items[0].Id));

			Tab(shop.transform.Find("GoldTab").GetComponent<UIToggle>(), "KEY_Gold", shop.OnClickToggle);	// gold for crystals, a tab with no field
			m_Host.Until(() => shop.m_goldList.m_ListView.GetItem(0)?.GetComponent<ShopProductCardGold>().m_Info != null, "the gold products");
			int gold = PlayerHeros.Gold;
			ProductInfo bag = ProductData.GetData(((ShopPropertyInfo)shop.m_goldList.m_ListView.GetItem(0).GetComponent<ShopProductCardGold>().m_Info).product_id);
			shop.m_goldList.m_ListView.GetItem(0).GetComponent<ShopProductCardGold>().OnClickBuy();
			m_Host.Until(() => PlayerHeros.Gold != gold, "the gold");
			Assert.Equal(gold + bag.Items[0].Amount, PlayerHeros.Gold);
			Assert.Equal(20 - bag.Prices[0].Price, PlayerHeros.Crystal);
		}

		[Fact]
		public void CashProductThroughBillingAnswersUnpaid()
		{
			LobbyUIPanel lobby = Lobby();
			SetWallet(0, 0);
			Func<bool> asked = () => { lock (m_Host.Web.StateLock) return Server.PaymentCode != null; };
			Action unpaid = () =>
			{
				m_Host.Until(asked, "the payment request");
				Frames();
				Assert.Equal(0, PlayerHeros.Crystal);
				Assert.Empty(OpenIAB.Consumed);
				lock (m_Host.Web.StateLock)
				{
					Assert.Equal(0, Server.FreeCrystal + Server.CashCrystal);
					Server.PaymentCode = null;
				}
			};
			lobby.OnBtnShop();
			PopShop shop = Opened<PopShop>("the shop");
			Tab(shop.m_togCrystal, "KEY_Crystal", shop.OnClickToggle);
			m_Host.Until(() => shop.m_crystalList.m_ListView.GetItem(0)?.GetComponent<ShopProductCardCrystal>().m_Info != null, "the crystal products");
			shop.m_crystalList.m_ListView.GetItem(0).GetComponent<ShopProductCardCrystal>().OnClickBuy();
			unpaid();
			shop.OnClosePopup();

		}

		[Fact]
		public void MonthAndNewbiePackagesThroughBillingAnswerUnpaid()
		{
			LobbyUIPanel lobby = Lobby();
			SetWallet(0, 0);
			Assert.True(lobby.m_btnNewbiePackage.activeSelf);	// within the newbie window
			foreach (Action button in new Action[] { lobby.OnBtnPackage, lobby.OnBtnNewbiePackage })
			{
				m_Host.Until(() => UnityEngine.Object.FindObjectOfType<PopShop>() == null && !AutoFade.isFading, "the shop closed");
				Frames(25);	// the cards' double-tap guard
				button();	// the shop opens on the package, whose card opens its confirm
				PopShop shop = Opened<PopShop>("the packages");
				Tab(shop.m_togPackage, "KEY_Package", shop.OnClickToggle);
				if (button == lobby.OnBtnPackage)
					Opened<PopPriceConfirmMonthly>("the month package").OnOK();
				else
					Opened<PopPriceConfirmNewbie>("the newbie package").OnOK();
				m_Host.Until(() => { lock (m_Host.Web.StateLock) return Server.PaymentCode != null; }, "the payment request");
				Frames();
				Assert.Equal(0, PlayerHeros.Crystal);
				Assert.False(PlayerHeros.Account.month_card.is_apply || PlayerHeros.Account.newbie_card.is_apply);
				lock (m_Host.Web.StateLock)
				{
					Assert.Equal(0, Server.FreeCrystal + Server.CashCrystal);
					Server.PaymentCode = null;
				}
				shop.OnClosePopup();
			}
		}

		[Fact]
		public void GachaFreeDrawThenPaidUntilCrystalsRunShort()
		{
			Lobby().OnBtnGacha();
			PopGacha gacha = Opened<PopGacha>("the gacha");
			SetWallet(0, 40);
			int allies = PlayerAllyCharacterList.AllyCharacterList.Count, stones = PlayerInventory.InvenItemList.Count;
			Check(gacha.m_togAlly, gacha.OnToggleChar);
			Action draw = () =>
			{
				gacha.OnClickOnce();
				Ok();
			};
			Action skipToGoods = () =>
			{
				m_Host.Until(() => gacha.m_btnTenSkip.gameObject.activeSelf, "the draw");
				gacha.OnClickTenSkip();
				Opened<PopItemGetList>("the drawn goods").OnClickConfirm();
				m_Host.Until(() => UnityEngine.Object.FindObjectOfType<PopItemGetList>() == null && gacha.m_btnOne.enabled, "the draw's end");
			};
			draw();	// the day's free single draw
			skipToGoods();
			Assert.Equal(40, PlayerHeros.Crystal);
			Assert.True(PlayerAllyCharacterList.AllyCharacterList.Count + PlayerInventory.InvenItemList.Count > allies + stones);
			draw();
			skipToGoods();
			Assert.Equal(10, PlayerHeros.Crystal);
			draw();	// too few crystals (2000): the game offers the crystal shop
			PopTitleMsgBox offer = Opened<PopTitleMsgBox>("the crystal shop offer", b => b._msg.text != LM.Tr("KEY_1GachaAskCrystal"));
			Assert.Equal(LM.Tr("KEY_Shop"), UI_Utill.GetComponentRecursively<UILabel>(offer._btnOk.gameObject).text);
			Assert.Equal(10, PlayerHeros.Crystal);
		}

		[Fact]
		public void MailReceiveAndReceiveAllWithAFullBag()
		{
			LobbyUIPanel lobby = Lobby();
			SetWallet(0, 0);
			var fillers = new System.Collections.Generic.List<string>();
			lock (m_Host.Web.StateLock)
			{
				Server.Mails.Clear();
				Server.AddMail("gift", "Material", "rye_bread", 3, 500, 0);
				Server.AddMail("sword", "Weapon", "w_archer_1", 1, 0, 0);
				while (Server.HasRoom("Weapon", "w_archer_1"))
					fillers.Add(Server.AddItem("Weapon", "w_archer_1", 1, null).GetString("item_id"));
			}
			int bread = Count("rye_bread"), weapons = PlayerInventory.MakeWeaponList().Count;
			lobby.onClickPost();
			PopPost post = Opened<PopPost>("the mailbox");
			Func<PostSlot> first = () => UI_Utill.GetComponentRecursively<PostSlot>(post.m_ListView.GetItem(0));
			Assert.Equal("gift", first().m_noti.desc);
			Press(first().gameObject, post.OnClickRecv);
			m_Host.Until(() => PlayerHeros.Gold == 500, "the gift");
			Assert.Equal(bread + 3, Count("rye_bread"));

			Press(first().gameObject, post.OnClickRecv);	// the bag is full: the sword stays in the mail
			Opened<PopTitleMsgBox>("the full bag's box").OnOK();
			Assert.Equal("sword", first().m_noti.desc);
			Assert.Equal(weapons, PlayerInventory.MakeWeaponList().Count);

			lock (m_Host.Web.StateLock)
				fillers.ForEach(uid => Server.Items.Remove(uid));
			post.OnClickRecvAll();
			m_Host.Until(() => PlayerInventory.MakeWeaponList().Count == weapons + 1, "the sword");
			lock (m_Host.Web.StateLock)
				Assert.Empty(Server.Mails);
		}

		[Fact]
		public void ItemProduceReceiptFromTheLobbyButton()
		{
			m_Host.SignIn();
			lock (m_Host.Web.StateLock)
				Server.ProducedAt["CreateRyeBread"] = DateTime.UtcNow.AddHours(-2);	// two loaves baked since the last receipt
			LobbyUIPanel lobby = Lobby();
			int bread = Count("rye_bread");
			Transform button = null;
			m_Host.Until(() => (button = lobby.m_npcProduceBtnGrid.transform.Find("CreateRyeBread")) != null && button.gameObject.activeSelf, "the baker's button");
			Press(button.gameObject, lobby.OnBtnProduceItem);
			Opened<PopItemGetList>("the received goods");
			Assert.Equal(bread + 2, Count("rye_bread"));
		}
	}
}
