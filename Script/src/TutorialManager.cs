/*
 * Runs scripted tutorials in a Unity game: each tutorial is a data record whose typed actions are
 * played in list order by one coroutine. That coroutine pops guide UI, focuses controls, waits for
 * game events, replays canned battle packets and saves progress to the server. Static entry points
 * check shared static state, namely curType and the completed event list in the account's tutorial
 * option, then start the coroutine on the singleton instance after stopping any earlier one. Keys
 * below 10000 are main tutorials that chain through TutorialData.GetNext; keys of 10000 and up are
 * one-off event tutorials. Most waits use one-shot EventManager listeners that set a local flag
 * polled once per frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using fastJSON;
using Dalsanex.Net.Constants;
using Dalsanex.Net.Client;

/// <summary>
/// Static methods go through MonoSingleton&lt;TutorialManager&gt;.instance because starting and
/// stopping coroutines needs a MonoBehaviour instance. That instance also keeps the handle of the
/// tutorial coroutine currently driven by this class.
/// </summary>
public class TutorialManager : MonoSingleton<TutorialManager>
{
    /// <summary>
    /// Only writes a log line. No state is prepared here, so the static fields keep whatever values
    /// they already hold.
    /// </summary>
    public void init()
    {
        A2X.Log("TutorialManager initiate!!");
    }

    /// <summary>
    /// Sentinel stored in currMainTutorial once the main chain is finished. SaveTutorial's server
    /// callback compares against it before sending the completion analytics event.
    /// </summary>
    public const int MainTutorialCompleteID = 10000000;

    /// <summary>
    /// When set, WaitFocusClick fires the focus click itself 0.4 seconds after it starts waiting,
    /// so a tutorial can run without touch input.
    /// </summary>
    public static bool _autoClickForTest = false;
	/// <summary>
	/// When set, StartOneTutorial skips ExceptionCheck. A tutorial then runs even when the player's
	/// state would otherwise cause it to be skipped and chained past.
	/// </summary>
	public static bool _isDebug = false;
    /// <summary>
    /// When set, TutorialStart ignores a tutorial already in progress. StartOneTutorial then ends
    /// without clearing curType, without dispatching the completion event and without chaining to
    /// the next tutorial.
    /// </summary>
    public static bool _isTestScript = false;

    /// <summary>
    /// Handle of the coroutine started by TutorialStart or EventListener. Every new start stops the
    /// coroutine held here before replacing the handle.
    /// </summary>
    private Coroutine _curCoroutine = null;
    
    public enum CurType
    {
        SECOND = 200,
    }

    /// <summary>
    /// Key of the running tutorial, 0 when none is running. Write it through curType, whose setter
    /// keeps curID in step.
    /// </summary>
    private static int _curType = 0;
    /// <summary>
    /// Text id of the running tutorial. It is empty when curType is 0 or when the key has no data
    /// record.
    /// </summary>
    public static string curID = string.Empty;
    public static int curType
    {
        get { return _curType; }
        set
        {
            // The raw value is stored before the lookup. curType therefore reports a key even when
            // no record exists for it, and curID falls back to empty in that case.
            _curType = value;

            A2X.Log("Tutorial  _curType == " + value);

            if (_curType == 0)
            {
                curID = string.Empty;
            }
            else
            {
                // Example: setting curType to 150 looks up record 150 and copies its Id into
                // curID. Setting it to 0 skips the lookup entirely.
                TutorialInfo info = GameData_EX<TutorialData, TutorialInfo>.GetData(_curType);

                if (info == null)
                {
                    curID = string.Empty;
                }
                else
                {
                    curID = info.Id;
                }
            }
        }
    }

    public static bool IsTutorialSkip;
    /// <summary>
    /// Static, so SkipScript can set it before or during a tutorial. It is read and cleared only
    /// inside StartOneTutorial's action loop.
    /// </summary>
    static bool m_isSkipScript;

    /// <summary>
    /// Returns true for any non-zero key below 10000. Example: 150 gives true, while 10005 and 0
    /// both give false.
    /// </summary>
    public static bool isMainTutorialInprogress()
    {
        // 진행중인 튜토리얼이 있다.
        return !(TutorialManager.curType == 0 || TutorialManager.curType >= 10000);
    }

    /// <summary>
    /// Unlike isMainTutorialInprogress, event keys of 10000 and up also count as in progress here.
    /// </summary>
    public static bool isTutorialInprogress()
    {
        return !(TutorialManager.curType == 0);
    }

    /// <summary>
    /// A missing record logs an error and returns false, so an unknown id reads as not completed.
    /// </summary>
    public static bool isCompleteEventTutorial(string id)
    {
        TutorialInfo info = GameData_EX<TutorialData, TutorialInfo>.GetData(id);

        if (info == null)
        {
            A2X.LogError("튜토리얼 정보 없음 isComplete.. " + id);
            return false;
        }

        return isCompleteEventTutorial(info.PK);
    }

    /// <summary>
    /// Only event keys are tracked. A key below 10000 logs an error and returns false without
    /// consulting the account. Otherwise the result is whether the key appears in the account's
    /// eventTutorial list.
    /// </summary>
    public static bool isCompleteEventTutorial(int pk)
    {
        if (pk < 10000)
        {
            A2X.LogError("pk < 10000 MainTutorial!!!");
            return false;
        }

        AccountInfo.TutorialOption option = PlayerHeros.Account.tutorialOption;
        if (option.eventTutorial.IndexOf(pk) >= 0)
        {
            return true;
        }

        return false;
    }

 
    /// <summary>
    /// Returns true only when the tutorial coroutine was actually started. Refusals come in order:
    /// first an event key already in the completed list, then any tutorial in progress unless
    /// _isTestScript is set. The main-tutorial check is contained in the second check and only
    /// produces a more specific log line.
    /// </summary>
    public static bool TutorialStart(int pk, bool pushReserve = true)
    {
        // Event의 경우.
        if (pk >= 10000)
        {
            AccountInfo.TutorialOption option = PlayerHeros.Account.tutorialOption;
            if (option.eventTutorial.IndexOf(pk) >= 0)
            {
                A2X.Log("완료한 tutorial!");
                return false;
            }
        }

        // 현재 메인 튜토리얼진행중.
        if (TutorialManager.isMainTutorialInprogress() && !_isTestScript)
        {
            A2X.LogError("현재 메인 튜토리얼 진행중 " + TutorialManager.curType + " " + pk);
            return false;
        }

        // 현재 다른 튜토리얼 진행중.
        if (TutorialManager.isTutorialInprogress() && !_isTestScript)
        {
            A2X.LogError("현재 진핸중인 튜토리얼 있음.." + TutorialManager.curType + " " + pk);

            return false;
        }

        // Any coroutine from an earlier start is stopped before curType is overwritten. Two
        // tutorials therefore never run through this handle at once.
        if (MonoSingleton<TutorialManager>.instance._curCoroutine != null)
        {
            A2X.Log("Stop coroutine !! : ");
            MonoSingleton<TutorialManager>.instance.StopCoroutine(MonoSingleton<TutorialManager>.instance._curCoroutine);
        }

        // curType is set before the coroutine starts. StartOneTutorial's first steps, and any
        // checks made during them, already see this key as in progress.
        curType = pk;
        A2X.Log("TutorialStart : " + TutorialManager.curType);
        MonoSingleton<TutorialManager>.instance._curCoroutine = MonoSingleton<TutorialManager>.instance.StartCoroutine(MonoSingleton<TutorialManager>.instance.StartOneTutorial(pk));
        return true;
    }

    /// <summary>
    /// Resolves a text id to its key and then applies the same rules as the key overload. An
    /// unknown id logs an error and returns false.
    /// </summary>
    public static bool TutorialStart(string id, bool pushReserve = true)
    {
        // 신규 Event.

        TutorialInfo info = GameData_EX<TutorialData, TutorialInfo>.GetData(id);

        if (info == null)
        {
            A2X.LogError("튜토리얼 정보 없음.. " + id);
            return false;
        }

        return TutorialStart(info.PK, pushReserve);
    }

    /// <summary>
    /// Stops the tutorial coroutine and removes the focus and script overlays. curType and
    /// _curCoroutine are left untouched, so isTutorialInprogress keeps reporting the stopped key
    /// until something resets curType to 0.
    /// </summary>
    public static void Stop()
    {
        if (MonoSingleton<TutorialManager>.instance._curCoroutine != null)
        {
            MonoSingleton<TutorialManager>.instance.StopCoroutine(MonoSingleton<TutorialManager>.instance._curCoroutine);
        }

        // 포커스 파괴하고
        UI_Utill.Destroy<TutorialFocus>(false);
        // 스크립트 파괴하고
        UI_Utill.Destroy<PopTutorialScript>(false);
    }

    /// <summary>
    /// Sets the flag that StartOneTutorial reads. Consecutive Script actions are skipped until the
    /// first action of another type, which clears the flag and runs normally. The flag survives
    /// across tutorials until such an action is reached.
    /// </summary>
    public static void SkipScript()
    {
        m_isSkipScript = true;
    }

    /// <summary>
    /// Starts the main tutorial that follows pk. A pk of 0 starts key 100. Otherwise the record
    /// from TutorialData.GetNext is used; the method returns false when there is none, when it is
    /// an event key, or when TutorialStart refuses it.
    /// </summary>
    public static bool NextTutorialStart(int pk)
    {
        if (pk == 0)
        {
            return TutorialManager.TutorialStart(100);
        }

        TutorialInfo info = TutorialData.GetNext(pk);

        if (info == null)
        {
            return false;
        }
        else
        {
            if (info.PK >= 10000)
            {
                return false;
            }

            return TutorialManager.TutorialStart(info.PK);
        }
    }

    /// <summary>
    /// Starts the tutorial whose key is in the "type" field of the event's JsonData payload,
    /// stopping any running one first. Unlike TutorialStart, it checks neither completion nor
    /// progress.
    /// </summary>
    void EventListener(ZEvent e)
    {
        if (_curCoroutine != null)
        {
            A2X.LogError("Stop coroutine !! : " + curType);
            base.StopCoroutine(_curCoroutine);
        }

        JsonData param = e._data as JsonData;

        // curType is assigned before the coroutine starts, which also refreshes curID from the
        // record.
        curType = param.GetInt("type");

        _curCoroutine = base.StartCoroutine(StartOneTutorial(curType));
    }

    /// <summary>
    /// Coroutine that finishes on the first dispatch of evt after the listener is added. The
    /// listener removes itself on that dispatch. If the event never comes, the caller keeps
    /// waiting.
    /// </summary>
    public static IEnumerator WaitEvent(string evt, object tag = null)
    {
        bool isPass = false;

        A2X.Log("Wait Event : " + evt);

        EventManager.addEventListener(evt, (e) =>
        {
            EventManager.removeEventListener(e);

            isPass = true;
        }
        , tag);

        // Polls once per frame. The flag is captured by the listener lambda and flips when the
        // event is dispatched.
        while (isPass == false)
            yield return null;

        A2X.Log("Event raised : " + evt);
    }

    /// <summary>
    /// Same as WaitEvent, but the WaitPrgs indicator is shown for the whole wait. The tag parameter
    /// is the event name.
    /// </summary>
    IEnumerator WaitEventBlocked(string tag)
    {
        WaitPrgs.show(false, false);

        yield return StartCoroutine(WaitEvent(tag, null));

        WaitPrgs.hide();
    }

    /// <summary>
    /// Waits for a click on the TutorialFocus button, or a long click when isLong is set, after
    /// setting the long-click delay to loungsec. The listener restores the delay to 10 seconds once
    /// the click arrives. Callers place the focus before calling and destroy it afterwards.
    /// </summary>
    IEnumerator WaitFocusClick(bool isLong = false, float loungsec = 10.0f)
    {
        TutorialFocus.Get().m_btnTouch.LongClickDelaySec = loungsec;

        bool isClick = false;

        A2X.Log("Wait click focus");

        if (_autoClickForTest)
        {
            DelayedCall.delayCall(0.4f, () =>
            {
                TutorialFocus.Get().RaiseClickEvent();
            });
        }

        string ev = "clickedTutorialFocus";

        if(isLong)
            ev = "longClickedTutorialFocus";


        EventManager.addEventListener(ev, (e) =>
        {
            EventManager.removeEventListener(e);

            isClick = true;
            A2X.Log("Clicked focus");


            TutorialFocus.Get().m_btnTouch.LongClickDelaySec = 10.0f;
            
        });

        while (isClick == false)
            yield return null;

        // The caller resumes one frame after the click flag is set, not on the click frame itself.
        yield return null;
    }

    /// <summary>
    /// Waits sec seconds of scaled time with WaitForSeconds while the WaitPrgs indicator is shown.
    /// This is the short pause used after most tutorial steps.
    /// </summary>
    public static IEnumerator WaitSeconds(float sec)
    {
        WaitPrgs.show(false, false);

        A2X.Log("Wait seconds : " + sec);
        yield return new WaitForSeconds(sec);
        A2X.Log("pass seconds : " + sec);
        WaitPrgs.hide();
    }

    /// <summary>
    /// Returns false when the player's current allies already match the tutorial's goal. firstGacha
    /// is skipped when any ally has GRADE 4. equipAlly is skipped when the first GRADE 4 ally found
    /// is already in the party. Every other id returns true.
    /// </summary>
    bool ExceptionCheck(TutorialInfo info)
    {
        if (info.Id == "firstBattle" || info.Id == "firstBattleEnd" || info.Id == "firstLobby")
        {
        }
        else if (info.Id == "firstGacha")
        {
            CAlly ally = PlayerAllyCharacterList.AllyCharacterList.Find(aInfo =>
            {
                return (aInfo.Status.GRADE == 4);
            });

            if (ally != null)
            {
                A2X.LogError("4성 동료 이미 있음.");
                return false;
            }
        }
        else if (info.Id == "equipAlly")
        {
            // List.Find returns only the first GRADE 4 ally, so only that ally's party membership
            // is checked even if there are more.
            CAlly ally = PlayerAllyCharacterList.AllyCharacterList.Find(aInfo =>
            {
                return (aInfo.Status.GRADE == 4);
            });

            if (ally != null)
            {
                if (PlayerPartyManager.IsExist(ally))
                {
                    A2X.LogError("4성 동료 이미 장착.");
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// 진행 header.
    /// </summary>
    /// <returns></returns>
    IEnumerator StartOneTutorial(int PK)
    {
        #region Start
        // 튜토리얼 검사하고.
        TutorialInfo info = GameData_EX<TutorialData, TutorialInfo>.GetData(PK);

        // With no record for the key, the coroutine ends without running anything. curType keeps
        // the key the caller set.
        if (info == null)
        {
            A2X.LogError("null tutorial : " + PK);
            yield break;
        }

        A2X.Log(info.Id + " start!");

        // Analytics events are sent for these three ids only, and they are sent when the tutorial
        // starts.
        if (info.Id == "firstLobby")
        {
            AnalyticsTJ.TrackEvent("FirstUser", "Tutorial", "Town", 1);
        }
        else if (info.Id == "equipItem")
        {
            AnalyticsTJ.TrackEvent("FirstUser", "Tutorial", "Equip", 1);
        }
        else if (info.Id == "evolution")
        {
            AnalyticsTJ.TrackEvent("FirstUser", "Tutorial", "Evolution", 1);
        }
        
        if (TutorialManager._isDebug == false)
        {

            // 진행 가능 체크. 동료의 성장등급등을 검사하여 다음 튜토리얼 오픈 체크.
            if (ExceptionCheck(info) == false)
            {
                // curType is cleared before chaining because TutorialStart refuses to start while
                // a tutorial is in progress. For an event key, GoNextMainTutorial returns false at
                // once and nothing else starts.
                TutorialManager.curType = 0;
                GoNextMainTutorial(info.PK);
                yield break;
            }

        }

        // A 0.3 second pause with the wait indicator runs before the first action.
        yield return StartCoroutine(TutorialManager.WaitSeconds(0.3f));

        #endregion

        // 둘러보며 수행.
        for (int i = 0; i < info.Actions.Count; ++i)
        {
            // Actions run strictly in list order. Each branch either finishes immediately or
            // yields until its condition is met, and only then does the next action start.
            TutorialAction act = info.Actions[i];

            // Script skip.
            if (m_isSkipScript)
            {
                // Example: with the flag set, the actions Script, Script, TouchGuide, Script skip
                // both leading Scripts. TouchGuide clears the flag and runs, and the last Script
                // then runs normally.
                if (act.type == "Script")
                    continue;
                else
                    m_isSkipScript = false;

            }


            A2X.Log("TutorialAction " + act.type);
            #region type define.

            if (act.type == "Script")
            {
                // Shows the script popup, waits for touchTutorialScript, then pauses 0.3 seconds.
                PopTutorialScript.Pop(act);

                yield return StartCoroutine(WaitEvent("touchTutorialScript", null));
                yield return StartCoroutine(WaitSeconds(0.3f));

            }
            else if (act.type == "TextGuid")
            {
                // Shows localized text and waits until that text object reports
                // destroyedTutorialText.
                string Lines = GetLines(act.meta);
                TutorialText.Pop(Lines, null);
                yield return StartCoroutine(WaitEvent("destroyedTutorialText", null));
                yield return StartCoroutine(WaitSeconds(0.3f));
            }
            else if (act.type == "CloseScript")
            {
                // Closes the script popup if one is open. Nothing is awaited.
                if (PopTutorialScript.instance != null)
                {
                    PopTutorialScript.instance.OnClose();
                }
                continue;
            }
            else if (act.type == "RemoveAllLobbyPopUp")
            {
                // Each popup type is looked up only after the previous one has been dealt with, in
                // a fixed order: gacha, shop, team setting, detail info, MyInfo, quest. For each
                // popup found, the player must press its BtnHome. The pause afterwards is 0.3
                // seconds for the first two and 0.7 seconds for the rest. Absent popups are passed
                // over without waiting.
                A2X_UI_Base popup;

                popup = UI_Utill.GetA2XComponent<PopGacha>();

                // 가챠 팝업 진입 중일 경우 홈 버튼 누르기.
                if (popup != null)
                {
                    GameObject btnhome = UI_Utill.findGameObjectRecursively(popup.gameObject, "BtnHome");

                    TutorialFocus.Get().SetFocus(btnhome, 0f);
                    yield return StartCoroutine(WaitFocusClick(false));
                    TutorialFocus.Get().Destroy();

                    yield return StartCoroutine(WaitSeconds(0.3f));
                }

                popup = UI_Utill.GetA2XComponent<PopShop>();

                // 상점.
                if (popup != null)
                {
                    GameObject btnhome = UI_Utill.findGameObjectRecursively(popup.gameObject, "BtnHome");

                    TutorialFocus.Get().SetFocus(btnhome, 0f);
                    yield return StartCoroutine(WaitFocusClick(false));
                    TutorialFocus.Get().Destroy();

                    yield return StartCoroutine(WaitSeconds(0.3f));
                }

                popup = UI_Utill.GetA2XComponent<PopMyInfoTeamSetting>();

                if (popup != null)
                {
                    GameObject btnhome = UI_Utill.findGameObjectRecursively(popup.gameObject, "BtnHome");

                    TutorialFocus.Get().SetFocus(btnhome, 0f);
                    yield return StartCoroutine(WaitFocusClick(false));
                    TutorialFocus.Get().Destroy();

                    yield return StartCoroutine(WaitSeconds(0.7f));
                }


                popup = UI_Utill.GetA2XComponent<PopMyDetailInfo>();

                if (popup != null)
                {
                    GameObject btnhome = UI_Utill.findGameObjectRecursively(popup.gameObject, "BtnHome");

                    TutorialFocus.Get().SetFocus(btnhome, 0f);
                    yield return StartCoroutine(WaitFocusClick(false));
                    TutorialFocus.Get().Destroy();

                    yield return StartCoroutine(WaitSeconds(0.7f));
                }


                popup = UI_Utill.GetA2XComponent<MyInfo>();

                if (popup != null)
                {
                    GameObject btnhome = UI_Utill.findGameObjectRecursively(popup.gameObject, "BtnHome");

                    TutorialFocus.Get().SetFocus(btnhome, 0f);
                    yield return StartCoroutine(WaitFocusClick(false));
                    TutorialFocus.Get().Destroy();

                    yield return StartCoroutine(WaitSeconds(0.7f));
                }

                popup = UI_Utill.GetA2XComponent<PopQuest>();

                if (popup != null)
                {
                    GameObject btnhome = UI_Utill.findGameObjectRecursively(popup.gameObject, "BtnHome");

                    TutorialFocus.Get().SetFocus(btnhome, 0f);
                    yield return StartCoroutine(WaitFocusClick(false));
                    TutorialFocus.Get().Destroy();

                    yield return StartCoroutine(WaitSeconds(0.7f));
                }

            }
            else if (act.type == "ElsNotify")
            {
                // Lines is read before the panel checks. With no lobby panel or no notify panel,
                // the action is dropped and the loop moves on.
                string Lines = GetLines(act.meta);
                if(LobbyUIPanel.instance == null )
                {
                    continue;
                }

                if (LobbyUIPanel.instance.m_ElNotifyPanel == null)
                {
                    continue;
                }

                LobbyUIPanel.instance.m_ElNotifyPanel.ShowTutorialMsg(Lines);
            }
            else if (act.type == "HideElsNotify")
            {
                // Hides the tutorial message set by an earlier ElsNotify action.
                LobbyUIPanel.instance.m_ElNotifyPanel.HideTutorialMsg();
            }
            else if (act.type == "SaveTutorial")
            {
                // The optional "tag" meta value decides how SaveTutorial records a main key. A
                // missing meta leaves the tag empty.
                string tag = string.Empty;

                if (act.meta != null)
                    tag = act.meta.GetString("tag");

                bool isCalled = false;
                SaveTutorial(info.PK, tag, () =>
                {
                    isCalled = true;
                });

                // Blocks until the server reply reaches SaveTutorial's callback. The account's
                // tutorial option has already been changed locally by then.
                while (isCalled == false)
                    yield return null;

                yield return StartCoroutine(WaitSeconds(0.3f));

            }
            else if (act.type == "CreateChar")
            {
                // Starts the intro audio and loads the Create scene behind a loading scene with a
                // preloader attached, then waits until CharCreated is dispatched.
                AudioLive.PlayClip("UI_Intro", true);
                AutoFade.LoadLevelWithLoadingScene("Create", 0.0f, 1.0f, 1.0f, Color.black, null, null);
                LoadingScene.AddLoadingInterface(CreatePreLoading.Create());

                yield return StartCoroutine(WaitEvent("CharCreated", null));
            }
            else if (act.type == "GoFirstDungeon")
            {
                // This branch does not wait for the load. Any waiting has to come from a later
                // action, for example a Wait with WaitOpenDungeon.
                GoToTutoDungeon(act);

            }
            else if (act.type == "PopFieldMenu")
            {
                PopFieldMenu.Pop();
            }
            else if (act.type == "AutoClick")
            {
                // Raises a click on the current focus without player input.
                TutorialFocus.Get().RaiseClickEvent();
            }
            else if (act.type == "TouchGuide")
            {
                yield return StartCoroutine(OnTouchGuide(act));
            }
            else if (act.type == "Wait")
            {
                yield return StartCoroutine(OnWait(act));
            }
            else if (act.type == "SetManaFull")
            {
                // Fills the player's mana, then passes the player's battle member to
                // BattlePanel.SetMember so the panel's entry is refreshed.
                PlayerHeros.Player.RecoveryMaxMana();
                BattlePanel.Instance.SetMember(BattleManager.instance.GetBattleMember(PlayerHeros.Player.BattleObjectId));
            }
            else if (act.type == "SetTeamSkillFull")
            {
                PlayerGroup group = (PlayerGroup)BattleManager.instance.GetGroup<PlayerGroup>();
                group.UpdateFury(100, 100, FuryModTypes.NONE);
            }
            else if (act.type == "BattleVictory")
            {
                // 적 캐릭 hp가 0으로 채워질때 까지 wait.
                // 결과 네트워크 호출.
                bool isAllDead = false;

                // Polls each frame until every member of the monster group has IsDeadSign set. A
                // group with no members passes on the first check.
                while (isAllDead == false)
                {
                    isAllDead = true;

                    MonsterGroup mgroup = (MonsterGroup)BattleManager.instance.GetGroup<MonsterGroup>();

                    foreach (BattleMember member in mgroup.m_BattleMembers)
                    {
                        if (member.Actor.IsDeadSign == false)
                        {
                            isAllDead = false;
                            break;
                        }
                    }

                    if (isAllDead == false)
                        yield return null;
                }

                // The result is built locally with only is_player_win set to true, then handed to
                // Res_BattleEnd.
                JsonData json = new JsonData();
                json.Add("is_player_win", true);
                BattleManager.instance.Res_BattleEnd(json);
            }
            else if (act.type == "RecvPacket")
            {
                // Feeds canned packet data from the action's meta into the battle code; see
                // OnRecvPacket.
                OnRecvPacket(act);
            }
            else if (act.type == "PopQuestCompleteDlg")
            {
                // Shows the quest-clear notice through the dungeon panel's notify panel.
                DungeonPanel uiBase = UI_Utill.GetComponentFromRoot<DungeonPanel>();
                uiBase.m_ElNotifyPanel.TutorialQuestClear();
            }
            else if (act.type == "GoToLobby")
            {
                // Without a lobby scene, the Lobby level is loaded. With one, "LobbyScene init" is
                // dispatched after 0.1 seconds instead. This branch does not yield, so the delay
                // gives a following Wait action with WaitOpenLobby time to register its listener
                // before the event fires.
                if (LobbyScene.Instance == null)
                    AutoFade.LoadLevelWithLoadingScene("Lobby", 0.0f, 1.0f, 0.0f, Color.black, null, null);
                else
                {
                    float delay = 0.1f;
                    DelayedCall.delayCall(delay, delegate()
                    {
                        EventManager.dispatchEvent("LobbyScene init");
                    });
                }
            }
            else if (act.type == "InputNickName")
            {
                // Opens the nickname input over the script popup and waits for its callback. The
                // callback refreshes the lobby ID label and the player's name label when they
                // exist.
                bool isDone = false;

                PopNickNameInput.Pop(PopTutorialScript.instance, (str) =>
                {
                    isDone = true;

                    LobbyUIPanel uiBase = UI_Utill.GetComponentFromRoot<LobbyUIPanel>();
                    if (uiBase != null)
                    {
                        uiBase.m_LobbyUserInfo.m_IDLabel.text = PlayerHeros.Player.Status.NAME.ToString();
                    }

                    Label_Nickname nameLabel = Label_Nickname.Find(PlayerHeros.Player);

                    if (nameLabel != null)
                    {
                        nameLabel.UpdateName();
                    }


                });

                while (isDone == false)
                    yield return null;
            }
            else if (act.type == "PopTutorialReward")
            {
                string Lines = GetLines(act.meta);

                // Shows an OK message box with the localized lines and waits until its callback
                // runs.
                bool isPass = false;
                PopTitleMsgBox.Pop(PopTutorialScript.instance, string.Empty, Lines, PopTitleMsgBox.MT_OK,
                    (o) =>
                    {
                        isPass = true;
                    }, null);

                while (isPass == false)
                    yield return null;
            }
            else if (act.type == "SetForEquipArmor")
            {
                // When the detail popup shows a hero, it is switched to the first entry of its
                // hero list, since the loop exits after one element. Then the equipment tab toggle
                // and the shield toggle are turned on by name, 0.1 seconds apart.
                PopMyDetailInfo uiBase = UI_Utill.GetComponentFromRoot<PopMyDetailInfo>();

                if (uiBase.Actor is CHero)
                {
                    CharInvenIcon charIcon = null;

                    foreach (CListViewItem item in uiBase.m_HeroList.CurList)
                    {
                        CharInvenIcon icon = item.m_GameObject.GetComponent<CharInvenIcon>();

                        charIcon = icon;
                        break;
                    }

                    uiBase.RefreshActor(charIcon.GetActor() as CAlly);
                }

                GameObject gobtn = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "2_EquipButton");
                UIToggle toggle1 = gobtn.GetComponent<UIToggle>();
                toggle1.value = true;

                yield return StartCoroutine(TutorialManager.WaitSeconds(0.1f));

                GameObject goShield = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "ShieldToggle");
                UIToggle toggle2 = goShield.GetComponent<UIToggle>();
                toggle2.value = true;

                yield return StartCoroutine(TutorialManager.WaitSeconds(0.1f));
            }
            else if (act.type == "CheckHelpAndOn")
            {
                // Waits only while the battle help is showing, then pauses 0.1 seconds. When the
                // help is not active, the action continues at once.
                if (TutorialBattleHelp.IsActive())
                {
                    while (TutorialBattleHelp.IsActive())
                        yield return null;

                    yield return StartCoroutine(TutorialManager.WaitSeconds(0.1f));
                }
            }
            else if (act.type == "DragItemReady")
            {
                // Picks the first equipment icon that is not a weapon and whose equipped marker is
                // hidden. Its item is moved to index 0 of the list, the list is refreshed and it
                // scrolls to row 0. DragItem in OnTouchGuide picks its icon by the same rule.
                EquipInvenIcon selected = null;

                PopMyDetailInfo uiBase = UI_Utill.GetComponentFromRoot<PopMyDetailInfo>();

                foreach (CListViewItem item in uiBase.m_EquipInfo.m_ListView.CurList)
                {
                    EquipInvenIcon icon = item.m_GameObject.GetComponent<EquipInvenIcon>();

                    // 무기랑 프로필 svr 제외.
                    if (icon.Item is WeaponItem)
                        continue;

                    if(icon.m_sprEquipedItem.gameObject.activeSelf)
                        continue;

                    selected = icon;
                    break;
                }

                if (selected != null)
                {
                    // 하나만 옮겨온다.
                    uiBase.m_EquipInfo.m_ItemList.Remove(selected.Item);
                    // Remove followed by Insert keeps a single copy of the item and moves it to
                    // the front; the other items keep their order.
                    uiBase.m_EquipInfo.m_ItemList.Insert(0, selected.Item);
                    uiBase.m_EquipInfo.m_ListView.Refresh(true);

                    yield return StartCoroutine(TutorialManager.WaitSeconds(0.2f));

                    uiBase.m_EquipInfo.m_ListView.SetFocus(0, true);

                    yield return StartCoroutine(TutorialManager.WaitSeconds(0.2f));
                }
            }
            else if (act.type == "ImageGuideIntrusion")
            {
                // Each image guide pops the image under a fixed key, waits for
                // destroyedTutorialImage, then pauses 0.3 seconds.
                TutorialImage.Pop("intrusion");
                yield return StartCoroutine(WaitEvent("destroyedTutorialImage", null));
                yield return StartCoroutine(WaitSeconds(0.3f));
            }
            else if (act.type == "ImageGuidHelp")
            {
                TutorialImage.Pop("help");
                yield return StartCoroutine(WaitEvent("destroyedTutorialImage", null));
                yield return StartCoroutine(WaitSeconds(0.3f));
            }
            else if (act.type == "ImageGuidAttribute")
            {
                TutorialImage.Pop("attribute");
                yield return StartCoroutine(WaitEvent("destroyedTutorialImage", null));
                yield return StartCoroutine(WaitSeconds(0.3f));
            }
            else if (act.type == "ImageGuidBattleChat")
            {
                TutorialImage.Pop("battleChat");
                yield return StartCoroutine(WaitEvent("destroyedTutorialImage", null));
                yield return StartCoroutine(WaitSeconds(0.3f));
            }
            else if (act.type == "ImageZoomInOut")
            {
                TutorialImage.Pop("zoomInOut");
                yield return StartCoroutine(WaitEvent("destroyedTutorialImage", null));
                yield return StartCoroutine(WaitSeconds(0.3f));
            }
            else if (act.type == "PopAttendance")
            {
                // Attendance is opened only when a lobby panel exists. Otherwise the action passes
                // without waiting.
                if (LobbyUIPanel.instance != null)
                {
                    LobbyUIPanel.instance.OnBtnAttendance();

                    yield return StartCoroutine(WaitEvent("CloseAttendancePop"));
                    yield return StartCoroutine(WaitSeconds(0.3f));
                }
            }
            else if (act.type == "ShowBattleGuide")
            {
                // Only the Monster_Click type is handled. The guide object is not awaited: the
                // loop continues, and a one-shot listener on EnemyTurnStart destroys the object.
                string guideType = act.meta.GetString("type");

                if (guideType == "Monster_Click")
                {
                    GameObject obj = NGUIScene.AddChild("Prefabs/In_Asset/NGUI/Quest/ShowBattleGuide");
                    UILabel label = obj.GetComponentInChildren<UILabel>();
                    label.text = GetLines(act.meta);

                    EventManager.addEventListener("EnemyTurnStart", (evt) =>
                    {
                        EventManager.removeEventListener(evt);
                        GameObject.Destroy(obj);
                    });
                }

            }
            else if (act.type == "ShowCameraGuide")
            {
                // Same as ShowBattleGuide, except the guide is removed on BattleCameraTouch. The
                // Battle_Cam touch guide dispatches that event after its button is clicked.
                string guideType = act.meta.GetString("type");

                if (guideType == "Monster_Click")
                {
                    GameObject obj = NGUIScene.AddChild("Prefabs/In_Asset/NGUI/Quest/ShowBattleGuide");
                    UILabel label = obj.GetComponentInChildren<UILabel>();
                    label.text = GetLines(act.meta);

                    EventManager.addEventListener("BattleCameraTouch", (evt) =>
                    {
                        EventManager.removeEventListener(evt);
                        GameObject.Destroy(obj);
                    });
                }

            }
            else if (act.type == "ImageViewCharacter")
            {
                TutorialImage.Pop("viewCharacter");
                yield return StartCoroutine(WaitEvent("destroyedTutorialImage", null));
                yield return StartCoroutine(WaitSeconds(0.3f));
            }

            else if (act.type == "ImageVoiceDownload")
            {
                TutorialImage.Pop("voiceDownload");
                yield return StartCoroutine(WaitEvent("destroyedTutorialImage", null));
                yield return StartCoroutine(WaitSeconds(0.3f));
            }
            else if (act.type == "LobbyPopupSequence")
            {
                // Runs the lobby's own tutorial-end sequence to completion before the next action.
                yield return StartCoroutine(LobbyScene.Instance.OnTutorialEnd());

            }
            else if (act.type == "TeamSkillDrag")
            {
                // NGUIScene events are unsubscribed for the duration of this step and resubscribed
                // once the team skill ends.
                NGUIScene.UnsubscribeEvent();

                GameObject arrow = GameObject.Instantiate(ResourceDB.GetResource("Prefabs/In_Asset/Effect/EF_TutorialArrow")) as GameObject;
                arrow.name = "TeamSkillDrag";
                // Places an arrow effect on enemy cell 8 at scale 1.5. A drag sprite goes at that
                // cell's position, converted by UI_Utill.WorldToLocalPoint with z set to 0.
                BattleCell cell = BattleManager.instance.GetCell(BattleCell.TeamTypes.Enemy, 8);

                arrow.transform.parent = cell.transform;
                arrow.transform.localPosition = Vector3.zero;
                arrow.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

                // 드래그 란 스프라이트.
                GameObject go = NGUIScene.AddChild("Prefabs/In_Asset/NGUI/_BaseObj/TutorialSkillDrag");

                Vector3 pos = UI_Utill.WorldToLocalPoint(cell.transform.position, null);
                pos.z = 0.0f;
                go.transform.position = pos;

                bool isEvent = false;
                // On the first drag start, both helper objects are detached and destroyed, unused
                // assets are unloaded and the first wait ends.
                EventManager.addEventListener("dragStartForSelectEnemy", (e) =>
                {
                    arrow.transform.parent = null;
                    go.transform.parent = null;

                    GameObject.Destroy(arrow);
                    GameObject.Destroy(go);

                    EventManager.removeEventListener(e);
                    Resources.UnloadUnusedAssets();

                    isEvent = true;

                });

                while (isEvent == false)
                    yield return null;

                // isEvent is reused for the second wait, so it is reset before the
                // HeroTeamSkillEnd listener is added.
                isEvent = false;
                EventManager.addEventListener("HeroTeamSkillEnd",(e)=>{ isEvent = true; });

                while (isEvent == false)
                    yield return null;

                
                NGUIScene.SubscribeEvent();
            }
            else if (act.type == "DecisionNext")
            {
                if (LobbyScene.Instance != null && GuideData.isCanOpen("free_gacha") == true)
                {

                }
            }
            else if (act.type == "GoQuestNpc")
            {
                // Moves the player to the quest NPC with player control off. The step waits for
                // arrival, then for every PopScenarioScript in the scene to disappear, before
                // control returns.
                CNPC npc = AutoMoveManager.GetQuestNPC();
                if (npc != null)
                {
                    bool isEvent = false;

                    PlayerControlManager.IsControl = false;

                    PlayerHeros.Player.MoveToNpc(npc, () =>
                    {
                        isEvent = true;
                        A2X.Log("Arrive : " + act.type);
                    });

                    while (isEvent == false)
                        yield return null;

                    while (GameObject.FindObjectOfType<PopScenarioScript>() != null)
                        yield return null;

                    PlayerControlManager.IsControl = true;

                }
                else
                {
                    // If no quest NPC exists, the whole tutorial ends here. curType is reset
                    // and nothing is saved.
                    TutorialManager.curType = 0;
                    yield break;
                }
            }
            else if (act.type == "GoQuestMonsterSpot")
            {
               // Walks the player to the coordinates of the map group named by the in-progress
               // quest's MapId and MapGroupId. Player control stays off until arrival.
               string qid =  QuestManager.m_progressQuestInfo.quest_id;
               QuestInfo qinfo = GameData_EX<QuestData, QuestInfo>.GetData(qid);

               GroupInfoGoemetry group = MapData.GetCustomDataGroupInfo(qinfo.MapId, qinfo.MapGroupId);

               Vector3 targetPos = new Vector3(group.X, group.Y, group.Z);

               bool isEvent = false;
               PlayerControlManager.IsControl = false;

               PlayerHeros.Player.MoveToTouch(targetPos, 10.0f, () =>
               {
                   isEvent = true;
                   A2X.Log("Arrive : " + act.type);
               }
               );

               while (isEvent == false)
                   yield return null;

               PlayerControlManager.IsControl = true;
            }
            else if (act.type == "GoNearMonsterForBattle")
            {
                // Waits for AutoMoveManager's move toward the nearest monster, then for one more
                // frame.
                yield return StartCoroutine(AutoMoveManager.eMoveToNearestMonsterForBattle());
                A2X.Log("Test battle start!!");
                yield return null;
            }
            else if (act.type == "StartTest")
            {
                // Starts another tutorial by the text id in meta "type". TutorialStart refuses
                // while curType is non-zero unless _isTestScript is set. When accepted, it stops
                // the coroutine held in _curCoroutine before starting the new one.
                string testId = act.meta.GetString("type");
                TutorialManager.TutorialStart(testId);
            }

            #endregion

        }


        // 튜토리얼 종료. 다음 메인 튜토리얼이 있으면 진행.
        if (TutorialManager._isTestScript)
            yield break;

        A2X.Log("Tutorial complete! : " + info.Id + " " + PK);
        // curType is cleared before the completion event and before chaining. Listeners then see
        // no tutorial in progress, and TutorialStart accepts the next main key.
        TutorialManager.curType = 0;
        // Listeners subscribe to tutorial_complete_ followed by the record's Id. For example, a
        // record with Id firstLobby dispatches tutorial_complete_firstLobby.
        EventManager.dispatchEvent("tutorial_complete_" + info.Id);

        // Event keys stop here. Main keys either start their successor or record the end of the
        // main chain.
        if (GoNextMainTutorial(info.PK) == false)
            yield break;
        

    }

    /// <summary>
    /// Records a tutorial as done without running it. Unknown ids, and event keys already in the
    /// completed list, return without a request. Otherwise SaveTutorial sends an update with no tag
    /// and no callback, so a main key becomes the currMainTutorial value. Nothing is sent when the
    /// singleton instance is null.
    /// </summary>
    public static void CompleteTutorial(string id)
    {
        TutorialInfo info = GameData_EX<TutorialData, TutorialInfo>.GetData(id);

        if (info == null)
            return;

        AccountInfo.TutorialOption option = PlayerHeros.Account.tutorialOption;

        if (option.eventTutorial.IndexOf(info.PK) >= 0)
        {
            return;
        }

        if (instance != null)
        {
            instance.SaveTutorial(info.PK, string.Empty, null);
        }
    }

    /// <summary>
    /// Updates the account's tutorial option locally, then sends it to the server. An event key is
    /// appended to eventTutorial. A main key becomes currMainTutorial, or the sentinel when tag is
    /// MainTutorialComplete, in which case curPK is ignored.
    /// </summary>
    public void SaveTutorial(int curPK, string tag, Action onRecv = null)
    {
        AccountInfo.TutorialOption option = PlayerHeros.Account.tutorialOption;

        if (curPK >= 10000)
        {
            // Appended without a duplicate check. TutorialStart and CompleteTutorial both refuse
            // keys already in the list before reaching this point.
            option.eventTutorial.Add(curPK);
        }
        else
        {
            if (tag == "MainTutorialComplete")
            {
                option.currMainTutorial = MainTutorialCompleteID;

                // When the main chain completes, ElGuidSystem is shown if it exists and is
                // inactive.
                if (ElGuidSystem.instance != null && ElGuidSystem.instance.gameObject.activeSelf == false)
                    ElGuidSystem.instance.Show();

            }
            else
            {
                option.currMainTutorial = curPK;
            }
        }

        // The modified option is assigned back to the account before the request is sent.
        PlayerHeros.Account.tutorialOption = option;

        // onRecv runs in the response callback regardless of rcode. The Complete analytics event
        // is sent only when currMainTutorial holds the sentinel.
        ClientNet.webServer.REQ_OptionUpdate((rcode, data) =>
        {
            if (option.currMainTutorial == TutorialManager.MainTutorialCompleteID)
            {
                AnalyticsTJ.TrackEvent("FirstUser", "Tutorial", "Complete", 1);
            }

            if (onRecv != null)
                onRecv();
        });
    }

    /// <summary>
    /// Example: if GetNext(150) returns a record with key 160, TutorialStart(160) is called and
    /// true is returned. If it returns null or a key of 10000 or more, MainTutorialComplete is
    /// saved instead and false is returned. The 0 passed to SaveTutorial goes down the main branch,
    /// where the tag replaces it with MainTutorialCompleteID.
    /// </summary>
    bool GoNextMainTutorial(int curPK)
    {
        if (curPK >= 10000)
            return false;

        TutorialInfo info = TutorialData.GetNext(curPK);

        if (info == null || info.PK >= 10000)
        {
            A2X.Log("Main Tutorial complete!");
            instance.SaveTutorial(0, "MainTutorialComplete", null);
            return false;
        }

        TutorialStart(info.PK);
        return true;
    }

    /// <summary>
    /// Picks the localized text field by LocalizeManager.CurrentLanguage: JapanLines for jpn,
    /// TaiwanLines for twn and Lines for anything else. A null meta gives an empty string.
    /// </summary>
    public static string GetLines(JsonData meta)
    {
        if (meta == null)
            return string.Empty;

        string Lines = string.Empty;
        if (LocalizeManager.CurrentLanguage == "jpn")
        {
            Lines = meta.GetString("JapanLines");
        }
        else if (LocalizeManager.CurrentLanguage == "twn")
        {
            Lines = meta.GetString("TaiwanLines");
        }
        else
        {
            Lines = meta.GetString("Lines");
        }

        return Lines;
    }

    #region sub tuto type
    /// <summary>
    /// Handles one TouchGuide action, chosen by meta "type". Most branches follow one pattern: find
    /// a named control, place TutorialFocus on it with localized text, wait for the focus click,
    /// then destroy the focus. A yield break here ends only this guide; StartOneTutorial then goes
    /// on with its next action.
    /// </summary>
    IEnumerator OnTouchGuide(TutorialAction act)
    {
        string type = act.meta.GetString("type");

        A2X.Log("TouchGuide " + type);
        if (type == "SkillIcon")
        {
            // 첫턴엔.. 영웅의 액티브 스킬중( 치유, 버프, 디버프 계열은 제외)
            // 우선순위 1순위 : 스킬 슬롯 팔행

            CSkill selectSkill = null;

            // Skills whose main effect targets allies or deals no damage are skipped. The first
            // remaining skill is taken, and a later one replaces it only if it has strictly more
            // scope entries. Example: scope counts 3, 5, 5 select the second skill, because the
            // tie keeps the earlier one.
            foreach (CSkill skill in PlayerHeros.Player.Skill.ActiveSkills.Values)
            {
                TargetEffect target = skill.LevelEffect.GetMainEffect();
                if (target.IsAllyTarget)
                    continue;

                SkillEffectInfo info = GameData_EX<SkillEffectData, SkillEffectInfo>.GetData(target.EffectId);

                if (info.IsDamageSkill == false)
                    continue;

                if (selectSkill == null)
                {
                    selectSkill = skill;
                }
                else
                {
                    // 2순위 : 스킬 슬롯 갯수

                    ScopePatternInfo selectInfo = GameData_EX<ScopePatternData, ScopePatternInfo>.GetData(selectSkill.MainScope);
                    ScopePatternInfo info2 = GameData_EX<ScopePatternData, ScopePatternInfo>.GetData(skill.MainScope);

                    if (selectInfo.Scopes.Count < info2.Scopes.Count)
                        selectSkill = skill;
                }

            }

            string Lines = GetLines(act.meta);
            BattlePanel uiBase = UI_Utill.GetComponentFromRoot<BattlePanel>();
            // Only the first button whose ID matches the chosen skill receives focus.
            foreach (BattleSkillButton act2 in uiBase.m_SkillBtns)
            {
                if (act2 != null && act2.ID == selectSkill.ID)
                {
                    TutorialFocus.Get().SetFocus(act2.gameObject, 0f);
                    break;
                }
            }
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "TeamSkillIcon")
        {

            string Lines = GetLines(act.meta);
            BattlePanel uiBase = UI_Utill.GetComponentFromRoot<BattlePanel>();
            GameObject go = uiBase.m_TeamSkillParent;

            TutorialFocus.Get().SetFocus(go, 0f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "FieldRightEnd")
        {
            // 메세지 출력 유지.
            string Lines = GetLines(act.meta);

            float meter = act.meta.GetFloat("value");

            TutorialFocus focus = TutorialFocus.Get();
            // The focus sits on a fixed screen point with its button collider turned off. This
            // step advances on movement events rather than on a focus click.
            focus.SetFocus(new Vector3(516f, 64, 0), 0f);

            focus.SetDesc(Lines, true);
            focus.EnableButtonCollider(false);

            // Waits until MoveToTouch_Start, pauses player control, then waits for "move arrive",
            // whose listener resumes control. Movement is then stopped and the focus removed.
            yield return StartCoroutine(WaitEvent("MoveToTouch_Start"));

            PlayerControlManager.Pause();

            bool isArrive = false;
            EventManager.addEventListener("move arrive", (e) =>
            {
                EventManager.removeEventListener(e);
                PlayerControlManager.Resume();
                isArrive = true;

            });

            while (isArrive == false)
                yield return null;

            PlayerControlManager.instance.MoveStop();
            TutorialFocus.Get().Destroy();
        }
        else if (type == "NearFieldMonster")
        {
            // Selects the nearest field monster not already in battle, measured from the player.
            // With equal distances the earlier list entry wins, because the comparison is strict.
            float minDis = float.MaxValue;
            CMonster nearMon = null;

            List<RandomTile.FieldMonsterData> mons = RandomTile.ms_Instance.m_MapInfo.field_monsters;

            foreach (RandomTile.FieldMonsterData item in mons)
            {
                if (item.IsBattle == false)
                {
                    Vector3 len = item.Monster.Position - PlayerHeros.Player.Position;
                    if (minDis > len.magnitude)
                    {
                        minDis = len.magnitude;
                        nearMon = item.Monster;
                    }
                }
            }

            string Lines = GetLines(act.meta);
            TutorialFocus focus = TutorialFocus.Get();
            focus.EnableButtonCollider(false);
            focus.SetFocus3dObject(nearMon.gameObject, 0f);
            focus.SetDesc(Lines, true);

            // The focus stays in place until BattleReq is dispatched.
            yield return StartCoroutine(WaitEvent("BattleReq"));

            focus.Destroy();

        }
        else if (type == "Battle_Cam")
        {
            string Lines = GetLines(act.meta);
            BattlePanel uiBase = UI_Utill.GetComponentFromRoot<BattlePanel>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "BtnBattleView");

            TutorialFocus.Get().SetFocus(go, 20f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();

            // The click is followed by a BattleCameraTouch dispatch, which also closes any guide
            // opened by ShowCameraGuide.
            EventManager.dispatchEvent("BattleCameraTouch");
        }
        else if (type == "TouchEnemy_BasicAttack")
        {

            // A random enemy from EnemyGroup is focused with the button collider off. The step
            // ends on the ZP_BASIC_ATTACK event, not on a focus click.
            BattleMember enemyMember = BattleManager.instance.EnemyGroup.SelectRandomTarget(ElementIds.None, BattleGroup.DefaultAutoAttackType);

            string Lines = GetLines(act.meta);
            TutorialFocus focus = TutorialFocus.Get();
            focus.EnableButtonCollider(false);
            focus.SetFocus3dObject(enemyMember.Actor.gameObject, 30f);
            focus.SetDesc(Lines, true);

            yield return StartCoroutine(WaitEvent("ZP_BASIC_ATTACK"));
            TutorialFocus.Get().Destroy();

        }
        else if (type == "TouchEnemy_Skill")
        {

            // Same pattern as the basic attack guide, but the step ends on ZP_CAST_SKILL.
            BattleMember enemyMember = BattleManager.instance.EnemyGroup.SelectRandomTarget(ElementIds.None, BattleGroup.DefaultAutoAttackType);

            string Lines = GetLines(act.meta);
            TutorialFocus focus = TutorialFocus.Get();
            focus.EnableButtonCollider(false);
            focus.SetFocus3dObject(enemyMember.Actor.gameObject, 30f);
            focus.SetDesc(Lines, true);

            yield return StartCoroutine(WaitEvent("ZP_CAST_SKILL"));
            TutorialFocus.Get().Destroy();

        }
        else if (type == "TouchEnemy_TeamSkill")
        {
            // Same pattern again, ending on ZP_CAST_TEAM_SKILL.
            BattleMember enemyMember = BattleManager.instance.EnemyGroup.SelectRandomTarget(ElementIds.None, BattleGroup.DefaultAutoAttackType);

            string Lines = GetLines(act.meta);
            TutorialFocus focus = TutorialFocus.Get();
            focus.EnableButtonCollider(false);
            focus.SetFocus3dObject(enemyMember.Actor.gameObject, 30f);
            focus.SetDesc(Lines, true);

            yield return StartCoroutine(WaitEvent("ZP_CAST_TEAM_SKILL"));
            TutorialFocus.Get().Destroy();

        }
        else if (type == "CompleteQuestBtn")
        {
            string Lines = GetLines(act.meta);
            ElNotifyPanel uiBase = UI_Utill.GetComponentFromRoot<ElNotifyPanel>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "BtnTemplate");

            TutorialFocus.Get().SetFocus(go, 20f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "LobbyGachaBtn")
        {
            string Lines = GetLines(act.meta);
            LobbyUIPanel uiBase = UI_Utill.GetComponentFromRoot<LobbyUIPanel>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "Gacha");

            TutorialFocus.Get().SetFocus(go, 20f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "4StarCharGachaBtn")
        {
            string Lines = GetLines(act.meta);
            PopGacha uiBase = UI_Utill.GetComponentFromRoot<PopGacha>();
            GameObject go = null;

            go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "Btn3One");
            TutorialFocus.Get().SetFocus(go, 0f);

            TutorialFocus.Get().SetDesc(Lines, true);
            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();

        }
        else if (type == "GachaConfirm")
        {
            string Lines = GetLines(act.meta);
            PopTitleMsgBox uiBase = UI_Utill.GetComponentFromRoot<PopTitleMsgBox>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "btnOk");
            TutorialFocus.Get().SetFocus(go, 0f);

            TutorialFocus.Get().SetDesc(Lines, true);
            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "ItemGetBtn")
        {
            string Lines = GetLines(act.meta);
            PopItemGetList uiBase = UI_Utill.GetComponentFromRoot<PopItemGetList>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "btnConfirm");
            TutorialFocus.Get().SetFocus(go, 0f);

            TutorialFocus.Get().SetDesc(Lines, true);
            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "GachaHomeBtn")
        {
            string Lines = GetLines(act.meta);
            PopGacha uiBase = UI_Utill.GetComponentFromRoot<PopGacha>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "BtnHome");
            TutorialFocus.Get().SetFocus(go, 0f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "LobbyMyInfoBtn")
        {
            string Lines = GetLines(act.meta);
            LobbyUIPanel uiBase = UI_Utill.GetComponentFromRoot<LobbyUIPanel>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "MyPage");
            TutorialFocus.Get().SetFocus(go, 0f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "MyInfoCharBtn")
        {
            string Lines = GetLines(act.meta);
            MyInfo uiBase = UI_Utill.GetComponentFromRoot<MyInfo>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "btn_Character");
            TutorialFocus.Get().SetFocus(go, 0f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "MyInfoTeamSettingBtn")
        {
            string Lines = GetLines(act.meta);
            MyInfo uiBase = UI_Utill.GetComponentFromRoot<MyInfo>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "btn_party");
            TutorialFocus.Get().SetFocus(go, 0f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "CharCardEquip")
        {
            // Disables the BoxCollider of every button in the team setting popup except the
            // draggable IllustIcon ones. It then repeats: pick an icon whose actor sits in no
            // slot, and guide its drag until a release reports 1. It stops when no slot is empty
            // or no such icon remains, and re-enables the colliders at the end.
            string Lines = GetLines(act.meta);
            PopMyInfoTeamSetting uiBase = UI_Utill.GetComponentFromRoot<PopMyInfoTeamSetting>();

            // 드래그 관련 제외 하기.
            List<UIButton> btns = UI_Utill.GetComponentsRecursively<UIButton>(uiBase.gameObject);

            for (int i = 0; i < btns.Count; ++i)
            {
                // 드래그 아이콘 빼고 막기.
                if (btns[i].GetComponent<IllustIcon>() == null)
                    btns[i].GetComponent<BoxCollider>().enabled = false;
            }

            while (true)
            {
                // CharIcon 찍기. 현재 파티에 없는 채로.
                IllustIcon selected = null;

                foreach (CListViewItem item in uiBase.m_TeamList.CurList)
                {
                    IllustIcon icon = item.m_GameObject.GetComponent<IllustIcon>();

                    if(icon.gameObject.activeSelf == false)
                        continue;

                    int resultIdx = 0;

                    // Example: with slots holding A, empty, empty and an icon for A, resultIdx
                    // stops at 0 and the icon is passed over. An icon for B runs resultIdx to 3,
                    // which equals the count, so B is selected.
                    for ( resultIdx = 0; resultIdx < uiBase.m_ModelSlots.Count; resultIdx++)
                    {
                        if(uiBase.m_ModelSlots[resultIdx].m_Actor == icon.GetActor())
                        {
                            break;
                        }

                    }

                    if (resultIdx != uiBase.m_ModelSlots.Count)
                    {
                        continue;
                    }

                    selected = icon;
                    break;
                }

                if(selected == null) // 현재 목록에 파티? 혹은 동료카드 장착해야할 영웅이 없음
                { 
                    break;
                }

                // Dragging is enabled only on the chosen icon's IllustIconDrag.
                IllustIconDrag dragCompo = selected.GetComponent<IllustIconDrag>();

                dragCompo.enabled = true;

                // Drag release event 기다림.
                while (true)
                {
                    TutorialFocus.Get().SetFocus(selected.gameObject, 0f);
                    // 버튼 전부 막기.  
                    TutorialFocus.Get().EnableButtonCollider(false);

                    // 메세지.
                    TutorialFocus.Get().SetDesc(Lines, false);


                    TutorialFocus.Get().SetArrow(true,true);

                    int indx = 0;

                    // Finds the first empty slot; if there is none, the inner loop ends. The arrow
                    // placement differs for slot index 1, index 2 and any other index.
                    for (indx = 0; indx < uiBase.m_ModelSlots.Count; indx++ )
                    {
                        if(uiBase.m_ModelSlots[indx].m_Actor == null )
                        {
                            break;
                        }

                    }

                    if(indx == uiBase.m_ModelSlots.Count )
                    {
                        break;
                    }

                    if(indx == 1)
                    {
                        TutorialFocus.Get().SetUpArrowTrasform(-50.7f, 530);
                    }
                    else if(indx == 2 )
                    {
                        TutorialFocus.Get().SetUpArrowTrasform(-46.3f, 500);
                    }
                    else 
                    {
                        TutorialFocus.Get().SetUpArrowTrasform(-43.6f, 460);
                    }

                    // 이벤트 받을 루트 오브젝트.

                    GameObject dragRoot = UI_Utill.SetDragRoot(TutorialFocus.Get().gameObject);

                    // Drag 시작.
                    yield return StartCoroutine(WaitEvent("IllustIconDragStart"));

                    TutorialFocus.Get().Destroy();

                    int endType = -1;
                    // The release payload is cast to int: 1 ends the inner loop, and any other
                    // value guides the same icon again. The listener is added only after the drag
                    // has started.
                    EventManager.addEventListener("IllustIconDragRelease", (e) =>
                    {
                        EventManager.removeEventListener(e);
                        endType = (int)e._data;
                    });

                    while (endType == -1)           
                        yield return null;

                    // 장착 성공했으면 튜토리얼 끝.
                    if (endType == 1)
                        break;
                }

                // After a successful drop and a 0.3 second pause, the outer loop ends if every
                // slot holds an actor. Otherwise it looks for the next icon.
                yield return StartCoroutine(TutorialManager.WaitSeconds(0.3f));

                int ii = 0;

                for (ii = 0; ii < uiBase.m_ModelSlots.Count; ii++)
                {
                    if (uiBase.m_ModelSlots[ii].m_Actor == null)
                    {
                        break;
                    }

                }

                if (ii == uiBase.m_ModelSlots.Count)
                {
                    break;
                }
            }

            // Restores the colliders switched off at the start, again leaving IllustIcon buttons
            // alone.
            for (int i = 0; i < btns.Count; ++i)
            {
                // 드래그 아이콘 빼고 다시 풀기.
                if (btns[i].GetComponent<IllustIcon>() == null)
                    btns[i].GetComponent<BoxCollider>().enabled = true;
            }


        }
        else if (type == "MyInfoTeamSettingHomeBtn")
        {
            string Lines = GetLines(act.meta);
            PopMyInfoTeamSetting uiBase = UI_Utill.GetComponentFromRoot<PopMyInfoTeamSetting>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "BtnHome");

            TutorialFocus.Get().SetFocus(go, 0f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();

        }
        else if (type == "MyInfoTeamSettingBackBtn")
        {
            string Lines = GetLines(act.meta);
            PopMyInfoTeamSetting uiBase = UI_Utill.GetComponentFromRoot<PopMyInfoTeamSetting>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "Return");

            TutorialFocus.Get().SetFocus(go, 0f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "PopFieldMenuQuestBtn")
        {
            string Lines = GetLines(act.meta);
            PopFieldMenu uiBase = UI_Utill.GetComponentFromRoot<PopFieldMenu>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "BtnQuest");

            TutorialFocus.Get().SetFocus(go, 0f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "LobbyQuestBtn")
        {
            string Lines = GetLines(act.meta);
            LobbyUIPanel uiBase = UI_Utill.GetComponentFromRoot<LobbyUIPanel>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "Quest");

            TutorialFocus.Get().SetFocus(go, 0f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();

        }
        else if (type == "LobbyAchivementBtn")
        {
            string Lines = GetLines(act.meta);
            LobbyUIPanel uiBase = UI_Utill.GetComponentFromRoot<LobbyUIPanel>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "Achievement");

            TutorialFocus.Get().SetFocus(go, 0f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "PostBoxBtn")
        {
            // Shown only when RedDotMgr reports new mail. Otherwise the step passes without
            // waiting.
            if (RedDotMgr.isNewMail() == true)
            {
                string Lines = GetLines(act.meta);
                LobbyUIPanel uiBase = UI_Utill.GetComponentFromRoot<LobbyUIPanel>();
                GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "ButtonPost");

                TutorialFocus.Get().SetFocus(go, 0f);
                TutorialFocus.Get().SetDesc(Lines, true);

                yield return StartCoroutine(WaitFocusClick());
                TutorialFocus.Get().Destroy();
            }

        }
        else if (type == "MyInfoDetailSummonedChar")
        {
            string Lines = GetLines(act.meta);
            PopMyDetailInfo uiBase = UI_Utill.GetComponentFromRoot<PopMyDetailInfo>();

            CharInvenIcon selected = null;

            // Picks the first non-hero entry with GRADE 4 or higher. The focus step runs only if
            // the popup is not already showing that actor.
            foreach (CListViewItem item in uiBase.m_HeroList.CurList)
            {
                CharInvenIcon icon = item.m_GameObject.GetComponent<CharInvenIcon>();

                if (icon.GetActor() is CHero)
                    continue;

                // 간달프 제외.
                if (icon.GetActor().Status.GRADE < 4)
                    continue;

                selected = icon;
                break;
            }

            if (uiBase.Actor != selected.GetActor())
            {
                TutorialFocus.Get().SetFocus(selected.gameObject, 0f);
                TutorialFocus.Get().SetDesc(Lines, true);

                yield return StartCoroutine(WaitFocusClick());
                TutorialFocus.Get().Destroy();
            }
        }
        else if (type == "MyInfoDetailTeamSettingBtn")
        {
            string Lines = GetLines(act.meta);
            PopMyDetailInfo uiBase = UI_Utill.GetComponentFromRoot<PopMyDetailInfo>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "teamSetting");

            TutorialFocus.Get().SetFocus(go, 0f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "DragItem")
        {
            // Uses the same selection rule as DragItemReady. The chosen icon's EquipIconDrag is
            // enabled, and the drag is guided again until the release payload is 1. With no
            // matching icon, the step does nothing.
            string Lines = GetLines(act.meta);
            PopMyDetailInfo uiBase = UI_Utill.GetComponentFromRoot<PopMyDetailInfo>();


            EquipInvenIcon selected = null;

            foreach (CListViewItem item in uiBase.m_EquipInfo.m_ListView.CurList)
            {
                EquipInvenIcon icon = item.m_GameObject.GetComponent<EquipInvenIcon>();

                // 무기랑 프로필 svr 제외.
                if (icon.Item is WeaponItem)
                    continue;

                if (icon.m_sprEquipedItem.gameObject.activeSelf)
                    continue;

                selected = icon;
                break;
            }

            if (selected != null)
            {
                selected.GetComponent<EquipIconDrag>().enabled = true;

                while (true)
                {
                    TutorialFocus.Get().SetFocus(selected.gameObject, 0f);
                    TutorialFocus.Get().EnableButtonCollider(false);
                    TutorialFocus.Get().SetDesc(Lines, true);

                    TutorialFocus.Get().SetArrow(true, false);

                    // 이벤트 받을 루트 오브젝트.

                    GameObject dragRoot = UI_Utill.SetDragRoot(TutorialFocus.Get().gameObject);

                    // Drag 시작.
                    yield return StartCoroutine(WaitEvent("EquipIconDragStart"));

                    TutorialFocus.Get().Destroy();
                    // One frame passes between the drag start and the registration of the release
                    // listener.
                    yield return null;

                    int endType = -1;
                    EventManager.addEventListener("EquipIconDragRelease", (e) =>
                    {
                        EventManager.removeEventListener(e);
                        endType = (int)e._data;
                    });




                    while (endType == -1)
                        yield return null;

                    // 장착 성공했으면 튜토리얼 끝.
                    if (endType == 1)
                        break;
                }
            }
        }
        else if (type == "EvolveHero")
        {

            string Lines = GetLines(act.meta);
            PopMyDetailInfo uiBase = UI_Utill.GetComponentFromRoot<PopMyDetailInfo>();
            CharInvenIcon selected = null;

            // Selects the first CHero entry. The focus step is skipped when the popup already
            // shows it.
            foreach (CListViewItem item in uiBase.m_HeroList.CurList)
            {
                CharInvenIcon icon = item.m_GameObject.GetComponent<CharInvenIcon>();

                if (icon.GetActor() is CHero)
                {
                    selected = icon;
                    break;
                }
            }

            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "btn_Character");

            if (uiBase.Actor != selected.GetActor())
            {
                TutorialFocus.Get().SetFocus(selected.gameObject, 0f);
                TutorialFocus.Get().SetDesc(Lines, true);

                yield return StartCoroutine(WaitFocusClick());
                TutorialFocus.Get().Destroy();
            }
        }
        else if (type == "MyDetailEvolveBtn")
        {
            string Lines = GetLines(act.meta);
            PopMyDetailInfo uiBase = UI_Utill.GetComponentFromRoot<PopMyDetailInfo>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "BtnEvolve");

            TutorialFocus.Get().SetFocus(go, 0f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "CreateRyeBread" || type == "CreateEventRun")
        {
            string Lines = GetLines(act.meta);
            LobbyUIPanel uiBase = UI_Utill.GetComponentFromRoot<LobbyUIPanel>();
            // The child object is looked up by the type string itself, CreateRyeBread or
            // CreateEventRun, and the step passes when it is missing. After the click, the step
            // blocks with the wait indicator shown until arrive_to_produce_npc.
            GameObject go =  UI_Utill.findGameObjectRecursively(uiBase.gameObject, type);

            if(go != null )
            {
                TutorialFocus.Get().SetFocus(go, 0f);
                TutorialFocus.Get().SetDesc(Lines, true);

                yield return StartCoroutine(WaitFocusClick());
                TutorialFocus.Get().Destroy();

                // 제작 NPC에 도착할 때까지 대기.
                yield return StartCoroutine(WaitEventBlocked("arrive_to_produce_npc"));
            }
        }
        else if (type == "AutoBattleButton")
        {
            string Lines = GetLines(act.meta);
            BattlePanel uiBase = UI_Utill.GetComponentFromRoot<BattlePanel>();
            UnityEngine.GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "Auto");

            if (go != null)
            {
                TutorialFocus.Get().SetFocus(go, 0f);
                TutorialFocus.Get().SetDesc(Lines, true);

                yield return StartCoroutine(WaitFocusClick());

                // After the click, the Auto toggle is also set to true in code. After 0.1 seconds
                // the focus is removed.
                UIToggle tog = go.GetComponent<UIToggle>();
                tog.value = true;

                yield return StartCoroutine(WaitSeconds(0.1f));
                TutorialFocus.Get().Destroy();
            }
	}
        else if (type == "TeamSkillButton")
        {
            string Lines = GetLines(act.meta);
            BattlePanel uiBase = UI_Utill.GetComponentFromRoot<BattlePanel>();
            UnityEngine.GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "TeamSkill");

            // IconButton is searched for inside the TeamSkill object, not across the whole panel.
            go = UI_Utill.findGameObjectRecursively(go, "IconButton");
            TutorialFocus.Get().SetFocus(go, 0f);
            TutorialFocus.Get().SetDesc(Lines, true);

            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();
        }
        else if (type == "PopCharEvolveResultClose")
        {
            string Lines = GetLines(act.meta);
            PopCharEvolveResult uiBase = UI_Utill.GetComponentFromRoot<PopCharEvolveResult>();
            UnityEngine.GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "BtnClose");

            if (go != null)
            {
                TutorialFocus.Get().SetFocus(go, 0f);
                TutorialFocus.Get().SetDesc(Lines, true);

                yield return StartCoroutine(WaitFocusClick());
                TutorialFocus.Get().Destroy();
            }
        }
        else if (type == "PopFieldMenuScenario")
        {
            string Lines = GetLines(act.meta);
            PopFieldMenu uiBase = UI_Utill.GetComponentFromRoot<PopFieldMenu>();
            UnityEngine.GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "BtnQuest");

            if (go != null)
            {
                TutorialFocus.Get().SetFocus(go, 0f);
                TutorialFocus.Get().SetDesc(Lines, true);

                yield return StartCoroutine(WaitFocusClick());

                TutorialFocus.Get().Destroy();
            }
        }
        else if (type == "FirstQuestScene")
        {
            string Lines = GetLines(act.meta);
            PopQuest uiBase = UI_Utill.GetComponentFromRoot<PopQuest>();
            UnityEngine.GameObject go = uiBase.m_sceneList.m_ListView.GetItem(0);

            if (go != null)
            {
                // Scrolling is disabled while the first scene row is focused, so the list cannot
                // move under the focus. It is re-enabled after the click.
                UIScrollView scroll = UI_Utill.GetComponentRecursively<UIScrollView>(uiBase.m_sceneList.gameObject);
                scroll.enabled = false;


                TutorialFocus.Get().SetFocus(go, 0f);
                TutorialFocus.Get().SetDesc(Lines, true);

                yield return StartCoroutine(WaitFocusClick());

                scroll.enabled = true;

                TutorialFocus.Get().Destroy();
            }
        }
        else if (type == "FirstQuestSlot")
        {
            string Lines = GetLines(act.meta);
            PopQuest uiBase = UI_Utill.GetComponentFromRoot<PopQuest>();
            UnityEngine.GameObject go = uiBase.m_questList.GetItem(0);

            if (go != null)
            {
                UIScrollView scroll = UI_Utill.GetComponentRecursively<UIScrollView>(uiBase.m_questList.gameObject);
                scroll.enabled = false;

                TutorialFocus.Get().SetFocus(go, 0f);
                TutorialFocus.Get().SetDesc(Lines, true);

                yield return StartCoroutine(WaitFocusClick());

                scroll.enabled = true;

                TutorialFocus.Get().Destroy();

                TutorialFocus.Get().Destroy();
            }
        }
        else if (type == "QuestTeamSetting")
        {
            string Lines = GetLines(act.meta);
            PopQuestDetail uiBase = UI_Utill.GetComponentFromRoot<PopQuestDetail>();
            UnityEngine.GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "BtnTeamSetting");

            if (go != null)
            {
                TutorialFocus.Get().SetFocus(go, 0f);
                TutorialFocus.Get().SetDesc(Lines, true);

                yield return StartCoroutine(WaitFocusClick());
                TutorialFocus.Get().Destroy();
            }

        }
        else if (type == "FirstQuestStart")
        {
            string Lines = GetLines(act.meta);
            PopQuestDetail uiBase = UI_Utill.GetComponentFromRoot<PopQuestDetail>();
            UnityEngine.GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "BtnStart");

            if (go != null)
            {
                TutorialFocus.Get().SetFocus(go, 0f);
                TutorialFocus.Get().SetDesc(Lines, true);

                yield return StartCoroutine(WaitFocusClick());
                TutorialFocus.Get().Destroy();
            }
        }
        else if (type == "EvolveConfirm")
        {
            string Lines = GetLines(act.meta);
            PopEvolutionConfirm uiBase = UI_Utill.GetComponentFromRoot<PopEvolutionConfirm>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "btnOk");
            TutorialFocus.Get().SetFocus(go, 0f);

            TutorialFocus.Get().SetDesc(Lines, true);
            yield return StartCoroutine(WaitFocusClick());
            TutorialFocus.Get().Destroy();

        }
        else if (type == "LastSceneClick")
        {
            string Lines = GetLines(act.meta);
            PopQuest uiBase = UI_Utill.GetComponentFromRoot<PopQuest>();

            // Uses the scene list's current index; -1 logs an error and ends this guide. Otherwise
            // the list scrolls to that row and waits 1.2 seconds before focusing it.
            int rowIndex =  uiBase.m_sceneList.GetCurrentIndex();
            if (rowIndex == -1)
            {
                A2X.LogError("uiBase.m_questList.GetCurrentIndex() == -1");
                yield break;
            }

            uiBase.m_sceneList.m_ListView.SetFocus(rowIndex,false);
            yield return StartCoroutine(TutorialManager.WaitSeconds(1.2f));

            // 최종보스 클리어 클리어.
            UnityEngine.GameObject go = uiBase.m_sceneList.m_ListView.GetItem(rowIndex);

            if (go != null)
            {
                UIScrollView scroll = UI_Utill.GetComponentRecursively<UIScrollView>(uiBase.m_sceneList.gameObject);
                scroll.enabled = false;


                TutorialFocus.Get().SetFocus(go, 0f);
                TutorialFocus.Get().SetDesc(Lines, true);

                yield return StartCoroutine(WaitFocusClick());

                scroll.enabled = true;

                TutorialFocus.Get().Destroy();
            }
        }
        else if (type == "LastQuestSlot")
        {
            string Lines = GetLines(act.meta);
            PopQuest uiBase = UI_Utill.GetComponentFromRoot<PopQuest>();

            // Same as LastSceneClick but for the quest list. The item is fetched with a fresh
            // GetCurrentIndex call after the scroll.
            int rowIndex = uiBase.m_questList.GetCurrentIndex();
            if (rowIndex == -1 )
            {
                A2X.LogError("uiBase.m_questList.GetCurrentIndex() == -1");
                yield break;
            }

            uiBase.m_questList.m_ListView.SetFocus(rowIndex, false);
            yield return StartCoroutine(TutorialManager.WaitSeconds(1.2f));

            // 최종보스 첫퀘.
            UnityEngine.GameObject go = uiBase.m_questList.GetItem(uiBase.m_questList.GetCurrentIndex());

            if (go != null)
            {
                UIScrollView scroll = UI_Utill.GetComponentRecursively<UIScrollView>(uiBase.m_questList.gameObject);
                scroll.enabled = false;

                TutorialFocus.Get().SetFocus(go, 0f);
                TutorialFocus.Get().SetDesc(Lines, true);

                yield return StartCoroutine(WaitFocusClick());

                scroll.enabled = true;

                TutorialFocus.Get().Destroy();

                TutorialFocus.Get().Destroy();
            }
        }
        else if (type == "PopQuestResultHome")
        {
            string Lines = GetLines(act.meta);
            PopQuestResult uiBase = UI_Utill.GetComponentFromRoot<PopQuestResult>();
            GameObject go = UI_Utill.findGameObjectRecursively(uiBase.gameObject, "BtnHome");

            if (go != null)
            {
                TutorialFocus.Get().SetFocus(go, 0f);
                TutorialFocus.Get().SetDesc(Lines, true);

                yield return StartCoroutine(WaitFocusClick());
                TutorialFocus.Get().Destroy();
            }

        }
        else if (type == "CheckHelpAndOn")
        {
            // Reached only for a TouchGuide action with meta type CheckHelpAndOn; the top-level
            // CheckHelpAndOn action is a separate branch. Without a BattlePanel the guide ends at
            // once. Otherwise BtnHome is focused with no description text.
            if (BattlePanel.Instance == null)
                yield break;

            GameObject go = UI_Utill.findGameObjectRecursively(BattlePanel.Instance.gameObject, "BtnHome");
            if (go != null)
            {
                TutorialFocus.Get().SetFocus(go, 0f);

                yield return StartCoroutine(WaitFocusClick());
                TutorialFocus.Get().Destroy();
            }
        }
    }

    /// <summary>
    /// Maps the meta "type" of a Wait action to a condition. Named types wait for fixed events or
    /// durations, and WaitSec reads its duration from meta "value". Any other type is used as the
    /// event name itself, so the data can wait on any event. Example: type BattleReq waits for the
    /// BattleReq dispatch.
    /// </summary>
    IEnumerator OnWait(TutorialAction act)
    {
        string type = act.meta.GetString("type");

        if (type == "WaitUntilHeroTurn")
        {
            yield return StartCoroutine(WaitEvent("PlayerTurnStart"));
        }
        else if (type == "WaitSec")
        {
            float value = act.meta.GetFloat("value");
            yield return StartCoroutine(WaitSeconds(value));
        }
        else if (type == "WaitOpenDungeon")
        {
            yield return StartCoroutine(WaitEvent("OpenTutoDungeon"));
        }
        else if (type == "WaitOpenLobby")
        {
            yield return StartCoroutine(WaitEvent("LobbyScene init"));
        }
        else if (type == "WaitOpenLobbyBeforeConnect")
        {
            yield return StartCoroutine(WaitEvent("LobbyScene init before connect"));
        }
        else if (type == "PopQuestResult Start")
        {
            // The event awaited is named exactly like the type string, PopQuestResult Start.
            if (UI_Utill.GetA2XComponent<PopQuestResult>() == null)
                yield return StartCoroutine(WaitEvent(type));
            else
            {
                // 팝업이 바로 떳으면 기다리는 시간 조금만. skip함.
                yield return StartCoroutine(WaitSeconds(0.3f));
            }
        }
        else if (type == "WaitLoadingScenEnd")
        {
            // Waits for "LoadingScene end" only while a loading scene exists. A 0.3 second pause
            // follows in either case.
            if (LoadingScene.Instance != null)
            {
                yield return StartCoroutine(WaitEvent("LoadingScene end"));
                yield return StartCoroutine(WaitSeconds(0.3f));
            }
            else
            {
                yield return StartCoroutine(WaitSeconds(0.3f));
            }
        }
        else if (type == "PopScenarioScript_Close")
        {
            // Waits for the scenario popup's destroy event only if the popup is open. Otherwise it
            // pauses 0.1 seconds.
            if (PopScenarioScript.instance != null)
                yield return StartCoroutine(WaitEvent("PopScenarioScript destroy"));
            else
                yield return StartCoroutine(WaitSeconds(0.1f));
        }
        else
        {
            yield return StartCoroutine(WaitEvent(type));
        }
    }

    /// <summary>
    /// Replays a packet from meta, where "id" names a PacketIds value and "data" holds the payload.
    /// Ids not listed in the switch do nothing.
    /// </summary>
    void OnRecvPacket(TutorialAction act)
    {
        string name = act.meta.GetString("id");

        PacketIds id = name.ParseEnum<PacketIds>();

        switch (id)
        {
            #region Packet
            case PacketIds.ZP_BATTLE_READY: // 결투 시작..
                AnalyticsTJ.TrackEvent("FirstUser", "Tutorial", "Battle", 1);
                // The player's USN is written into the payload as dueler, and as usn in the first
                // plrs entry's data. The payload is then passed with code 0 to the tutorial
                // dungeon scene.
                JsonData data2 = act.meta.GetObject("data");
                data2["dueler"] = UserAccount.USN;

                JsonData members = (data2.GetArray("plrs")[0] as JsonData);
                JsonData memberData = members.GetObject("data");

                memberData["usn"] = UserAccount.USN;

                TutorialDungeonScene.Instance.Res_BattleStart(0, data2);
                break;
            case PacketIds.ZP_DUEL_READY:
                JsonData data = act.meta.GetObject("data");

                // The duel payload is passed to BattleManager unchanged, with code 0.
                BattleManager.instance.Res_DuelReady(0, data);
                break;
            #endregion
        }
    }
    #endregion

    /// <summary>
    /// Prepares and starts the tutorial dungeon load. It forces battle camera type T1 in both
    /// PlayerPrefs and GameSetting, turns auto battle off, stores the meta map data in RandomTile,
    /// and points DungeonScene and LoadingScene at map record M1.
    /// </summary>
    void GoToTutoDungeon(TutorialAction act)
    {
       PlayerPrefs.SetString("BattleCameraType", "T1");
       GameSetting.BattleCameraType = "T1";
       GameSetting.Battle_Auto = false;

    	RandomTile.ms_MapDataJson = act.meta.GetObject("data");

         MapInfo mapInfo = GameData_EX<MapData, MapInfo>.GetData("M1");
        DungeonScene.ms_MapInfo = mapInfo;
        LoadingScene.ms_MapInfo = mapInfo;

         string Str_Scene = mapInfo.SceneName;

         string Str_ScenePath = mapInfo.BattleSceneName;

         // Marks the scene script type as the tutorial variant. It then loads the map's main scene
         // through the loading scene, adds its battle scene as an additive scene and attaches the
         // dungeon data preloader.
         DungeonSceneAttacher.DungeonSceneScriptType = DungeonSceneAttacher.Type.TutorialScene;

         AutoFade.LoadLevelWithLoadingScene(Str_Scene, 0.0f, 1.0f, 0.0f, Color.black, null, null);

         LoadingScene.AddAdditiveScene(Str_ScenePath);

        LoadingScene.AddLoadingInterface(DungeonDataPreLoading.Create());
    }
}
