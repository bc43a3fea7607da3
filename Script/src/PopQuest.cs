/*
 * Runs a full-screen quest popup that picks a starting chapter and scene, then drives a chapter
 * tab strip, a scene list and a quest list. Pop works out the starting scene from a quest id, an
 * explicit scene id or the server's last quest, then builds the popup, whose Init stores
 * lastChapter and lastScene. Tab and chapter handlers ask QuestManager to load scene data
 * asynchronously and fill the lists in the callback. lastChapter and lastScene are shared by every
 * handler, and the value "Event" in lastChapter selects the event tab instead of a chapter tab.
 */
using fastJSON;
using System.Linq;
using UnityEngine;

public class PopQuest : A2X_Full_Popup
{
    public UITexture m_txtrIllust;
    public UITexture m_SceneBG;

    public SceneList m_sceneList;
    public SceneSlot m_selected;
    public SceneSlot m_selectedEvent;
    public QuestList m_questList;

    public UIGrid m_GridTab;

    public UILabel m_LabelNpcDesc;
    public UIToggle m_ScenarioTab;
    public UIToggle m_EventTab;
    public UIToggle m_tabBtnTemplate;

    /// <summary>
    /// Chapter id remembered across handlers; empty means none chosen, "Event" means the event tab.
    /// </summary>
    string lastChapter = string.Empty;
    /// <summary>
    /// Scene id whose quest list should reopen when its chapter is chosen again; empty means show
    /// the scene list.
    /// </summary>
    public string lastScene = string.Empty;

    /// <summary>
    /// Works out the starting scene from questId, then sceneID, then the server's last quest, and
    /// calls OnOpen once the popup is built.
    /// </summary>
    public static void Pop(MonoBehaviour under = null, bool fade = true, string sceneID = null, System.Action OnOpen = null, System.Action onClosePopup = null, bool isEvent = false, string questId = null)
    {
        // Each build first clears QuestManager data; OnLoad is nulled after its call so this
        // closure cannot invoke it twice.
        System.Action<string, System.Action> popUI = (sID, OnLoad) =>
        {
            QuestManager.ClearAllData();
            if (fade)
            {
                A2X_Full_Popup.AddFullUI<PopQuest>("Prefabs/In_Asset/NGUI/Quest/PopQuest", pop =>
                {
                    pop.Init(sID, isEvent);
                    // With fade, depth is raised only when under is given; the non-fade branch
                    // falls back to NGUIScene.guiRoot.
                    if (under != null)
                        UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject, 1);
                    if (OnLoad != null)
                    {
                        OnLoad();
                        OnLoad = null;
                    }
                });
            }
            else
            {
                var pop = A2X_UI_Base.AddUI<PopQuest>("Prefabs/In_Asset/NGUI/Quest/PopQuest");
                pop.Init(sID, isEvent);
                if (under != null)
                    UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject, 1);
                else
                    UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);

                if (OnLoad != null)
                {
                    OnLoad();
                    OnLoad = null;
                }
            }
        };



        // A given quest opens on its scene.
        var questInfo = questId != null ? GameData_EX<QuestData, QuestInfo>.GetData(questId) : null;
        // A quest that resolves overrides any sceneID passed in.
        if (questInfo != null)
            sceneID = questInfo.SceneId;

        if (sceneID != null)
        {
            popUI(sceneID, OnOpen);
            return;
        }

        // Reached only with no known scene; on a nonzero rcode the popup is never built and OnOpen
        // never runs.
        ClientNet.webServer.REQ_QuestLast((int rcode, JsonData data) =>
        {

            if (rcode != 0)
                return;

            var last_quest_id = data.GetString("last_quest_id");
            var info = GameData_EX<QuestData, QuestInfo>.GetData(last_quest_id);
            // An unknown last quest id still opens the popup, with no scene, so Init leaves
            // lastScene empty.
            if (info == null)
            {
                popUI(null, OnOpen);
                return;
            }

            popUI(info.SceneId, OnOpen);
        });
    }

    /// <summary>
    /// Lists, the selected-scene slots and the tab template stay hidden until data fills them.
    /// </summary>
    void Awake()
    {
        m_selected.gameObject.SetActive(false);
        m_selectedEvent.gameObject.SetActive(false);
        m_sceneList.gameObject.SetActive(false);
        m_questList.gameObject.SetActive(false);
        m_tabBtnTemplate.gameObject.SetActive(false);
    }

    void Start()
    {
        // The main camera is turned off only outside a dungeon, though Close always turns it back
        // on.
        if (DungeonScene.Instance == null)
        {
            PlayerControlManager.SetMainCameraEnable(false);
        }
        Has_Parent_Base.Show(false);
        LobbyUIPanel.SetVisible(false);

        m_txtrIllust.mainTexture = ResourceDB.GetResource<Texture>("npc_scarlet_tx", "textures");
        m_SceneBG.mainTexture = ResourceDB.GetResource<Texture>("Lobby_06", "textures");

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnClosePopup()
    {
        Close(true);
    }
    public void OnClickTown()
    {
        Close(false);
    }
    /// <summary>
    /// Close from OnClosePopup passes true and reopens the field menu afterwards; OnClickTown
    /// passes false.
    /// </summary>
    void Close(bool isShowFieldMenu)
    {
        Fade_Close(() =>
        {
            PlayerControlManager.SetMainCameraEnable(true);
            Has_Parent_Base.Show(PopGameOptionLobby.showNickName);
            LobbyUIPanel.SetVisible(true);


            Destroy(gameObject);

            if (isShowFieldMenu)
            {
                PopFieldMenu.Pop();
            }
        });
    }

    public void OnClickNPC()
    {
        // With no random line for this NPC, the label is hidden instead of showing stale text.
        var strDescScarlet = NPC_Data.GetRandomStr("npc_scarlet");
        if (strDescScarlet.IsNullOrEmpty())
        {
            m_LabelNpcDesc.gameObject.SetActive(false);
            return;
        }
        m_LabelNpcDesc.gameObject.SetActive(true);
        m_LabelNpcDesc.text = strDescScarlet;
    }

    public void OnClickTabScenario()
    {
        // UIToggle.current fires when a toggle turns off as well, so only the toggle being
        // switched on acts.
        if (!UIToggle.current.value)
            return;

        // The active tab's collider is disabled so it cannot be clicked again, and the other tab's
        // collider is re-enabled.
        m_ScenarioTab.gameObject.GetComponent<BoxCollider>().enabled = false;
        m_EventTab.gameObject.GetComponent<BoxCollider>().enabled = true;
        m_EventTab.value = false;
        // Rebuilds the chapter tabs without advancing, keeping lastChapter and lastScene.
        SetData(false);
    }

    public void OnClickTabEvent()
    {
        if (!UIToggle.current.value)
            return;

        // The old chapter is kept before clearing, so the callback can tell whether the event tab
        // was the remembered one and reopen lastScene.
        var prevChapter = lastChapter;
        lastChapter = string.Empty;
        m_ScenarioTab.gameObject.GetComponent<BoxCollider>().enabled = true;
        m_EventTab.gameObject.GetComponent<BoxCollider>().enabled = false;
        m_ScenarioTab.value = false;
        // Chapter tabs are removed because the event tab shows no chapter strip.
        UI_Utill.DestroyAllChild(m_GridTab.gameObject);



        QuestManager.GetSceneOpenInfoList("Event", () =>
        {
            // Turns off the toggle on each chapter tab still active; SetScenetList turns them back
            // on.
            for (int i = 0; i < m_GridTab.transform.childCount; ++i)
            {
                var child = m_GridTab.transform.GetChild(i).gameObject;
                if (child != null && child.activeSelf)
                    child.GetComponent<UIToggle>().enabled = false;
            }

            var data = GameData_EX<QuestChapterData, QuestChapterInfo>.GetData("Event");
            ShowSceneList();
            m_sceneList.setData(data);
            if (prevChapter == "Event" && !lastScene.IsNullOrEmpty())
            {
                SetQuestList(data, lastScene);
            }
        });
    }

    /// <summary>
    /// Handles a chapter tab click; the toggle's object name is the chapter id, as set in
    /// SetTabData.
    /// </summary>
    public void OnClickChapter()
    {
        if (!UIToggle.current.value)
            return;

        var tog = UIToggle.current;

        SetScenetList(tog.name, q =>
        {
            // Reopens the remembered scene's quests only when the clicked chapter is the
            // remembered one; lastChapter itself is not updated here.
            if (lastChapter == tog.name && !lastScene.IsNullOrEmpty())
            {
                SetQuestList(q, lastScene);
            }
            else
            {
                ShowSceneList();
            }
        });
    }

    public void SetScenetList(string ChaperName, System.Action<QuestChapterInfo> onEnd = null)
    {

        // The scene list is filled and onEnd runs only after QuestManager finishes loading, then
        // QuestSceneSetting is dispatched.
        QuestManager.GetSceneOpenInfoList(ChaperName, () =>
        {
            for (int i = 0; i < m_GridTab.transform.childCount; ++i)
            {
                var child = m_GridTab.transform.GetChild(i).gameObject;
                if (child != null && child.activeSelf)
                    child.GetComponent<UIToggle>().enabled = true;
            }

            var data = GameData_EX<QuestChapterData, QuestChapterInfo>.GetData(ChaperName);

            m_sceneList.setData(data);
            if (onEnd != null) onEnd(data);
            EventManager.dispatchEvent("QuestSceneSetting", null);
        });
    }

    /// <summary>
    /// Sets only the remembered ids and the tab toggles; lists are filled later by SetData or the
    /// click handlers.
    /// </summary>
    public void Init(string sceneID = null, bool isEvent = false)
    {
        lastScene = string.Empty;
        lastChapter = string.Empty;
        // A running tutorial or test script overrides any sceneID or isEvent, leaving both ids
        // empty.
        if (TutorialManager.isMainTutorialInprogress() || TutorialManager._isTestScript)
        {
            lastScene = string.Empty;

            if (!TutorialManager._isTestScript)
            {
                lastChapter = string.Empty;
            }
        }
        else if (!sceneID.IsNullOrEmpty())
        {
            lastScene = sceneID;
            // The chapter comes from the scene id, so the matching chapter tab starts selected.
            lastChapter = QuestChapterData.GetChapterID(sceneID);
        }
        else if (isEvent)
        {
            lastChapter = "Event";
        }

        // The "Event" chapter selects the event tab and hides the chapter grid; any other value,
        // including empty, selects the scenario tab.
        if (lastChapter != "Event")
        {
            m_EventTab.value = false;
            m_ScenarioTab.value = true;
            m_GridTab.gameObject.SetActive(true);
        }
        else
        {
            m_EventTab.value = true;
            m_ScenarioTab.value = false;
            m_GridTab.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// With next true, QuestManager moves lastChapter and lastScene on to the next quest, and the
    /// previous quest id it returns is discarded.
    /// </summary>
    public void SetData(bool next = false)
    {
        if (next)
        {
            string before_last_quest_id = string.Empty;
            QuestManager.GetNextQuestInfo(ref lastChapter, ref lastScene, ref before_last_quest_id);
        }

        OnClickNPC();
        if (lastChapter != "Event")
        {
            m_EventTab.value = false;
            m_ScenarioTab.value = true;
            m_GridTab.gameObject.SetActive(true);
            // For chapters, the scene list is shown and the tabs are rebuilt; the event branch
            // only sets the toggles.
            ShowSceneList();
            SetTabData();

        }
        else
        {
            m_EventTab.value = true;
            m_ScenarioTab.value = false;
            m_GridTab.gameObject.SetActive(false);
        }




    }


    /// <summary>
    /// Rebuilds one tab per chapter except "Event". For example, with ids "A", "B" and "Event" and
    /// an empty lastChapter, two tabs are made and "A" starts active.
    /// </summary>
    void SetTabData()
    {
        UI_Utill.DestroyAllChild(m_GridTab.gameObject);
        var list = GameData<QuestChapterData, QuestChapterInfo>.InfoList;
        // Ids sort as text, so "10" comes before "9".
        list = list.OrderBy(a1 => a1.Id).ToList();

        // i counts only tabs actually created, because the "Event" entry skips the increment.
        int i = 0;
        foreach (var chapter in list)
        {
            if (chapter.Id == "Event")
                continue;

            var go = NGUITools.AddChild(m_GridTab.gameObject, m_tabBtnTemplate.gameObject);
            go.name = chapter.Id;
            go.SetActive(true);
            var data = go.GetComponentsRecursively<UILabel>();
            for (int iLabel = 0; iLabel < data.Count; ++iLabel)
            {
                data[iLabel].text = chapter.Id;
            }

            var tog = go.GetComponent<UIToggle>();
            if (lastChapter.IsNullOrEmpty())
            {
                if (i == 0)
                {
                    tog.startsActive = true;
                    tog.value = true;
                }
                else
                {
                    tog.startsActive = false;
                    tog.value = false;
                }
            }
            else
            {
                // If lastChapter matches no id, no tab starts active.
                if (go.name == lastChapter)
                {
                    tog.startsActive = true;
                    tog.value = true;
                }
                else
                {
                    tog.startsActive = false;
                    tog.value = false;
                }
            }

            i++;
        }


        // Repositioning is deferred through DelayedCall to a fixed update instead of running at
        // once.
        DelayedCall.onFixedUpdateCall(() =>
        {
            m_GridTab.Reposition();
        }, null);

    }

    public void SetQuestList(QuestChapterInfo info, string scene)
    {
        // An unknown scene is logged, and the displayed lists stay as they are.
        var sInfo = info.GetScene(scene);
        if (sInfo == null)
        {
            A2X.LogError("sInfo == null " + scene);
            return;
        }

        SetQuestList(info, sInfo);
    }

    public void SetQuestList(QuestChapterInfo info, SceneInfo sInfo)
    {
        // Quests load asynchronously; only non-event scenes are stored in lastScene, so event
        // scenes are not remembered here.
        QuestManager.GetQuestList(sInfo.Id, () =>
        {
            if (info.Id != "Event")
            {
                lastScene = sInfo.Id;
                m_selected.setData(info, sInfo);
                m_selected.gameObject.SetActive(true);
                m_selected.setDimmed(false);

                m_selectedEvent.gameObject.SetActive(false);
            }
            else
            {
                m_selectedEvent.setData(info, sInfo);
                m_selectedEvent.gameObject.SetActive(true);
                m_selectedEvent.setDimmed(false);

                m_selected.gameObject.SetActive(false);
            }

            m_sceneList.gameObject.SetActive(false);
            m_questList.gameObject.SetActive(true);
            // The event tab's state is passed so the quest list can tell event scenes from chapter
            // scenes.
            m_questList.ShowData(true, sInfo, m_EventTab.value);
            EventManager.dispatchEvent("SetQuestList", null);
        }, true, false);
    }

    /// <summary>
    /// The scene list and quest list are shown one at a time; this swaps back to the scene list.
    /// </summary>
    public void ShowSceneList()
    {
        m_sceneList.gameObject.SetActive(true);
        m_questList.gameObject.SetActive(false);
    }
}
