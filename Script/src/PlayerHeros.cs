/*
 * Holds the local player's account currencies, the player character and the active party as static
 * state, and builds them from server JSON. InitializePlayer runs a coroutine that pages through
 * the server's item and ally lists into PlayerInventory and PlayerAllyCharacterList. Only after
 * that does it apply the account and create the player, because MakeCharacter looks up equipped
 * items by UID in the loaded inventory. It then parses party groups and switches to the account's
 * selected group. The currency and EXP setters write into Account and fire the matching
 * Action<int> listeners so UI can follow changes. Logout tears this state down and loads the login
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using fastJSON;
using Constants = Dalsanex.Net.Constants;

public class PlayerHeros : MonoSingleton<PlayerHeros>
{
	/// <summary>
	/// Reset to empty on every InitializePlayer and filled from "quest_confirm" only when that
	/// object carries a "quest_id"; the status is read together with the id.
	/// </summary>
	public static string PrevUncompleteQuest_ID;
	public static string PrevUncompleteQuest_Status;

	/// <summary>
	/// Backing field for Player; InitializePlayer, Prepare and ClearHero work on it directly.
	/// </summary>
	private static CPlayer mPlayer;
	public static CPlayer Player
	{
		get { return mPlayer; }
		set { mPlayer = value; }
	}

	/// <summary>
	/// The currently selected group, replaced only through ChangePartyGroup; while it is null the
	/// members, team skill and party checks below fall back to empty results.
	/// </summary>
	public static PartyGroup partyGroup = null;
	/// <summary>
	/// Returns null rather than an empty array when no group is selected, so callers must check
	/// before iterating.
	/// </summary>
	public static CAlly[] PlayMember
	{
		get
		{
			if(partyGroup != null)
				return partyGroup.Members;
			return null;
		}
	}

	/// <summary>
	/// Reads as string.Empty without a group, and an assignment is silently dropped in that case.
	/// </summary>
	public static string TeamSkillID
	{
		get { return partyGroup != null ? partyGroup.team_skill_id : string.Empty; }
		set {
			if(partyGroup != null)
				partyGroup.team_skill_id = value;
		}
	}

	public static Vector3 LastLobbyPosition = Vector3.zero;
	public static Vector3 LastDungeonPosition = Vector3.zero;


	/// <summary>
	/// Filled by Account.SetData during initialization and updates; the currency properties below
	/// read and write its fields.
	/// </summary>
	public static AccountInfo Account = new AccountInfo();
	public static PaymentInfo Payment = new PaymentInfo();

	/// <summary>
	/// Total spendable crystals, the sum of paid and free; this sum is what CrystalModifier
	/// receives.
	/// </summary>
	public static int Crystal
	{
		get { return Account.cash_crystal + Account.free_crystal; }
	}
	public static int CashCrystal
	{
		get { return Account.cash_crystal; }
		set
		{
			// The listener fires only when the value actually changes and a listener is set, and
			// it gets the new total. Example: cash 10 and free 5, setting CashCrystal to 12 calls
			// CrystalModifier(17); setting it to 10 again calls nothing.
			if(Account.cash_crystal != value && CrystalModifier != null)
			{
				Account.cash_crystal = value;
				CrystalModifier(Crystal);
			}
			else
				Account.cash_crystal = value;
		}
	}
	public static int FreeCrystal
	{
		get { return Account.free_crystal; }
		set
		{
			// Same rule as CashCrystal: only a changed value notifies, and the total of both
			// crystal kinds is passed.
			if(Account.free_crystal != value && CrystalModifier != null)
			{
				Account.free_crystal = value;
				CrystalModifier(Crystal);
			}
			else
				Account.free_crystal = value;
		}
	}

	/// <summary>
	/// Unlike the crystal setters, GoldModifier fires on every assignment, even when the value is
	/// unchanged.
	/// </summary>
	public static int Gold
	{
		get { return Account.gold; }
		set
		{
			Account.gold = value;
			if(GoldModifier != null)
				GoldModifier(Account.gold);
		}
	}

	public static int EXP
	{
		get { return Account.exp; }
		set
		{
			Account.exp = value;
			// The level is derived from the new total EXP before ExpModifier runs, so listeners
			// already see the matching Level.
			Level = AccountLevelExpData.GetLvFromExp(value);
			if(ExpModifier != null)
				ExpModifier(Account.exp);
		}
	}

	public static int Level
	{
		get { return Account.level; }
		set
		{
			// A rise from level 0 is treated as the first load and is not logged as a level-up;
			// any later increase is logged.
			if(Account.level != 0 && value > Account.level)
			{
				A2X.Log("Level up!!!");
			}
			Account.level = value;
		}
	}

	public static int FriendshipPoint
	{
		get { return Account.friend_point; }
		set
		{
			Account.friend_point = value;
			if(FriendshipPointModifier != null)
				FriendshipPointModifier(value);
		}
	}

	public static int ElitePoint
	{
		get { return Account.elite_point; }
		set
		{
			Account.elite_point = value;
			if(ElitePointModifier != null)
				ElitePointModifier(value);
		}
	}

	/// <summary>
	/// Notification hooks for the properties above; each is invoked with the new value after the
	/// Account field is written. Clearing one to null just stops notifications.
	/// </summary>
	public static Action<int> CrystalModifier;
	public static Action<int> GoldModifier;
	public static Action<int> ExpModifier;
	public static Action<int> FriendshipPointModifier;
	public static Action<int> ElitePointModifier;

	/// <summary>
	/// Plain flags with no logic in this class; other code sets and reads them.
	/// </summary>
	public static bool is_new_mail = false;
	public static bool is_achievement_reward = false;


	/// <summary>
	/// Compares by reference against each slot of the current group; returns false when no group is
	/// selected.
	/// </summary>
	public static bool IsMyMember(CActor target)
	{
		if(partyGroup == null)
			return false;
		foreach(var actor in partyGroup.Members)
			if(actor == target)
				return true;
		return false;
	}

	#region Initialize
	/// <summary>
	/// Singleton setup: clears red-dot state and initializes the friend manager when the instance
	/// is created.
	/// </summary>
	protected override void Initialize()
	{
		RedDotMgr.Clear();
		MonoSingleton<FriendManager>.instance.Init();
	}

	/// <summary>
	/// Pending friend and follower notifications are cleared first. Everything else runs in the
	/// coroutine's completion callback, so callBack fires only after inventory and allies are
	/// loaded and the player is fully rebuilt.
	/// </summary>
	public static void InitializePlayer(fastJSON.JsonData data, System.Action callBack = null)
	{
		FriendManager.NewFollowerUSN.Clear(); // 새로운 친구 요청 없애기
		FriendManager.NewFriendUSN.Clear();

		MonoSingleton<PlayerHeros>.instance.StartCoroutine(ItemAndMonsterCreateProcess(() =>
		{
			var json_account = data.GetObject("account");
			Account.SetData(json_account, true);

			if(data.ContainsKey("payment") == true)
			{
				var json_payment = data.GetObject("payment");
				Payment.SetData(json_payment);
			}
			else
			{
				A2X.LogError("payment info!!");
			}

			var json_character = data.GetArray("character");
			var charDefault = CharDefault.Create(json_character);

			// A previous player object is destroyed before a new one is created, so
			// re-initializing never leaves two "Player" objects under the singleton.
			if(mPlayer != null)
				GameObject.Destroy(mPlayer.gameObject);

			// Passing null as the update target forces CreatePlayerData to build a fresh actor.
			mPlayer = CreatePlayer(charDefault, null);
			mPlayer.UseHelmet(PlayerHeros.Account.option.is_helmet, false);

			PlayerControlManager.onTarget = mPlayer;
			PlayerPartyManager.SetPlayer(mPlayer);
			Player.SetActive(false);

			// Server stats overwrite only the stat ids listed; other stats keep the values set at
			// creation.
			var json_base_stats = json_character.GetArray("stats");
			if(json_base_stats != null)
				UpdateCharStat(Player, json_base_stats);

			HeroSkillSetting(Player, json_character);
			Player.Status.NAME = Account.nick_name;

			// The account's leader, when set, becomes the ally model the player is shown as; it is
			// applied further down only if it differs from the player's own CHARID.
			if(!Account.leader.IsNullOrEmpty())
				Player.VisualAllyId = Account.leader;

			// Runs after the player exists because group parsing substitutes Player.Status.CHARID
			// for hero entries.
			var json_party_groups = data.GetArray("groups");
			JsonToPartyGroupInfo(json_party_groups);

			PrevUncompleteQuest_ID = string.Empty;
			PrevUncompleteQuest_Status = string.Empty;
			if(data.ContainsKey("quest_confirm"))
			{
				var json_quest_confirm = data.GetObject("quest_confirm");
				if(json_quest_confirm.ContainsKey("quest_id"))
				{
					PrevUncompleteQuest_ID = json_quest_confirm.GetString("quest_id");
					PrevUncompleteQuest_Status = json_quest_confirm.GetString("status");
				}
			}

			// Swaps the model only when the visual ally differs from the player's own character
			// id.
			if(!string.IsNullOrEmpty(Player.VisualAllyId) && Player.Status.CHARID != Player.VisualAllyId)
				Player.SetAllyModel(Player.VisualAllyId);
			
			// Hides the group's ally members and, by default, leaves the player untouched; the
			// player was deactivated above and FieldStand follows.
			DeactivateMember();

			Player.FieldStand();

			if(callBack != null)
				callBack();
		}));
	}

	/// <summary>
	/// Partial refresh: each of "character", "account" and "groups" is applied only when present.
	/// The existing player is updated in place rather than recreated.
	/// </summary>
	public static void UpdatePlayer(fastJSON.JsonData data)
	{
		if(data.ContainsKey("character"))
		{
			var json_character = data.GetArray("character");
			var charDefault = CharDefault.Create(json_character);
			// The update branch of CreatePlayer does not apply the costume, so it is reapplied
			// below after stats.
			CreatePlayer(charDefault, mPlayer);
			
			HeroSkillSetting(Player, json_character);

			if(json_character.ContainsKey("stats"))
			{
				var json_stats = json_character.GetArray("stats");
				UpdateCharStat(Player, json_stats);
			}

			if(!Player.Feature.CostumeID.IsNullOrEmpty())
				Player.SetCostume(Player.Feature.CostumeID, false);
		}

		if(data.ContainsKey("account"))
		{
			var json_account = data.GetObject("account");
			Account.SetData(json_account, true);
		}

		if(data.ContainsKey("groups"))
		{
			var json_party_groups = data.GetArray("groups");
			JsonToPartyGroupInfo(json_party_groups);
		}
	}
	#endregion

	#region inventory,ally chacter list setting
	/// <summary>
	/// Loads in a fixed order: equipment pages, material pages, then ally pages, each finishing
	/// before the next starts. A wait indicator is shown for the whole run.
	/// </summary>
	static IEnumerator ItemAndMonsterCreateProcess(Action callBack = null)
	{
		WaitPrgs.show();

		// 장비 장착물 생성
		yield return MonoSingleton<PlayerHeros>.instance.StartCoroutine(ItemAndMonsterPacketProcess(
			type: "Equipment",
			func: json =>
			{
				var item = JsonToItem(json);
				PlayerInventory.AddItem(item, false);
			}
			));

		// 재료 생성
		yield return MonoSingleton<PlayerHeros>.instance.StartCoroutine(ItemAndMonsterPacketProcess(
			type: "Material",
			func: json =>
			{
				var item = JsonToItem(json);
				PlayerInventory.AddItem(item, false);
			}
			));

		// 몬스터 생성
		bool isEnd = false;
		// Ally JSON is only collected here, because every ally's loading info must be cached
		// before any ally character is built.
		var listJson = new List<JsonData>();
		yield return MonoSingleton<PlayerHeros>.instance.StartCoroutine(ItemAndMonsterPacketProcess(
			type: "Ally",
			func: json =>
			{
				listJson.Add(json);
			},
			endfunc: () =>
			{
				isEnd = true;
			}
			));

		// endfunc runs when the paging coroutine ends, so this loop also covers the case where
		// that coroutine ends before the yield above observes it.
		while(!isEnd)
			yield return null;

		// An AllyLoadingInfo is constructed for every collected entry and the reference is not
		// kept; TotalCachingList is then awaited as a whole.
		for(int i = 0; i < listJson.Count; i++)
			new AllyLoadingInfo(listJson[i], true);

		yield return MonoSingleton<PlayerHeros>.instance.StartCoroutine(AllyLoadingInfo.TotalCachingList());

		// Ally characters are created in the same order the server pages returned them.
		for(int i = 0; i < listJson.Count; i++)
		{
			var ally = JsonToAllyCharacter(listJson[i]);
			PlayerAllyCharacterList.Add(ally, false);
		}

		WaitPrgs.hide();

		if(callBack != null)
			callBack();
	}

	/// <summary>
	/// Requests pages one at a time, starting at page 1, and calls func for each entry of the
	/// page's "list". The first response sets page_max from "pages"; for example, pages = 3 leads
	/// to requests for pages 1, 2 and 3.
	/// </summary>
	static IEnumerator ItemAndMonsterPacketProcess(string type, Action<JsonData> func, Action endfunc = null)
	{
		// Starts at 1 so the loop always sends at least the first request.
		var page_max = 1;
		var page = 1;
		bool recvPacket;

		while(page <= page_max)
		{
			recvPacket = false;
			ClientNet.webServer.REQ_ItemList(type, page, (int rcode, JsonData data) =>
			{
				// A null response or one without "list" is treated as failure.
				var items = (data != null && data.ContainsKey("list")) ? data.GetObject("list") : null;
				if(items == null)
				{
					A2X.LogError("REQ_ItemList " + type + " rcode : " + rcode);
					// Setting page_max to 0 ends the loop after this page; endfunc is still
					// called, so callers waiting on it do not hang.
					page_max = 0;
					recvPacket = true;
					return;
				}
				var listCount = items.Count;
				for(var i = 0; i < listCount; ++i)
				{
					var item = items[i] as JsonData;
					func(item);
				}

				page_max = data.GetInt("pages");
				recvPacket = true;
			});

			// The coroutine yields each frame until the response callback sets recvPacket, which
			// keeps requests strictly sequential.
			while(!recvPacket)
				yield return null;

			page++;
		}

		if(endfunc != null)
			endfunc();
	}
	#endregion

	#region Account
	/// <summary>
	/// Applies account JSON to an existing player. Crystals, gold and points go through
	/// CostFromJson so their listeners fire; Account.SetData alone does not touch those listeners.
	/// </summary>
	public static void JsonToAccountInfo(JsonData account_info)
	{
		Account.SetData(account_info, true);
		Player.Status.NAME = Account.nick_name;

		Player.UseHelmet(PlayerHeros.Account.option.is_helmet, false);

		if(!Account.leader.IsNullOrEmpty())
			Player.VisualAllyId = Account.leader;

		CostFromJson(account_info);
	}
	#endregion

	#region Item
	/// <summary>
	/// Dispatches on the "type" string to the matching item builder; any other type yields null.
	/// </summary>
	public static InvenItem JsonToItem(fastJSON.JsonData data)
	{
		var eTypes = data.GetString("type");

		InvenItem item = null;
		switch(eTypes)
		{
		case "Weapon":
			item = JsonToEquipItem<WeaponItem>(data);
			break;

		case "Armor":
			item = JsonToEquipItem<ArmorItem>(data);
			break;

		case "Accessory":
			item = JsonToEquipItem<AccessoryItem>(data);
			break;

		case "Material":
			item = JsonToMaterialItem(data);
			break;
		}
		
		return item;
	}

    /// <summary>
    /// Reads the template "id" and the per-instance "item_id", creates the item, then fills the
    /// remaining fields through the overload below.
    /// </summary>
    public static T JsonToEquipItem<T>(fastJSON.JsonData data) where T : EquipInvenItem, new()
    {
        if(data == null)
        {
            A2X.LogError("data == null");
            return null;
        }

        string itemId = data.GetString("id");
        // A direct cast, unlike the GetString call above.
        string uid = (string)data["item_id"];

        T item = new T();
		item.UID = uid;
		item.Id = itemId;

		return JsonToEquipItem(data, item);
    }

	/// <summary>
	/// Every field except the stats is optional and set only when its key is present, so this can
	/// also refresh an existing item from partial JSON.
	/// </summary>
	public static T JsonToEquipItem<T>(fastJSON.JsonData data, T item) where T : EquipInvenItem, new()
	{
		if(data == null)
		{
			A2X.LogError("item == null");
			return item;
		}

		if(data.ContainsKey("level"))
			item.ItemLv = data.GetInt("level");

		if(data.ContainsKey("reinforce_count"))
			item.ReinforceCount = data.GetInt("reinforce_count");

		if(data.ContainsKey("max_reinforce_count"))
			item.ReinforceMaxCount = data.GetInt("max_reinforce_count");

		if(data.ContainsKey("created"))
			item.CreatedTime = data.GetLong("created");

		// The server may send quality either as the enum name or as its number, and the number is
		// narrowed through byte before conversion.
		if(data.ContainsKey("quality"))
		{
			var value = data.GetValue("quality") as string;
			if(value != null)
				item.Quality = StringExtension.ParseEnum<Constants.ItemQualitys>(data.GetString("quality"));
			else
				item.Quality = (Constants.ItemQualitys)(byte)data.GetInt("quality");
		}

		// stat
		if(data.ContainsKey("main_stats"))
		{
            // All main-stat entries are written into item.Stats, and the first entry's id is also
            // recorded as the item's MainStat.
            var json_main_stat = data.GetObject("main_stats");
            UpdateEquipItemStat(item, json_main_stat);

			// main stat is id : 0
			var json = json_main_stat[0] as JsonData;
            var jsonStatId = json.GetString("id");
			item.MainStat = StringExtension.ParseEnum<Constants.StatTypes>(jsonStatId);
		}

		// Sub stats go into the same Stats map as main stats, so an id present in both keeps the
		// sub-stat value.
		if(data.ContainsKey("sub_stats"))
		{
            var json_sub_stat = data.GetObject("sub_stats");
            UpdateEquipItemStat(item, json_sub_stat);
		}

        if(data.ContainsKey("is_lock"))
		{
            item.is_lock = data.GetBool("is_lock");
		}

		if(data.ContainsKey("is_equip"))
		{
			item.is_equip = data.GetBool("is_equip");
		}

		return item;
	}

	/// <summary>
	/// Each array entry sets one stat by its parsed id; ids not listed keep their current value.
	/// </summary>
	public static void UpdateEquipItemStat(EquipInvenItem item, JsonData data)
	{
		var stat_count = data.Count;
		for(int i = 0; i < stat_count; ++i)
		{
			var json = data[i] as JsonData;
			var jsonStatId = json.GetString("id");
			var eStatId = StringExtension.ParseEnum<Constants.StatTypes>(jsonStatId);
			item.Stats[eStatId] = json.GetFloat("value");
		}
	}

	/// <summary>
	/// Convenience overload that applies the stat list to the actor's own stats.
	/// </summary>
	public static void UpdateCharStat(CActor actor, JsonData data)
	{
		UpdateCharStat(actor.Stats, data);
	}

	/// <summary>
	/// Expects an array of objects with "id" and "value"; a repeated id keeps the last value.
	/// </summary>
	public static void UpdateCharStat(CStats Stats, JsonData data)
	{
		var stat_count = data.Count;
		for(int i = 0; i < stat_count; ++i)
		{
			var json = data[i] as JsonData;
			var jsonStatId = json.GetString("id");
			var eStatId = StringExtension.ParseEnum<Constants.StatTypes>(jsonStatId);
			Stats[eStatId] = json.GetFloat("value");
		}
	}
	#endregion

	#region Material

	/// <summary>
	/// "count" is a required field read by a direct cast; "created" and "is_lock" are optional.
	/// </summary>
	public static MaterialItem JsonToMaterialItem(JsonData item)
	{
		if(item == null)
		{
			A2X.LogError("item == null");
			return null;
		}

		var itemId = item.GetString("id");
		var uid = (string)item["item_id"];

		var Material = new MaterialItem(uid, itemId);
		Material.Count = (int)item["count"];

		if(item.ContainsKey("created"))
		{
			Material.CreatedTime = (long)item["created"];
		}

		if(item.ContainsKey("is_lock"))
			Material.is_lock = item.GetBool("is_lock");
		
		return Material;
	}
	#endregion

	#region Ally
	/// <summary>
	/// When refAlly is given, that ally is refreshed in place and the "id" check is skipped.
	/// Otherwise a new ally is created from "id", with its model loaded only when loadModel is
	/// true. Without an "id" this logs and returns null.
	/// </summary>
	public static CAlly JsonToAllyCharacter(JsonData json_ally, bool loadModel = true, CAlly refAlly = null)
	{
		CAlly ally = null;

		if(refAlly != null)
		{
			ally = refAlly;
		}
		else
		{
			if(!json_ally.ContainsKey("id"))
			{
				A2X.LogError("JsonToAllyCharacter :: Invalid id!!! " + json_ally.ToString());
				return null;
			}

			if(loadModel)
			{
				ally = ActorManager.CreateAllyCharacter(json_ally.GetString("id"));
			}
			else
			{
				ally = ActorManager.CreateAllyCharacter(json_ally.GetString("id"), false);
			}
		}

		// CHARID holds the per-instance "item_id", not the template id, and defaults to empty.
		ally.Status.CHARID = json_ally.TryValue<string>("item_id", string.Empty);
		ally.Status.CREATED = json_ally.TryValue<long>("created", 0);
		// EXP is read as a float and truncated to int.
		ally.Status.EXP = (int)json_ally.GetFloat("exp");
		ally.Status.LV = json_ally.TryValue<int>("level", 0);
		ally.Status.GRADE = json_ally.TryValue<int>("grade", 0);

		var appearance = json_ally.GetObject("appearance");
		if(appearance != null)
		{
			string[] appearanceArry = {
				"weapon",
				"armor_helmet",
				"armor_body",
				"armor_pants",
				"armor_hand",
				"armor_foot",
				"accessory"
			};

			for(int i = 0; i < appearanceArry.Length; ++i)
			{
				// Equips each appearance slot by item UID; slots with no UID are skipped, not
				// unequipped.
				var uid = CharDefault.GetItemUID(appearance, appearanceArry[i]);
				if(StringExtension.IsNullOrEmpty(uid))
					continue;
				ally.EquipItem(uid);
			}

			var json_costume = appearance.GetObject("costume");
			if(json_costume != null)
			{
				ally.Feature.CostumeID = json_costume.GetString("id");
				ally.Feature.CostumeUID = json_costume.GetString("item_id");

				// The costume id is stored either way, but the costume model is applied only when
				// a model was loaded.
				if(!ally.Feature.CostumeID.IsNullOrEmpty() && loadModel)
					ally.SetCostume(ally.Feature.CostumeID, false);
			}
		}

		// Skills are applied before stats, so the server stat list has the final say.
		AllySkillSetting(ally, json_ally);

		// Stats 
		if(json_ally.ContainsKey("stats"))
		{
			var json_stats = json_ally.GetArray("stats");
			UpdateCharStat(ally, json_stats);
		}

		return ally;
	}
	#endregion

	#region Other User
	/// <summary>
	/// Builds another user's ally for display. Unlike JsonToAllyCharacter, equipment is resolved
	/// from appearance item data instead of inventory UIDs.
	/// </summary>
	public static CAlly JsonToOtherAllyCharacter(JsonData json_ally, bool loadModel = true)
	{
		var ally_id = json_ally.GetString("id");

		CAlly ally;
		ally = ActorManager.CreateAllyCharacter(ally_id, loadModel);

		ally.Status.CHARID = json_ally.TryValue<string>("item_id", string.Empty);
		ally.Status.CREATED = json_ally.TryValue<long>("created", 0);
		ally.Status.EXP = json_ally.TryValue<int>("exp", 0);
		ally.Status.LV = json_ally.TryValue<int>("level", 0);
		ally.Status.GRADE = json_ally.TryValue<int>("grade", 0);

		var json_appearance = json_ally.GetObject("appearance");
		if(json_appearance != null)
		{
			JsonToOtherAppearance(ally, json_appearance);
			// The weapon effect is shown only after the appearance set a weapon level of 0 or
			// more.
			if(ally.WeaponLv >= 0)
				ally.WeaponEffect();
		}

		// default skill
		var basic_skill_info = AllyCharacterData.GetData(ally.Status.ID);
		if(ally.Skill.BaseAttack == null)
			ally.Skill.SetBaseAttack(basic_skill_info.BasicSkillId, basic_skill_info.BasicSkillAni);

		return ally;
	}

	/// <summary>
	/// Walks each appearance key. Each item is found either by string "id" or by numeric "pk" key
	/// in the matching data table; when no item is found, the slot's base model is equipped
	/// instead.
	/// </summary>
	public static void JsonToOtherAppearance(CAlly actor, JsonData appearance)
	{
		foreach(var json_item in appearance.Data)
		{
			var appearance_type = json_item.Key;
			var json_appearance = json_item.Value as fastJSON.JsonData;

			EquipItemBase appearanceItemInfo = null;
			string appearanceItemId = string.Empty;
			#region weapon
			// Weapon: the id is recorded even when the data lookup fails; with "pk" the id comes
			// from the found data.
			if(appearance_type == "weapon")
			{
				if(json_appearance.ContainsKey("id"))
				{
					appearanceItemId = json_appearance.GetString("id");
					appearanceItemInfo = WeaponData.GetData(appearanceItemId);
					actor.WeaponID = appearanceItemId;
				}
				else if(json_appearance.ContainsKey("pk"))
				{
					var key = json_appearance.GetInt("pk");
					appearanceItemInfo = WeaponData.GetData(key);
					if(appearanceItemInfo != null)
						actor.WeaponID = appearanceItemInfo.Id;
				}

				if(appearanceItemInfo == null)
					actor.EquipBaseModel(EquipSlot.Weapon);
				else
					actor.ChangeWeapon(appearanceItemInfo);

				if(json_appearance.ContainsKey("level"))
					actor.WeaponLv = json_appearance.GetInt("level");
			}
			#endregion

			#region costume
			else if(appearance_type.Contains("costume"))
			{
				// Any key containing "costume" sets the costume only when an id could be resolved.
				if(json_appearance.ContainsKey("id"))
				{
					appearanceItemId = json_appearance.GetString("id");
				}
				else if(json_appearance.ContainsKey("pk"))
				{
					var key = json_appearance.GetInt("pk");
					var info = CostumeData.GetData(key);
					if(info != null)
					{
						appearanceItemId = info.Id;
					}
				}

				if(!appearanceItemId.IsNullOrEmpty())
				{
					actor.SetCostume(appearanceItemId, false);
				}
			}
			#endregion

			#region armor
			else if(appearance_type.Contains("armor"))
			{
				// Armor is applied only to COtherHero actors. It is skipped whenever a costume id
				// is already set at that point in the loop.
				if(actor is COtherHero)
				{
					if(!actor.Feature.CostumeID.IsNullOrEmpty())
						continue;

					if(json_appearance.ContainsKey("id"))
					{
						appearanceItemId = json_appearance.GetString("id");
						appearanceItemInfo = ArmorData.GetData(appearanceItemId);
					}
					else if(json_appearance.ContainsKey("pk"))
					{
						var key = json_appearance.GetInt("pk");
						appearanceItemInfo = ArmorData.GetData(key);
					}

					// For a missing armor entry, the appearance key itself is parsed into the
					// EquipSlot that gets its base model.
					if(appearanceItemInfo == null)
						actor.EquipBaseModel(appearance_type.ParseEnum<EquipSlot>(true));
					else
						actor.ChangeArmor((ArmorInfo)appearanceItemInfo);
				}
			}
			#endregion
		}
	}
	#endregion

	#region PartyGroup
	/// <summary>
	/// Parses all groups for the current player, then switches to the group number stored in the
	/// account.
	/// </summary>
	public static void JsonToPartyGroupInfo(JsonData groups)
	{
		JsonToPartyGroupInfo(groups, Player);
		ChangePartyGroup(PlayerHeros.Account.group_num);
	}

	/// <summary>
	/// Registers the group slots for the player, then adds one member list per server group. Each
	/// list has MonsterCount slots indexed by each monster's "idx". Example: hero at idx 0 and ally
	/// "A" at idx 2 give [CHARID, null, "A", ...].
	/// </summary>
	public static void JsonToPartyGroupInfo(JsonData groups, CPlayer player)
	{
		PlayerPartyManager.AddPartyGroup((int)PartyGroups.GroupCount, player);

		var group_count = groups.Count;
		for(int i = 0; i < group_count; ++i)
		{
			// Slots the JSON does not fill stay null.
			string[] strPartyGroup = new string[(int)AllyPosition.MonsterCount];

			var json_partyGroup = groups[i] as JsonData;
			var group_num = json_partyGroup.GetInt("group_num");

			var json_monsters = json_partyGroup.GetArray("monsters");

			string viewAllyId = null;

			for(int j = 0; j < json_monsters.Count; ++j)
			{
				var monster = json_monsters[j] as JsonData;
				var idx = monster.GetInt("idx");
				var isHero = monster.GetBool("is_hero");
				var id = monster.GetString("id");

				// Hero entries are always stored as the static Player's CHARID; a different id
				// from the server is only logged.
				if(isHero)
				{
					if(id != Player.Status.CHARID)
						A2X.LogError("id != PlayerHeros.Player.Status.CHARID");
					strPartyGroup[idx] = Player.Status.CHARID;
				}
				else
				{
					strPartyGroup[idx] = id;
				}

				// The last monster flagged "is_viewer" becomes the group's view ally; a group with
				// none passes null.
				var is_viewer = monster.GetBool("is_viewer");
				if(is_viewer)
				{
					viewAllyId = id;
				}
			}

			// The team skill string is passed through with the members and viewer to
			// PlayerPartyManager.
			var team_skill = json_partyGroup.GetString("team_skill");
			PlayerPartyManager.AddGroupMember(group_num, strPartyGroup, team_skill, viewAllyId);
		}
	}
	#endregion

	#region Player

	/// <summary>
	/// Builds a default player only when none exists, with a fixed appearance and the hero data for
	/// "H003", so code can run without a server login.
	/// </summary>
	public static void Prepare()
	{
		if(mPlayer == null)
		{
			var charDefault = new CharDefault();
			charDefault.Gender = "Man";
			charDefault.BodyColor = "white";
			charDefault.FaceType = "Face_01";
			charDefault.HairColor = "01";
			charDefault.HairStyle = "Hair_01";
			HeroInfo info = HeroData.GetData("H003");
			charDefault.HeroId = info.Id;
			charDefault.Job = info.JobId;

			mPlayer = CreatePlayer(charDefault, null);
			mPlayer.Status.NAME = "A2X";

			PlayerControlManager.onTarget = mPlayer;
			PlayerPartyManager.SetPlayer(mPlayer);
		}
	}

	#region CreatePlayer
	/// <summary>
	/// With updatePlayer set, the existing object is rebuilt in place and keeps its Status
	/// instance. Otherwise a new player is built through CreatePlayerData. Both paths end with the
	/// same layer, tag, name, "Player" id and USN.
	/// </summary>
	public static CPlayer CreatePlayer(CharDefault charDefault, CPlayer updatePlayer)
	{
		CPlayer player = null;

		if(updatePlayer != null)
		{
			player = updatePlayer;

			A2X.Log("CREATE Update!!!");

			player.Status.IFF = IFFType.Ally;
			player.Status.SetData(charDefault);
			player.Feature.SetData(charDefault);

			MakeCharacter(player, charDefault, PlayerInventory.InvenItemList);

			player.BattleObjectId = 0;

			player.gameObject.layer = LayerMask.NameToLayer("Player");
			player.transform.parent = MonoSingleton<PlayerHeros>.instance.transform;
			player.name = "Player";
			player.gameObject.tag = "Player";
			player.ModelObject.tag = player.gameObject.tag;
			player.Status.ID = "Player";
			player.Status.USN = UserAccount.USN;

			return player;
		}
		else
		{
			// Equipped items are resolved from PlayerInventory, so the inventory must already be
			// loaded.
			player = CreatePlayerData(charDefault, PlayerInventory.InvenItemList);

			A2X.Log("CREATE PLAYER!!!");
		}

		return player;
	}

	/// <summary>
	/// Creates the hero object by gender and gives it a fresh CStatus. It then equips items from
	/// the given list, applies a stored costume and attaches the object under the PlayerHeros
	/// singleton.
	/// </summary>
	public static CPlayer CreatePlayerData(CharDefault charDefault, List<InvenItem> InvenItemList)
	{
		var player = ActorManager.CreateHero<CPlayer>(charDefault.Gender);
		player.Status = new CStatus();
		player.Status.IFF = IFFType.Ally;
		player.Status.SetData(charDefault);
		player.Feature.SetData(charDefault);

		MakeCharacter(player, charDefault, InvenItemList);

		// The costume is applied after equipment so it is set up over the equipped model.
		if(!player.Feature.CostumeID.IsNullOrEmpty())
			player.SetCostume(player.Feature.CostumeID, false);

		player.UpdateWhenOffscreen(true);
		player.BattleObjectId = 0;

		player.gameObject.layer = LayerMask.NameToLayer("Player");
		player.transform.parent = MonoSingleton<PlayerHeros>.instance.transform;
		player.name = "Player";
		player.gameObject.tag = "Player";
		player.ModelObject.tag = player.gameObject.tag;
		player.Status.ID = "Player";
		player.Status.USN = UserAccount.USN;

		return player;
	}

	/// <summary>
	/// Resets to the default body, then handles each equipment slot from CharDefault: an empty UID
	/// unequips the slot and a set UID is looked up in the list and equipped. The accessory slot is
	/// only equipped, never unequipped.
	/// </summary>
	static void MakeCharacter(CPlayer hero, CharDefault charDefault, List<InvenItem> InvenItemList)
	{
		hero.DefaultBody(hero.Feature);

		#region Weapon
		if(charDefault.Weapon_UID.IsNullOrEmpty())
		{
			hero.UnEquipItem(EquipSlot.Weapon);
		}
		else
		{
			// List.Find returns null when no inventory item has this UID, and that null is what
			// EquipItem receives.
			var item = InvenItemList.Find((InvenItem a) => { return a.UID == charDefault.Weapon_UID; });
			hero.EquipItem(item as EquipInvenItem);
		}
		#endregion

		#region Body
		if(charDefault.ArmorBody_UID.IsNullOrEmpty())
		{
			hero.UnEquipItem(EquipSlot.Armor_Body);
		}
		else
		{
			var item = InvenItemList.Find((InvenItem a) => { return a.UID == charDefault.ArmorBody_UID; });
			hero.EquipItem(item as EquipInvenItem);
		}
		#endregion

		#region Helmet
		if(charDefault.ArmorHelmet_UID.IsNullOrEmpty())
		{
			hero.UnEquipItem(EquipSlot.Armor_Helmet);
		}
		else
		{
			var item = InvenItemList.Find((InvenItem a) => { return a.UID == charDefault.ArmorHelmet_UID; });
			hero.EquipItem(item as EquipInvenItem);
		}
		#endregion

		#region pants
		if(charDefault.ArmorPants_UID.IsNullOrEmpty())
		{
			hero.UnEquipItem(EquipSlot.Armor_Pants);
		}
		else
		{
			var item = InvenItemList.Find((InvenItem a) => { return a.UID == charDefault.ArmorPants_UID; });
			hero.EquipItem(item as EquipInvenItem);
		}
		#endregion

		#region Foot
		if(charDefault.ArmorFoot_UID.IsNullOrEmpty())
		{
			hero.UnEquipItem(EquipSlot.Armor_Foot);
		}
		else
		{
			var item = InvenItemList.Find((InvenItem a) => { return a.UID == charDefault.ArmorFoot_UID; });
			hero.EquipItem(item as EquipInvenItem);
		}
		#endregion

		#region Hand
		if(charDefault.ArmorHand_UID.IsNullOrEmpty())
		{
			hero.UnEquipItem(EquipSlot.Armor_Hand);
		}
		else
		{
			var item = InvenItemList.Find((InvenItem a) => { return a.UID == charDefault.ArmorHand_UID; });
			hero.EquipItem(item as EquipInvenItem);
		}
		#endregion

		#region Accessory
		if(!charDefault.Accessory_UID.IsNullOrEmpty())
		{
			var item = InvenItemList.Find((InvenItem a) => { return a.UID == charDefault.Accessory_UID; });
			hero.EquipItem(item as EquipInvenItem);
		}
		#endregion
	}
	#endregion

	#region Skill
	/// <summary>
	/// Skill definitions come from the hero's job. The base attack is always reset, and active,
	/// passive and team skills are each applied only when their array is present.
	/// </summary>
	public static void HeroSkillSetting(CHero hero, JsonData skill_sets)
	{
		HeroInfo info = HeroData.GetDataByJob(hero.Status.JOB);
		hero.Skill.SetBaseAttack(info.BasicSkillId, info.BasicSkillAni);

		if(skill_sets.ContainsKey("skill_actives"))
			SkillSetting(hero, true, info.SkillActives, skill_sets.GetArray("skill_actives"));

		if(skill_sets.ContainsKey("skill_passives"))
			SkillSetting(hero, false, info.SkillPassives, skill_sets.GetArray("skill_passives"));

		// 팀스킬 획득
		if(skill_sets.ContainsKey("team_skills"))
			PlayerTeamSkillList.Initialize(skill_sets.GetArray("team_skills"));
	}

	/// <summary>
	/// Unlike heroes, an ally keeps an existing base attack; one is set from template data only
	/// when missing.
	/// </summary>
	public static void AllySkillSetting(CAlly ally, JsonData skill_sets)
	{
		var ally_info = AllyCharacterData.GetData(ally.Status.ID);
		// default skill
		if(ally.Skill.BaseAttack == null)
			ally.Skill.SetBaseAttack(ally_info.BasicSkillId, ally_info.BasicSkillAni);

		if(skill_sets.ContainsKey("skill_actives"))
			SkillSetting(ally, true, ally_info.SkillActives, skill_sets.GetArray("skill_actives"));

		if(skill_sets.ContainsKey("skill_passives"))
			SkillSetting(ally, false, ally_info.SkillPassives, skill_sets.GetArray("skill_passives"));
	}

	/// <summary>
	/// Each entry's "idx" selects the skill definition with the same Index. The skill is added at
	/// the entry's "lv" only when that definition has a non-empty SkillId.
	/// </summary>
	public static void SkillSetting(CActor actor, bool isActiveSkill, List<HeroSkillInfo> skillInfos, JsonData skill_sets)
	{
		if(skill_sets != null)
		{
			for(int i = 0; i < skill_sets.Count; ++i)
			{
				var skill_data = skill_sets[i] as JsonData;
				var index = skill_data.GetInt("idx");

				var skill_level = skill_data.GetInt("lv");

				var info = skillInfos.Find((HeroSkillInfo actvieSkill) => { return actvieSkill.Index == index; });

				if(!string.IsNullOrEmpty(info.SkillId))
					actor.Skill.AddSkill(isActiveSkill, index, info.SkillId, skill_level, actor);
			}
		}
	}
	#endregion

	/// <summary>
	/// Does nothing when there is no player; otherwise destroys it, ends control and clears the
	/// party manager.
	/// </summary>
	public static void ClearHero()
	{
		if(mPlayer == null)
			return;

		GameObject.Destroy(mPlayer.gameObject);

		PlayerControlManager.EndControl();
		PlayerControlManager.onTarget = null;
		PlayerPartyManager.Clear();
	}
	#endregion

	#region PartyGroup
	/// <summary>
	/// Hides the old group's allies before switching and shows the new group's members afterwards.
	/// The party-game team index uses the manager's dedicated group instead of a numbered slot.
	/// </summary>
	public static void ChangePartyGroup(int index)
	{
		DeactivateMember();

		if(index == (int)PartyGroups.Party_Game_Team)
		{
			partyGroup = PlayerPartyManager.PartyGameGroup;
		}
		else
		{
			partyGroup = PlayerPartyManager.SetPartyGroup(index);
		}

		ActivateMember();
	}

	/// <summary>
	/// Shows every non-null member of the current group, including the player.
	/// </summary>
	public static void ActivateMember()
	{
		if(partyGroup == null || partyGroup.Members == null)
			return;
		for(int i = 0; i < partyGroup.Members.Length; i++)
		{
			if(partyGroup.Members[i] != null)
				partyGroup.Members[i].SetActive(true);
		}
	}
	/// <summary>
	/// With the default excepHero = true, the player stays visible and only the allies are hidden.
	/// </summary>
	public static void DeactivateMember(bool excepHero = true)
	{
		if(partyGroup == null || partyGroup.Members == null)
			return;
		for(int i = 0; i < partyGroup.Members.Length; i++)
		{
			if(excepHero && partyGroup.Members[i] == Player)
				continue;
			if(partyGroup.Members[i] != null)
				partyGroup.Members[i].SetActive(false);
		}
	}

	/// <summary>
	/// Prepares each non-null member for a dungeon, then picks the player's attribute. The team
	/// skill's element is used when one exists, "Fire" in a party game, and otherwise "Tree" with
	/// an error log.
	/// </summary>
	public static void StartDungeon()
	{
		if(partyGroup != null)
		{
			foreach(var ref_Actor in partyGroup.Members)
			{
				if(ref_Actor == null)
					continue;
				ref_Actor.DungeonPrepare();
			}
		}

		var teamSkillInfo = TeamSkillData.GetData(TeamSkillID);
		if(teamSkillInfo != null)
		{
			Player.Status.ATTR = teamSkillInfo.ElementId;
		}
		else if(PartyGameManager.IsPartyGame)
		{
			Player.Status.ATTR = "Fire";
		}
		else
		{
			A2X.LogError("그래픽팀 작업중 아니면 error!");
			Player.Status.ATTR = "Tree";
		}
	}
	/// <summary>
	/// Counterpart of StartDungeon: gives each non-null member its dungeon finish call.
	/// </summary>
	public static void EndDungeon()
	{
		if(partyGroup != null)
		{
			foreach(var ref_Actor in partyGroup.Members)
			{
				if(ref_Actor == null)
					continue;
				ref_Actor.DungeonFinish();
			}
		}
	}

	/// <summary>
	/// Allies are hidden and the player is reactivated explicitly, whatever its state after the
	/// battle.
	/// </summary>
	public static void EndBattle()
	{
		DeactivateMember();

		mPlayer.SetActive(true);
	}

	/// <summary>
	/// Returns true when no group is selected or every non-null member is at max HP; empty slots
	/// are ignored.
	/// </summary>
	public static bool IsAllMemberFullHP()
	{
		// 전멤버다 체력 풀이냐
		if(partyGroup != null)
		{
			foreach(var ref_Actor in partyGroup.Members)
			{
				if(ref_Actor == null)
					continue;
				if(!ref_Actor.IsMaxHP)
				{
					return false;
				}
			}
		}

		return true;
	}
	#endregion

	#region Packet Util
	/// <summary>
	/// Last position sent in a stop packet. It starts at Vector3.one, so the first stop is sent
	/// unless the player stands exactly there.
	/// </summary>
	static Vector3 vLastSendpos = Vector3.one;
	public static void SendStopPacket()
	{
		// Repeated stops at an unchanged position are not resent.
		if(vLastSendpos == Player.Position)
			return;

		var dir = Player.Rotation * Vector3.forward;
		// Positions equal to UI_Utill.uiBasePos are never sent, and vLastSendpos is not updated
		// for them.
		if(Player.Position == UI_Utill.uiBasePos)
		{
			A2X.LogError("Don't send ui Position");
			return;
		}

		ClientNet.webSocket.REQ_MoveStop(Player.Position, dir);
		vLastSendpos = Player.Position;
	}
	#endregion

	/// <summary>
	/// Checks the item against what the current player has equipped.
	/// </summary>
	public static bool IsEquiped(EquipInvenItem item)
	{
		return Player.IsEquipItem(item);
	}

	/// <summary>
	/// Updates only the currencies present in the JSON, each through its property so listeners
	/// fire. When both crystal kinds change, CrystalModifier can fire twice, first with the partly
	/// updated total.
	/// </summary>
	public static void CostFromJson(fastJSON.JsonData data)
	{
		if(data.ContainsKey("free_crystal"))
			FreeCrystal = data.GetInt("free_crystal");

		if(data.ContainsKey("cash_crystal"))
			CashCrystal = data.GetInt("cash_crystal");

		if(data.ContainsKey("gold"))
			Gold = data.GetInt("gold");

		if(data.ContainsKey("friend_point"))
			FriendshipPoint = data.GetInt("friend_point");

		if(data.ContainsKey("elite_point"))
			ElitePoint = data.GetInt("elite_point");
	}

	/// <summary>
	/// Plays the level-up effect; the level's data is fetched but not used further here.
	/// </summary>
	public static void LevelUp(int level)
	{
		ShowLevelUPEffect();

		var data = LevelExpData.GetData(level);
	}

	/// <summary>
	/// Spawns the effect at the player's "head" dummy and turns it toward a point 100 units in
	/// front of the current camera. A DelayDestroy with delayTime 4 removes it.
	/// </summary>
	public static void ShowLevelUPEffect()
	{
		var eff = ResourceDB.CreateInstance("SummonRed36");
		eff.transform.position = Player.GetDummy("head").position;
		var camera = PlayerControlManager.CurCamera.transform;
		var pos = camera.position + camera.forward * 100f;
		eff.transform.LookAt(pos);
		var delayDestroy = eff.AddComponent<DelayDestroy>();
		delayDestroy.delayTime = 4f;
	}

	#region Logout
	/// <summary>
	/// Clears other users (when that manager exists), inventory, allies, party and the hero, then
	/// disconnects the socket and social state. The saved account is erased only when
	/// deleteUserData is true. Last, resource flags are reset and the "Login" scene loads behind a
	/// black fade.
	/// </summary>
	public static void Logout(bool deleteUserData = true)
	{
		if(MonoSingleton<OtherPlayerManager>.instance)
		{
			MonoSingleton<OtherPlayerManager>.instance.ClearOtherUsers();
		}

		PlayerInventory.Clear();
		PlayerAllyCharacterList.Clear();
		PlayerPartyManager.Clear();

		// Runs after PlayerPartyManager.Clear; ClearHero clears the party manager once more
		// itself.
		ClearHero();

		if(ClientNet.webSocket)
		{
			ClientNet.webSocket.Disconnect();
		}

		PlatformServiceInst.ClearSocialInstance();

		if(deleteUserData)
			UserAccount.ClearSavingAccount();

		ResourceDB.ClearFlag();
		AutoFade.LoadLevel("Login", Color.black);
	}
	#endregion
}
