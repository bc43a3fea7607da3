using System;
using System.Linq;
using ClientCommon;
using fastJSON;
using GameServer;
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

		// A tab's toggle checked, its handler run as NGUI runs onChange.
		static void Check(UIToggle toggle, Action handler)
		{
			toggle.value = true;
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
	}
}
