/*
 * Keeps the guide entries for the Field, Town and Result screens, decides which of them can be
 * offered right now, and carries out the one chosen. PrepareData fills the shared InfoList, groups
 * the entries by Type into the static typeInfo lists, and hooks a per-second listener that counts
 * each entry's TimeCounter down to the ready value -1. Get and GetList return ready entries that
 * pass isCanOpen. Get also arms the CancelTime cooldown and moves the picked entry behind its
 * equal-priority peers, so repeated calls cycle through them. DoAction takes an entry, arms its
 * ActionTime cooldown, and opens a popup or starts movement based on its Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalsanex.Net.Constants;

public class GuideData : GameData_EX<GuideData, GuideInfo>
{
    /// <summary>
    /// Search radius that isCanOpen passes when it looks for herb, stone and box gather objects.
    /// The matching DoAction cases search with float.MaxValue instead, so the radius only limits
    /// whether the guide is offered.
    /// </summary>
    const float PickObjMaxDis = 20f;
    /// <summary>
    /// Entries grouped by GuideInfo.Type. PrepareData creates only the keys Field, Town and Result,
    /// so every entry's Type must be one of them. Otherwise the fill loop in PrepareData, and the
    /// lookups in GetList, Get, ClearWaitTimer and AdjustList, throw KeyNotFoundException. The
    /// dictionary is static, so it is shared and survives repeated PrepareData calls.
    /// </summary>
    private static Dictionary<string, List<GuideInfo>> typeInfo = new Dictionary<string, List<GuideInfo>>();

    /// <summary>
    /// Can run more than once. The lists are cleared rather than duplicated, and the timer listener
    /// is removed by tag before it is added again.
    /// </summary>
    protected override void PrepareData()
    {
        // The three keys are always added together, so the presence of Field stands for all three.
        // Clearing keeps the existing list objects instead of replacing them.
        if (typeInfo.ContainsKey("Field"))
        {
            typeInfo["Field"].Clear();
            typeInfo["Town"].Clear();
            typeInfo["Result"].Clear();
        }
        else
        {
            typeInfo.Add("Field", new List<GuideInfo>());
            typeInfo.Add("Town", new List<GuideInfo>());
            typeInfo.Add("Result", new List<GuideInfo>());
        }

        // Registers the attack_nearest entry in code, both in the Id-keyed InfoContents used by
        // lookups and in the ordered InfoList. ActionTime and CancelTime of 50 are the amounts the
        // SecTimer listener counts down after DoAction or Get arms them. The rank range 0 to 100
        // is checked inclusively in isCanOpen.
        GuideInfo info = new GuideInfo();
        info.Id = "attack_nearest";
        info.Title = "attack_nearest";
        info.Type = "Field";
        info.Priority = 1;
        info.Desc = "attack_nearest";
        info.ActionTime = 50;
        info.CancelTime = 50;
        info.RankMin = 0;
        info.RankMax = 100;
        GameData_EX<GuideData, GuideInfo>.InfoContents.Add(info.Id, info);
        GameData<GuideData, GuideInfo>.InfoList.Add(info);

        // Shuffle, then sort. OrderBy is a stable sort, so the random keys from the first pass
        // decide the order among entries of equal Priority. For example, A(1), B(1), C(2) becomes
        // either A,B,C or B,A,C, and C is never ahead. Range with int bounds draws keys 0 to 9999,
        // and tied keys keep their InfoList order.
        m_InfoList = GameData<GuideData, GuideInfo>.InfoList.OrderBy(item => UnityEngine.Random.Range(0, 10000)).ToList();
        m_InfoList = m_InfoList.OrderBy(a => a.Priority).ToList();

        // The per-type lists are filled from InfoList in its own order, not from the shuffled
        // m_InfoList. They are only sorted by Priority once AdjustList runs for that type.
        for (int i = 0; i < GameData<GuideData, GuideInfo>.InfoList.Count; i++)
        {
            typeInfo[GameData<GuideData, GuideInfo>.InfoList[i].Type].Add(GameData<GuideData, GuideInfo>.InfoList[i]);
        }


        // Removing by tag first keeps repeated PrepareData calls from stacking listeners that
        // would each subtract the seconds again.
        EventManager.removeEventListenerByTag("SecTimer", "GuideDataTimer");
        EventManager.addEventListener("SecTimer", (ZEvent e) =>
        {
            // e._data must hold a boxed int; any other type makes this unboxing cast throw
            // InvalidCastException.
            int sec = (int)e._data;
            for (int i = 0; i < GameData<GuideData, GuideInfo>.InfoList.Count; i++)
            {
                // -1 marks an entry as ready. Ready entries are skipped, so the counter never goes
                // below -1.
                if (GameData<GuideData, GuideInfo>.InfoList[i].TimeCounter == -1)
                    continue;
                GameData<GuideData, GuideInfo>.InfoList[i].TimeCounter -= sec;
                // Any overshoot is clamped to -1, and 0 does not yet count as ready. With
                // one-second ticks, a counter of 50 reads 0 after 50 ticks and becomes -1 on the
                // 51st. A counter of 2 hit by sec = 3 goes straight to -1.
                if (GameData<GuideData, GuideInfo>.InfoList[i].TimeCounter < 0)
                    GameData<GuideData, GuideInfo>.InfoList[i].TimeCounter = -1;
            }
        }, "GuideDataTimer");
    }

    /// <summary>
    /// Returns the entries of one type, filtered by ltype. "all" returns the stored list itself
    /// with no filtering. "ignoreTimer" filters only by isCanOpen. Any other value, including the
    /// default, also requires a counter of -1. Filtered results are a new list. The "all" result is
    /// the live typeInfo list, which AdjustList later swaps for a new sorted list, so a held
    /// reference does not follow later reordering.
    /// </summary>
    public static List<GuideInfo> GetList(string type, string ltype = "canOpen") // "all,canOpen,ignoreTimer"
    {
        List<GuideInfo> result = new List<GuideInfo>();
        List<GuideInfo> typeInfoList = typeInfo[type];
        if (ltype == "all")
            return typeInfoList;
        for (int i = 0; i < typeInfoList.Count; i++)
        {
            if (ltype == "ignoreTimer")
            {
                if (isCanOpen(typeInfoList[i].Id))
                    result.Add(typeInfoList[i]);
            }
            else
            {
                // The timer test comes first, so the && short-circuit keeps isCanOpen, which may
                // query the field, from running for entries still cooling down.
                if(typeInfoList[i].TimeCounter == -1 && isCanOpen(typeInfoList[i].Id))
                    result.Add(typeInfoList[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Makes every entry of the given type ready at once by setting its counter to -1, the same
    /// value the timer clamps to. Other types are untouched.
    /// </summary>
    public static void ClearWaitTimer(string type)
    {
        List<GuideInfo> typeInfoList = typeInfo[type];
        for (int i = 0; i < typeInfoList.Count; i++)
        {
            typeInfoList[i].TimeCounter = -1;
        }
    }
    
    /// <summary>
    /// Linear search by Title over the whole InfoList, regardless of type. List.Find returns the
    /// first match, or null when nothing matches.
    /// </summary>
    public static GuideInfo GetDataByTitle(string title)
    {
        return GameData<GuideData, GuideInfo>.InfoList.Find(info => info.Title == title);
    }

    /// <summary>
    /// Picks the first entry in the type list that is ready and passes isCanOpen. It arms that
    /// entry's CancelTime cooldown, so Get and the default GetList skip it until the timer brings
    /// it back to -1, and rotates it with AdjustList. When nothing qualifies, it returns null and
    /// leaves every counter and the list order unchanged.
    /// </summary>
    public static GuideInfo Get(string type)
    {
        List<GuideInfo> typeInfoList = typeInfo[type];
        GuideInfo gInfo = null;
        for (int i = 0; i < typeInfoList.Count; i++)
        {
            if (typeInfoList[i].TimeCounter == -1 && isCanOpen(typeInfoList[i].Id))
            {
                typeInfoList[i].TimeCounter = typeInfoList[i].CancelTime;
                gInfo = typeInfoList[i];
                break;
            }
        }
        if (gInfo == null)
            return null;
        // For example, [A(1), B(1), C(2)] with A chosen becomes [B, A, C], so the next Get tries B
        // first.
        AdjustList(gInfo);
        return gInfo;
    }

    /// <summary>
    /// Moves the entry to the end of its type list, then sorts by Priority. Because the sort is
    /// stable, the entry lands last among entries of equal Priority while lower Priority values
    /// still come first. Trace: [A(1), B(1), C(2)] with A gives [B, C, A], then [B, A, C]. Null is
    /// ignored. An entry not already in the list is simply appended before sorting, since
    /// List.Remove then just returns false.
    /// </summary>
    public static void AdjustList(GuideInfo gInfo)
    {
        if (gInfo == null)
            return;

        List<GuideInfo> typeInfoList = typeInfo[gInfo.Type];
        typeInfoList.Remove(gInfo);
        typeInfoList.Add(gInfo);

        typeInfo[gInfo.Type] = typeInfoList.OrderBy(a => a.Priority).ToList<GuideInfo>();
    }

    /// <summary>
    /// Decides whether the guide with this Id can be offered now. An Id with no data is rejected.
    /// Next, the player's level must lie inside RankMin..RankMax inclusive; with 0 and 100, level
    /// 100 passes and 101 fails. Then each Id runs its own live check. Cases that break out of the
    /// switch reach the final false, and unknown Ids log an error and return false.
    /// </summary>
    public static bool isCanOpen(string Id)
    {

        var data = GuideData.GetData(Id);
        if (data == null)
            return false;

        if (data.RankMax < PlayerHeros.Account.level || data.RankMin > PlayerHeros.Account.level)
            return false;
        
        switch (Id)
        {
            // Mirrors the nearest-elite lookup in DoAction; the two must stay in step for the
            // action to find the same kind of target.
            case "elite_monster":
                {
                    CMonster target = AutoMoveManager.NearestMonster("elite", false);
                    if (target != null)
                        return true;
                }
                break;
            case "field_instance":
                {
                    // Without a RandomTile instance there is no field to search, so field-based
                    // cases return false before looking up anything.
                    if (RandomTile.ms_Instance == null)
                        return false;

                    RandomTile.FieldPortalData portalData = RandomTile.ms_Instance.GetNearestPortal(true, float.MaxValue);
                    if (portalData != null)
                        return true;
                }
                break;
            case "quest_npc":
                {
                    var npc = AutoMoveManager.GetQuestNPC();
                    if (npc != null)
                        return true;
                }
                break;
            case "invite_friend":
                {
                    // Offered whenever PopNewMeetHero holds at least one entry; DoAction then
                    // opens that popup.
                    if (PopNewMeetHero.m_List.Count > 0)
                        return true;
                }
                break;
            case "intrude":
                {
                    // Intrude spots come from one of two lookups. With PopDebug.isAutoIntrude set
                    // in an open field, -1 is passed. Otherwise a current quest is needed and its
                    // MapGroupId is passed. With no current quest the case falls through to false.
                    if (PopDebug.isAutoIntrude && DungeonScene.IsOpenField)
                    {
                        CMonster target = AutoMoveManager.NearestIntrudeSpot(-1);
                        if (target != null)
                            return true;
                    }
                    else
                    {
                        QuestInfo curQuestInfo = QuestManager.m_curQuestInfo;
                        if (curQuestInfo != null)
                        {
                            CMonster target = AutoMoveManager.NearestIntrudeSpot(curQuestInfo.MapGroupId);
                            if (target != null)
                                return true;
                        }
                    }
                }
                break;
            case "quest_monster":
                {
                    // Only quest objectives of type MonsterKill or NewItem lead to this guide. A
                    // missing quest panel, objective or current quest rejects it outright.
                    if (FieldQuestPanel.Inst == null)
                        return false;
                    ObjectiveInfo target = FieldQuestPanel.Inst.m_targetObj;
                    if (target == null)
                        return false;

                    if (target.Type != "MonsterKill" && target.Type != "NewItem")
                        return false;

                    QuestInfo curQuestInfo = QuestManager.m_curQuestInfo;
                    if (curQuestInfo == null)
                        return false;

                    if (target.Type == "MonsterKill")
                    {
                        // Collects the ids of the map group's monsters whose BattleMonsters
                        // include the objective's target. For example, G1 with battle monsters m1,
                        // m2 and G2 with m3, targeting m2, gives [G1]. A group monster that lists
                        // the target twice is added twice. With no match the list stays null,
                        // which is also what the NewItem branch passes.
                        M_GroupInfo group = MapData.GetGroupInfo(curQuestInfo.MapId, curQuestInfo.MapGroupId);
                        List<string> groupMonsterArray = null;
                        for (int i = 0; i < group.Monsters.Count; ++i)
                        {
                            for (int j = 0; j < group.Monsters[i].BattleMonsters.Count; ++j)
                            {
                                if (group.Monsters[i].BattleMonsters[j].Id == target.Id)
                                {
                                    string GroupMonsterId = group.Monsters[i].Id;
                                    if (groupMonsterArray == null)
                                        groupMonsterArray = new List<string>();
                                    groupMonsterArray.Add(GroupMonsterId);
                                }
                            }
                        }
                        CMonster cMonster = AutoMoveManager.NearestGroupFieldMonster(curQuestInfo.MapGroupId, groupMonsterArray, true, true);
                        if (cMonster != null)
                            return true;
                    }
                    else if (target.Type == "NewItem")
                    {
                        CMonster cMonster = AutoMoveManager.NearestGroupFieldMonster(curQuestInfo.MapGroupId, null, true, true);
                        if (cMonster != null)
                            return true;
                    }
                }
                break;
            case "gather":
                {
                    // Gathering needs a field, at least one hoe in the inventory, and a Herb
                    // object within PickObjMaxDis. Mining and treasure below follow the same
                    // pattern, with pickax and Stone, and with box_key and Box.
                    if (RandomTile.ms_Instance == null)
                        return false;
                    if (PlayerInventory.GetMaterialCount("hoe") <= 0)
                        return false;

                    RandomTile.FieldItemDropData gatherObject = RandomTile.ms_Instance.GetNearestGatherObject(FieldObjectTypes.Herb, GuideData.PickObjMaxDis);
                    if (gatherObject != null)
                        return true;
                }
                break;
            case "mining":
                {
                    if (RandomTile.ms_Instance == null)
                        return false;
                    if (PlayerInventory.GetMaterialCount("pickax") <= 0)
                        return false;

                    RandomTile.FieldItemDropData gatherObject = RandomTile.ms_Instance.GetNearestGatherObject(FieldObjectTypes.Stone, GuideData.PickObjMaxDis);
                    if (gatherObject != null)
                        return true;
                }
                break;
            case "treasure":
                {
                    if (RandomTile.ms_Instance == null)
                        return false;
                    if (PlayerInventory.GetMaterialCount("box_key") <= 0)
                        return false;

                    RandomTile.FieldItemDropData gatherObject = RandomTile.ms_Instance.GetNearestGatherObject(FieldObjectTypes.Box, GuideData.PickObjMaxDis);
                    if (gatherObject != null)
                        return true;
                }
                break;
            case "free_gacha":
                {
                    // Any of the three gacha kinds being free is enough here; DoAction then opens
                    // the first free one in the order Ally, Armor, Weapon.
                    if (RedDotMgr.isCanFreeGacha("Ally") || RedDotMgr.isCanFreeGacha("Armor") || RedDotMgr.isCanFreeGacha("Weapon"))
                        return true;
                }
                break;
            case "new_event_dungeon":
                {
                    // Event dungeons are gated on the FirstQuest event tutorial. This case asks
                    // about the "event" quest key, while the dungeon cases further down pass their
                    // own Id.
                    if (!TutorialManager.isCompleteEventTutorial("FirstQuest"))
                        return false;
                    if (QuestManager.IsHaveEventQuest("event"))
                        return true;
                }
                break;
            case "event_open_field":
                {
                    // Any non-null result from FreeFieldinfoMgr.CheckForRedDot counts as
                    // available.
                    if (FreeFieldinfoMgr.CheckForRedDot() != null)
                        return true;
                }
                break;
            case "free_event_rune":
                {
                    if (LobbyUIPanel.instance != null)
                    {
                        // Needs the lobby UI instance, and a ready CreateEventRun producer as
                        // reported by isNpcProduce. The NPC returned through out is not used here;
                        // free_rye_bread does the same with CreateRyeBread.
                        CNPC npcCreateEventRun = null;
                        if (LobbyUIPanel.instance.isNpcProduce("CreateEventRun", out npcCreateEventRun))
                            return true;
                    }
                }
                break;
            case "free_rye_bread":
                {
                    if (LobbyUIPanel.instance != null)
                    {
                        CNPC npcCreateRyeBread = null;
                        if (LobbyUIPanel.instance.isNpcProduce("CreateRyeBread", out npcCreateRyeBread))
                            return true;
                    }
                }
                break;
            case "reward_achievement":
                {
                    if (RedDotMgr.isAchivementReward())
                        return true;
                }
                break;
            case "evolve":
                {
                    // isCanOpen calls isEvolutionable(false), while the result_evolve case further
                    // down passes true.
                    if (RedDotMgr.isEvolutionable(false))
                        return true;
                }
                break;
            case "summon":
                {
                    if (RedDotMgr.isCanSummonAlly())
                        return true;
                }
                break;
            case "skill_upgrade":
                {
                    // Either a team skill upgrade or an individual skill upgrade qualifies;
                    // DoAction tries the team skill first.
                    if (RedDotMgr.isTeamSkillUpgradible())
                        return true;
                    if (RedDotMgr.isSkillUpgradible(false))
                        return true;
                }
                break;
            case "teamskill_open":
                {
                    if (RedDotMgr.isCanTeamSkillOpen())
                        return true;
                }
                break;
            case "achievement_quest":
                {
                    if (AchievementData.isHaveAnyDailyQuest())
                        return true;
                }
                break;
            case "shop_renewal":
                {
                    // Offered while the shop is not yet marked checked, or when CheckData(false)
                    // returns true. DoAction only opens the shop in the unchecked state.
                    if (!ShopCategoryData.isChecked)
                        return true;
                    if (ShopCategoryData.CheckData(false))
                        return true;
                }
                break;
            case "reward_attendance":
                {
                    // Never offered; DoAction also returns false for this Id.
                    return false;
                }
            case "letter_left":
                {
                    if (RedDotMgr.isNewMail())
                        return true;
                }
                break;
            case "item_upgrade":
                {
                    if (RedDotMgr.isItemReinforce("all"))
                        return true;
                }
                break;
            case "stone_reinforce_dungeon":
                {
                    // The six dungeon cases from here on are identical apart from Id, which
                    // doubles as the event quest key passed to IsHaveEventQuest.
                    if (!TutorialManager.isCompleteEventTutorial("FirstQuest"))
                        return false;
                    if (QuestManager.IsHaveEventQuest(Id))
                        return true;
                }
                break;
            case "rune_scroll_dungeon":
                {
                    if (!TutorialManager.isCompleteEventTutorial("FirstQuest"))
                        return false;
                    if (QuestManager.IsHaveEventQuest(Id))
                        return true;
                }
                break;
            case "exp_essence_dungeon":
                {
                    if (!TutorialManager.isCompleteEventTutorial("FirstQuest"))
                        return false;
                    if (QuestManager.IsHaveEventQuest(Id))
                        return true;
                }
                break;
            case "fire_dungeon":
                {
                    if (!TutorialManager.isCompleteEventTutorial("FirstQuest"))
                        return false;
                    if (QuestManager.IsHaveEventQuest(Id))
                        return true;
                }
                break;
            case "water_dungeon":
                {
                    if (!TutorialManager.isCompleteEventTutorial("FirstQuest"))
                        return false;
                    if (QuestManager.IsHaveEventQuest(Id))
                        return true;
                }
                break;
            case "tree_dungeon":
                {
                    if (!TutorialManager.isCompleteEventTutorial("FirstQuest"))
                        return false;
                    if (QuestManager.IsHaveEventQuest(Id))
                        return true;
                }
                break;
            case "invite_quest":
                {
                    // Needs only the FirstQuest tutorial. No quest lookup is made here or in
                    // DoAction.
                    if (!TutorialManager.isCompleteEventTutorial("FirstQuest"))
                        return false;
                    return true;
                }
            case "exp_potion":
                {
                    if (RedDotMgr.isReinforceAlly(true, false))
                        return true;
                }
                break;
            case "invite_party":
                {
                    // Always offered once the rank range check above has passed.
                    return true;
                }
            case "result_reward_achievement":
                {
                    // The result-screen variants reuse the same checks as their plain
                    // counterparts.
                    if (RedDotMgr.isAchivementReward())
                        return true;
                }
                break;
            case "result_item_upgrade":
                {
                    if (RedDotMgr.isItemReinforce("all"))
                        return true;
                }
                break;
            case "result_evolve":
                {
                    if (RedDotMgr.isEvolutionable(true))
                        return true;
                }
                break;
            case "result_summon":
                {
                    if (RedDotMgr.isCanSummonAlly())
                        return true;
                }
                break;
            case "result_skill_upgrade":
                {
                    if (RedDotMgr.isTeamSkillUpgradible())
                        return true;
                    if (RedDotMgr.isSkillUpgradible(false))
                        return true;
                }
                break;
            case "trade_center":
                {
                    if (RedDotMgr.isCanExchangeItem(true))
                        return true;
                }
                break;
            case "attack_nearest":
                {
                    // Offered only when A2X.isLog() returns true and DungeonScene.IsOpenField
                    // holds.
                    if (A2X.isLog() && DungeonScene.IsOpenField)
                    {
                        return true;
                    }
                }
                break;
            default:
                // Unknown Ids are logged and rejected rather than throwing, so a new Id added to
                // the data but not to this switch is never offered.
                A2X.LogError("Id = " + Id);
                break;
        }

        return false;
    }


    /// <summary>
    /// Runs the guide's action and returns a bool chosen per case. The ActionTime cooldown is armed
    /// before anything else. So it applies even when the action finds nothing and returns false,
    /// and the entry is skipped by Get and the default GetList until the timer returns it to -1.
    /// The cases repeat their own availability checks rather than relying on an earlier isCanOpen
    /// call. attack_nearest, invite_party and invite_quest act without any check.
    /// </summary>
    public static bool DoAction(GuideInfo gInfo)
    {
        gInfo.TimeCounter = gInfo.ActionTime;
        switch (gInfo.Id)
        {
            case "elite_monster":
                {
                    CMonster target = AutoMoveManager.NearestMonster("elite", false);
                    if (target != null)
                    {
                        MonoSingleton<AutoMoveManager>.instance.MoveToActor(target, null);
                        return true;
                    }
                }
                break;
            case "field_instance":
                {
                    if (RandomTile.ms_Instance == null)
                        return false;

                    RandomTile.FieldPortalData portalData = RandomTile.ms_Instance.GetNearestPortal(true, float.MaxValue);
                    if (portalData != null)
                    {
                        // MoveToTouch gets an empty callback and -1f here, as in the gather,
                        // mining and treasure cases.
                        PlayerHeros.Player.MoveToTouch(portalData.PortalObject, () =>
                        {
                        }, -1f);
                        return true;
                    }
                }
                break;
            case "quest_npc":
                {
                    var npc = AutoMoveManager.GetQuestNPC();
                    if (npc != null)
                    {
                        // The quest effect is switched on right after movement starts. The
                        // callback handed to MoveToTouch makes the player stand and switches the
                        // effect off again.
                        PlayerHeros.Player.MoveToTouch(npc.gameObject, () =>
                        {
                            PlayerHeros.Player.FieldStand();
                            FieldQuestPanel.Inst.AutoQuestEffect(false);
                        }, -1f);
                        FieldQuestPanel.Inst.AutoQuestEffect(true);
                        return true;
                    }
                }
                break;
            case "invite_friend":
                {
                    if (PopNewMeetHero.m_List.Count > 0)
                    {
                        PopNewMeetHero.Pop(null);
                        return true;
                    }
                }
                break;
            case "intrude":
                {
                    // Same two-way spot choice as in isCanOpen: -1 under auto-intrude in an open
                    // field, otherwise the current quest's MapGroupId.
                    if (PopDebug.isAutoIntrude && DungeonScene.IsOpenField)
                    {
                        CMonster spot = AutoMoveManager.NearestIntrudeSpot(-1);
                        if (spot != null)
                        {
                            MonoSingleton<AutoMoveManager>.instance.MoveToActor(spot, null);
                            return true;
                        }
                    }
                    else
                    {
                        QuestInfo curQuestInfo = QuestManager.m_curQuestInfo;
                        if (curQuestInfo != null)
                        {
                            CMonster spot = AutoMoveManager.NearestIntrudeSpot(curQuestInfo.MapGroupId);
                            if (spot != null)
                            {
                                MonoSingleton<AutoMoveManager>.instance.MoveToActor(spot, null);
                                return true;
                            }
                        }
                    }
                }
                break;
            case "quest_monster":
                {
                    if (FieldQuestPanel.Inst == null)
                        return false;
                    ObjectiveInfo target = FieldQuestPanel.Inst.m_targetObj;
                    // Unlike isCanOpen, a missing objective or quest is logged as an error before
                    // returning false.
                    if (target == null)
                    {
                        A2X.LogError("quest_monster target == null");
                        return false;
                    }

                    if (target.Type != "MonsterKill" && target.Type != "NewItem")
                        return false;

                    QuestInfo curQuestInfo = QuestManager.m_curQuestInfo;
                    if (curQuestInfo == null)
                    {
                        A2X.LogError("quest_monster questInfo == null");
                        return false;
                    }
                    if (target.Type == "MonsterKill")
                    {
                        M_GroupInfo group = MapData.GetGroupInfo(curQuestInfo.MapId, curQuestInfo.MapGroupId);
                        List<string> groupMonsterArray = null;
                        // log gathers the matched group monster ids as a comma-terminated string,
                        // such as "G1,G2,", and is used only in the A2X.Log line below.
                        string log = string.Empty;
                        for (int i = 0; i < group.Monsters.Count; ++i)
                        {
                            for (int j = 0; j < group.Monsters[i].BattleMonsters.Count; ++j)
                            {
                                if (group.Monsters[i].BattleMonsters[j].Id == target.Id)
                                {
                                    string GroupMonsterId = group.Monsters[i].Id;
                                    if (groupMonsterArray == null)
                                        groupMonsterArray = new List<string>();
                                    groupMonsterArray.Add(GroupMonsterId);
                                    log += GroupMonsterId + ",";
                                }
                            }
                        }
                        A2X.Log(string.Format("Find Group  {0} monster {1}", curQuestInfo.MapGroupId, log));
                        MonoSingleton<AutoMoveManager>.instance.MoveToNearestMonsterForBattle(curQuestInfo.MapGroupId, groupMonsterArray, null);
                        FieldQuestPanel.Inst.AutoQuestEffect(true);
                    }
                    else if (target.Type == "NewItem")
                    {
                        // NewItem objectives pass no filter list, matching the isCanOpen check for
                        // this type.
                        MonoSingleton<AutoMoveManager>.instance.MoveToNearestMonsterForBattle(curQuestInfo.MapGroupId, null, null);
                        FieldQuestPanel.Inst.AutoQuestEffect(true);
                        return true;
                    }
                }
                break;
            case "gather":
                {
                    if (RandomTile.ms_Instance == null)
                        return false;
                    if (PlayerInventory.GetMaterialCount("hoe") <= 0)
                        return false;

                    // Searches with float.MaxValue rather than PickObjMaxDis, so it takes the
                    // nearest herb at any range.
                    RandomTile.FieldItemDropData gatherObject = RandomTile.ms_Instance.GetNearestGatherObject(FieldObjectTypes.Herb, float.MaxValue);
                    if (gatherObject != null)
                    {
                        PlayerHeros.Player.MoveToTouch(gatherObject.go, () =>
                        {
                        }, -1f);
                        return true;
                    }
                }
                break;
            case "mining":
                {
                    if (RandomTile.ms_Instance == null)
                        return false;
                    if (PlayerInventory.GetMaterialCount("pickax") <= 0)
                        return false;

                    RandomTile.FieldItemDropData gatherObject = RandomTile.ms_Instance.GetNearestGatherObject(FieldObjectTypes.Stone, float.MaxValue);
                    if (gatherObject != null)
                    {
                        PlayerHeros.Player.MoveToTouch(gatherObject.go, () =>
                        {
                        }, -1f);
                        return true;
                    }
                }
                break;
            case "treasure":
                {
                    if (RandomTile.ms_Instance == null)
                        return false;
                    if (PlayerInventory.GetMaterialCount("box_key") <= 0)
                        return false;

                    RandomTile.FieldItemDropData gatherObject = RandomTile.ms_Instance.GetNearestGatherObject(FieldObjectTypes.Box, float.MaxValue);
                    if (gatherObject != null)
                    {
                        PlayerHeros.Player.MoveToTouch(gatherObject.go, () =>
                        {
                        }, -1f);
                        return true;
                    }
                }
                break;
            case "free_gacha":
                {
                    // Opens at most one gacha popup, preferring Ally, then Armor, then Weapon.
                    // With none free the case returns false.
                    if (RedDotMgr.isCanFreeGacha("Ally"))
                        PopGacha.Pop("Ally");
                    else if (RedDotMgr.isCanFreeGacha("Armor"))
                        PopGacha.Pop("Armor");
                    else if (RedDotMgr.isCanFreeGacha("Weapon"))
                        PopGacha.Pop("Weapon");
                    else
                        return false;
                }
                return true;
            case "new_event_dungeon":
                {
                    // A null or empty quest id means no opened event quest. The case then falls
                    // through to false with the cooldown already armed.
                    string questId = QuestManager.GetOpendEventQuest("event");
                    if (!questId.IsNullOrEmpty())
                    {
                        PopQuest.Pop(onClosePopup: null, isEvent: true, questId: questId);
                        return true;
                    }
                }
                break;
            case "event_open_field":
                {
                    if (FreeFieldinfoMgr.CheckForRedDot() != null)
                    {
                        PopOpenField.Pop();
                        // The popup opens and the player is sent to npc_dallis, with a random
                        // value between 2 and 25 as the third argument.
                        float time = UnityEngine.Random.RandomRange(2f, 25f);
                        PlayerHeros.Player.MoveToNpc("npc_dallis", null, time);
                    }
                    else
                        return false;
                }
                return true;
            case "free_event_rune":
                {
                    if (LobbyUIPanel.instance != null)
                    {
                        CNPC npcCreateEventRun = null;
                        if (LobbyUIPanel.instance.isNpcProduce("CreateEventRun", out npcCreateEventRun))
                        {
                            // Collects the produced item through the static GetProduceItem; the
                            // NPC from the out parameter is not passed on.
                            LobbyUIPanel.GetProduceItem(null, "CreateEventRun");
                            return true;
                        }
                    }
                    return false;
                }
            case "free_rye_bread":
                {
                    if (LobbyUIPanel.instance != null)
                    {
                        CNPC npcCreateRyeBread = null;
                        if (LobbyUIPanel.instance.isNpcProduce("CreateRyeBread", out npcCreateRyeBread))
                        {
                            LobbyUIPanel.GetProduceItem(null, "CreateRyeBread");
                            return true;
                        }
                    }
                    return false;
                }
            case "reward_achievement":
                {
                    if (RedDotMgr.isAchivementReward())
                        PopAchievement.Pop();
                    else
                        return false;
                }
                return true;
            case "evolve":
                {
                    CAlly ally = null;
                    // The out overload supplies the ally whose detail popup is opened.
                    if (RedDotMgr.isEvolutionable(false, out ally))
                        PopMyDetailInfo.Pop(ally);
                    else
                        return false;
                }
                return true;
            case "summon":
                {
                    if (RedDotMgr.isCanSummonAlly())
                        PopIllustBook.Pop();
                    else
                        return false;
                }
                return true;
            case "skill_upgrade":
                {
                    // A team skill upgrade takes precedence. Only when none is available is an
                    // individual ally checked, and its detail popup opens with OpenType skill_up.
                    if (RedDotMgr.isTeamSkillUpgradible())
                    {
                        PopMyInfoTeamSetting.m_StartOpenSkill = true;
                        PopMyInfoTeamSetting.Pop();
                    }
                    else
                    {
                        CAlly ally = null;
                        if (RedDotMgr.isSkillUpgradible(true, out ally))
                        {
                            PopMyDetailInfo.OpenType = "skill_up";
                            PopMyDetailInfo.Pop(ally);
                        }
                        else
                            return false;
                    }
                }
                return true;
            case "teamskill_open":
                {
                    if (RedDotMgr.isCanTeamSkillOpen())
                    {
                        PopMyInfoTeamSetting.m_StartOpenSkill = true;
                        PopMyInfoTeamSetting.Pop();
                    }
                    else
                        return false;
                }
                return true;
            case "achievement_quest":
                {
                    if (AchievementData.isHaveAnyDailyQuest())
                        PopAchievement.Pop();
                    else
                        return false;
                }
                return true;
            case "shop_renewal":
                {
                    if (!ShopCategoryData.isChecked)
                    {
                        // The first run marks the shop as checked and stores the time in
                        // ShopCategoryData.checkTime. It also stores it in PlayerPrefs under
                        // shop_renewal_checkTime, written with DateTime.ToString in the current
                        // culture. Later runs return false while isChecked stays true.
                        ShopCategoryData.isChecked = true;
                        ShopCategoryData.checkTime = DateTime.Now;
                        UnityEngine.PlayerPrefs.SetString("shop_renewal_checkTime", ShopCategoryData.checkTime.ToString());
                        PopShop.Pop(null, null, "ItemShop");
                    }
                    else
                        return false;
                }
                return true;
            case "reward_attendance":
                {
                    return false;
                }
            case "letter_left":
                {
                    if (RedDotMgr.isNewMail())
                        PopPost.Pop(true);
                    else
                        return false;
                }
                return true;
            case "item_upgrade":
                {
                    if (RedDotMgr.isItemReinforce("all"))
                    {
                        PopMyDetailInfo.OpenType = "item_upgrade";
                        PopMyDetailInfo.Pop();
                    }
                    else
                        return false;
                }
                return true;
            case "stone_reinforce_dungeon":
                {
                    // The event dungeon actions do not repeat the FirstQuest tutorial test from
                    // isCanOpen. They act whenever GetOpendEventQuest returns a non-empty quest id
                    // for this Id.
                    string questId = QuestManager.GetOpendEventQuest(gInfo.Id);
                    if (!questId.IsNullOrEmpty())
                    {
                        PopQuest.Pop(onClosePopup: null, isEvent: true, questId: questId);
                        return true;
                    }
                }
                break;
            case "rune_scroll_dungeon":
                {
                    string questId = QuestManager.GetOpendEventQuest(gInfo.Id);
                    if (!questId.IsNullOrEmpty())
                    {
                        PopQuest.Pop(onClosePopup: null, isEvent: true, questId: questId);
                        return true;
                    }
                }
                break;
            case "exp_essence_dungeon":
                {
                    string questId = QuestManager.GetOpendEventQuest(gInfo.Id);
                    if (!questId.IsNullOrEmpty())
                    {
                        PopQuest.Pop(onClosePopup: null, isEvent: true, questId: questId);
                        return true;
                    }
                }
                break;
            case "fire_dungeon":
                {
                    string questId = QuestManager.GetOpendEventQuest(gInfo.Id);
                    if (!questId.IsNullOrEmpty())
                    {
                        PopQuest.Pop(onClosePopup: null, isEvent: true, questId: questId);
                        return true;
                    }
                }
                break;
            case "water_dungeon":
                {
                    string questId = QuestManager.GetOpendEventQuest(gInfo.Id);
                    if (!questId.IsNullOrEmpty())
                    {
                        PopQuest.Pop(onClosePopup: null, isEvent: true, questId: questId);
                        return true;
                    }
                }
                break;
            case "tree_dungeon":
                {
                    string questId = QuestManager.GetOpendEventQuest(gInfo.Id);
                    if (!questId.IsNullOrEmpty())
                    {
                        PopQuest.Pop(onClosePopup: null, isEvent: true, questId: questId);
                        return true;
                    }
                }
                break;
            case "invite_quest":
                {
                    // Opens the event quest popup without a questId, unlike the dungeon cases.
                    PopQuest.Pop(onClosePopup: null, isEvent: true);
                    return true;
                }
            case "exp_potion":
                {
                    if (RedDotMgr.isReinforceAlly(true, false))
                    {
                        PopMyDetailInfo.OpenType = "level_up";
                        PopMyDetailInfo.Pop();
                    }
                    else
                        return false;
                }
                return true;
            case "invite_party":
                {
                    PopPartyField.Pop();
                    // Same popup-then-walk pattern as event_open_field, but with a random value
                    // between 2 and 12.
                    float time = UnityEngine.Random.RandomRange(2f, 12f);
                    PlayerHeros.Player.MoveToNpc("npc_dallis", null, time);
                    return true;
                }
            case "result_reward_achievement":
                {
                    // The result-screen actions branch on whether the lobby scene exists. In the
                    // lobby, the result and quest popups are removed and the target popup opens at
                    // once. Elsewhere, the quest result closes and a LobbyEnterSequence entry
                    // records what to open, keyed here by PopAchiveMent with value 1.
                    if (RedDotMgr.isAchivementReward())
                    {
                        if (LobbyScene.Instance != null)
                        {
                            UI_Utill.Destroy<PopQuestResult>();
                            UI_Utill.Destroy<PopQuest>();
                            PopAchievement.Pop();
                        }
                        else
                        {
                            PopQuestResult.CloseQuestResult();
                            UI_Utill.LobbyEnterSequence.AddOrUpdate("PopAchiveMent", 1);
                        }
                    }
                    else
                        return false;
                }
                return true;
            case "result_item_upgrade":
                {
                    if (RedDotMgr.isItemReinforce("all"))
                    {
                        if (LobbyScene.Instance != null)
                        {
                            // This case closes the two popups through OnClosePopup, where the
                            // other result cases destroy them with UI_Utill.Destroy.
                            UI_Utill.GetA2XComponent<PopQuestResult>().OnClosePopup();
                            UI_Utill.GetA2XComponent<PopQuest>().OnClosePopup();
                            PopMyDetailInfo.OpenType = "item_upgrade";
                            PopMyDetailInfo.Pop();
                        }
                        else
                        {
                            PopQuestResult.CloseQuestResult();
                            // Deferred form: the key names the popup and the value item_upgrade
                            // names the mode to open it in.
                            UI_Utill.LobbyEnterSequence.AddOrUpdate("PopMyDetailInfo", "item_upgrade");
                        }
                    }
                    else
                        return false;
                }
                return true;
            case "result_evolve":
                {
                    CAlly ally = null;
                    if (RedDotMgr.isEvolutionable(true, out ally))
                    {
                        if (LobbyScene.Instance != null)
                        {
                            UI_Utill.Destroy<PopQuestResult>();
                            UI_Utill.Destroy<PopQuest>();
                            PopMyDetailInfo.Pop(ally);
                        }
                        else
                        {
                            PopQuestResult.CloseQuestResult();
                            UI_Utill.LobbyEnterSequence.AddOrUpdate("PopMyDetailInfo", "evolve");
                        }
                    }
                    else
                        return false;
                }
                return true;
            case "result_summon":
                {
                    if (RedDotMgr.isCanSummonAlly())
                    {
                        if (LobbyScene.Instance != null)
                        {
                            UI_Utill.Destroy<PopQuestResult>();
                            UI_Utill.Destroy<PopQuest>();
                            PopIllustBook.Pop();
                        }
                        else
                        {
                            PopQuestResult.CloseQuestResult();
                            UI_Utill.LobbyEnterSequence.AddOrUpdate("PopIllustBook", string.Empty);
                        }
                    }
                    else
                        return false;
                }
                return true;
            case "result_skill_upgrade":
                {
                    if (RedDotMgr.isTeamSkillUpgradible())
                    {
                        if (LobbyScene.Instance != null)
                        {
                            UI_Utill.Destroy<PopQuestResult>();
                            UI_Utill.Destroy<PopQuest>();
                            PopMyInfoTeamSetting.m_StartOpenSkill = true;
                            PopMyInfoTeamSetting.Pop();
                        }
                        else
                        {
                            PopQuestResult.CloseQuestResult();
                            UI_Utill.LobbyEnterSequence.AddOrUpdate("PopMyInfoTeamSetting", "skill_upgrade");
                        }
                    }
                    else
                    {
                        // When no team skill qualifies, an individual ally is checked. The
                        // deferred path records both the popup mode and the ally's CHARID under
                        // skill_upgrade_uid, so ally must be non-null whenever isSkillUpgradible
                        // returns true.
                        CAlly ally = null;
                        if (RedDotMgr.isSkillUpgradible(true, out ally))
                        {
                            if (LobbyScene.Instance != null)
                            {
                                UI_Utill.Destroy<PopQuestResult>();
                                UI_Utill.Destroy<PopQuest>();
                                PopMyDetailInfo.OpenType = "skill_up";
                                PopMyDetailInfo.Pop(ally);
                            }
                            else
                            {
                                PopQuestResult.CloseQuestResult();
                                UI_Utill.LobbyEnterSequence.AddOrUpdate("PopMyDetailInfo", "skill_upgrade");
                                UI_Utill.LobbyEnterSequence.AddOrUpdate("skill_upgrade_uid", ally.Status.CHARID);
                            }
                        }
                        else
                            return false;
                    }
                }
                return true;
            case "trade_center":
                {
                    // The exchange popup opens only when isCanExchangeItem(true) holds, but the
                    // case returns true either way.
                    if (RedDotMgr.isCanExchangeItem(true))
                        PopExchangeShop.Pop();
                    return true;
                }
            case "attack_nearest":
                {
                    // Passes -1 and no filter list, where quest_monster passes the current quest's
                    // MapGroupId and its collected ids.
                    MonoSingleton<AutoMoveManager>.instance.MoveToNearestMonsterForBattle(-1, null, null);
                    return true;
                }
            default:
                // Unknown Ids are logged. The ActionTime cooldown set at the top still applies
                // before false is returned.
                A2X.LogError("Id = " + gInfo.Id);
                break;
        }

        return false;
    }
}
