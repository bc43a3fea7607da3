/*
 * Shows the quest-clear result popup and routes the player onward from it. Pop loads the prefab,
 * and the load callback fills it through SetData. SetData applies the server reply to the account,
 * inventory and mail, and replaces QuestManager.m_progressQuestInfo. It then starts eSetData,
 * which shows a rank effect and hands the rewards to the base class. Closing leads to
 * CloseQuestResult, which leaves the dungeon or continuous battle, or else tears down the popup
 * and clears quest state. The retry and next buttons reopen PopQuestDetail for the same or the
 * following quest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopQuestResult : PopResultBase
{
    /// <summary>
    /// Rank effects indexed 0 to 3 from best to worst; eSetData needs at least four entries.
    /// </summary>
    public GameObject[] m_rankEffect;
    public UIGrid m_btnGrid;
    public UIButton m_btnNext;

    /// <summary>
    /// The popup is set up inside the load callback, so data is applied only once the prefab
    /// instance exists. onLoad runs after data, stats and panel depth are set.
    /// </summary>
    public static void Pop(fastJSON.JsonData data, Action<PopQuestResult> onLoad = null)
    {
        A2X_Full_Popup.AddFullUI<PopQuestResult>("Prefabs/In_Asset/NGUI/Quest/PopQuestResult", (PopQuestResult pop) => {
            pop.SetData(data);
            PopResultBase.StatUpdate();

            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);

            if (onLoad != null)
            {
                onLoad(pop);
                // Clearing the captured delegate means onLoad runs at most once, even if the load
                // callback fires again.
                onLoad = null;
            }
        });
    }

    protected override void Awake()
    {
        base.Awake();

        // Every rank effect starts hidden, so eSetData can show just the one it picks.
        for (int i = 0; i < this.m_rankEffect.Length; ++i)
        {
            this.m_rankEffect[i].SetActive(false);
        }

    }

    protected override void Start()
    {
        base.Start();

        EventManager.dispatchEvent("PopQuestResult Start");

        AudioLive.PlayClip("UI_StageClear");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Rank-up info is queued for the lobby only when the level rose. curRank is written only
        // if absent, so an earlier stored value survives, while nextRank always takes the latest
        // level.
        if (this.m_charResult.nextLevel > this.m_charResult.curlevel)
        {
            if (!UI_Utill.LobbyEnterSequence.meta.ContainsKey("curRank"))
            {
                UI_Utill.LobbyEnterSequence.AddOrUpdate("curRank", this.m_charResult.curlevel);
            }
            UI_Utill.LobbyEnterSequence.AddOrUpdate("nextRank", this.m_charResult.nextLevel);
        }
        if (LobbyScene.Instance != null)
        {
            LobbyScene.Instance.PopUp();
        }
    }

    public override void OnClosePopup()
    {
        // The base close runs only outside a dungeon or continuous battle; in those scenes the
        // scene exit in CloseQuestResult handles teardown.
        if (DungeonScene.Instance == null && ContinuousBattleScene.Instance == null)
        {
            base.OnClosePopup();
        }

        if( QuestManager.m_progressQuestInfo != null )
            UI_Utill.LobbyEnterSequence.AddOrUpdate("Quest_Clear_Town", QuestManager.m_curQuestInfo.Id);

        if (LobbyScene.Instance == null)
        {
            LobbyScene.m_PrevField = "ScenarioField";

            // On a first success of most quests, a review prompt is queued for QS_0010, QS_0015
            // and QS_0020, unless the account is flagged is_review. QS_0002 is left out.
            if (QuestManager.m_progressQuestInfo.success_count == 1)
            {
                switch (QuestManager.m_progressQuestInfo.quest_id)
                {
                    case "QS_0002":
                        break;
                    default:
                        if (!PlayerHeros.Account.is_review)
                        {
                            switch (QuestManager.m_progressQuestInfo.quest_id)
                            {
                                case "QS_0010":
                                case "QS_0015":
                                case "QS_0020":
                                    UI_Utill.LobbyEnterSequence.AddOrUpdate("PopReview", string.Empty);
                                    break;
                            }
                        }
                        break;
                }
            }

            // The recommend-shop check runs first, and the result closes only from its callback,
            // whether or not a shop popup appeared.
            UI_Utill.Get().CheckRecommendShop(GameVarData.RECOMMEND_PRODUCT_NORMAL, isPop => {
                CloseQuestResult();
            });
        }
    }

    public static void CloseQuestResult()
    {
        if (DungeonScene.Instance != null)
        {
            DungeonScene.Instance.LeaveDungeon();
        }
        else if (ContinuousBattleScene.Instance != null)
        {
            ContinuousBattleScene.Instance.ReturnToLobby();
        }
        else
        {
            // Outside battle scenes, the popup is destroyed and quest data is cleared before an
            // open PopQuest list is refreshed.
            UI_Utill.Destroy<PopQuestResult>(false);

            QuestManager.ClearAllData();

            PopQuest pop = UI_Utill.GetComponentFromRoot<PopQuest>();
            if (pop != null)
            {
                pop.SetData(false);
            }
        }
    }

    public void OnClickRetry()
    {
        // Death flags on the player and allies are reset before the detail popup opens, so a retry
        // starts with everyone alive.
        PlayerHeros.Player.Status.IsDie = false;
        foreach (var item in PlayerAllyCharacterList.AllyCharacterList)
        {
            item.Status.IsDie = false;
        }

        QuestInfo qInfo = QuestManager.m_curQuestInfo;
        RecvQuestInfo pqInfo = QuestManager.m_progressQuestInfo;
        PopQuestDetail pop = PopQuestDetail.Pop(qInfo, pqInfo);
        UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);
    }

    public void OnClickNext()
    {
        PlayerHeros.Player.Status.IsDie = false;
        foreach (var item in PlayerAllyCharacterList.AllyCharacterList)
        {
            item.Status.IsDie = false;
        }

        // Looks up the quest after the current one; without one it logs and does nothing.
        QuestInfo qInf = QuestData.GetNextQuest(QuestManager.m_curQuestInfo.Id);
        if (qInf == null)
        {
            A2X.LogError("qInfo == null");
            return;
        }

        string lastScene = qInf.SceneId;
        string chapterId = QuestChapterData.GetChapterID(qInf.SceneId);
        // Scene open info for the next quest's chapter is loaded first. The cached progress record
        // is then used if present; otherwise the scene's quest list is fetched and the lookup is
        // retried.
        QuestManager.GetSceneOpenInfoList(chapterId, () =>
        {
            RecvQuestInfo recvInfo = QuestManager.GetRecvQuestInfo(lastScene, qInf.Id);
            if (recvInfo != null)
            {
                PopQuestDetail pop = PopQuestDetail.Pop(qInf, recvInfo);
                UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);
            }
            else
            {
                QuestManager.GetQuestList(lastScene, () =>
                {
                    recvInfo = QuestManager.GetRecvQuestInfo(lastScene, qInf.Id);
                    PopQuestDetail pop = PopQuestDetail.Pop(qInf, recvInfo);
                    UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);
                });
            }
        });
    }

    /// <summary>
    /// Splits gold gained since QuestManager.SaveGold into the quest's listed gold reward and the
    /// rest. Example: gold 1500, SaveGold 1000, gold reward 300 gives "Quest" 300 and the map event
    /// 200. success_count 0 picks FirstRewards.
    /// </summary>
    public static void SendAnalytics()
    {
        int deltaGold = PlayerHeros.Gold - QuestManager.SaveGold;
        RecvQuestInfo pqInfo = QuestManager.m_progressQuestInfo;
        QuestInfo qInfo = GameData_EX<QuestData, QuestInfo>.GetData(pqInfo.quest_id);

        List<RewardInfo> lst = null;
        if (pqInfo.success_count == 0)
        {
            lst = qInfo.FirstRewards;
        }
        else
        {
            lst = qInfo.Rewards;
        }

        RewardInfo ri = lst.Find((RewardInfo info) => { return info.Type == "Gold"; });
        if (ri != null)
        {
            deltaGold -= ri.Count;
            AnalyticsTJ.TrackEvent("GoldEarn", "Quest", null, ri.Count);
        }

        string qid = QuestManager.m_progressQuestInfo.quest_id;
        QuestInfo qinfo = GameData_EX<QuestData, QuestInfo>.GetData(qid);

        if (deltaGold > 0)
        {
            AnalyticsTJ.TrackEvent("GoldEarn", qinfo.MapId, qinfo.MapGroupId.ToString(), deltaGold);
        }
    }

    public void SetData(fastJSON.JsonData data)
    {
        // The next button is hidden on a scene's last quest. The grid is repositioned 0.1s later
        // so the layout reflects the button's state.
        if (QuestData.isLastQuestOfScene(QuestManager.m_curQuestInfo.SceneId, QuestManager.m_curQuestInfo.Id))
        {
            m_btnNext.gameObject.SetActive(false);
        }
        else
        {
            m_btnNext.gameObject.SetActive(true);
        }

        DelayedCall.delayCall(0.1f, m_btnGrid.Reposition);

        fastJSON.JsonData account = data.GetObject("account");
        PlayerHeros.Account.SetData(data.GetObject("account"), true);

        // SendAnalytics must run before m_progressQuestInfo is replaced, because it reads the
        // pre-clear success_count.
        SendAnalytics();

        // First clear is taken from the old record's success_count before it is overwritten below.
        bool isFirstClear = (QuestManager.m_progressQuestInfo.success_count == 0);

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

        fastJSON.JsonData mailItems = data.GetObject("mail_items");
        // Each mail entry supplies type, id and amount for one mailed drop.
        if (mailItems != null && mailItems.Count > 0)
        {
            for (int i = 0; i < mailItems.Count; ++i)
            {
                fastJSON.JsonData val = (fastJSON.JsonData)mailItems[i];
                string type = val.GetString("type");
                string id = val.GetString("id");
                int count = val.GetInt("amount");

                PlayerInventory.AddFieldDropItemToMail(type, id, count);
            }
        }

        // The quest id is passed on only for a first clear; otherwise eSetData gets the default
        // empty id.
        if (isFirstClear)
        {
            StartCoroutine(eSetData(null, QuestManager.m_curQuestInfo.Id));
        }
        else
        {
            StartCoroutine(eSetData());
        }
    }

    /// <summary>
    /// Runs as a timed sequence: a 1s wait, rank choice, 0.2s, reveal, 0.2s, then the base reward
    /// display. Each auto-quest mode adds a 1s pause on either side of that display. It ends by
    /// dispatching "PopQuestResult End".
    /// </summary>
    protected override IEnumerator eSetData(List<RewardInfo> lst = null, string qid = "")
    {
        yield return new WaitForSeconds(1.0f);

        RecvQuestInfo pqInfo = QuestManager.m_progressQuestInfo;
        GameObject sprRank = null;
        int dead_count = 0;
        List<RewardInfo> rwlst = null;
        if (pqInfo != null)
        {
            QuestInfo qInfo = GameData_EX<QuestData, QuestInfo>.GetData(pqInfo.quest_id);
            dead_count = pqInfo.dead_prog_count;
            // dead_prog_count picks the rank: 0 deaths use effect 0, 1 uses 1, 2 or 3 use 2, and 4
            // or more use 3.
            if (dead_count == 0)
            {
                sprRank = m_rankEffect[0];
            }
            else if (dead_count <= 1)
            {
                sprRank = m_rankEffect[1];
            }
            else if (dead_count <= 3)
            {
                sprRank = m_rankEffect[2];
            }
            else
            {
                sprRank = m_rankEffect[3];
            }

            // This reads the record replaced in SetData, where success_count 1 is treated as the
            // first clear and gets FirstRewards.
            if (pqInfo.success_count == 1)
            {
                rwlst = qInfo.FirstRewards;
            }
            else
            {
                rwlst = qInfo.Rewards;
            }
        }
        yield return new WaitForSeconds(0.2f);

        if (sprRank != null)
        {
            sprRank.SetActive(true);
        }

        yield return new WaitForSeconds(0.2f);
        if (PopDebug.isAutoQuest)
            yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(base.eSetData(rwlst, qid));

        if (PopDebug.isAutoQuest)
            yield return new WaitForSeconds(1.0f);

        EventManager.dispatchEvent("PopQuestResult End");
        yield return null;
    }
}
