/*
 * Keeps the client's quest state in static caches filled from web server responses, and drives
 * automated field play through coroutines on the singleton instance. Chapter open lists, per-scene
 * quest lists and event quest lists are dictionaries keyed by id. GetSceneOpenInfoList and
 * GetQuestList check their cache first, then request, parse the JSON array into Recv objects and
 * replace the cache entry before calling back. StartQuest stores the last played id, snapshots
 * player stats and sets the current and progress quest, which QuestEnd later uses to complete or
 * retire. The auto routines tag their event listeners "autoQ" so StopAutoQuest can remove them all
 * at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestManager : MonoSingleton<QuestManager>
{
    /// <summary>
    /// Quest whose start request last succeeded; QuestComplete reads its Id when sending the
    /// completion request, and QuestRetire checks it for null.
    /// </summary>
    static QuestInfo _curQuestInfo;
    public static QuestInfo m_curQuestInfo
    {
        get => _curQuestInfo;
        set
        {
            if (_curQuestInfo != value)
            {
                _curQuestInfo = value;
            }
            else
            {
                _curQuestInfo = value;
            }
        }
    }



    /// <summary>
    /// Set from the "quest" object of the start response; QuestComplete shows the pre-clear
    /// scenario popup only while this is non-null.
    /// </summary>
    public static RecvQuestInfo m_progressQuestInfo;   // 진행중인 퀘스트 정>보
    static RecvQuestInfoFromG _progressQuestInfoFromG; // 진행중인 퀘스트정>보(G)
    public static RecvQuestInfoFromG m_progressQuestInfoFromG // 진행중인 퀘스트정<보(G)
    {
        get
        {
            return _progressQuestInfoFromG;
        }
        // The panel is refreshed on every assignment, even of the same value, but only when a
        // FieldQuestPanel instance exists.
        set
        {
            _progressQuestInfoFromG = value;
            if (FieldQuestPanel.Inst != null)
                FieldQuestPanel.Inst.SetData();
        }
    }

    /// <summary>
    /// Only the chapter open cache and the scene quest cache are emptied, so the next
    /// GetSceneOpenInfoList or GetQuestList call refetches; event caches, saved stats and the
    /// current quest stay as they were.
    /// </summary>
    public static void ClearAllData()
    {
        m_chapterSceneOpenInfoList.Clear();
        m_sceneQuestInfoList.Clear();
    }

    // 이벤트중 오픈된 퀘스트 강제로 찾기
    public static void EventQuestPreload(System.Action onRecv = null)
    {
        // Cleared before the request goes out, so while it is pending, or if the chapter list
        // fails, GetOpendEventQuest finds nothing and returns null.
        m_eventQuestInfoList.Clear();

        ClientNet.webServer.REQ_QuestChapterList("Event",
            (int rcode, fastJSON.JsonData data) =>
            {
                // On failure the method returns without reaching GetAllSceneQuest, so onRecv is
                // not called at all.
                if (rcode != 0)
                {
                    return;
                }

                // A new list each time: a preload still walking the last one keeps its own.
                m_chapterEventOpenList = new List<RecvSceneOpenInfo>();
                for (int i = 0; i < data.Count; i++)
                {
                    fastJSON.JsonData fjd = data[i] as fastJSON.JsonData;
                    if (fjd == null)
                        continue;

                    RecvSceneOpenInfo info = new RecvSceneOpenInfo();
                    fjd.FillObject(info);
                    m_chapterEventOpenList.Add(info);
                }

                // A static lambda cannot start a coroutine, so the work goes through the singleton
                // instance; onRecv runs only after every active scene has been handled.
                MonoSingleton<QuestManager>.instance.GetAllSceneQuest(m_chapterEventOpenList, onRecv);
            }, false);
    }

    /// <summary>
    /// The coroutine runs on this MonoBehaviour, so it is tied to this object's lifetime.
    /// </summary>
    void GetAllSceneQuest(List<RecvSceneOpenInfo> dataParse, System.Action onRecv)
    {
        StartCoroutine(eSceneQuestPreload(dataParse, onRecv));
    }

    /// <summary>
    /// Requests scene quest lists one after another, waiting a frame at a time for each response.
    /// Example: scenes with is_active true, false, true send two requests and store lists under the
    /// first and third ids.
    /// </summary>
    IEnumerator eSceneQuestPreload(List<RecvSceneOpenInfo> dataParse, System.Action onRecv)
    {
        for (int i = 0; i < dataParse.Count; i++)
        {
            if (!dataParse[i].is_active)  // 씬이 오픈된 경우에만 퀘스트 받도록 수정
                continue;

            // Set on both the failure and success paths, so a response of either kind lets the
            // loop move on.
            bool isRecv = false;
            ClientNet.webServer.REQ_QuestList(dataParse[i].id, 
                (int rcode, fastJSON.JsonData data) =>
                {
                    if (rcode != 0)
                    {
                        isRecv = true;
                        return;
                    }

                    List<RecvQuestInfo> m_questInfoList = new List<RecvQuestInfo>();
                    for (int j = 0; j < data.Count; j++)
                    {
                        fastJSON.JsonData fjd = data[j] as fastJSON.JsonData;
                        if (fjd == null)
                            continue;

                        RecvQuestInfo info = new RecvQuestInfo();
                        fjd.FillObject(info);
                        m_questInfoList.Add(info);
                    }

                    // The lambda captures the loop variable i, but the coroutine does not advance
                    // until isRecv is set, so i still names this request's scene when the callback
                    // runs.
                    if (m_eventQuestInfoList.ContainsKey(dataParse[i].id))
                        m_eventQuestInfoList[dataParse[i].id] = m_questInfoList;
                    else
                        m_eventQuestInfoList.Add(dataParse[i].id, m_questInfoList);

                    isRecv = true;
                }, false);

            // Requests are sent one scene at a time. A scene whose response carries a nonzero rcode
            // gets no entry.
            while (!isRecv)
                yield return null;
        }

        // onRecv may be null; when given it is called once, after all scenes.
        if(onRecv != null)
        {
            onRecv();
        }
        yield return null;
    }

    #region 이벤트 오픈 데이터 요청
    /// <summary>
    ///  현재 오픈된  챕터/씬 리스트
    /// </summary>
    public static void GetSceneOpenInfoList(string chapter_id, System.Action onRecv)
    {
        // A cache hit calls onRecv synchronously before returning; on a miss it runs only after a
        // successful response, and a nonzero rcode means it is never called.
        if (m_chapterSceneOpenInfoList.ContainsKey(chapter_id))
        {
            if (onRecv != null)
            {
                onRecv();
            }
            return;
        }

        // The final argument is the same flag GetQuestList forwards from its showPrgs parameter;
        // the event preload passes false where this passes true.
        ClientNet.webServer.REQ_QuestChapterList(chapter_id,
            (int rcode, fastJSON.JsonData data) =>
            {
                if (rcode != 0)
                {
                    return;
                }

                List<RecvSceneOpenInfo> dataParse = new List<RecvSceneOpenInfo>();
                for (int i = 0; i < data.Count; i++)
                {
                    fastJSON.JsonData fjd = data[i] as fastJSON.JsonData;
                    if (fjd == null)
                        continue;

                    RecvSceneOpenInfo info = new RecvSceneOpenInfo();
                    fjd.FillObject(info);
                    dataParse.Add(info);
                }

                // Checked again because two calls for the same chapter made before either response
                // arrives both miss the cache, and a plain Add for the second response would
                // throw.
                if (m_chapterSceneOpenInfoList.ContainsKey(chapter_id))
                    m_chapterSceneOpenInfoList[chapter_id] = dataParse;
                else
                    m_chapterSceneOpenInfoList.Add(chapter_id, dataParse);

                if (onRecv != null)
                {
                    onRecv();
                }
            }, true);
    }

    /// <summary>
    /// Reads only the cache filled by GetSceneOpenInfoList; returns null, with a log, for an
    /// unfetched chapter, and null without a log for a scene not in the list.
    /// </summary>
    public static RecvSceneOpenInfo GetSceneOpenInfo(string chapter_id, string scene_id)
    {
        if (!m_chapterSceneOpenInfoList.ContainsKey(chapter_id))
        {
            A2X.Log("no key : " + chapter_id);
            return null;
        }

        List<RecvSceneOpenInfo> sceneInfoList = m_chapterSceneOpenInfoList[chapter_id];
        for (int i = 0; i < sceneInfoList.Count; i++)
        {
            if (sceneInfoList[i].id == scene_id)
                return sceneInfoList[i];
        }
        return null;
    }

    #endregion



    #region 퀘스트 데이터 요청
    /// <summary>
    /// Exposes the list that SaveStat clears and refills, so a caller holding it sees its contents
    /// replaced on the next SaveStat.
    /// </summary>
    public static List<CStatus> SaveStatus
    {
        get { return m_saveStatus; }
    }

    public static int SaveGold = 0;
    public static int SaveElitePoint = 0;
    public static int SaveAccountEXP = 0;
    static List<CStatus> m_saveStatus = new List<CStatus>();

    /// <summary>
    /// Snapshots EXP, elite points, gold and a clone of each member's status. Null slots are
    /// skipped, so list positions do not follow slot positions: members [A, null, C] give [A', C'],
    /// with C' at index 1.
    /// </summary>
    public static void SaveStat()
    {
        SaveAccountEXP = PlayerHeros.EXP;
        SaveElitePoint = PlayerHeros.ElitePoint;
        SaveGold = PlayerHeros.Gold;

        m_saveStatus.Clear();

        for (int i = 0; i < PlayerHeros.PlayMember.Length; i++)
        {
            if (PlayerHeros.PlayMember[i] != null)
                m_saveStatus.Add(PlayerHeros.PlayMember[i].Status.Clone());
        }
    }

    /// <summary>
    /// On rcode 0 the steps run in order: store the id, snapshot stats, merge the "quest" object
    /// into the scene cache, handle deleted items, set current and progress quest, confirm if new,
    /// then call On_Recv. On a nonzero rcode nothing changes and On_Recv is not called.
    /// </summary>
    public static void StartQuest(QuestInfo info, System.Action<int, fastJSON.JsonData> On_Recv = null)
    {
        ClientNet.webServer.REQ_QuestStart(info.Id,
            (int rcode, fastJSON.JsonData data) =>
            {
                if (rcode != 0)
                    return;

                // This key is what GetNextQuestInfo and GetLastPlayQuestInfo read back.
                ExtendPlayerPrefs.SetString("lastPlayQuestID", info.Id);

                SaveStat();

                fastJSON.JsonData questData = (fastJSON.JsonData)data["quest"];
                // Merging into the scene cache lets GetRecvQuestInfo return the started quest
                // without a new GetQuestList.
                RecvQuestInfo recv = SetSingleRecvQuestInfo(info.SceneId, questData);

                UI_Utill.MakeDeleteItemList(data, true);

                m_curQuestInfo = info;
                m_progressQuestInfo = recv;

                if (recv != null && recv.is_new)
                {
                    // The confirm response's rcode is not checked; is_new is cleared whenever its
                    // callback runs, and On_Recv below does not wait for it.
                    ClientNet.webServer.REQ_QuestConfirm(info.Id,
                        (int rcode1, fastJSON.JsonData data1) =>
                        {
                            recv.is_new = false;
                        });
                }

                if (On_Recv != null)
                {
                    On_Recv(rcode, data);
                }
            });
    }

    /// <summary>
    /// i selects the objective whose type, subtype and id are sent; On_Recv runs only on rcode 0.
    /// </summary>
    public static void UpdateQuest(QuestInfo info, int i, System.Action<int, fastJSON.JsonData> On_Recv = null)
    {
        ObjectiveInfo obj = info.Objectives[i];
        ClientNet.webServer.REQ_QuestUpdate(info.Id, obj.Type, obj.SubType, obj.Id,
            (int rcode, fastJSON.JsonData data) =>
            {
                if (rcode != 0)
                    return;

                if (On_Recv != null)
                    On_Recv(rcode, data);
            });
    }

    // 마지막 퀘스트 넘버가 반환됨
    public static void GetNextQuestInfo(ref string ChapterID, ref string SceneID, ref string QuestID)
    {
        // "QS_0001" is used when no id has been stored. If GetNextQuest returns null, QuestID
        // keeps the last played id, so the result falls back to that quest's scene and chapter.
        QuestID = ExtendPlayerPrefs.GetString("lastPlayQuestID", "QS_0001");
        QuestInfo QuestInfo = QuestData.GetNextQuest(QuestID);
        if (QuestInfo != null)
            QuestID = QuestInfo.Id;

        // The incoming ChapterID and SceneID values are ignored; both are overwritten.
        GetQuestInfo(QuestID, ref ChapterID, ref SceneID);
    }

    public static void GetLastPlayQuestInfo(ref string ChapterID, ref string SceneID, ref string QuestID)
    {
        QuestID = ExtendPlayerPrefs.GetString("lastPlayQuestID", "QS_0001");
        GetQuestInfo(QuestID, ref ChapterID, ref SceneID);
    }

    /// <summary>
    /// Works from static quest data, not the server cache: the scene comes from the quest, and the
    /// chapter is looked up from that scene.
    /// </summary>
    public static void GetQuestInfo(string QuestID, ref string ChapterID, ref string SceneID)
    {
        QuestInfo QuestInfo = QuestData.GetData(QuestID);
        SceneID = QuestInfo.SceneId;
        ChapterID = QuestChapterData.GetChapterID(SceneID);
    }



    // 씬에 해당하는 퀘스트 리스트를 받아옴
    static Dictionary<string, List<RecvSceneOpenInfo>> m_chapterSceneOpenInfoList = new Dictionary<string, List<RecvSceneOpenInfo>>();
    /// <summary>
    /// Keyed by scene id and shared by GetQuestList, SetSingleRecvQuestInfo and both
    /// GetRecvQuestInfo overloads.
    /// </summary>
    static Dictionary<string, List<RecvQuestInfo>> m_sceneQuestInfoList = new Dictionary<string, List<RecvQuestInfo>>();

    /// <summary>
    /// Replaced by a new list on each event preload response.
    /// </summary>
    static List<RecvSceneOpenInfo> m_chapterEventOpenList = new List<RecvSceneOpenInfo>();
    /// <summary>
    /// Keyed by the open-info id from the event chapter list; GetOpendEventQuest returns these
    /// keys.
    /// </summary>
    static Dictionary<string, List<RecvQuestInfo>> m_eventQuestInfoList = new Dictionary<string, List<RecvQuestInfo>>();

    /// <summary>
    /// With isForceRecv the entry is removed before the request, so if the request fails the scene
    /// has no entry until a later success; without it, a cache hit calls onRecv synchronously.
    /// </summary>
    public static void GetQuestList(string scene_id, System.Action onRecv, bool showPrgs = true, bool isForceRecv = false)
    {
        // Force update the quest list if isForceRecv == true.
        if (isForceRecv)
        {
            if (m_sceneQuestInfoList.ContainsKey(scene_id))
                m_sceneQuestInfoList.Remove(scene_id);
        }
        else
        {
            if (m_sceneQuestInfoList.ContainsKey(scene_id))
            {
                if (onRecv != null)
                {
                    onRecv();
                }
                return;
            }
        }

        ClientNet.webServer.REQ_QuestList(scene_id,
            (int rcode, fastJSON.JsonData data) =>
            {
                if (rcode != 0)
                {
                    return;
                }

                List<RecvQuestInfo> m_questInfoList = new List<RecvQuestInfo>();
                for (int i = 0; i < data.Count; i++)
                {
                    fastJSON.JsonData fjd = data[i] as fastJSON.JsonData;
                    if (fjd == null)
                        continue;

                    RecvQuestInfo info = new RecvQuestInfo();
                    fjd.FillObject(info);
                    m_questInfoList.Add(info);
                }

                // Checked again for the same overlapping-request reason as the chapter list.
                if (m_sceneQuestInfoList.ContainsKey(scene_id))
                    m_sceneQuestInfoList[scene_id] = m_questInfoList;
                else
                    m_sceneQuestInfoList.Add(scene_id, m_questInfoList);

                if (onRecv != null)
                {
                    onRecv();
                }
            }, showPrgs);
    }

    /// <summary>
    /// Replaces the cached quest with the same quest_id, or appends it. Example: cached [Q1, Q2]
    /// and info Q2 stops at i = 1 and replaces it; info Q3 runs i to 2, which equals Count, so it
    /// is appended.
    /// </summary>
    public static RecvQuestInfo SetSingleRecvQuestInfo(string scene_id, fastJSON.JsonData data)
    {
        RecvQuestInfo info = new RecvQuestInfo();
        data.FillObject(info);

        List<RecvQuestInfo> questInfoList = null;
        if (m_sceneQuestInfoList.ContainsKey(scene_id))
        {
            questInfoList = m_sceneQuestInfoList[scene_id];
            int i;
            for (i = 0; i < questInfoList.Count; i++)
            {
                if (questInfoList[i].quest_id == info.quest_id)
                {
                    questInfoList[i] = info;
                    break;
                }
            }
            if (i == questInfoList.Count)
                questInfoList.Add(info);
        }
        else
        {
            // A scene first seen here gets a one-quest list, and a later non-forced GetQuestList
            // treats it as cached and returns only that quest.
            questInfoList = new List<RecvQuestInfo>();
            m_sceneQuestInfoList.Add(scene_id, questInfoList);
            questInfoList.Add(info);
        }

        return info;
    }

    /// <summary>
    /// Reads only the cache; an unfetched scene logs and returns null, and an unknown quest id
    /// returns null.
    /// </summary>
    public static RecvQuestInfo GetRecvQuestInfo(string scene_id, string quest_id)
    {
        if (!m_sceneQuestInfoList.ContainsKey(scene_id))
        {
            A2X.Log("no key : " + scene_id);
            return null;
        }

        List<RecvQuestInfo> questInfoList = m_sceneQuestInfoList[scene_id];
        for (int i = 0; i < questInfoList.Count; i++)
        {
            if (questInfoList[i].quest_id == quest_id)
                return questInfoList[i];
        }
        return null;
    }

    /// <summary>
    /// Searches every cached scene and returns the first match in dictionary enumeration order,
    /// with no log on a miss.
    /// </summary>
    public static RecvQuestInfo GetRecvQuestInfo(string quest_id)
    {
        foreach(var elem in m_sceneQuestInfoList)
        {
            List<RecvQuestInfo> questInfolist = elem.Value;
            for (int i=0; i < questInfolist.Count; i++)
            {
                if (questInfolist[i].quest_id == quest_id)
                    return questInfolist[i];
            }
        }

        return null;
    }


    /// <summary>
    /// When a progress quest exists, the pre-clear scenario popup is shown first and the completion
    /// request waits for its destroy event; if no popup is created, the request is sent at once.
    /// </summary>
    public static void QuestComplete()
    {
        PopScenarioScript pop = null;
        if (m_progressQuestInfo != null)
        {
            pop = PopScenarioScript.Pop(m_curQuestInfo, "Clear_Pre", null);
        }

        if (pop != null)
        {
            // The listener removes itself first, so a later popup close does not send a second
            // completion.
            EventManager.addEventListener("PopScenarioScript destroy", (e) =>
            {
                EventManager.removeEventListener(e);

                ClientNet.webServer.REQ_QuestComplete(m_curQuestInfo.Id,
                   (int rcode, fastJSON.JsonData data) =>
                   {
                       if (rcode != 0)
                           return;

                       // Analytics and the result popup run only on rcode 0; the id is read from
                       // m_curQuestInfo at the time this callback runs.
                       AnalyticsTJ.TrackEvent("QuestID", "Final", m_curQuestInfo.Id, 1);
                       AnalyticsTJ.TrackEvent("FirstUser", "Quest", m_curQuestInfo.Id, 1);
                       PopQuestResult.Pop(data);
                   });
            });
        }
        else
        {
            ClientNet.webServer.REQ_QuestComplete(m_curQuestInfo.Id,
                (int rcode, fastJSON.JsonData data) =>
                {
                    if (rcode != 0)
                        return;

                    AnalyticsTJ.TrackEvent("QuestID", "Final", m_curQuestInfo.Id, 1);
                    AnalyticsTJ.TrackEvent("FirstUser", "Quest", m_curQuestInfo.Id, 1);
                    PopQuestResult.Pop(data);
                });
        }
    }

    /// <summary>
    /// With no current quest it leaves the dungeon or returns the continuous battle to the lobby,
    /// checking in that order, and does nothing if neither scene exists. Otherwise it sends give-up
    /// and shows the retire popup whatever the rcode.
    /// </summary>
    public static void QuestRetire()
    {
        if(m_curQuestInfo == null)
        {
			if( DungeonScene.Instance != null )
				DungeonScene.Instance.LeaveDungeon();
			else if( ContinuousBattleScene.Instance != null )
				ContinuousBattleScene.Instance.ReturnToLobby();
        }
        else
        {
            string quest_id = m_curQuestInfo.Id;
            ClientNet.webServer.REQ_QuestGiveUp(quest_id,
                (int rcode, fastJSON.JsonData data) =>
                {
                    PopQuestRetire .Pop(data);
                });
        }
    }

    /// <summary>
    /// Completes only when the G progress info exists and reports complete; a null value also leads
    /// to retire.
    /// </summary>
    public static void QuestEnd()
    {
        if (m_progressQuestInfoFromG != null && m_progressQuestInfoFromG.isComplete() == true)
            QuestComplete();
        else
            QuestRetire();
    }


    // 오픈된 이벤트 퀘스트중 선행 이벤트 체크 
    public static string GetOpendEventQuest(string type)
    {
        // Skips completed quests, quests missing from quest data and "Scenario" quests. "event"
        // matches quest Type "Event"; each dungeon type matches one fixed scene id. Returns the
        // key of the first match, or null for no match or an unknown type.
        if (m_eventQuestInfoList == null || m_eventQuestInfoList.Count == 0)
            return null;

        foreach (var elem in m_eventQuestInfoList)
        {
            string key = elem.Key;
            List<RecvQuestInfo> recvInfoList = elem.Value;
            for (int i = 0; i < recvInfoList.Count; i++)
            {
                RecvQuestInfo recvInfo = recvInfoList[i];

                if (recvInfo.is_completed)
                    continue;

                QuestInfo questInfo = QuestData.GetData(recvInfo.quest_id);
                if (questInfo == null || questInfo.Type == "Scenario")
                    continue;

                // Only "event" is compared after ToLower, so "Event" also matches, while dungeon
                // type names must match exactly.
                if (type.ToLower() == "event")
                {
                    if (questInfo.Type == "Event")
                    {
                        return key;
                    }
                }
                else if (type == "stone_reinforce_dungeon")
                {
                    if (questInfo.SceneId == "S_901")
                    {
                        return key;
                    }
                }
                else if (type == "rune_scroll_dungeon")
                {
                    if (questInfo.SceneId == "S_903")
                    {
                        return key;
                    }
                }
                else if (type == "exp_essence_dungeon")
                {
                    if (questInfo.SceneId == "S_902")
                    {
                        return key; ;
                    }
                }
                else if (type == "fire_dungeon")
                {
                    if (questInfo.SceneId == "S_906")
                    {
                        return key;
                    }
                }
                else if (type == "water_dungeon")
                {
                    if (questInfo.SceneId == "S_905")
                    {
                        return key;
                    }
                }
                else if (type == "tree_dungeon")
                {
                    if (questInfo.SceneId == "S_904")
                    {
                        return key;
                    }
                }
            }
        }

        return null;
    }

    //진행중인 이벤트 퀘스트가 열려있는지 체크
    public static bool IsHaveEventQuest(string type)
    {
        // A null result from GetOpendEventQuest counts as no event quest.
        string chapter = GetOpendEventQuest(type);
        if (chapter.IsNullOrEmpty())
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    #endregion

    /// <summary>
    /// True while the eAutoBus handle is held; cleared by DoAutoBus(false) or when the followed
    /// player is gone.
    /// </summary>
    public bool isBus()
    {
        return m_coAutoBus != null;
    }

    Coroutine m_coAutoBus;

    /// <summary>
    /// Any running follow coroutine is stopped first, so at most one runs; stopping also halts auto
    /// movement, while starting does not.
    /// </summary>
    public void DoAutoBus(bool start, string name)
    {
        A2X.Log("DoAutoBus : " + start);

        if (m_coAutoBus != null)
            StopCoroutine(m_coAutoBus);

        if (start)
        {
            m_coAutoBus = StartCoroutine(eAutoBus(name));
        }
        else
        {
            m_coAutoBus = null;
            AutoMoveManager.StopAll();
        }
    }

    /// <summary>
    /// Each pass looks up the named player and ends, clearing the handle, if they are gone. It then
    /// moves toward the monster that player is fighting, waits until the local player is idle, and
    /// pauses one second.
    /// </summary>
    IEnumerator eAutoBus(string name)
    {
        while (true)
        {
            FieldOtherPlayer other = MonoSingleton<OtherPlayerManager>.instance.FindFieldPlayer(name);
            if (other == null)
            {
                m_coAutoBus = null;
                A2X.LogError("name");
                yield break;
            }

            // 포착할 대상이 사라진 경우 대기함
            if (BattleManager.IsBattle)
            {
                yield return new WaitForSeconds(1.0f);
            }
            // These waits do not skip the pass: after up to two seconds it still looks up the
            // monster, and a null result sends it back to the top via continue.
            if (other.battleMonsterObjectId <= 0)
            {
                yield return new WaitForSeconds(1.0f);
            }

            RandomTile.FieldMonsterData monster = RandomTile.ms_Instance.GetFieldMonsterData(other.battleMonsterObjectId);
            yield return null;

            if (monster == null)
                continue;

            MonoSingleton<AutoMoveManager>.instance.MoveToActor(monster.Monster);
            yield return new WaitForSeconds(0.1f);

            // 일반, 대시상태
            while (!PlayerHeros.Player.isIdle)
            {
                yield return null;
            }

            // 여유
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Started by name, so StopCoroutine with the same name can stop it without a stored handle.
    /// </summary>
    public void DoAutoIntrude(bool start)
    {
        A2X.Log("DoAutoIntrude : " + start);

        if (start)
        {
            StartCoroutine("eAutoIntrude");
        }
        else
        {
            AutoMoveManager.StopAll();
            StopCoroutine("eAutoIntrude");
        }
    }

    /// <summary>
    /// Rebuilds the action list each pass; every entry costs a four-second wait, but only "intrude"
    /// is acted on. An empty list yields one frame per pass.
    /// </summary>
    IEnumerator eAutoIntrude()
    {
        while (true)
        {
            List<GuideInfo> list = GetActionList();
            for (int i = 0; i < list.Count; i++)
            {
                // The battle check yields only one frame before going on to the fixed wait.
                if (BattleManager.IsBattle)
                {
                    yield return null;
                }
                yield return new WaitForSeconds(4.0f);

                if (list[i].Id == "intrude")
                {
                    GuideData.DoAction(list[i]);
                }

                // 일반, 대시상태
                while (!PlayerHeros.Player.isIdle)
                {
                    yield return new WaitForSeconds(1.0f);
                }
                // 여유
                yield return new WaitForSeconds(2.0f);
            }
            yield return null;
        }
    }


    #region Auto
    /// <summary>
    /// Auto mode counts as on while the "autoQ"-tagged "MoveToTouch_Start" listener exists; both Do
    /// methods register it and StopAutoQuest removes it.
    /// </summary>
    public bool isNowAuto()
    {
        return EventManager.isHaveEventListener("MoveToTouch_Start", "autoQ");
    }

    public void DoAutoQuest()
    {
        A2X.Log("DoAutoQuestSerial");
        // Stopping first removes earlier "autoQ" listeners, so repeated calls do not stack them.
        StopAutoQuest();

        m_coAutoQ = StartCoroutine(eSelectGuide(false));

        // A touch move turns the auto toggle off before stopping, so the UI matches the stopped
        // state.
        EventManager.addEventListener("MoveToTouch_Start", (e) =>
        {
            if (AutoBtnPanel.instance != null)
                AutoBtnPanel.instance.autoToggle.value = false;

            StopAutoQuest();
        }, "autoQ");
        EventManager.addEventListener("BattleEnd", (e) =>
        {
            DelayedCall.delayCall(2.0f, () =>
            {
                if (m_coAutoQ != null)
                    StopCoroutine(m_coAutoQ);

                // The previous selection coroutine is stopped before a new one replaces the
                // handle, so only one pass runs at a time.
                m_coAutoQ = StartCoroutine(eSelectGuide(true));
            });
        }, "autoQ");
        EventManager.addEventListener("onPopQuestClearUI", (e) =>
        {
            StopAutoQuest();
        }, "autoQ");
    }

    /// <summary>
    /// Chains the whole quest loop through listeners: battle end and player spawn restart
    /// selection, the clear popup triggers QuestComplete, the result popup presses Next, and the
    /// detail popup presses Start, each after a short delay.
    /// </summary>
    public void DoAutoQuestSerial()
    {
        A2X.Log("DoAutoQuestSerial");
        StopAutoQuest();

        PopDebug.isAutoQuest = true;
        m_coAutoQ = StartCoroutine(eSelectGuide(true));

        EventManager.addEventListener("MoveToTouch_Start", (e) =>
        {
            StopAutoQuest();
        }, "autoQ");
        EventManager.addEventListener("startTutorialImage", (e) =>
        {
            DelayedCall.delayCall(0.5f, () =>
            {
                UI_Utill.Destroy<TutorialImage>();
                // Calling itself does not stack listeners, because it begins with StopAutoQuest,
                // which removes every "autoQ" listener, this one included.
                DoAutoQuestSerial();
            });
        }, "autoQ");
        EventManager.addEventListener("BattleEnd", (e) =>
        {
            DelayedCall.delayCall(2.0f, () =>
            {
                if (m_coAutoQ != null)
                    StopCoroutine(m_coAutoQ);

                m_coAutoQ = StartCoroutine(eSelectGuide(true));
            });
        }, "autoQ");
        EventManager.addEventListener("RECV_FieldPlayerSpawn", (e) =>
        {
            if (m_coAutoQ != null)
                StopCoroutine(m_coAutoQ);

            m_coAutoQ = StartCoroutine(eSelectGuide(true));
        }, "autoQ");
        EventManager.addEventListener("onPopQuestClearUI", (e) =>
        {
            DelayedCall.delayCall(0.2f, () =>
            {
                QuestComplete();
            });
        }, "autoQ");
        EventManager.addEventListener("PopQuestResult End", (e) =>
        {
            DelayedCall.delayCall(1.5f, () =>
            {
                PopQuestResult pqr = UI_Utill.GetA2XComponent<PopQuestResult>();
                pqr.OnClickNext();
            });
        }, "autoQ");
        EventManager.addEventListener("PopQuestDetail SetData", (e) =>
        {
            DelayedCall.delayCall(0.5f, () =>
            {
                PopQuestDetail pqd = UI_Utill.GetA2XComponent<PopQuestDetail>();
                pqd.OnClickStart();
            });
        }, "autoQ");
    }

    /// <summary>
    /// Removing by tag also clears the one-shot "autoQ" listeners eSelectGuide registers. The
    /// player is set to field stand only outside battle.
    /// </summary>
    public void StopAutoQuest()
    {
        PopDebug.isAutoQuest = false;

        if (m_coAutoQ != null)
            StopCoroutine(m_coAutoQ);

        m_coAutoQ = null;
        AutoMoveManager.StopAll();

        EventManager.removeEventListenerByTag("autoQ");

        if (!BattleManager.IsBattle)
            PlayerHeros.Player.FieldStand();
    }

    /// <summary>
    /// Builds guides from the "Field" list. The open field admits intrude, gather, mining and
    /// treasure; elsewhere quest_monster and quest_npc, plus the three item guides unless
    /// questOnly. attack_nearest goes first only with no includeIDs and questOnly false.
    /// </summary>
    public List<GuideInfo> GetActionList(bool questOnly = false, string includeIDs = null)
    {
        List<GuideInfo> list = null;
        List<GuideInfo> rlist = new List<GuideInfo>();

        if (DungeonScene.IsOpenField == true)
        {
            if (includeIDs.IsNullOrEmpty() && !questOnly)
            {
                rlist.Add(GuideData.GetData("attack_nearest"));
            }

            list = GuideData.GetList("Field", "ignoreTimer");
            for (int i = 0; i < list.Count; i++)
            {
                // includeIDs is matched as a substring, so "gather mining treasure" admits exactly
                // those ids whose text appears in it.
                if (!includeIDs.IsNullOrEmpty() && !includeIDs.Contains(list[i].Id))
                    continue;

                if (list[i].Id == "intrude"
                    || list[i].Id == "gather"
                    || list[i].Id == "mining"
                    || list[i].Id == "treasure")
                    rlist.Add(list[i]);
            }
        }
        else
        {
            if (includeIDs.IsNullOrEmpty() && !questOnly)
            {
                rlist.Add(GuideData.GetData("attack_nearest"));
            }

            list = GuideData.GetList("Field", "ignoreTimer");
            for (int i = 0; i < list.Count; i++)
            {
                if (!includeIDs.IsNullOrEmpty() && !includeIDs.Contains(list[i].Id))
                    continue;

                if (questOnly)
                {
                    if (list[i].Id == "quest_monster"
                        || list[i].Id == "quest_npc")
                        rlist.Add(list[i]);
                }
                else
                {
                    if (list[i].Id == "quest_monster"
                        || list[i].Id == "quest_npc"
                        || list[i].Id == "gather"
                        || list[i].Id == "mining"
                        || list[i].Id == "treasure")
                        rlist.Add(list[i]);
                }
            }
        }
        return rlist;
    }

    /// <summary>
    /// Returns null when no guide is available.
    /// </summary>
    public GuideInfo GetRandomAction(bool questOnly = false)
    {
        List<GuideInfo> list = GetActionList(questOnly);
        if (list.Count == 0)
            return null;
        // Unity's int Random.Range excludes its upper bound, so every entry can be picked.
        return list[UnityEngine.Random.RandomRange(0, list.Count)];
    }

    /// <summary>
    /// Handle of the current eSelectGuide pass; listeners replace it and StopAutoQuest stops it.
    /// </summary>
    Coroutine m_coAutoQ;

    /// <summary>
    /// Waits for any scenario popup to close, then prefers the first item guide, otherwise picks a
    /// random guide. For a battle guide it waits for battle start, checking for items every half
    /// second, then for battle end.
    /// </summary>
    IEnumerator eSelectGuide(bool isSerial)
    {
        A2X.Log("eSelectGuide");

        while (PopScenarioScript.instance != null)
        {
            yield return null;
        }

        List<GuideInfo> list = GetActionList();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Id == "gather"
                || list[i].Id == "mining"
                || list[i].Id == "treasure")
            {
                // 아이템을 찾았으면 처리
                GuideData.DoAction(list[i]);
                yield return StartCoroutine(TutorialManager.WaitEvent("Arrive at item", "autoQ"));
                yield return new WaitForSeconds(3.5f);

                // Restarting re-registers listeners and replaces m_coAutoQ, so this pass ends with
                // yield break right after.
                if (isSerial)
                    DoAutoQuestSerial();
                else
                    DoAutoQuest();
                yield break;
            }
        }

        // An empty list ends the pass with nothing done.
        if (list.Count == 0)
            yield break;

        // Same bound rule as GetRandomAction: any guide in the list can be chosen.
        GuideInfo info = list[UnityEngine.Random.RandomRange(0, list.Count)];
        if (info == null)
        {
            A2X.Log("GetRandomAction() == null");
            yield break;
        }

        A2X.Log(info.Id);

        if (info.Id == "quest_npc")
        {
            // 한 단계
            GuideData.DoAction(info);
        }
        else if (info.Id == "quest_monster"
            || info.Id == "attack_nearest")
        {
            // ATTACK 요청
            GuideData.DoAction(info);

            // 배틀 시작
            bool isStartBattle = false;
            // Both listeners remove themselves on first fire; the "autoQ" tag lets StopAutoQuest
            // clear them if they never fire.
            EventManager.addEventListener("PrepareBattle", (e) =>
            {
                EventManager.removeEventListener(e);
                isStartBattle = true;
            },"autoQ");
            bool isEndBattle = false;
            EventManager.addEventListener("BattleEnd", (e) =>
            {
                EventManager.removeEventListener(e);
                isEndBattle = true;
            },"autoQ");
            while (!isStartBattle)
            {
                // 아이템이 있다면 아이템 먹도록 처리
                List<GuideInfo> digItems = GetActionList(false, "gather mining treasure");
                // Items found before the battle starts trigger a fresh pass, which takes the item
                // branch first.
                if (digItems.Count > 0)
                {
                    if (m_coAutoQ != null)
                        StopCoroutine(m_coAutoQ);

                    m_coAutoQ = StartCoroutine(eSelectGuide(isSerial));
                }
                yield return new WaitForSeconds(0.5f);
            }

            // 배틀 종료
            while (!isEndBattle)
                yield return null;

            yield return StartCoroutine(TutorialManager.WaitEvent("BattleEnd", "autoQ"));
        }
        else
        {
            // Any other guide id is only logged, and the pass ends.
            A2X.LogError("info.Id");
        }
    }
    #endregion
}
