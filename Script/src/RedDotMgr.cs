/*
 * Tracks the red-dot indicator components under each UI root and refreshes them on request. It
 * also provides static checks that report whether the player can act somewhere: a new item, a free
 * equipment slot, evolution, summoning, reinforcement, skill or team-skill upgrades, mail,
 * achievements, free gacha or an exchange. Two static collections hold the state. One is a list of
 * item UIDs marked as new; the other maps each UI root to the RedDot components registered for it.
 * Add builds that map and UpdateList, UpdateAllList or UpdateRedDot then call UpdateData on each
 * dot. The checks only read player, inventory and game data, except the skill-upgrade scan, which
 * also fills a cache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RedDotMgr : MonoSingleton<RedDotMgr>
{
    /// <summary>
    /// Holds the UIDs of items marked as new. AddNewItem does not check for duplicates, so a UID
    /// can appear more than once, and each RemoveNewItem call takes out only the first occurrence.
    /// </summary>
    static List<string> m_NewItemList = new List<string>();

    /// <summary>
    /// Maps each UI root to the RedDot components registered under it. Init and Clear empty only
    /// this map and leave the new-item UIDs in place.
    /// </summary>
    static Dictionary<A2X_UI_Base, List<RedDot>> m_list = new Dictionary<A2X_UI_Base, List<RedDot>>();

    /// <summary>
    /// Clears only the UI-to-dot registrations; use ClearNewItem to reset the new-item marks.
    /// </summary>
    public static void Clear()
    {
        Init();
    }

    /// <summary>
    /// itm must not be null, because its UID is read directly and appended with no duplicate check.
    /// </summary>
    public static void AddNewItem(InvenItem itm)
    {
        m_NewItemList.Add(itm.UID);
    }

    public static void RemoveNewItem(InvenItem itm)
    {
        // A null item is logged and ignored rather than throwing.
        if (itm == null)
        {
            A2X.LogError("itm == null");
            return;
        }

        if (m_NewItemList.Contains(itm.UID))
        {
            m_NewItemList.Remove(itm.UID);
        }
    }

    public static bool IsNewItem(InvenItem itm)
    {
        // With an empty list this returns false before itm is read.
        if (m_NewItemList.Count == 0)
        {
            return false;
        }

        bool bIsNew = false;
        bIsNew = m_NewItemList.Contains(itm.UID);
        return bIsNew;
    }

    public static void ClearNewItem()
    {
        m_NewItemList.Clear();
    }

    //첫 풀셋 장착 가능 튜토리얼
    public static bool IsCanEquipTutorial()
    {
        // Returns true as soon as any unequipped armor or accessory item sits in the inventory,
        // whichever character could wear it. Weapons never count here.
        int count = PlayerInventory.InvenItemList.Count;
        for (int i = 0; i < count; i++)
        {
            // Entries that are not equipment are skipped before the cast, so the cast below cannot
            // throw.
            if (PlayerInventory.InvenItemList[i] is EquipInvenItem == false)
                continue;

            EquipInvenItem ownItem = (EquipInvenItem)PlayerInventory.InvenItemList[i];
            if (ownItem == null)
                continue;

            if (ownItem.is_equip)
                continue;

            if (ownItem is ArmorItem || ownItem is AccessoryItem)
                return true;
        }

        return false;
    }

    public static bool IsCanProduceTuto(string produceID)
    {
        // Looks up the account's production record by id; if there is no record, this returns
        // false.
        AccountInfo.ItemProduce produce = PlayerHeros.Account.item_produces.Find((AccountInfo.ItemProduce info) => { return info.produce_id == produceID; });
        if (produce == null)
            return false;

        ItemProduceInfo produceInfo = GameData_EX<ItemProduceData, ItemProduceInfo>.GetData(produce.produce_id);
        // Only produce data whose Status is exactly "Active" and whose material data exists can
        // give true. The answer is true when at least one unit has accumulated since last_at.
        if (produceInfo != null && produceInfo.Status == "Active")
        {
            MaterialInfo materialInfo = GameData_EX<MaterialData, MaterialInfo>.GetData(produceInfo.MaterialId);
            if (materialInfo == null)
                return false;

            int amount = getProduceCount(produceInfo, produce.last_at);
            if (amount > 0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Convenience overload that throws away the elapsed-minute output.
    /// </summary>
    public static int getProduceCount(ItemProduceInfo info, string lastAt)
    {
        int span = 0;
        return getProduceCount(info, lastAt, ref span);
    }

    /// <summary>
    /// Counts the whole GenMinute periods between lastAt and now, multiplies by Amount and caps the
    /// result at AmountMax. span receives the whole elapsed minutes that were used.
    /// </summary>
    public static int getProduceCount(ItemProduceInfo info, string lastAt, ref int span)
    {
        // DateTime.Parse uses the current culture and throws on a null or unparseable string. The
        // result is compared with local DateTime.Now, so lastAt is read as local time.
        DateTime last = DateTime.Parse(lastAt);
        TimeSpan t = DateTime.Now.Subtract(last);
        // One minute is taken off the elapsed time, and anything under a minute clamps to zero, so
        // a very recent or future lastAt yields 0.
        float totalMin = (float)t.TotalMinutes - 1;
        if (totalMin < 0)
            totalMin = 0;

        span = (int)totalMin;

        // Example: 125 minutes elapsed gives totalMin 124. With GenMinute 30, floor(124/30) = 4;
        // with Amount 2 that is 8, and with AmountMax 5 the method returns 5.
        int amount = (int)(Mathf.Floor(totalMin / info.GenMinute) * info.Amount);

        if (amount > info.AmountMax)
            amount = info.AmountMax;

        return amount;
    }

    /// <summary>
    /// Replaces any existing list for this UI with a fresh recursive scan of its hierarchy, then
    /// refreshes those dots at once.
    /// </summary>
    public static void Add(A2X_UI_Base ui)
    {
        if (m_list.ContainsKey(ui))
        {
            m_list[ui] = UI_Utill.GetComponentsRecursively<RedDot>(ui.gameObject);
        }
        else
        {
            m_list.Add(ui, UI_Utill.GetComponentsRecursively<RedDot>(ui.gameObject));
        }

        UpdateList(ui);
    }

    public static void Add(RedDot dot)
    {
        // Walks up the parents to find the owning UI root. If there is none, the dot is logged as
        // an error and is not tracked.
        A2X_UI_Base ui = UI_Utill.GetComponentToParent<A2X_UI_Base>(dot.gameObject);
        if (ui != null)
        {
            if (m_list.ContainsKey(ui))
            {
                // Guards against registering the same dot twice for one UI.
                if (!m_list[ui].Contains(dot))
                {
                    m_list[ui].Add(dot);
                }
            }
            else
            {
                m_list.Add(ui, new List<RedDot>());
                m_list[ui].Add(dot);
            }
        }
        else
        {
            A2X.LogError("RedDotMgr ui != null ");
        }
    }

    /// <summary>
    /// After removal, UpdateList and UpdateAllList no longer refresh this UI's dots.
    /// </summary>
    public static void Remove(A2X_UI_Base ui)
    {
        if (m_list.ContainsKey(ui))
        {
            m_list.Remove(ui);
        }
    }

    public static void UpdateAllItemPlusMark(GameObject root = null)
    {
        // A null root falls back to the NGUI scene root; if that is also null, nothing is scanned.
        if (root == null)
            root = NGUIScene.guiRoot;

        if (root == null)
            return;

        List<EquipInvenIcon> list = UI_Utill.GetComponentsRecursively<EquipInvenIcon>(root);

        foreach (EquipInvenIcon comp in list)
        {
        }
    }

    static void Init()
    {
        m_list.Clear();
    }

    /// <summary>
    /// Finds the first component of type T from the UI root. It is refreshed only if it is an
    /// A2X_UI_Base that was registered with Add; another type is logged as an error.
    /// </summary>
    public static void UpdateList<T>() where T : Component
    {
        T ui = UI_Utill.GetComponentFromRoot<T>();
        if (ui == null)
            return;

        if ((ui is A2X_UI_Base) == false)
        {
            A2X.LogError("ui is A2X_UI_Base == false");
            return;
        }
        UpdateList(ui as A2X_UI_Base);
    }

    public static void UpdateList(A2X_UI_Base ui)
    {
        // A UI that was never registered is a silent no-op.
        if (m_list.ContainsKey(ui))
        {
            List<RedDot> list = m_list[ui];

            foreach (RedDot comp in list)
            {
                comp.UpdateData();
            }
        }
    }

    /// <summary>
    /// Refreshes every registered dot. m_list must not change while this runs, because modifying a
    /// Dictionary during foreach throws InvalidOperationException.
    /// </summary>
    public static void UpdateAllList()
    {
        foreach (KeyValuePair<A2X_UI_Base, List<RedDot>> kv in m_list)
        {
            if (kv.Value == null)
                continue;

            foreach (RedDot comp in kv.Value)
            {
                comp.UpdateData();
            }
        }
    }

    /// <summary>
    /// Unlike UpdateList, this scans the hierarchy directly, so it refreshes dots whether or not
    /// they were registered.
    /// </summary>
    public static void UpdateRedDot(MonoBehaviour root)
    {
        if (root == null)
            return;

        UpdateRedDot(root.gameObject);
    }

    public static void UpdateRedDot(GameObject root)
    {
        if (root == null)
            return;

        List<RedDot> list = UI_Utill.GetComponentsRecursively<RedDot>(root);

        foreach (RedDot comp in list)
        {
            comp.UpdateData();
        }
    }

    /// <summary>
    /// Overload that throws away which character qualified.
    /// </summary>
    public static bool isEvolutionable(bool checkGold)
    {
        CAlly retAlly = null;
        return isEvolutionable(checkGold, out retAlly);
    }

    /// <summary>
    /// Checks the player first, then allies in list order, and stops at the first one that can
    /// evolve. retAlly stays null when the result is false.
    /// </summary>
    public static bool isEvolutionable(bool checkGold, out CAlly retAlly)
    {
        retAlly = null;

        // 1. Player진화
        if (isEvolutionableActor(PlayerHeros.Player, checkGold, false))
        {
            retAlly = PlayerHeros.Player;
            return true;
        }

        // 2. 아군 진화 체크
        foreach (CAlly ally in PlayerAllyCharacterList.AllyCharacterList)
        {//	아군 보유체크 정보에서, 보유 체크	
            if (isEvolutionableActor(ally, checkGold, false))
            {//	보유 골드량/장착 체크하여 골드량 체크, 다음 진화 필요 조각수량 체크	
                retAlly = ally;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// All of these must hold: soul stone data exists for GRADE+1, the owned soul stone count is at
    /// least EvolveSoulstone, and, when checkGold is set, gold is at least EvolveGold. Example: at
    /// grade 3 the grade-4 row is used, so EvolveSoulstone 50 with 40 owned gives false.
    /// </summary>
    public static bool isEvolutionableActor(CAlly actor, bool checkGold, bool checkCache = true)
    {
        if (actor == null)
        {
            return false;
        }

        if (checkGold == true)
        {
            SoulStoneInfo data = SoulStoneData.GetData(actor.Status.GRADE + 1);
            if (data == null)
            {
                return false;
            }

            if (PlayerHeros.Gold < data.EvolveGold)
            {
                return false;
            }
        }

        // A null here means there is no data for the next grade, so the actor cannot evolve.
        SoulStoneInfo data2 = SoulStoneData.GetData(actor.Status.GRADE + 1);
        if (data2 == null)
        {
            return false;
        }

        MaterialItem ownMater = SoulStoneData.GetMaterial(actor);
        if (checkGold == true)
        {
            if (PlayerHeros.Gold < data2.EvolveGold)
            {
                return false;
            }
        }

        // Having no soul stone material item at all counts as not enough.
        if (ownMater == null)
        {
            return false;
        }

        if (ownMater.Count < data2.EvolveSoulstone)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The player is checked first. deck limits the allies checked to party members, skipping empty
    /// slots; otherwise every owned ally is checked.
    /// </summary>
    public static bool IsCanEquip(bool deck = false)
    {
        if (IsCanEquip(PlayerHeros.Player))
            return true;

        if (deck)
        {//덱에 있는 아군수만큼 검사한다.
            for (int i = 0; i < PlayerHeros.partyGroup.Members.Length; ++i)
            {
                CAlly alCh = PlayerHeros.partyGroup.Members[i];
                if (alCh == null)
                    continue;

                if (IsCanEquip(alCh))
                    return true;
            }
        }
        else
        {//풀파니 인원수만큼 검사한다.
            foreach (CAlly ally in PlayerAllyCharacterList.AllyCharacterList)
            {
                if (IsCanEquip(ally))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True if any unequipped equipment item in the inventory could go into an empty slot of this
    /// ally.
    /// </summary>
    public static bool IsCanEquip(CAlly ally)
    {
        if (ally == null)
            return false;

        int count = PlayerInventory.InvenItemList.Count;
        for (int i = 0; i < count; i++)
        {
            if (PlayerInventory.InvenItemList[i] is EquipInvenItem == false)
                continue;

            EquipInvenItem ownItem = (EquipInvenItem)PlayerInventory.InvenItemList[i];
            if (ownItem == null)
                continue;

            if (ownItem.is_equip)
                continue;

            if (IsCanEquip(ally, ownItem))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Only empty slots count: a weapon needs an empty weapon slot and a matching JobId, and armor
    /// or accessories need their own slot empty. A better item for an occupied slot returns false,
    /// as does any other item type.
    /// </summary>
    public static bool IsCanEquip(CAlly ally, EquipInvenItem itm)
    {
        if (itm.is_equip)
            return false;

        if (itm is WeaponItem)
        {
            EquipInvenItem eItm = ally.GetEquipedItem(EquipSlot.Weapon);
            if (eItm != null)
                return false;

            if (itm.GetStaticInfo().JobId != ally.Status.JOB)
                return false;
        }
        else if (itm is ArmorItem || itm is AccessoryItem)
        {
            EquipInvenItem eItm = ally.GetEquipedItem(CAlly.GetEquipSlot(itm));
            if (eItm != null)
                return false;
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The slot must be empty first. Then any unequipped item that maps to that slot qualifies,
    /// with weapons also needing the ally's job; armor and accessories have no job check.
    /// </summary>
    public static bool IsCanEquip(CAlly ally, EquipSlot eSlot)
    {
        EquipInvenItem eItm = ally.GetEquipedItem(eSlot);
        if (eItm != null)
            return false;

        int count = PlayerInventory.InvenItemList.Count;
        for (int i = 0; i < count; i++)
        {
            if (PlayerInventory.InvenItemList[i] is EquipInvenItem == false)
                continue;

            EquipInvenItem ownItem = (EquipInvenItem)PlayerInventory.InvenItemList[i];
            if (ownItem == null)
                continue;

            if (ownItem.is_equip)
                continue;

            if (ownItem is WeaponItem && ownItem.GetStaticInfo().JobId != ally.Status.JOB)
                continue;

            if (CAlly.GetEquipSlot(ownItem) != eSlot)
                continue;

            return true;
        }

        return false;
    }

    public static bool isCanSummonAlly()
    {
        foreach (AllyCharacterInfo allyInfo in GameData<AllyCharacterData, AllyCharacterInfo>.InfoList)
        {
            if (isCanSummonAlly(allyInfo))
                return true;
        }

        return false;
    }

    /// <summary>
    /// True only for an ally not yet owned whose soul stone count reaches SummonSoulstone for the
    /// ally's base grade. Missing grade data or material gives false.
    /// </summary>
    public static bool isCanSummonAlly(AllyCharacterInfo allyInfo)
    {
        if (allyInfo == null)
            return false;

        CAlly ally = PlayerAllyCharacterList.FindByID(allyInfo.Id);
        if (ally != null)
            return false;

        SoulStoneInfo data = SoulStoneData.GetData(allyInfo.Grade);
        if (data == null)
        {
            return false;
        }

        MaterialItem ownMater = SoulStoneData.GetMaterial(allyInfo);
        if (ownMater == null)
        {
            return false;
        }

        if (ownMater.Count >= data.SummonSoulstone)
            return true;

        return false;
    }

    /// <summary>
    /// type selects "weapon", "armor" (which also covers accessories) or "all". Any other string
    /// checks nothing and returns false.
    /// </summary>
    public static bool isItemReinforce(string type = "all")
    {
        if (type == "all" || type == "weapon")
        {
            List<EquipInvenItem> weaponList = PlayerInventory.MakeWeaponList();
            foreach (EquipInvenItem weapon in weaponList)
            {
                if (weapon.isCanReinforce())
                    return true;
            }
        }

        if (type == "all" || type == "armor")
        {
            List<EquipInvenItem> armorList = PlayerInventory.MakeArmorList();
            foreach (EquipInvenItem armor in armorList)
            {
                if (armor.isCanReinforce())
                    return true;
            }

            armorList = PlayerInventory.MakeAccessoryList();
            foreach (EquipInvenItem accresory in armorList)
            {
                if (accresory.isCanReinforce())
                    return true;
            }
        }

        return false;
    }

    public static bool isNewMail()
    {
        return PlayerHeros.is_new_mail;
    }

    /// <summary>
    /// Stores the flag, then refreshes every registered dot.
    /// </summary>
    public static void SetNewMailRecv(bool isNewMail)
    {
        PlayerHeros.is_new_mail = isNewMail;

        UpdateAllList();
    }

    /// <summary>
    /// Either the stored achievement flag or the achievement manager's own check is enough.
    /// </summary>
    public static bool isAchivementReward()
    {
        //업적 보상
        if (PlayerHeros.is_achievement_reward)
        {
            return true;
        }

        //NGUI에서 보여줄때는 카운트가 종종 안맞을 수 있으니.. 강제 처리 해준다.
        if (AchievementManager.isHaveReward())
        {
            return true;
        }

        return false;
    }

    public static bool isCanFreeGacha(string type)
    {
        AccountInfo.FreeGacha freeGacha = PlayerHeros.Account.GetFreeGachaInfo(type);
        // Free gacha counts only when the cooldown is exactly zero; missing info for the type
        // gives false.
        if (freeGacha != null && freeGacha.next_free_sec == 0)
            return true;

        return false;
    }

    /// <summary>
    /// -1 before any scan, 0 when the last scan found nothing, 1 when something was upgradable.
    /// </summary>
    private static int IS_SkillUpgradible = -1;

    /// <summary>
    /// Filled by each scan with "Player" and/or the IDs of allies that have an upgradable skill.
    /// </summary>
    private static List<string> SkillUpgradeList = new List<string>();

    /// <summary>
    /// Runs a full skill scan only to refresh IS_SkillUpgradible and SkillUpgradeList.
    /// </summary>
    public static void MakeSkillUpgradeCache()
    {
        isSkillUpgradible(true);
    }

    public static bool isSkillUpgradible(bool clearCache = false)
    {
        CAlly retAlly = null;
        return isSkillUpgradible(true, out retAlly);
    }

    /// <summary>
    /// Unlike the evolution check, this does not stop at the first hit. It scans the player and
    /// every ally to fill the cache, so resultAlly ends up as the last qualifying ally in list
    /// order and is never the player.
    /// </summary>
    public static bool isSkillUpgradible(bool clearCache, out CAlly resultAlly)
    {
        resultAlly = null;

        IS_SkillUpgradible = -1;
        SkillUpgradeList.Clear();

        IS_SkillUpgradible = 0;
        if (isSkillUpgradible(PlayerHeros.Player))
        {
            IS_SkillUpgradible = 1;
            SkillUpgradeList.Add("Player");
        }

        foreach (CAlly ally in PlayerAllyCharacterList.AllyCharacterList)
        {
            if (isSkillUpgradible(ally))
            {
                resultAlly = ally;
                IS_SkillUpgradible = 1;
                SkillUpgradeList.Add(ally.Status.ID);
            }
        }

        return IS_SkillUpgradible == 1;
    }

    /// <summary>
    /// Checks active skills, then passive skills, and returns on the first skill that can be
    /// upgraded for this owner.
    /// </summary>
    public static bool isSkillUpgradible(CAlly owner)
    {
        if (owner == null)
            return false;

        foreach (KeyValuePair<int, CSkill> kv in owner.Skill.ActiveSkills)
        {
            CSkill skill = kv.Value;
            if (skill.IsUpgradible(owner))
                return true;
        }

        foreach (KeyValuePair<int, CSkill> kv in owner.Skill.PassiveSkills)
        {
            CSkill skill = kv.Value;
            if (skill.IsUpgradible(owner))
                return true;
        }

        return false;
    }

    public static bool isCanTeamSkillOpen()
    {
        for (int i = 0; i < GameData<TeamSkillData, TeamSkillInfo>.InfoList.Count; i++)
        {
            TeamSkillInfo info = GameData<TeamSkillData, TeamSkillInfo>.InfoList[i];
            TeamSkill teamSkill = PlayerTeamSkillList.GetTeamSkill(info.Id);
            // Counts only team skills the player does not own yet and whose data reports them
            // openable.
            if (teamSkill == null && info.isCanOpen())
                return true;
        }
        return false;
    }

    public static bool isTeamSkillUpgradible()
    {
        foreach (KeyValuePair<string, TeamSkill> kv in PlayerTeamSkillList.TeamSKillList_Dic)
        {
            if (kv.Value.IsUpgradible())
                return true;
        }

        return false;
    }

    /// <summary>
    /// First finds an owned growth material (GrowExp &gt; 0). When checkGold is set it must also be
    /// affordable, costing GrowExp × EXP_GROW_CHARGE_CONST gold, for example 100 × 5 = 500. Then it
    /// needs at least one ally below max level.
    /// </summary>
    public static bool isReinforceAlly(bool checkGold = true, bool deck = false)
    {
        int i = 0;

        for (i = 0; i < GameData<MaterialData, MaterialInfo>.InfoList.Count; i++)
        {
            if (GameData<MaterialData, MaterialInfo>.InfoList[i].GrowExp > 0)
            {
                if (checkGold)
                {
                    int needGold = GameData<MaterialData, MaterialInfo>.InfoList[i].GrowExp * GameVarData.EXP_GROW_CHARGE_CONST;
                    if (PlayerHeros.Gold < needGold)
                        continue;
                }

                // break leaves i below Count, and that is how the check below knows a usable
                // material was found.
                if (PlayerInventory.GetItemByID(GameData<MaterialData, MaterialInfo>.InfoList[i].Id) != null)
                    break;
            }
        }

        // Reaching Count means every material was skipped, so there is nothing to feed an ally.
        if (i == GameData<MaterialData, MaterialInfo>.InfoList.Count)
            return false;

        // In deck mode this tests the party members, while full-party mode tests every ally, for
        // one below max level.
        if (deck)
        {//덱에 있는 아군수만큼 검사한다.
            for (i = 0; i < PlayerHeros.partyGroup.Members.Length; ++i)
            {
                CAlly alCh = PlayerHeros.partyGroup.Members[i];
                if (alCh == null)
                    continue;

                if (!LevelExpData.isMaxLv(alCh.Status.LV))
                    return true;
            }
        }
        else
        {//풀파니 인원수만큼 검사한다.
            for (i = 0; i < PlayerAllyCharacterList.AllyCharacterList.Count; i++)
            {
                if (PlayerAllyCharacterList.AllyCharacterList[i] != null && !LevelExpData.isMaxLv(PlayerAllyCharacterList.AllyCharacterList[i].Status.LV))
                    return true;
            }
        }

        return false;
    }

    public static bool isCanExchangeItem(bool checkGold)
    {
        for (int i = 0; i < GameData<TradeData, TradeInfo>.InfoList.Count; i++)
        {
            TradeInfo tInfo = GameData<TradeData, TradeInfo>.InfoList[i];
            if (isCanExchangeItem(tInfo, checkGold))
                return true;
        }

        return false;
    }

    public static bool isCanExchangeItem(TradeInfo tInfo, bool checkGold)
    {
        // Gold is compared only when checkGold is set; the material test is handed to the exchange
        // shop popup.
        if (checkGold && tInfo.GiveGold > PlayerHeros.Gold)
            return false;

        if (PopExchangeShop.checkMaterialHave(tInfo))
            return true;

        return false;
    }
}
