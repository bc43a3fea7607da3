/*
 * Builds and runs the lobby's on-screen HUD. Awake clones the user info, chat and goods sub-panels
 * from prefabs, places the notify panel, and turns the event badges on the shop and gacha buttons
 * on or off from current event data. SetNpcProduce shows one grid button for each active item
 * production that has a positive ready count. It then registers a tagged per-second listener that
 * recounts ready productions and rebuilds the grid when the number changes. GetProduceItem walks
 * the player to the producing NPC, asks the web server for the items and shows them, then stamps
 * the production's last_at and calls SetNpcProduce through the static instance, which OnDestroy
 * clears along with both tagged timer listeners.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using fastJSON;

public class LobbyUIPanel : A2X_UI_Base
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; SetVisible(bool) and ShowUserGoods return early while
	/// it is null.
	/// </summary>
	public static LobbyUIPanel instance = null;


    public UIButton m_btnOption;
    public GameObject m_btnMainList;
    public GlobalTimeUI m_globalTimeUI;

    [HideInInspector]
    public LobbyUserInfo m_LobbyUserInfo;
    public GameObject m_LobbyUserInfoPrefab;

    [HideInInspector]
    public UserGoodsInfo m_UserGoodsInfo;
    public GameObject m_UserGoodsInfoPrefab;

    [HideInInspector]
    public ElNotifyPanel m_ElNotifyPanel;
    public GameObject m_ElNotifyWindow_Dummy;

    [HideInInspector]
    public ChatDialog m_chatDlg;
    public LobbyBanner m_banner;
    public GameObject m_ChatDialogPrefab;

    public UIGrid m_npcProduceBtnGrid;
    public GameObject m_npcProduceBtnTemplate;
    public UILabel m_produceLog;

    public GameObject m_btnMonthPackage;
    public GameObject m_btnNewbiePackage;
    public GameObject m_btnPost;
    public GameObject m_btnAttendance;

    public GameObject m_btnShop;
    public GameObject m_btnGacha;
    public UILabel m_lblToDoCount;


    /// <summary>
    /// Only the static SetVisible(bool) writes this flag; calling SetVisible(string) directly
    /// leaves it unchanged.
    /// </summary>
    bool m_IsVisibleUI = true;
    public bool IsVisibleUI
    {
        get
        {
            return m_IsVisibleUI;
        }
    }

    void Awake()
    {
        // Published first so the static helpers work from this point on.
        LobbyUIPanel.instance = this;
        UseBackKey = false;

        // The global time display follows the same A2X.isLog() switch that enables the produce
        // debug text in SetNpcProduce's timer.
        if (A2X.isLog())
        {
            m_globalTimeUI.gameObject.SetActive(true);
        }
        else
        {
            m_globalTimeUI.gameObject.SetActive(false);
        }

        // The template stays hidden so it never shows as a button of its own; SetNpcProduce clones
        // it and activates each clone.
        m_npcProduceBtnTemplate.SetActive(false);

        // Each sub-panel is a new child of this panel, cloned from its prefab and keeping the
        // prefab's local position (see AttachChild); only LobbyUserInfo is initialized here.
        m_LobbyUserInfo = AttachChild<LobbyUserInfo>(m_LobbyUserInfoPrefab);
        m_LobbyUserInfo.Initialize();

        {
            m_chatDlg = AttachChild<ChatDialog>(m_ChatDialogPrefab);
        }

        m_UserGoodsInfo = AttachChild<UserGoodsInfo>(m_UserGoodsInfoPrefab);

        // The notify panel is created under this object and then moved to the world position of
        // the dummy placeholder.
        m_ElNotifyPanel = ElNotifyPanel.Create(gameObject);
        m_ElNotifyPanel.transform.position = m_ElNotifyWindow_Dummy.transform.position;

        List<GameObject> visibleObjs = new List<GameObject>();
        visibleObjs.Add(m_LobbyUserInfo.gameObject);
        visibleObjs.Add(m_chatDlg.gameObject);
        visibleObjs.Add(m_UserGoodsInfo.gameObject);

		m_lblToDoCount.gameObject.SetActive(false);

        // Without daily attendance data the attendance button is hidden; nothing else in this
        // class shows it again.
        GameEventManager.DailyAttendMeta meta = GameEventManager.GetDailyAttendInfo();

        if (meta == null)
        {
            m_btnAttendance.SetActive(false);
        }

        // The badge is a descendant named "eventPanel" and is shown when any of four shop-related
        // events is found. A missing button or badge is skipped.
        if(m_btnShop != null)
        {
            var eventDiscount = UI_Utill.findGameObjectRecursively(m_btnShop, "eventPanel");
            if (eventDiscount != null)
            {
                if (GameEventManager.GetEventInfo("ShopDiscount", true) != null 
                    || GameEventManager.GetEventInfo("NewBuyBonus", true) != null 
                    || GameEventManager.GetEventInfo("BuyBonus", true) != null
                    || GameEventManager.GetEventInfo("PackageBuy", true) != null)
                {
                    eventDiscount.SetActive(true);
                }
                else
                {
                    eventDiscount.SetActive(false);
                }
            }
        }

        // Same badge rule for the gacha button, driven by four gacha-related events.
        if (m_btnGacha != null)
        {
            var eventDiscount = UI_Utill.findGameObjectRecursively(m_btnGacha, "eventPanel");
            if (eventDiscount != null)
            {
                if(
                    GameEventManager.GetEventInfo("GachaDiscount", true) != null ||
                    GameEventManager.GetEventInfo("GachaUp", true) != null ||
                    GameEventManager.GetEventInfo("GachaStepUp", true) != null ||
                    GameEventManager.GetEventInfo("CollaboGacha", true) != null)
                {
                    eventDiscount.SetActive(true);
                }
                else
                {
                    eventDiscount.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the produce grid from PlayerHeros.Account.item_produces and can be called again at
    /// any time: existing buttons are reused by name, and buttons whose production has nothing
    /// ready are destroyed.
    /// </summary>
    public void SetNpcProduce()
    {
        // Every existing button is hidden first; buttons for productions that are still ready are
        // found by name and shown again below, and the rest stay hidden.
        for(int i=0; i<m_npcProduceBtnGrid.GetChildList().Count; i++)
        {
            m_npcProduceBtnGrid.GetChild(i).gameObject.SetActive(false);
        }
        // Counts the buttons shown in this pass; the timer closure below captures it and compares
        // it with a fresh count of ready productions.
        int gridChildCount = 0;
        for(int i=0; i<PlayerHeros.Account.item_produces.Count; i++)
        {
            var pIfo = GameData_EX<ItemProduceData, ItemProduceInfo>.GetData(PlayerHeros.Account.item_produces[i].produce_id);

            if(pIfo != null && pIfo.Status == "Active")
            {
                string icon = string.Empty;
                string atlas = string.Empty;
                // The build type picks the icon source. A Material production without material
                // data, or a Crystal production with no running crystal gift event, is skipped.
                // Any other build type keeps an empty icon and atlas name.
                if (pIfo.BuildType == "Material")
                {
                    MaterialInfo materialMeta = GameData_EX<MaterialData, MaterialInfo>.GetData(pIfo.MaterialId);
                    if (materialMeta == null)
                    {
                        continue;
                    }
                    icon = materialMeta.Icon;
                    atlas = "iconMaterial";
                }
                else if (pIfo.BuildType == "Crystal")
                {
                    string id = GameEventManager.GetCrystalGiftEventID();
                    if (id.IsNullOrEmpty())
                    {
                        continue;
                    }
                    icon = "icon_crystal";
                    atlas = "Common_Atlas";
                }

                // Lookup is by production Id because each clone is renamed to that Id below, so a
                // rebuild reuses the button instead of cloning another.
                var produceBtn = UI_Utill.findGameObjectRecursively(m_npcProduceBtnGrid.gameObject, pIfo.Id);

                int nCount = RedDotMgr.getProduceCount(pIfo, PlayerHeros.Account.item_produces[i].last_at);

                // A count of zero or less means the production gets no button: any existing one is
                // destroyed and the loop moves on.
                if(nCount <= 0)
                {
                    if (produceBtn != null)
                        Destroy(produceBtn);
                    A2X.Log(string.Format("getProduceCount : {0} = {1}", pIfo.Id, nCount));
                    continue;
                }

                if(produceBtn == null)
                {
                    produceBtn = NGUITools.AddChild(m_npcProduceBtnGrid.gameObject, m_npcProduceBtnTemplate);
                }
                produceBtn.SetActive(true);
                UISprite icon_sprite = produceBtn.transform.Find("SpriteMaterial").GetComponent<UISprite>();
                icon_sprite.atlas = NGUIScene.GetAtlas(atlas);
                icon_sprite.spriteName = icon;

                // The producing NPC's Label_Nickname, when found, receives the same production and
                // count as the grid button.
                CNPC cnpc = LobbyScene.GetNpc(pIfo.NpcId);
                if (cnpc != null)
                {
                    Label_Nickname tf = HasParent<CActor, Label_Nickname>.Find(cnpc);
                    if(tf != null)
                    {
                        tf.SetProduceBtn(pIfo, nCount);
                    }
                }

                ++gridChildCount;

                produceBtn.SetActive(true);
                produceBtn.name = pIfo.Id;
                // The production is stored under "data" in a MetaBase on the button;
                // OnBtnProduceItem reads it back from the clicked button, so every shown button
                // must carry it.
                var meta = produceBtn.gameObject.GetComponent<MetaBase>();
                if(meta == null)
                {
                    meta = produceBtn.gameObject.AddComponent<MetaBase>();
                    meta.meta.Add("data", pIfo);
                }
                else
                {
                    meta.meta["data"] = pIfo;
                }
            }
        }

        // Unity's Destroy only removes objects at the end of the frame, so the layout is run 0.02
        // seconds later; an exception from Reposition is logged, not thrown.
        DelayedCall.delayCall(.02f, () => {
            try
            {
                m_npcProduceBtnGrid.Reposition();
            }
            catch(Exception e)
            {
	            A2X.LogError("m_npcProduceBtnGrid.Reposition " + e.ToString());
            }
        });

        // The counter lives in the closure. Removing by tag first means repeated calls leave a
        // single "ProduceReset" listener, whose counter starts at zero.
        int nTimer = 0;
        EventManager.removeEventListenerByTag("SecTimerUnScaled", "ProduceReset");
		EventManager.addEventListener("SecTimerUnScaled", (ZEvent e) => {
            int sec = (int)e._data;
            nTimer += sec;
            // Seconds add up until they exceed 10. For example, with 1-second ticks the recount
            // runs on the 11th tick, and then the counter restarts.
            if (nTimer > 10)
            {
                nTimer = 0;
                int pc = 0;
                for (int i = 0; i < PlayerHeros.Account.item_produces.Count; i++)
                {
                    var pID = PlayerHeros.Account.item_produces[i].produce_id;
                    var pIfo = GameData_EX<ItemProduceData, ItemProduceInfo>.GetData(pID);

                    if (pIfo != null && pIfo.Status == "Active")
                    {
                        int interval = 0;
                        int n = RedDotMgr.getProduceCount(pIfo, PlayerHeros.Account.item_produces[i].last_at, ref interval);
                        // With logging on, the debug label gets one line per active production:
                        // Id, count and interval. The text is only rewritten from scratch when the
                        // first account entry is active.
                        if(A2X.isLog() && m_produceLog != null)
                        {
                            if(i == 0)
                            {
                                m_produceLog.text = string.Format("{0} {1} {2}", pIfo.Id, n, interval);
                            }
                            else
                            {
                                m_produceLog.text += string.Format("\n{0} {1} {2}", pIfo.Id, n, interval);
                            }
                        }
                        if(n <= 0)
                        {
                            continue;
                        }
                        ++pc;
                    }
                }

                // Only a different number of ready productions triggers a rebuild; a different set
                // of the same size does not.
                if (pc != gridChildCount)
                {
                    A2X.Log("refresh NpcProduce");
                    SetNpcProduce();
                }
            }
        }, "ProduceReset");
    }

    void Start()
    {
        UpdateMonthPackage();
        UpdateNewbiePackage();

        // Outside a LobbyScene the post button is hidden; onClickPost checks the same condition.
        if (LobbyScene.Instance == null)
        {
            m_btnPost.SetActive(false);
        }
    }

    public void UpdateToDoCount()
    {
        RedDotMgr.UpdateRedDot(m_ElNotifyPanel.gameObject);
    }
    public void UpdateMonthPackage()
    {
        // In a dungeon the button is hidden. Otherwise only the scene named "Lobby" shows it, and
        // its label shows the remaining daily count only while the month card is applied.
        if (DungeonScene.Instance != null)
        {
            m_btnMonthPackage.SetActive(false);
            return;
        }

        if (SceneManager.GetActiveScene().name == "Lobby")
        {
            m_btnMonthPackage.SetActive(true);

            UILabel lbl = UI_Utill.GetComponentRecursively<UILabel>(m_btnMonthPackage.gameObject);
            if (PlayerHeros.Account.month_card.is_apply)
            {
                lbl.gameObject.SetActive(true);
                lbl.text = LM.Tr("KEY_PostRemainDayTime", PlayerHeros.Account.month_card.daily_count);
            }
            else
            {
                lbl.gameObject.SetActive(false);
            }
        }
        else
        {
            m_btnMonthPackage.SetActive(false);
        }
    }

    // nbie package
    public void UpdateNewbiePackage()
    {
        // Uses the same scene gating as UpdateMonthPackage.
        if (DungeonScene.Instance != null)
        {
            m_btnNewbiePackage.SetActive(false);
            return;
        }

        var activeScene = SceneManager.GetActiveScene();
        if (activeScene.name == "Lobby")
        {
            var info = GameData_EX<CashProductData, CashProductInfo>.GetData("Package_Newbie");
            // Any earlier countdown is removed before deciding, so calling this again never stacks
            // "newbie" listeners.
            EventManager.removeEventListenerByTag("SecTimerUnScaled", "newbie");

            // An applied newbie card shows the button with its remaining daily count. Otherwise
            // visibility depends on the purchase window below.
            m_btnNewbiePackage.SetActive(PlayerHeros.Account.newbie_card.is_apply);
            if (PlayerHeros.Account.newbie_card.is_apply)
            {
                m_btnNewbiePackage.SetActive(true);
                m_btnNewbiePackage.GetComponentInChildren<UILabel>().text = LM.Tr("KEY_PostRemainDayTime", PlayerHeros.Account.newbie_card.daily_count);
            }
            else
            {
                // The window ends LimitedValue2 hours after account creation, measured against
                // local DateTime.Now. For example, an account created at 10:00 with LimitedValue2
                // = 72 keeps the button until 10:00 three days later.
                var time = DateTime.Parse(PlayerHeros.Account.created_at);

                var end_at = time.AddHours(info.LimitedValue2);

                if (DateTime.Now > end_at)
                {
                    m_btnNewbiePackage.SetActive(false);
                }
                else
                {
                    var timeSpan = end_at - DateTime.Now;

                    double remainSec = timeSpan.TotalSeconds;
                    // remainSec is captured by the listener and reduced by each tick's seconds. At
                    // zero or below, the listener removes itself and hides the button; otherwise
                    // the label shows the time left. For example, 3600 seconds runs out after 3600
                    // one-second ticks.
                    if (remainSec > 0)
                    {
                        m_btnNewbiePackage.SetActive(true);
                        UILabel lbl = UI_Utill.GetComponentRecursively<UILabel>(m_btnNewbiePackage.gameObject);
                        lbl.text = string.Empty;
                        EventManager.addEventListener("SecTimerUnScaled", (ZEvent e) => {
                            int sec = (int)e._data;
                            remainSec -= sec;
                            if (remainSec <= 0)
                            {
                                EventManager.removeEventListenerByTag("SecTimerUnScaled", "newbie");
                                m_btnNewbiePackage.SetActive(false);
                                lbl.text = string.Empty;
                            }
                            else
                            {
                                lbl.text = UI_Utill.SecToTimeStr(remainSec);
                            }
                        }, "newbie");
                    }
                }
            }
        }
        else
        {
            m_btnNewbiePackage.SetActive(false);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Both tagged listeners capture this panel's fields, so they are removed here to stop them
        // firing after the panel is destroyed.
        EventManager.removeEventListenerByTag("SecTimerUnScaled", "newbie");
        EventManager.removeEventListenerByTag("SecTimerUnScaled", "ProduceReset");

        LobbyUIPanel.instance = null;
    }

    /// <summary>
    /// "onlyGoods" and "hideAll" deactivate every direct child and hide the guide system, and
    /// "onlyGoods" then shows the goods panel again. "showAll" activates every direct child, lays
    /// out the produce grid and shows the player model. Any other string does nothing.
    /// </summary>
    public void SetVisible(string type)
    {
        if (type == "onlyGoods")
        {
            // childCount is cached in i while idx counts up.
            for (int i = this.transform.childCount, idx = 0; idx < i; idx++)
            {
                Transform obj = this.transform.GetChild(idx);
                obj.gameObject.SetActive(false);
            }

            if (ElGuidSystem.instance != null)
            {
                ElGuidSystem.instance.Hide();
            }
            
            m_UserGoodsInfo.gameObject.SetActive(true);
        }
        else if (type == "hideAll")
        {
            for (int i = this.transform.childCount, idx = 0; idx < i; idx++)
            {
                Transform obj = this.transform.GetChild(idx);
                obj.gameObject.SetActive(false);
            }

            if (ElGuidSystem.instance != null)
            {
                ElGuidSystem.instance.Hide();
            }
        }
        else if (type == "showAll")
        {
            for (int i = this.transform.childCount, idx = 0; idx < i; idx++)
            {
                Transform obj = this.transform.GetChild(idx);
                obj.gameObject.SetActive(true);
            }

            m_npcProduceBtnGrid.Reposition();

            PlayerHeros.Player.ToggleVisualModel(true);
        }
    }

    /// <summary>
    /// Returns the T component of the cloned child, or null when the prefab has none.
    /// </summary>
    T AttachChild<T>(GameObject prefab) where T : Component
    {
        var go = AttachChild(prefab);
        return go.GetComponent<T>();
    }
    GameObject AttachChild(GameObject prefab)
    {
        // NGUITools.AddChild parents the clone under this object, and its local position is then
        // copied from the prefab.
        var go = NGUITools.AddChild(gameObject, prefab);
        go.transform.localPosition = prefab.transform.localPosition;
        return go;
    }

    /// <summary>
    /// Records the state and maps it to "showAll" or "hideAll". Showing also places the lobby
    /// player character and calls OnGroundAll(false) on other players.
    /// </summary>
    public static void SetVisible(bool show)
    {
        if (instance == null)
        {
            return;
        }

        instance.m_IsVisibleUI = show;

        if(show)
        {
            instance.SetVisible("showAll");
			UI_Utill.PlaceLobbyPlayerCharacter();
            MonoSingleton<OtherPlayerManager>.instance.OnGroundAll(false);
        }
        else
        {
            instance.SetVisible("hideAll");
        }
    }

    /// <summary>
    /// Shows the goods panel at the given position key, "normal" by default; does nothing without
    /// an instance.
    /// </summary>
    public static void ShowUserGoods(string pos = "normal")
    {
        if(instance == null)
        {
            return;
        }

        instance.m_UserGoodsInfo.gameObject.SetActive(true);
        instance.m_UserGoodsInfo.SetPos(pos);
    }


    public void OnBtnMyInfo()
    {
        // Player control is paused and the player moved to the "Player" layer before MyInfo opens.
        // Its callback sets the pose and hides nickname labels.
        PlayerControlManager.Pause();
        UI_Utill.ChangeLayerMask(PlayerHeros.Player.gameObject, "Player");

        MyInfo.Pop(() =>
        {
            PlayerHeros.Player.SetMyInfoPose();
            Label_Nickname.Show(false);
        });
    }

    public void OnBtnGacha()
    {
        PopGacha.Pop("Ally", this);
    }

    public void OnBtnShop()
    {
        PopShop.Pop(this);
    }

    public void OnBtnQuest()
    {
        // Tutorials run in order. If PostBox is incomplete and there is new mail, it runs, and
        // FirstQuest starts on its completion event. If there is no mail, PostBox is marked
        // complete and FirstQuest starts at once. The field menu opens only after both tutorials
        // are complete.
        if(!TutorialManager.isCompleteEventTutorial("PostBox"))
        {
            if(RedDotMgr.isNewMail())
            {
                TutorialManager.TutorialStart("PostBox");
                EventManager.addEventListener("tutorial_complete_PostBox", (ZEvent e) =>
                {
                    // The listener removes itself on its first call, so FirstQuest starts once.
                    EventManager.removeEventListener(e);
                    TutorialManager.TutorialStart("FirstQuest");
                });
            }
            else
            {
                TutorialManager.CompleteTutorial("PostBox");
                TutorialManager.TutorialStart("FirstQuest");
            }
        }
        else if (!TutorialManager.isCompleteEventTutorial("FirstQuest"))
        {
            TutorialManager.TutorialStart("FirstQuest");
        }
        else
        {
            PopFieldMenu.Pop();
        }
    }
    public void OnBtnOption()
    {
        PopMenu menu = PopMenu.Pop();
    }
    public void OnBtnAchievement()
    {
        PopAchievement.Pop(this);
    }
    public void OnBtnFriends()
    {
        PopFriends.pop(this);
    }

    public void OnBtnInven()
    {
        var pop = PopInvenItemList.Pop();
        // The inventory popup's panel depth is raised one step above this panel.
        UI_Utill.SetPanelDepthUp(gameObject, pop.gameObject, 1, true);
    }

    public void OnBtnAttendance()
    {
		StartCoroutine(ePopAttendace());
    }

    IEnumerator ePopAttendace()
    {
		// The current time is saved as "AttendEventPopDate". The event attendance popups are then
		// awaited before the regular one, and "CloseAttendancePop" is dispatched after both close.
		ExtendPlayerPrefs.SetStringUTF8("AttendEventPopDate", DateTime.Now.ToString());

        yield return StartCoroutine(PopAttendanceEvent.SerialPop());
        yield return StartCoroutine(PopAttendance.Pop());

        EventManager.dispatchEvent("CloseAttendancePop");
    }

    public void OnBtnProduceItem()
    {
        // Relies on the MetaBase that SetNpcProduce attaches to every produce button.
        var meta = UIButton.current.gameObject.GetComponent<MetaBase>().meta;

        ItemProduceInfo pInfo = (ItemProduceInfo)meta["data"];

        GetProduceItem(this, pInfo, null);
    }

    public static void GetProduceItem(MonoBehaviour under, string pID, Action onRecv = null)
    {
        // Looks up the production by id, then delegates to the overload below.
        ItemProduceInfo pInfo = GameData_EX<ItemProduceData, ItemProduceInfo>.GetData(pID);

        GetProduceItem(under, pInfo, onRecv);
    }

    public static void GetProduceItem(MonoBehaviour under, ItemProduceInfo pInfo, Action onRecv)
    {
        // Runs on arrival at the NPC; the server request is only made from here.
        Action OnArrive = () => {
            ClientNet.webServer.REQ_LobbyReceiveItem(pInfo.Id, (rcode, data) =>
            {
                // Dispatched for every response, errors included.
                EventManager.dispatchEvent("arrive_to_produce_npc");
                // These codes show a space-shortage notice, the first using the material's stack
                // count. Any non-zero code then stops the callback, so no dialog is shown and
                // last_at is not updated.
                if (rcode == 1902 || rcode == 1904) //MNT_INSUFFICIENT_MATERIAL_CAPACITY
                {
                    MaterialInfo meta = GameData_EX<MaterialData, MaterialInfo>.GetData(pInfo.MaterialId);
                    popSmallNotice.Pop(LM.Tr("KEY_SpaceShortage", meta.StackCount()), 2f, false, false);
                }
                else if (rcode == 1903) //MNT_INSUFFICIENT_INVENTORY_CAPACITY
                {
                    popSmallNotice.Pop(LM.Tr("KEY_SpaceShortage2"), 2f, false, false);
                }

                if (rcode != 0)
                {
                    return;
                }

                PopItemGetList itemGetDialog = null;

                // The result dialog goes under the caller's object, or under the GUI root when no
                // caller is given.
                if (under == null)
                {
                    itemGetDialog = PopItemGetList.pop(string.Empty, NGUIScene.guiRoot);
                }
                else
                {
                    itemGetDialog = PopItemGetList.pop(string.Empty, under.gameObject);
                }

                int produce_count = data.GetInt("produce_count");
                List<object> metaBases = new List<object>();
                List<object> icons = new List<object>();

                // The crystal gift shows one Crystal icon with produce_count and its own title.
                // Other productions build items from "new_material", and the first item's count is
                // set to produce_count when it is a MaterialItem.
                if (pInfo.Id == "GameEventCrystalGift")
                {
                    icons.Add(PopItemGetList.MakeIcon("Crystal", produce_count, string.Empty));
                    itemGetDialog.m_titleLabel.text = LM.Tr("KEY_CrystalPush");
                }
                else
                {
                    PopItemGetList.MakeItem(data.GetObject("new_material"), ref metaBases);
                    if (metaBases[0] is MaterialItem)
                    {
                        ((MaterialItem)metaBases[0]).Count = produce_count;
                    }
                    PopItemGetList.SetDataAndRecv(data, metaBases, icons);
                }
                
                // After the dialog finishes, onRecv runs first. The matching account entry's
                // last_at is then set to local now, and the grid and NPC label are refreshed.
                itemGetDialog.ShowStart(icons, (nCount) =>
                {
                    if (onRecv != null)
                        onRecv();

                    for (int i = 0; i < PlayerHeros.Account.item_produces.Count; i++)
                    {
                        if (pInfo.Id == PlayerHeros.Account.item_produces[i].produce_id)
                        {
                            PlayerHeros.Account.item_produces[i].last_at = System.DateTime.Now.ToString();
                            // Only the first entry with this produce_id is stamped.
                            break;
                        }
                    }

                    instance.SetNpcProduce();
                    CNPC cnpc = LobbyScene.GetNpc(pInfo.NpcId);
                    if (cnpc != null)
                    {
                        Label_Nickname tf = HasParent<CActor, Label_Nickname>.Find(cnpc);
                        if (tf != null)
                        {
                            tf.SetProduceBtn(null, 0);
                        }
                    }

                    // Two specific productions also fire their own notify call after collection.
                    if (pInfo.Id == "CreateEventRun")
                    {
                        ElNotifyPanel.ElNotifyRune();
                    }
                    else if (pInfo.Id == "CreateRyeBread")
                    {
                        ElNotifyPanel.ElNotifyBread();
                    }
                });
            });
        };

        // npc_susan's collider is enabled only for the walk and disabled in its callback. When the
        // player reaches her, she stops strolling, faces the player and resumes after 4 seconds.
        // Other NPCs use MoveToNpc, which takes OnArrive directly.
        if (pInfo.NpcId == "npc_susan")
        {
            LobbyScene.GetNpc("npc_susan").m_Collider.enabled = true;
            PlayerHeros.Player.MoveToMoveNpc(pInfo.NpcId, (isMeet)=>{
                LobbyScene.GetNpc("npc_susan").m_Collider.enabled = false;
                if (isMeet)
                {
                    if(OnArrive != null)
                        OnArrive();
                    var npc = LobbyScene.GetNpc(pInfo.NpcId);
                    npc.StopRandomStroll();
                    npc.LookAtTarget(PlayerHeros.Player.gameObject);
                    DelayedCall.delayCall(4, () => {
                        npc.StartRandomStroll();
                    });
                }
            });
        }
        else
        {
            PlayerHeros.Player.MoveToNpc(pInfo.NpcId, OnArrive);
        }
    }

    public void onClickPost()
    {
        // Works only inside a LobbyScene. The post popup's depth is raised one step above this
        // panel once it is created.
        if (LobbyScene.Instance == null)
        {
            return;
        }

        PopPost.Pop(true, (go) =>
        {
            UI_Utill.SetPanelDepthUp(gameObject, go, 1, true);
        });
    }

    public void OnBtnPackage()
    {
        // Opens the shop on the Package tab at the given product; the newbie button below does the
        // same for its own product.
        PopShop.Pop(this, null, "Package", "Package_Month");
    }

    public void OnBtnNewbiePackage()
    {
        PopShop.Pop(this, null, "Package", "Package_Newbie");
    }

    public void OnClickEl()
    {
        m_ElNotifyPanel.onClickEl();
    }

    /// <summary>
    /// Returns true only when the production exists, is Active, has material data, has an account
    /// entry, has a ready count above zero, and its NPC is found. npc is non-null exactly when true
    /// is returned. If several account entries share the id, the last one is used.
    /// </summary>
    public bool isNpcProduce(string produce_id, out CNPC npc)
    {
        npc = null;

        var pIfo = GameData_EX<ItemProduceData, ItemProduceInfo>.GetData(produce_id);

        if (pIfo == null || pIfo.Status != "Active")
        {
            return false;
        }

        MaterialInfo meta = GameData_EX<MaterialData, MaterialInfo>.GetData(pIfo.MaterialId);
        if (meta == null)
        {
            return false;
        }

        AccountInfo.ItemProduce itemProduce = null;

        for (int i = 0; i < PlayerHeros.Account.item_produces.Count; i++)
        {
            if (PlayerHeros.Account.item_produces[i].produce_id == produce_id)
            {
                itemProduce = PlayerHeros.Account.item_produces[i];
            }
        }

        if (itemProduce == null)
        {
            return false;
        }

        int nCount = RedDotMgr.getProduceCount(pIfo, itemProduce.last_at);

        if (nCount <= 0)
        {
            return false;
        }

        npc = LobbyScene.GetNpc(pIfo.NpcId);

        if (npc == null)
        {
            return false;
        }

        return true;
    }
}
