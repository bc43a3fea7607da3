/*
 * Shows the quest-failure popup, applies the server reply and decides where the player goes next.
 * Pop loads the prefab, and its load callback fills it through SetData. SetData applies the
 * account data and reports gold, then replaces QuestManager.m_progressQuestInfo and adds new
 * items. It then starts the base reward sequence with no reward list. OnClosePopup goes through a
 * recommend-shop check. It may start a tutorial pointing at an upgrade before leaving the dungeon.
 */
using System;

public class PopQuestRetire : PopResultBase
{
    public static void Pop(fastJSON.JsonData data, Action<PopQuestRetire> onLoad = null)
    {
        A2X_Full_Popup.AddFullUI<PopQuestRetire>("Prefabs/In_Asset/NGUI/Quest/PopQuestRetire", (PopQuestRetire pop) => {
            pop.SetData(data);
            PopResultBase.StatUpdate();
            
            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);

            if (onLoad != null)
            {
                onLoad(pop);
                // Clearing the captured delegate limits onLoad to a single call.
                onLoad = null;
            }
        });
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        AudioLive.PlayClip("UI_Retire");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnClosePopup()
    {
        LobbyScene.m_PrevField = "ScenarioField";

        // Inside a dungeon the exit happens right away when a shop popup appeared or a tutorial is
        // running. Otherwise an ally level-up hint is tried first, then an equip hint, and then a
        // plain exit.
        UI_Utill.Get().CheckRecommendShop(GameVarData.RECOMMEND_PRODUCT_LOSE, isPop =>
        {
            if (DungeonScene.Instance != null)
            {
                if (isPop || TutorialManager.isTutorialInprogress())
                {
                    DungeonScene.Instance.LeaveDungeon();
                }
                else if (RedDotMgr.isReinforceAlly())
                {
                    TutorialManager.TutorialStart("tryLevelUp");
                    EventManager.addEventListener("PopTutorialScript destroy", (ZEvent e) =>
                    {
                        // The listener removes itself first, so the dungeon exit and the queued
                        // lobby page run only once.
                        EventManager.removeEventListener(e);
                        DungeonScene.Instance.LeaveDungeon();

                        UI_Utill.LobbyEnterSequence.AddOrUpdate("PopMyDetailInfo", "level_up");
                    });
                }
                else if (RedDotMgr.IsCanEquip())
                {
                    TutorialManager.TutorialStart("tryItemEquip");
                    EventManager.addEventListener("PopTutorialScript destroy", (ZEvent e) =>
                    {
                        EventManager.removeEventListener(e);
                        DungeonScene.Instance.LeaveDungeon();

                        UI_Utill.LobbyEnterSequence.AddOrUpdate("PopMyDetailInfo", "item_upgrade");
                    });
                }
                else
                {
                    DungeonScene.Instance.LeaveDungeon();
                }
            }
            else if (ContinuousBattleScene.Instance != null)
            {
                ContinuousBattleScene.Instance.ReturnToLobby();
            }
            else
            {
                // Reaching here means neither a dungeon nor a continuous battle is active, which
                // this popup does not handle.
                A2X.LogError("PopQuestRetire OnClosePopup");
            }
        });
    }

    public void OnClickRetry()
    {
        PlayerHeros.Player.Status.IsDie = false;
        foreach (var item in PlayerAllyCharacterList.AllyCharacterList)
        {
            item.Status.IsDie = false;
        }
        // Besides resetting deaths, the characters are laid out for the UI before the detail popup
        // reopens.
        UI_Utill.PlaceCharListForUI(PlayerHeros.Player, PlayerAllyCharacterList.AllyCharacterList);

        QuestInfo qInfo = QuestManager.m_curQuestInfo;
        RecvQuestInfo pqInfo = QuestManager.m_progressQuestInfo;
        PopQuestDetail pop = PopQuestDetail.Pop(qInfo, pqInfo);
        UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);
    }

    /// <summary>
    /// All gold gained since QuestManager.SaveGold is reported under the quest's map; nothing is
    /// subtracted for rewards.
    /// </summary>
    public static void SendAnalytics()
    {
        int deltaGold = PlayerHeros.Gold - QuestManager.SaveGold;
        RecvQuestInfo pqInfo = QuestManager.m_progressQuestInfo;
        QuestInfo qInfo = GameData_EX<QuestData, QuestInfo>.GetData(pqInfo.quest_id);

        string qid = QuestManager.m_progressQuestInfo.quest_id;
        QuestInfo qinfo = GameData_EX<QuestData, QuestInfo>.GetData(qid);

        if (deltaGold > 0)
        {
            AnalyticsTJ.TrackEvent("GoldEarn", qinfo.MapId, qinfo.MapGroupId.ToString(), deltaGold);
        }
    }

    public void SetData(fastJSON.JsonData data)
    {
        fastJSON.JsonData account = data.GetObject("account");

        // Account data is optional in a failure reply and is applied only when present.
        if (account != null)
        {
            PlayerHeros.Account.SetData(data.GetObject("account"), true);
        }

        SendAnalytics();

        fastJSON.JsonData questData = data.GetObject("quest");
        RecvQuestInfo recvQInfo = new RecvQuestInfo();
        questData.FillObject(recvQInfo);
        QuestManager.m_progressQuestInfo = recvQInfo;

        fastJSON.JsonData newItems = data.GetObject("new_items");
        if (newItems != null)
        {
            fastJSON.JsonData dataItems = newItems.GetObject("items");
            PlayerInventory.AddItems(dataItems);
        }

        // eSetData runs with its defaults: no reward list and an empty quest id.
        StartCoroutine(eSetData());
    }
}
