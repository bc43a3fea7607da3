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

		// Goods arranged on the server's account, loaded by the client as a returning player's sign-in loads them.
		void SignInWith(Action<Account> arrange)
		{
			Lobby();	// the last screens closed
			lock (m_Host.Web.StateLock)
			{
				Server.CashCrystal = 0;	// only a purchase gives them
				arrange(Server);
			}
			m_Host.Start();
			m_Host.Until(() => LoginScene.Instance != null, "the Login scene");
			m_Host.SignIn();
		}

		static string Add(Account account, string type, string id, int count = 1) { return account.AddItem(type, id, count, null).GetString("item_id"); }

		// A tab pressed: its toggle's own click runs the handler the screen's data names on it.
		static void Tab(Component tab) { tab.SendMessage("OnClick"); }

		// A list's row of that entry, scrolled to as a player does.
		GameObject Row(CUIListView list, int index)
		{
			list.SetFocus(index, true);
			m_Host.Until(() => list.GetItem(index) != null, "the row " + index);
			return list.GetItem(index);
		}

		void Ok() { Opened<PopTitleMsgBox>("the message box").OnOK(); }

		int Count(string materialId) { return PlayerInventory.GetMaterialCount(materialId); }

		/// <summary>MyInfo from the Lobby, then the long press on the hero's card there (the detail).</summary>
		PopMyDetailInfo Detail()
		{
			Lobby().OnBtnMyInfo();
			Opened<ActorInfo>("the hero's card", a => a.m_Actor == PlayerHeros.Player).OnClickActorLong();
			PopMyDetailInfo detail = Opened<PopMyDetailInfo>("the detail");
			m_Host.Until(() =>	// the account's first detail shows the voice download guide: closed by a tap
			{
				UnityEngine.Object.FindObjectOfType<TutorialImage>()?.OnClick();
				return TutorialManager.isCompleteEventTutorial("voiceDownload") && !AutoFade.isFading;
			}, "the voice guide");
			return detail;
		}

		[Fact]
		public void HeroGrowthSpendsAnExpPotionAndGold()
		{
			m_Host.Start(newDevice: true);	// a new hero, below the top level whatever the other tests' duels gave
			m_Host.SignIn();
			SignInWith(a => { a.Gold = 1500; Add(a, "Material", "exp_potion_1", 2); });	// one potion: 100 exp at 10 gold each
			CPlayer hero = PlayerHeros.Player;
			int exp = hero.Status.EXP, potions = Count("exp_potion_1");
			PopMyDetailInfo detail = Detail();
			Tab(detail.m_GrowUpToggle);
			GrowUpSlot slot = detail.m_GrowUpList.m_ListView.GetItem(0).GetComponent<GrowUpSlot>();
			slot.On_Click();	// three quick taps: the first one's grow alone is sent
			slot.On_Click();
			slot.On_Click();
			m_Host.Until(() => hero.Status.EXP != exp, "the growth");
			Frames();	// any other reply
			Assert.Null(UnityEngine.Object.FindObjectOfType<PopTitleMsgBox>());	// no second grow sent, to be refused for gold

			Assert.Equal(1, PlayerHeros.Level);
			Assert.Equal(LevelExpData.GetData(2).MinExp - 1, hero.Status.EXP);	// one exp short of passing the account's level
			Assert.Equal(500, PlayerHeros.Gold);
			Assert.Equal(potions - 1, Count("exp_potion_1"));
			slot.On_Click();	// not enough gold: the slot sends nothing
			Frames();
			Assert.Equal(LevelExpData.GetData(2).MinExp - 1, hero.Status.EXP);
			Assert.Equal(potions - 1, Count("exp_potion_1"));
			lock (m_Host.Web.StateLock)
			{
				Assert.Equal(500, Server.Gold);
				Assert.Equal(potions - 1, Server.MaterialCount("exp_potion_1"));
			}
		}

		[Fact]
		public void AllyEvolutionShowsItsResult()
		{
			SoulStoneInfo cost = SoulStoneData.GetData(2);
			string uid = null;
			SignInWith(a =>
			{
				uid = a.AddAlly("A001").GetString("item_id");
				a.Gold = cost.EvolveGold + 100;
				Add(a, "Material", "soul_a001", cost.EvolveSoulstone + 5);
			});
			CAlly ally = PlayerAllyCharacterList.Find(uid);
			int stones = Count("soul_a001");
			PopMyDetailInfo detail = Detail();
			GameObject row = Enumerable.Range(1, detail.m_HeroList.GetItemCount() - 1).Select(i => Row(detail.m_HeroList, i)).First(r => r.GetComponent<CharInvenIcon>().GetActor() == ally);
			row.SendMessage("OnClick");	// the ally in the detail's hero list
			Assert.Same(ally, detail.Actor);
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
			SkillUpgradeChargeInfo cost = SkillUpgradeChargeData.GetData(PlayerHeros.Player.Skill.ActiveSkills.Values.First().Level + 1);
			SignInWith(a => { a.Gold = 10000; Add(a, "Material", cost.Materials[0].Id, 10); });
			CPlayer hero = PlayerHeros.Player;
			CSkill skill = hero.Skill.ActiveSkills.Values.First();
			int level = skill.Level, books = Count(cost.Materials[0].Id);
			PopMyDetailInfo detail = Detail();
			Tab(detail.m_SkillToggle);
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
			Tab(setting.m_TeamSkillToggle);
			setting.m_SkillList.GetItem(0).SendMessage("OnClick");	// the card by its own click
			Opened<PopTeamSkillInfo>("the team skill info").OnClickUpgrade();
			Opened<PopSkillUpgrade>("the team skill upgrade", p => p != upgrade).OnClickUpgrade();
			m_Host.Until(() => team.Level == teamLevel + 1, "the team skill upgrade");
			ResultAfterClip<PopSkillReinforceResult>(() => AlchemyScene.Instance?.m_Animator);
			Assert.Equal(gold - teamCost.Gold, PlayerHeros.Gold);
		}

		[Fact]
		public void EquipUpgradeAndUnequipFromTheEquipTab()
		{
			EquipInvenItem worn = PlayerHeros.Player.GetEquipedItem(EquipSlot.Weapon);
			int price = PopItemReinforce.calcReinforcePrice(worn);	// a new weapon of its kind
			string uid = null;
			SignInWith(a => { a.Gold = price; uid = Add(a, "Weapon", worn.Id); Add(a, "Material", "upgrade_stone_1", 10); });
			CPlayer hero = PlayerHeros.Player;
			worn = hero.GetEquipedItem(EquipSlot.Weapon);
			var weapon = (EquipInvenItem)PlayerInventory.GetItemByUID(uid);
			int stones = Count("upgrade_stone_1");
			PopMyDetailInfo detail = Detail();
			Tab(detail.m_EquipToggle);
			Func<EquipInvenItem, PopEquipItemInfo> press = item =>	// the item's row in the tab's list
			{
				Row(detail.m_EquipInfo.m_ListView, detail.m_EquipInfo.m_ItemList.IndexOf(item)).SendMessage("OnClick");
				return Opened<PopEquipItemInfo>("the item", p => p.m_item == item);
			};
			PopEquipItemInfo info = press(weapon);
			Assert.Equal("MyInfo_Left", info.OpenType);
			Assert.Equal("MyInfo_Right", Opened<PopEquipItemInfo>("the worn one", p => p.m_item == worn).OpenType);
			info.OnClickEquip();
			m_Host.Until(() => hero.GetEquipedItem(EquipSlot.Weapon) == weapon, "the equip");
			Assert.True(weapon.is_equip);
			Assert.False(worn.is_equip);	// the replaced one is taken off
			Assert.Null(worn.GetEquipedActor());

			// The upgrade, then the next one refused for gold.
			Assert.Equal(price, PopItemReinforce.calcReinforcePrice(weapon));
			m_Host.Until(() => UnityEngine.Object.FindObjectOfType<PopEquipItemInfo>() == null, "the item popups closed");
			press(weapon).OnClickReinforce();
			PopItemReinforce reinforce = Opened<PopItemReinforce>("the upgrade");
			reinforce.OnClickUpgrade();
			m_Host.Until(() => weapon.ItemLv == 2, "the upgrade");
			ResultAfterClip<PopItemReinforceResult>(() => ForgeScene.Instance?.m_Animator);
			Assert.Equal(0, PlayerHeros.Gold);
			Assert.Equal(stones - ItemUpgradeData.GetData(2, weapon.Grade).Materials[0].Count, Count("upgrade_stone_1"));
			m_Host.Until(() => weapon.ItemLv == 2, "the result's end");	// it shows the item as it was for a while
			reinforce.OnClickUpgrade();
			Opened<PopTitleMsgBox>("the gold shortage", b => b._msg.text == LM.Tr("KEY_ReinforceShortageGold")).OnOK();
			Assert.Equal(2, weapon.ItemLv);
			reinforce.OnClosePopup();
			m_Host.Until(() => reinforce == null && !AutoFade.isFading, "the upgrade closed");

			press(weapon).OnClickEquip();	// worn by the shown hero: taken off
			m_Host.Until(() => hero.GetEquipedItem(EquipSlot.Weapon) == null, "the unequip");
			Assert.False(weapon.is_equip);
			m_Host.Until(() => UnityEngine.Object.FindObjectOfType<PopEquipItemInfo>() == null, "the item popup closed");
			press(worn).OnClickEquip();	// the hero's own weapon back
			m_Host.Until(() => hero.GetEquipedItem(EquipSlot.Weapon) == worn, "the weapon back");
		}

		[Fact]
		public void TeamAutoSetUpPutsTheAllyOnMyInfoWhoseCardChoosesTheCharacterSeen()
		{
			string uid = null;
			SignInWith(a => uid = a.AddAlly("A002").GetString("item_id"));
			CAlly ally = PlayerAllyCharacterList.Find(uid);
			CPlayer hero = PlayerHeros.Player;
			PopMyDetailInfo detail = Detail();
			detail.OnOpenTeamSetting();
			PopMyInfoTeamSetting setting = Opened<PopMyInfoTeamSetting>("the team setting");
			setting.OnClickNextTeam();
			m_Host.Until(() => PlayerHeros.partyGroup.Index != PlayerHeros.Account.group_num && !WaitPrgs.isShow(), "the next team");
			// The ally's card in the list opens its detail, the team chosen saved first; back in the same setting, a second change.
			Enumerable.Range(0, setting.m_TeamList.GetItemCount()).Select(i => Row(setting.m_TeamList, i)).First(r => r.GetComponent<IllustIcon>().GetActor() == ally).SendMessage("OnClick");
			m_Host.Until(() => detail.Actor == ally && !AutoFade.isFading, "the ally's detail");
			detail.OnOpenTeamSetting();
			m_Host.Until(() => setting.gameObject.activeInHierarchy && !AutoFade.isFading, "the team setting again");
			setting.OnClickAutoSetUpTeam();
			setting.OnClosePopup();	// the team is sent as it leaves
			m_Host.Until(() => PlayerHeros.partyGroup.Members.Contains(ally), "the team change");
			Assert.Same(hero, PlayerHeros.partyGroup.Members[0]);
			lock (m_Host.Web.StateLock)
				Assert.Contains(Server.Groups[PlayerHeros.Account.group_num].GetArray("monsters").ListData.Cast<JsonData>(), m => m.GetString("id") == ally.Status.CHARID);

			// Back on MyInfo: a card on each member; a tap plays the hero's attack, the view choice shows the ally.
			m_Host.Until(() => setting == null && !AutoFade.isFading, "the team setting closed");
			detail.OnClosePopup();
			MyInfo info = Opened<MyInfo>("MyInfo");
			Opened<ActorInfo>("the ally's card", c => c.m_Actor == ally);
			Func<CAlly, ActorInfo> card = actor => UnityEngine.Object.FindObjectsOfType<ActorInfo>().Single(c => c.m_Actor == actor);
			card(hero).OnClickActor();
			Assert.Contains(hero.VisualModel.Animation.Cast<AnimationState>(), clip => clip.name == "attack_01");	// played (a blank clip ends at once)
			info.OnClickViewerSet();
			Assert.True(card(ally).m_togViewChar.gameObject.activeSelf);
			foreach (CAlly seen in new[] { ally, hero })
			{
				card(seen).m_togViewChar.SendMessage("OnClick");
				m_Host.Until(() => hero.VisualAllyId == seen.Status.CHARID && card(seen).m_togViewChar.value, "the character seen");
				lock (m_Host.Web.StateLock)
					Assert.Equal(seen.Status.CHARID, Server.Groups[PlayerHeros.Account.group_num].GetArray("monsters").ListData.Cast<JsonData>().Single(m => m.GetBool("is_viewer")).GetString("id"));
			}
			info.OnClickViewerSet();
			Assert.False(card(hero).m_togViewChar.gameObject.activeSelf);
		}

		[Fact]
		public void CostumeTabListsTheCostumesTheHeroCanWear()
		{
			PopMyDetailInfo detail = Detail();
			Tab(detail.m_CostumeToggle);
			Assert.True(detail.m_CostumeList.gameObject.activeSelf);
			Assert.Equal(CostumeData.GetList(PlayerHeros.Player, false).Single().Id, detail.m_CostumeList.m_ListView.GetItem(0).GetComponent<CostumeCard>().m_info.Id);
		}

		// The inventory's icon showing the item (the icon is the slot's button), scrolled to.
		GameObject Slot(InvenItemList list, InvenItem item)
		{
			return Row(list, list.InvenItems.IndexOf(item)).transform.Find(item is EquipInvenItem ? "EquipInvenIcon" : "MaterialIcon").gameObject;
		}

		[Fact]
		public void InventoryTabsLockSaleAndTrade()
		{
			string uid = null;
			SignInWith(a => { a.Gold = 1400; uid = Add(a, "Weapon", "w_archer_1"); Add(a, "Material", "upgrade_stone_1", 9); });	// 400 gold and two stones for the upgrade
			var weapon = (EquipInvenItem)PlayerInventory.GetItemByUID(uid);
			EquipInvenItem worn = PlayerHeros.Player.GetEquipedItem(EquipSlot.Armor_Body);
			int books = Count("skill_book_1");
			Lobby().OnBtnInven();
			PopInvenItemList inven = Opened<PopInvenItemList>("the inventory");
			Func<InvenItem, bool> soul = i => (i.GetStaticInfo() as MaterialInfo)?.SubType.EndsWith("Soulstone") == true;
			m_Host.Until(() => inven.m_itemList.GetItemCount() == PlayerInventory.InvenItemList.Count, "the first category, every item");
			foreach (var (tab, kind) in new (string, Func<InvenItem, bool>)[] { ("SoulStoneTab", soul),
				("MatItemTab", i => i is MaterialItem && !soul(i)), ("EquipmentTab", i => i is EquipInvenItem) })
			{
				Tab(inven.transform.Find(tab));
				Assert.Equal(PlayerInventory.InvenItemList.Count(kind), inven.m_itemList.GetItemCount());
			}

			// The weapon upgraded from its icon here, with no hero detail open: the forge's result opens.
			Slot(inven.m_itemList, weapon).SendMessage("OnClick");
			Opened<PopEquipItemInfo>("the weapon", p => p.m_item == weapon).OnClickReinforce();
			PopItemReinforce reinforce = Opened<PopItemReinforce>("the upgrade");
			reinforce.OnClickUpgrade();
			m_Host.Until(() => weapon.ItemLv == 2, "the upgrade");
			ResultAfterClip<PopItemReinforceResult>(() => ForgeScene.Instance?.m_Animator);
			reinforce.OnClosePopup();
			m_Host.Until(() => reinforce == null && !AutoFade.isFading, "the upgrade closed");
			int stones = Count("upgrade_stone_1");

			// A worn or a locked item is not sold (its sale button greyed; pressed anyway, the sale is refused and the item kept).
			Action refused = () =>
			{
				Opened<PopTitleMsgBox>("the refusal").OnOK();
				Assert.Equal(1000, PlayerHeros.Gold);
			};
			Slot(inven.m_itemList, worn).SendMessage("OnClick");
			PopEquipItemInfo info = Opened<PopEquipItemInfo>("the worn armor");
			info.OnClickSell();
			refused();
			Assert.Same(worn, PlayerInventory.GetItemByUID(worn.UID));
			info.OnClosePopup();
			Slot(inven.m_itemList, weapon).SendMessage("OnClick");
			info = Opened<PopEquipItemInfo>("the weapon", p => p.m_item == weapon);
			info.m_togLock.SendMessage("OnClick");
			m_Host.Until(() => weapon.is_lock, "the lock");
			info.OnClickSell();
			refused();
			Assert.Same(weapon, PlayerInventory.GetItemByUID(weapon.UID));
			info.m_togLock.SendMessage("OnClick");
			m_Host.Until(() => !weapon.is_lock, "the unlock");
			info.OnClickSell();
			m_Host.Until(() => PlayerInventory.GetItemByUID(weapon.UID) == null, "the sale");
			Assert.Equal(1000 + weapon.GetPrice(), PlayerHeros.Gold);

			// A stone sold from its row of the materials tab.
			Tab(inven.transform.Find("MatItemTab"));
			InvenItem stone = PlayerInventory.GetItemByID("upgrade_stone_1");
			Slot(inven.m_itemList, stone).SendMessage("OnClick");
			int gold = PlayerHeros.Gold;
			Opened<PopSellMaterialItem>("the stone's sale").OnClickSell();
			m_Host.Until(() => Count("upgrade_stone_1") == stones - 1, "the stone's sale");
			Assert.Equal(gold + stone.GetPrice(), PlayerHeros.Gold);

			// Two skill books at the exchange, each for three stones and 500 gold.
			inven.OnClickExchange();
			PopExchangeShop exchange = Opened<PopExchangeShop>("the exchange");
			exchange.m_exchangeList.m_ListView.GetItem(0).SendMessage("OnClick");
			exchange.OnClickPlus();
			Frames();
			gold = PlayerHeros.Gold;
			exchange.OnClickExchange();
			m_Host.Until(() => Count("skill_book_1") == books + 2, "the trade");
			Assert.Equal(stones - 7, Count("upgrade_stone_1"));
			Assert.Equal(gold - 1000, PlayerHeros.Gold);
		}

		[Fact]
		public void ShopSellsForGoldAndCrystalsUntilSoldOut()
		{
			SignInWith(a => { a.Gold = 5000; a.FreeCrystal = 20; });
			Lobby().OnBtnShop();
			PopShop shop = Opened<PopShop>("the shop");
			Tab(shop.m_togETC);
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

			Tab(shop.transform.Find("GoldTab"));	// gold for crystals, a tab with no field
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
			SignInWith(a => { a.Gold = 0; a.FreeCrystal = 0; });
			LobbyUIPanel lobby = Lobby();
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
			PopShop shop = Opened<PopShop>("the shop");	// on its opening tab, the crystals
			m_Host.Until(() => shop.m_crystalList.m_ListView.GetItem(0)?.GetComponent<ShopProductCardCrystal>().m_Info != null, "the crystal products");
			shop.m_crystalList.m_ListView.GetItem(0).GetComponent<ShopProductCardCrystal>().OnClickBuy();
			unpaid();
			shop.OnClosePopup();

		}

		[Fact]
		public void MonthAndNewbiePackagesThroughBillingAnswerUnpaid()
		{
			SignInWith(a => { a.Gold = 0; a.FreeCrystal = 0; });
			LobbyUIPanel lobby = Lobby();
			Assert.True(lobby.m_btnNewbiePackage.activeSelf);	// within the newbie window
			foreach (Action button in new Action[] { lobby.OnBtnPackage, lobby.OnBtnNewbiePackage })
			{
				m_Host.Until(() => UnityEngine.Object.FindObjectOfType<PopShop>() == null && !AutoFade.isFading, "the shop closed");
				Frames(25);	// the cards' double-tap guard
				button();	// the shop opens on the package, whose card opens its confirm
				PopShop shop = Opened<PopShop>("the packages");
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
			SignInWith(a => { a.Gold = 0; a.FreeCrystal = 40; });
			Lobby().OnBtnGacha();
			PopGacha gacha = Opened<PopGacha>("the gacha");
			int allies = PlayerAllyCharacterList.AllyCharacterList.Count, stones = PlayerInventory.InvenItemList.Count;
			m_Host.Until(() => gacha.CurType == "Ally", "the opening tab");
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
			offer.OnOK();
			PopShop shop = Opened<PopShop>("the crystal shop");
			m_Host.Until(() => shop.m_crystalList.m_ListView.GetItem(0)?.GetComponent<ShopProductCardCrystal>().m_Info != null, "the crystal products");
		}

		[Fact]
		public void MailReceiveAndReceiveAllWithAFullBag()
		{
			LobbyUIPanel lobby = Lobby();
			var fillers = new System.Collections.Generic.List<string>();
			lock (m_Host.Web.StateLock)
			{
				Server.Mails.Clear();
				Server.AddMail("gift", "Material", "rye_bread", 3, 500, 0);
				Server.AddMail("sword", "Weapon", "w_archer_1", 1, 0, 0);
				while (Server.HasRoom("Weapon", "w_archer_1"))
					fillers.Add(Server.AddItem("Weapon", "w_archer_1", 1, null).GetString("item_id"));
			}
			int bread = Count("rye_bread"), weapons = PlayerInventory.MakeWeaponList().Count, gold = PlayerHeros.Gold;
			lobby.onClickPost();
			PopPost post = Opened<PopPost>("the mailbox");
			Func<PostSlot> first = () => UI_Utill.GetComponentRecursively<PostSlot>(post.m_ListView.GetItem(0));
			Assert.Equal("gift", first().m_noti.desc);
			first().SendMessage("OnClick");
			m_Host.Until(() => PlayerHeros.Gold == gold + 500, "the gift");
			Assert.Equal(bread + 3, Count("rye_bread"));

			first().SendMessage("OnClick");	// the bag is full: the sword stays in the mail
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
			button.SendMessage("OnClick");
			Opened<PopItemGetList>("the received goods");
			Assert.Equal(bread + 2, Count("rye_bread"));
		}
	}
}
