/*
 * Implements an in-game debug popup that captures the engine's log stream, offers menus of test
 * and cheat buttons, and controls time scale and popup opacity. SetLogger subscribes a static
 * handler once, so messages are colour-tagged and stored in static lists even while no popup
 * exists; an open instance only pages those lists through a list view. Buttons are Func entries
 * rebuilt into m_btnFuncList by SetMainBtn, SetDebug, SetCheat or SetPostEffect, and OnClickBtn
 * finds the clicked entry by its label and runs its handler. The last chosen submenu, log toggles,
 * alpha, expand state and popup position persist across instances through player prefs or static
 * fields.
 */
using Dalsanex.Net.Constants;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class PopDebug : A2X_PopupBase
{
	/// <summary>
	/// Button entry: toggle is -1 for a plain button, otherwise 1 for on and 0 for off; OnClickBtn
	/// flips it before calling handler, so the handler reads the new state through isOn().
	/// </summary>
	class Func
	{
		public string id;
		public System.Action<Func> handler;
		public int toggle = -1;

		public Func(string id_, bool toggle_, System.Action<Func> handler_)
		{
			id = id_;
			handler = handler_;
			if (toggle_)
			{
				toggle = 1;
			}
			else
			{
				toggle = 0;
			}
		}
		public Func(string id_, System.Action<Func> handler_)
		{
			id = id_;
			handler = handler_;
		}
		public bool isOn()
		{
			return (toggle == 1);
		}
	};
	/// <summary>
	/// One stored log line: the colour-marked text shown in the list, plus its log type and colour.
	/// </summary>
	public class LogData
	{
		public LogData(string _condition, LogType _type, Color clr)
		{
			this.condition = _condition;
			this.type = _type;
			this.color = clr;
		}
		public string condition;
		public LogType type;
		public Color color;
	};
	/// <summary>
	/// Slider-to-speed factor shared by Awake and OnSpeederValueChange.
	/// </summary>
	const float MaxTimeSpeed_OneMinus = 2f;
	public UISprite m_sprBg;
	public UILabel m_lblVer;
	public GameObject m_logRoot;
	public UISlider m_alphaSlider;
	public CUIListView m_btnListView;
	public UISlider m_speedSlider;
	public UILabel m_lblSlider;
	public UIToggle m_togBattle;
	public UIToggle m_togPacket;
	List<Func> m_btnFuncList = new List<Func>();
	public CUIListView m_logListView;

	/// <summary>
	/// Static so capture continues between popup instances; m_logListRed gets only errors and
	/// exceptions.
	/// </summary>
	private static List<PopDebug.LogData> m_logList = new List<PopDebug.LogData>();
	private static List<PopDebug.LogData> m_logListRed = new List<PopDebug.LogData>();
	/// <summary>
	/// Points at either m_logList or m_logListRed; the log view's count, items, auto-scroll and
	/// SendLog all read this reference.
	/// </summary>
	private List<PopDebug.LogData> m_log;

	private static bool m_isScrollLog = true;
	private static bool m_isStopLog = false;
    public static bool m_autoRecvHelp = false;

	/// <summary>
	/// Static, so a chosen speed outlives the popup.
	/// </summary>
	public static float DebugTimeScale = 1.0f;

	/// <summary>
	/// Stack-trace hashes already reported by OnWebLogMessage; kept for the rest of the process.
	/// </summary>
	private static List<int> m_webLogHash = new List<int>();
	/// <summary>
	/// Background position saved in OnDestroy and restored in Start; starts at zero for the first
	/// open.
	/// </summary>
	private static Vector3 prevPopPos = Vector3.zero;

    private static bool isSetlogCallback = false;
    public static bool isAutoQuest = false;
    public static bool isAutoIntrude = false;

    private static int rank = 1;

    private static PopDebug m_inst;

    public static PopDebug Get()
    {
        return m_inst;
    }
	/// <summary>
	/// Returns the live instance if there is one, so at most one popup is created through this
	/// path.
	/// </summary>
	public static PopDebug Pop()
	{
        if (m_inst != null)
            return m_inst;

		return A2X_UI_Base.AddUIFromResource<PopDebug>("Prefabs/UI_Rsc/PopDebug");
	}
	[ContextMenu("Test")]
	public virtual void Test()
	{
		SetData();
	}
	/// <summary>
	/// Registers the instance and the log hook, hides the list-view template items, and restores
	/// the log toggles and speed slider before Start builds the lists.
	/// </summary>
	void Awake ()
	{
        m_inst = this;

		SetLogger();
		m_btnListView.m_Item.SetActive(false);
		m_logListView.m_Item.SetActive(false);
		this.m_log = m_logList;
        BattleStateTool.systemLog = ExtendPlayerPrefs.GetBool("BattleLog", false);
        A2XPacketLog.systemLog = ExtendPlayerPrefs.GetBool("PacketLog", false);
        m_togBattle.startsActive = BattleStateTool.systemLog;
        m_togPacket.startsActive = A2XPacketLog.systemLog;

		// Maps DebugTimeScale onto the slider: above 1 it gives (s - 1) / 2 + 0.5, so 2 gives 1.0;
		// otherwise s / 2, so 1 gives 0.5.
		float speed = 1f;
		if (DebugTimeScale > 1.0f)
		{
			speed = (DebugTimeScale - 1f) / MaxTimeSpeed_OneMinus;
			speed += 0.5f;
		}
		else
		{
			speed = DebugTimeScale / MaxTimeSpeed_OneMinus;
		}
		m_speedSlider.value = speed;


		m_lblVer.text = "Ver. " + GameSetting.BundleVersion + "." + GameSetting.BundleVersionCode;
		m_lblVer.text = m_lblVer.text + "___local_version : " + EditedBuildOption.ApkBuildDate;
		m_lblVer.text = m_lblVer.text + "___" + EditedBuildOption.ConnectServer;

	}
	public static void SetWebReportLogger()
	{
		Application.logMessageReceived += OnWebLogMessage;
	}
	/// <summary>
	/// Sends each distinct exception to the web server once, as message plus stack trace.
	/// </summary>
	public static void OnWebLogMessage(string condition, string stackTrace, LogType type)
	{
		if (type != LogType.Exception) // assert 가 에러 콜백에서 빠짐(Exception only)
			return;
        int hash = stackTrace.GetHashCode();
        if (m_webLogHash.Contains(hash))    // 중복 제거(스팸방지): 동일 스택은 한번만
            return;
		else
			m_webLogHash.Add(hash);
        string log = condition + "\n" + stackTrace;
        ClientNet.webServer.REQ_Log(log);

        A2X.LogError("Send log : " + log);
	}

	/// <summary>
	/// The flag keeps repeated calls, such as every Awake, from adding the handler more than once.
	/// </summary>
	public static void SetLogger()
	{
        if (!isSetlogCallback)
        {
            Application.logMessageReceived += OnLogMessage;
        }
        isSetlogCallback = true;
	}
	/// <summary>
	/// Picks a colour: red for errors and exceptions, yellow for warnings; other messages may carry
	/// an inline colour as "&amp;C&amp;" plus six hex digits, e.g. "&amp;C&amp;00FF00Done" gives
	/// hexcolor "00FF00" and text "Done", otherwise gray.
	/// </summary>
	public static void OnLogMessage(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception)
		{
			OnLogMessage(condition, stackTrace, type, Color.red);
			return;
		}
		else if (type == LogType.Warning)
		{
			OnLogMessage(condition, stackTrace, type, Color.yellow);
			return;
		}

		if (condition.StartsWith("&C&"))
		{
			condition = condition.Remove(0, 3);
			// Needs at least six characters after the prefix, or Substring throws.
			String hexcolor = condition.Substring(0, 6);
			condition = condition.Remove(0, 6);

			Color clr = UI_Utill.HexToColor(hexcolor);

			OnLogMessage(condition, stackTrace, type, clr);
		}
		else
			OnLogMessage(condition, stackTrace, type, Color.gray);
	}
	/// <summary>
	/// Stores a message and, when a popup is open, refreshes its log view; nothing is stored while
	/// the stop-log toggle is on.
	/// </summary>
	static public void OnLogMessage(string condition, string stackTrace, LogType type, Color clr)
	{
		if (m_isStopLog)
			return;

		// Wraps the colour and a 12-hour timestamp in bracket colour markup, e.g.
		// "[ff0000][03:04:05:006][-] msg", so only the timestamp is tinted.
		condition = System.String.Format("[{0}]{1}[-] {2}", UI_Utill.ColorToHex(clr), System.DateTime.Now.ToString("[hh:mm:ss:fff]"), condition);

		// Errors and exceptions add two entries, message then stack trace, to both lists.
		if (type == LogType.Error || type == LogType.Exception)
		{
			m_logList.Add(new PopDebug.LogData(condition, type, clr));
			m_logList.Add(new PopDebug.LogData(stackTrace, type, clr));

			m_logListRed.Add(new PopDebug.LogData(condition, type, clr));
			m_logListRed.Add(new PopDebug.LogData(stackTrace, type, clr));
		}
		else
		{
			m_logList.Add(new PopDebug.LogData(condition, type, clr));
		}

		// Only the oldest entry of m_logList is dropped once it passes 1000; m_logListRed has no
		// cap.
		if (m_logList.Count > 1000)
		{
			m_logList.RemoveAt(0);
		}

        // m_inst is null once the popup is destroyed, so messages are still stored but nothing is
        // redrawn.
        if (m_inst != null && m_inst.m_logListView != null)
		{
			m_inst.m_logListView.Refresh();
			if (m_isScrollLog)
			{
				// Scrolls to the newest entry of whichever list is currently shown.
				if (m_inst.m_log.Count > 0)
				{
					m_inst.m_logListView.SetFocus(m_inst.m_log.Count - 1, false);
				}
			}
		}
	}

	/// <summary>
	/// List-view callbacks must be assigned before Init so the views can ask for counts and fill
	/// items.
	/// </summary>
	void Start ()
	{
		m_btnListView.OnGetItemCount = OnGetItemBtnCount;
		m_btnListView.OnUpdateItem = OnUpdateBtnItem;
		m_btnListView.Init();

		m_logListView.OnGetItemCount = OnGetItemLogCount;
		m_logListView.OnUpdateItem = OnUpdateLog;
		m_logListView.Init();
        m_logListView.RefreshInitPanelPos();
		m_logListView.Reset();

		SetData();

		float alpha = ExtendPlayerPrefs.GetFloat("dbgMenuAlpha", 1f);
		m_alphaSlider.value = alpha;

		bool isExpand = ExtendPlayerPrefs.GetBool("dbgMenuExpand", true);
		// Runs before the position restore below, so the saved position replaces the shift that
		// ExpandLogList applies here.
		ExpandLogList(isExpand);

		m_sprBg.gameObject.transform.localPosition = prevPopPos;
		A2X.Log("PopDebug open");
	}
	/// <summary>
	/// Saves toggles, alpha and position for the next open; the expand state is saved by
	/// ExpandLogList itself.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
        // Cleared so static logging and Pop stop using this destroyed instance.
        m_inst = null;

        ExtendPlayerPrefs.SetBool("BattleLog", BattleStateTool.systemLog);
        ExtendPlayerPrefs.SetBool("PacketLog", A2XPacketLog.systemLog);
        ExtendPlayerPrefs.SetFloat("dbgMenuAlpha", m_alphaSlider.value);

		prevPopPos = m_sprBg.gameObject.transform.localPosition;
	}
	/// <summary>
	/// Shows the entry's id, with " On" or " Off" appended for toggles; OnClickBtn relies on this
	/// format to match labels back to entries.
	/// </summary>
	public void OnUpdateBtnItem(int index, GameObject go)
	{
		UILabel lbl = UI_Utill.GetComponentRecursively<UILabel>(go);
		lbl.text = m_btnFuncList[index].id;
		UIButton uibtn = UI_Utill.GetComponentToParent<UIButton>(lbl.gameObject);
        if (lbl.text == "Back!!")
            uibtn.normalSprite = "btn_basic_m02";
        else
            uibtn.normalSprite = "btn_basic_xs";

		if (m_btnFuncList[index].toggle == 1)
		{
			lbl.text = lbl.text + " On";
		}
		else if (m_btnFuncList[index].toggle == 0)
		{
			lbl.text = lbl.text + " Off";
		}
	}
	public int OnGetItemBtnCount()
	{
		return m_btnFuncList.Count;
	}
	public void OnUpdateLog(int index, GameObject go)
	{
		UILabel lbl = go.GetComponentInChildren<UILabel>();
		lbl.text = m_log[index].condition;
	}
	public int OnGetItemLogCount()
	{
		return m_log.Count;
	}
	/// <summary>
	/// Reopens the submenu last stored under "dbg_menu"; an unset or "MainBtn" value shows the main
	/// menu.
	/// </summary>
	public void SetData()
	{
		string menu = ExtendPlayerPrefs.GetString("dbg_menu", string.Empty);
		if (menu == "DebugBtns")
			SetDebug();
		else if (menu == "Post effect")
			SetPostEffect();
		else if (menu == "Cheat")
			SetCheat();
		else
			SetMainBtn();
	}
	/// <summary>
	/// Each submenu button stores its name under "dbg_menu" before switching, so the next popup
	/// reopens that submenu; Back!! returns here, which writes "MainBtn".
	/// </summary>
	public void SetMainBtn()
	{		
		m_btnFuncList.Clear();
		ExtendPlayerPrefs.SetString("dbg_menu", "MainBtn");
		m_btnFuncList.Add(
			new PopDebug.Func("DebugBtns", (f) =>
			{
				ExtendPlayerPrefs.SetString("dbg_menu", "DebugBtns");
				SetDebug();
			}));
		m_btnFuncList.Add(
			new PopDebug.Func("Post effect", (f) =>
			{
				ExtendPlayerPrefs.SetString("dbg_menu", "Post effect");
				SetPostEffect();
			}));
		m_btnFuncList.Add(
			new PopDebug.Func("Cheat", (f) =>
			{
				ExtendPlayerPrefs.SetString("dbg_menu", "Cheat");
				SetCheat();
			}));
		// Rebuilds the view from the new list and returns it to the top.
		m_btnListView.Reset();
        m_btnListView.RefreshInitPanelPos();
	}
	public void SetDebug()
	{
		m_btnFuncList.Clear();
        m_btnFuncList.Add(
            new PopDebug.Func("Back!!", (f) =>
            {
                SetMainBtn();
            }));
        // Toggle entries take their starting state from the current static value, so the label
        // matches the game state whenever the menu is rebuilt.
        m_btnFuncList.Add(
			new PopDebug.Func("AutoQuest", isAutoQuest, (f) =>
			{
				isAutoQuest = f.isOn();
                if(isAutoQuest)
                    MonoSingleton<QuestManager>.instance.DoAutoQuestSerial();
                else
                    MonoSingleton<QuestManager>.instance.StopAutoQuest();
			})
		);

		m_btnFuncList.Add(
			new PopDebug.Func("WeakPointAttack", (BattleGroup.DefaultAutoAttackType == BattleGroup.AutoAttackType.WeakPointAtack), (f) =>
			{
                if (f.isOn())
                {
                    BattleGroup.DefaultAutoAttackType = BattleGroup.AutoAttackType.WeakPointAtack;
                }
                else
                {
                    BattleGroup.DefaultAutoAttackType = BattleGroup.AutoAttackType.ConcentratedAttack;
                }
				
			})
		);

		m_btnFuncList.Add(
			new PopDebug.Func("AttackInLobby", (f) =>
			{
                PlayerHeros.Player.AttackInLobby();
                ClientNet.webSocket.REQ_Chat("emo_attack", ChatTypes.CHAT_TALK_LOBBY);
			})
		);

		m_btnFuncList.Add(
			new PopDebug.Func("YouTubue", (f) =>
			{
				PopWebView.Pop("https://www.youtube.com", string.Empty, this);
			})
		);

		m_btnFuncList.Add(
			new PopDebug.Func("TestPvp", (f) =>
			{
				LobbyScene.TestGoToPvpDungeon();
			})
		);

		m_btnFuncList.Add(
			new PopDebug.Func("PopHierarchy", (f) =>
			{
				PopHierarchy.Pop();
			})
		);

		m_btnFuncList.Add(
			new PopDebug.Func("System.GC", (f) =>
			{
				UI_Utill.UnloadUnusedAssetsGC();
			})
		);

		m_btnFuncList.Add(
			new PopDebug.Func("GameInfoPanel", (f) =>
			{
				GameInfoPanel.Toggle();
			})
		);

		m_btnFuncList.Add(
			new PopDebug.Func("Relogin", (f) =>
			{
				UI_Utill.Get().Relogin();
			})
		);

		m_btnFuncList.Add(
			new PopDebug.Func("Language", (f) =>
				{
					// The dropdown items are language codes; choosing one sets the current
					// language and re-translates the GUI root.
					PopInstantDropdown pop = null;
					pop = PopInstantDropdown.Pop((lan) =>
						{
							LocalizeManager.CurrentLanguage = lan;
							LocalizeManager.PrefabTranslate(NGUIScene.guiRoot);
						});
					pop.m_dropDown.AddItem("kor");
					pop.m_dropDown.AddItem("jpn");
					pop.m_dropDown.AddItem("twn");
					pop.m_dropDown.value = LocalizeManager.CurrentLanguage;
					pop.m_lblMsg.text = LocalizeManager.CurrentLanguage;

				})
		);

		m_btnFuncList.Add(
			new PopDebug.Func("OptionClear", (f) =>
			{
				PlayerHeros.Account.OptionClear();
			})
		);

		m_btnFuncList.Add(
			new PopDebug.Func("TutorialStart", (f) =>
				{
                    TutorialData.CreateFromFile(false);
					// The last ID entered is kept in prefs and offered as the input default, "100"
					// the first time.
					string testID = ExtendPlayerPrefs.GetStringUTF8("TestTutorialID", "100");
					TutorialManager._isDebug = true;
					TutorialManager.curType = 0;
					PlayerHeros.Account.OptionClear();
					
					PopInstantInput pop = PopInstantInput.Pop((str) =>
						{
							if (str.IsNullOrEmpty()) { return; }
							// int.Parse throws on non-numeric input; only empty input is skipped.
							int lobbyState = int.Parse(str);
							TutorialManager.TutorialStart(lobbyState, true);
							ExtendPlayerPrefs.SetStringUTF8("TestTutorialID", str);
						}, this, testID);
					// Puts the input popup at depth 1999 so it draws above the debug panel.
					pop.GetComponent<UIPanel>().depth = 1999;
					
				})
		);
		m_btnFuncList.Add(
			new PopDebug.Func("TutorialPass", (f) =>
				{
					TutorialManager._isDebug = false;
					TutorialManager._isTestScript = false;
					TutorialManager.curType = 0;
					TutorialManager._autoClickForTest = false;
					TutorialManager.Stop();
					MonoSingleton<TutorialManager>.instance.SaveTutorial(0, "MainTutorialComplete");
				})
		);
		m_btnFuncList.Add(
			new PopDebug.Func("ChangeNick", (f) =>
			{
				PopNickNameInput.Pop(PopTutorialScript.instance);
			})
		);

		m_btnFuncList.Add(
			new PopDebug.Func("ServerSelectDialog", (f) =>
			{
				ServerSelectDialog.Create();
			})
		);

		m_btnFuncList.Add(
			new PopDebug.Func("UpdateReddot", (f) =>
			{
				RedDotMgr.UpdateAllList();
			})
		);
		
		m_btnFuncList.Add(
			new PopDebug.Func("Market", (f) =>
			{

				string google_url = GameData_EX<GameVarData, GameVarInfo>.GetData("STORE_GOOGLE_URL").String;
				string apple_url = GameData_EX<GameVarData, GameVarInfo>.GetData("STORE_APPLE_URL").String;
				Application.OpenURL(google_url);
			})
		);
		m_btnFuncList.Add(
			new PopDebug.Func("SendLog", (f) =>
			{
				// Collects the currently shown list, so with the red filter on only errors are
				// mailed.
				string text = string.Empty;
				for (int i = 0; i < m_log.Count; i++)
				{
					text += m_log[i].condition + "\n";
				}
				SendMail(text);
			})
		);
		m_btnFuncList.Add(
		new PopDebug.Func("FB feed", (f) =>
		{
			Uri uri = null;
			FB.FeedShare(string.Empty, uri, string.Empty, string.Empty, string.Empty, uri, string.Empty);
		})
		);
		m_btnFuncList.Add(
		new PopDebug.Func("FB Share link", (f) =>
		{
			Uri uri = null;
			FB.FeedShare(string.Empty, uri, string.Empty, string.Empty, string.Empty, uri, string.Empty);
		})
		);
		m_btnFuncList.Add(
		new PopDebug.Func("EventManager log", (f) =>
		{
			EventManager.Log();
		})
		);
		m_btnFuncList.Add(
		new PopDebug.Func("PopRankUp", (f) =>
		{
			// Rank cycles: at 58 it shows 58 to 59, becomes 59 and resets to 0, so the next click
			// shows 0 to 1.
			PopRankUp.Pop(rank, rank+1);
			rank++;
			if( rank >= 59)
				rank = 0;
		})
		);
		m_btnFuncList.Add(
		new PopDebug.Func("ShareLink", (f) =>
		{
			PopWebViewMsgBox.Pop(string.Empty, "http://www.google.com", PopTitleMsgBox.MT_OK, () =>
			{
				MonoSingleton<BranchManager>.instance.ShareLink(LM.Tr("KEY_InviteLinkMsg"));
			}, null);			
		})
		);
		m_btnFuncList.Add(
		new PopDebug.Func("BranchParam", (f) =>
		{
			MonoSingleton<BranchManager>.instance.PrintInstallParam();
		})
		);
		m_btnListView.Reset();
		m_btnListView.RefreshInitPanelPos();
	}

	/// <summary>
	/// Each cheat button's id is also the exact chat text sent to the server as CHAT_TALK.
	/// </summary>
	public void SetCheat()
	{
		m_btnFuncList.Clear();
		m_btnFuncList.Add(
	new PopDebug.Func("Back!!", (f) =>
	{
		SetMainBtn();
	}));
		m_btnFuncList.Add(
		new PopDebug.Func("!sd", (f) =>
		{
			ClientNet.webSocket.REQ_Chat("!sd", ChatTypes.CHAT_TALK);
		})
		);
		m_btnFuncList.Add(
		new PopDebug.Func("!onekill", (f) =>
		{
			ClientNet.webSocket.REQ_Chat("!onekill", ChatTypes.CHAT_TALK);
		})
		);
		m_btnFuncList.Add(
		new PopDebug.Func("!qstpass", (f) =>
		{
			ClientNet.webSocket.REQ_Chat("!qstpass", ChatTypes.CHAT_TALK);
		})
		);
		m_btnFuncList.Add(
		new PopDebug.Func("!gold", (f) =>
		{
			ClientNet.webSocket.REQ_Chat("!gold", ChatTypes.CHAT_TALK);
		})
		);
		m_btnFuncList.Add(
		new PopDebug.Func("!exp", (f) =>
		{
			ClientNet.webSocket.REQ_Chat("!exp", ChatTypes.CHAT_TALK);
		})
		);
		m_btnFuncList.Add(
		new PopDebug.Func("!941108", (f) =>
		{
			ClientNet.webSocket.REQ_Chat("!941108", ChatTypes.CHAT_TALK);
		})
		);
        m_btnFuncList.Add(
        new PopDebug.Func("!arden", (f) =>
        {
            ClientNet.webSocket.REQ_Chat("!arden", ChatTypes.CHAT_TALK);
        })
        );
        m_btnFuncList.Add(
        new PopDebug.Func("!newportal", (f) =>
        {
            ClientNet.webSocket.REQ_Chat("!newportal", ChatTypes.CHAT_TALK);
        })
        );
        m_btnFuncList.Add(
        new PopDebug.Func("!spawnelite", (f) =>
        {
            ClientNet.webSocket.REQ_Chat("!spawnelite", ChatTypes.CHAT_TALK);
        })
        );
        m_btnFuncList.Add(
        new PopDebug.Func("!rankexp 1000", (f) =>
        {
            ClientNet.webSocket.REQ_Chat("!rankexp 1000", ChatTypes.CHAT_TALK);
        })
        );
        m_btnFuncList.Add(
        new PopDebug.Func("!cri", (f) =>
        {
            ClientNet.webSocket.REQ_Chat("!cri", ChatTypes.CHAT_TALK);
        })
        );
        m_btnFuncList.Add(
        new PopDebug.Func("!nogauge", (f) =>
        {
            ClientNet.webSocket.REQ_Chat("!nogauge", ChatTypes.CHAT_TALK);
        })
        );
        m_btnListView.Reset();
        m_btnListView.RefreshInitPanelPos();
	}

	public void SetPostEffect()
	{
		m_btnFuncList.Clear();
		m_btnFuncList.Add(
	new PopDebug.Func("Back!!", (f) =>
	{
		SetMainBtn();
	}));
		m_btnFuncList.Add(
			new PopDebug.Func("Twirl", (f) =>
			{
				// Twirl runs with 0.7 and the callback turns the effect off when it finishes, so
				// it does not stay applied.
				PostEffectMgr.PostEffectTwirl(false, 0.7f, () =>
					{
						PostEffectMgr.PostEffectTwirlOff();
					});
			})
		);
		m_btnFuncList.Add(
			new PopDebug.Func("Twirl reverse ", (f) =>
			{
				PostEffectMgr.PostEffectTwirl(true, 0.7f, () =>
					{
						PostEffectMgr.PostEffectTwirlOff();
					});
			})
		);
		m_btnFuncList.Add(
			new PopDebug.Func("Motion blur on", (f) =>
			{
				PostEffectMgr.PostEffectMotionBlurOn();
			})
		);
		m_btnFuncList.Add(
			new PopDebug.Func("Motion blur off", (f) =>
			{
				PostEffectMgr.PostEffectMotionBlurOff();
			})
		);
		m_btnListView.Reset();
		m_btnListView.RefreshInitPanelPos();
	}
	/// <summary>
	/// Shows a clicked log line in a scrolling box whose cancel button, relabelled Clipboard,
	/// copies the text.
	/// </summary>
	public void OnClickMsg()
	{
		UILabel lbl = UI_Utill.GetComponentRecursively<UILabel>(UIButton.current.gameObject);
		PopTitleMsgBox pop = PopTitleMsgBox.PopScroll(this, string.Empty, lbl.text, PopTitleMsgBox.MT_OK_CANCEL, null, (o) =>
			{
				UI_Utill.clipBoard = lbl.text;
			});
		pop.SetCancelButtonLabel("Clipboard", 0);
		// Passes the gap between the box's depth and 2000 to AddPanelDepth to raise it above the
		// debug panel.
		UI_Utill.AddPanelDepth(pop.gameObject, 2000 - pop.GetComponent<UIPanel>().depth);
	}
	public void OnClickBtn()
	{
		UILabel lbl = UI_Utill.GetComponentRecursively<UILabel>(UIButton.current.gameObject);
		A2X.Log("Click " + lbl.text);
		string method = lbl.text;
		// Buttons are matched by checking whether the label contains a Func id, since toggle
		// buttons show " On" or " Off" after their id. An exact id match, with or without that
		// suffix, is preferred over a substring match. If nothing matches, func is null and the next line throws.
		Func func = m_btnFuncList.Find((im) => { return method == im.id || method == im.id + " On" || method == im.id + " Off"; })
			?? m_btnFuncList.Find((im) => { return method.Contains(im.id); });
		// Flip toggles before the handler runs and refresh so the label shows the new On or Off.
		if (func.toggle != -1)
		{
			if (func.toggle == 1)
				func.toggle = 0;
			else
				func.toggle = 1;
			m_btnListView.Refresh();
		}
		func.handler(func);
	}
	public void OnClickExpand()
	{
		if (m_logRoot.activeSelf)
		{
			ExpandLogList(false);
		}
		else
		{
			ExpandLogList(true);
		}
	}
	/// <summary>
	/// While on, OnLogMessage discards new messages entirely rather than just hiding them.
	/// </summary>
	public void OnStopLog()
	{
		m_isStopLog = UIToggle.current.value;
	}
	/// <summary>
	/// Clears the shared static lists, so any later popup also starts empty.
	/// </summary>
	public void OnClearLog()
	{
		m_logList.Clear();
		m_logListRed.Clear();

		m_logListView.Reset();
		m_logListView.RefreshInitPanelPos();
	}
	/// <summary>
	/// Toggle groups fire for the toggle being turned off as well, so only the newly selected one
	/// swaps the list and resets the view.
	/// </summary>
	public void OnClickLogAll()
	{
		if (!UIToggle.current.value)
			return;
		m_log = m_logList;
		m_logListView.Reset();
		m_logListView.RefreshInitPanelPos();
	}
	public void OnClickLogRed()
	{
		if (!UIToggle.current.value)
			return;
		m_log = m_logListRed;
		m_logListView.Reset();
		m_logListView.RefreshInitPanelPos();
	}

    /// <summary>
    /// Takes effect at once; OnDestroy writes it to prefs and Awake reads it back.
    /// </summary>
    public void OnClickBattle()
    {
        BattleStateTool.systemLog = UIToggle.current.value;
    }
    public void OnClickPacket()
    {
        A2XPacketLog.systemLog = UIToggle.current.value;
    }

	/// <summary>
	/// Collapsed width is 300, expanded 1186; the 443 shift is half of that 886 difference, and
	/// collapsing then expanding returns the background to where it was.
	/// </summary>
	private void ExpandLogList(bool isExpand)
	{
		if (isExpand == false)
		{
			ExtendPlayerPrefs.SetBool("dbgMenuExpand", false);
			m_logRoot.SetActive(false);
			Vector3 pos = m_sprBg.transform.localPosition;
			pos.x -= 443f;
			m_sprBg.transform.localPosition = pos;
			m_sprBg.GetComponent<UIWidget>().width = 300;
		}
		else
		{
			ExtendPlayerPrefs.SetBool("dbgMenuExpand", true);
			m_logRoot.SetActive(true);
			Vector3 pos = m_sprBg.transform.localPosition;
			pos.x += 443f;
			m_sprBg.transform.localPosition = pos;
			m_sprBg.GetComponent<UIWidget>().width = 1186;
		}
	}

    private static bool isShowUI = true;

	/// <summary>
	/// Slider 0.75 gives (0.25 * 2) = 0.5, then 1 + 0.5 * 2 = 2; slider 1.0 gives 3; slider 0.25
	/// gives 0.5.
	/// </summary>
	public void OnSpeederValueChange()
	{
		float dbgSpeed = 1.0f;
		if (UIProgressBar.current.value > 0.5f)
		{
			dbgSpeed = (UIProgressBar.current.value - 0.5f) * MaxTimeSpeed_OneMinus;     // Convert value scope to (input - 0.5) * 2
			dbgSpeed = 1f + (dbgSpeed * MaxTimeSpeed_OneMinus);                         // Convert value scope to (input - 1) * 2 + 1
		}
		else
		{
			dbgSpeed = UIProgressBar.current.value;
			dbgSpeed *= MaxTimeSpeed_OneMinus;                                          // Convert value scope to input * 2
		}

		DebugTimeScale = dbgSpeed;
		m_lblSlider.text = dbgSpeed.ToString();

		// During battle the debug speed multiplies the battle speed rather than replacing it.
		if (BattleManager.IsBattle)
		{
			Time.timeScale = BattleManager.BattleSpeed * DebugTimeScale;
		}
		else
		{
			Time.timeScale = DebugTimeScale;
		}
	}
	/// <summary>
	/// Maps the slider 0..1 to panel alpha 0.3..1.0, so the popup never goes fully transparent.
	/// </summary>
	public void OnAlphaValueChange()
	{
		UIPanel up = UI_Utill.GetComponentToParent<UIPanel>(this.gameObject);
		up.alpha = 0.3f + (0.7f * UIProgressBar.current.value);
	}
	/// <summary>
	/// Subject gets the player name, and the body gets CharID and, when set, USN, only if a player
	/// exists.
	/// </summary>
	void SendMail(string msg)
	{
		string t = "Log from : ";
		if (PlayerHeros.Player != null)
		{
			t += PlayerHeros.Player.Status.NAME;
			msg += "\n";
			msg += "\nCharID : " + PlayerHeros.Player.Status.CHARID;
			if (!string.IsNullOrEmpty(UserAccount.USN))
				msg += "\nUSN : " + UserAccount.USN;
		}

		UI_Utill.SendLogMail(t, msg);
	}
}
