/*
 * Hosts quest-clear notices, incoming battle-help and party-invite requests, short tutorial
 * messages and the guide popup. Requests arrive through RequestManager's On_RecvRequst event, or
 * from the queue when the panel is enabled. OnRecvRequest fills the shared request window, stores
 * the request in m_Request and starts a timeout that cancels it. The accept and cancel handlers
 * remove the first queued request, and cancel then moves on to the next request or resumes the
 * guide.
 */
using Dalsanex.Net.Constants;
using fastJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElNotifyPanel : A2X_UI_Base
{
    public GameObject          m_CurrentWindow;
    public GameObject          m_QuestClearWindow;
    public UILabel             m_QuestClear_Label;
    public GameObject          m_RequestHelpWindow;
    public UILabel             m_RequestHelp_Label;
    public UILabel             m_RequestHelpCount;
    public UIGrid              m_RequestButtonGrid;
    public UIButton            m_RequestButtonOK;
    public UIButton            m_RequestButtonCancel;
    public ElGuidSystem        m_GuidSystem;
    public GameObject          m_TutorialMeassageWindow;
    public UILabel             m_TutorialMeassage_Label;

    /// <summary>
    /// Holds the request currently shown; the accept handlers cast it to the type that filled the
    /// window.
    /// </summary>
    RequestClass m_Request;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static ElNotify helpers do nothing while it is
    /// null.
    /// </summary>
    public static ElNotifyPanel Instance = null;
    /// <summary>
    /// Loads the panel prefab under the given parent, or through NGUIScene's other overload when no
    /// parent is given, and returns the panel component.
    /// </summary>
    public static ElNotifyPanel Create(GameObject parent = null)
    {
        string prefabName = "prefabs/In_Asset/UI/Common/ElNotifyPanel";
        GameObject prefab = null;
		if( parent != null )
	        prefab = NGUIScene.AddChild( prefabName, parent.transform );
		else
			prefab = NGUIScene.AddChild( prefabName, true );
        return prefab.GetComponent<ElNotifyPanel>();
    }

    

    void Awake()
    {
        // The back key does not close this panel.
        UseBackKey = false;

        Instance = this;
        // All sub-windows start hidden. The request event is subscribed here and released in
        // OnDestroy.
        m_QuestClearWindow.SetActive(false);
        m_RequestHelpWindow.SetActive(false);
        m_GuidSystem.gameObject.SetActive(false);
        m_TutorialMeassageWindow.SetActive(false);
        RequestManager.On_RecvRequst += OnRecvRequest;
    }

    void Start()
    {
    }

    protected override void OnEnable()
    {
        // On each enable, the queue is ordered and its first request is shown.
        RequestManager.ArrangeList();
        var request = RequestManager.GetFirstRequest();
        if (request != null)
        {
            OnRecvRequest(request);
        }
    }

    protected override void OnDestroy()
    {
        RequestManager.On_RecvRequst -= OnRecvRequest;
        Instance = null;
    }

    // **********************************************************************
    // Events
    // **********************************************************************
    #region Events

    public void OnClickGoHome()
    {
        // During the second tutorial type the quest is not completed here; in both cases the
        // window closes.
        if (TutorialManager.curType == (int)TutorialManager.CurType.SECOND)
        {
        }
        else
        {
            QuestManager.QuestComplete();
        }
        m_QuestClearWindow.SetActive(false);
    }

    public void OnClearQuest(QuestInfo info)
    {
        // In the dungeon the panel is raised one depth above the field quest panel so that its
        // windows draw on top; the same step runs before each window opens.
        if (DungeonScene.Instance != null && DungeonPanel.Instance.m_FieldQuestPanel != null)
        {
            // 레이어 강제 업!
            UI_Utill.SetPanelDepthUp(DungeonPanel.Instance.m_FieldQuestPanel.gameObject, gameObject, 1, true);
        }


        m_QuestClear_Label.text = LocalizeManager.Translate("KEY_ClearQuest2", info.OriginalName);

        SetCurrentWindow(m_QuestClearWindow);

        // Other listeners learn through this event that the clear window has opened.
        EventManager.dispatchEvent("onPopQuestClearUI", null);
    }

    public void TutorialQuestClear()
    {
        if (DungeonScene.Instance != null && DungeonPanel.Instance.m_FieldQuestPanel != null)
        {
            // 레이어 강제 업!
            UI_Utill.SetPanelDepthUp(DungeonPanel.Instance.m_FieldQuestPanel.gameObject, gameObject, 1, true);
        }

        // Uses the same text key, with an empty quest name.
        m_QuestClear_Label.text = LocalizeManager.Translate("KEY_ClearQuest2", string.Empty);
        SetCurrentWindow(m_QuestClearWindow);
    }

    public void ShowTutorialMsg(string msg)
    {
        m_TutorialMeassage_Label.text = msg;
        SetCurrentWindow(m_TutorialMeassageWindow);
    }

    public void HideTutorialMsg()
    {
        m_TutorialMeassageWindow.SetActive(false);
    }

    public void OnRecvRequest(RequestClass request)
    {
        // When the panel is inactive, or a quest-clear window is up, the first queued request is
        // removed instead of shown.
        if (this.gameObject.activeInHierarchy == false)
        {
            RequestManager.RemoveFirstRequest();
            A2X.Log("창이 닫혀있어서 Request 무시합니다.");
            return;
        }

        if(this.m_QuestClearWindow.activeSelf == true)
        {
            RequestManager.RemoveFirstRequest();
            A2X.Log("퀘스트 클리어창이 떠 있어서 Request 무시합니다.");
            return;
        }


        if (DungeonScene.Instance != null && DungeonPanel.Instance.m_FieldQuestPanel != null)
        {
            // 레이어 강제 업!
            UI_Utill.SetPanelDepthUp(DungeonPanel.Instance.m_FieldQuestPanel.gameObject, gameObject, 1, true);
        }

        // TimeMessageWait was started by name, so it can be stopped by name here.
        StopCoroutine("TimeMessageWait");

        bool isProcess = false;
        // Only the two listed request types are handled; any other type leaves isProcess false and
        // starts no timeout.
        switch (request.TYPE)
        {
            case RequestClass.RequestTypes.HelpBattle:
                isProcess = HelpProcess( request as BattleHelpRequest );
                break;
            case RequestClass.RequestTypes.InviteParty:
                isProcess = PartyGameInviteProcess(request as PartyGameInviteRequst);
                break;
        }
        
        if (isProcess)
        {
            // Debug option that accepts the help automatically after 0.3 seconds.
            if (PopDebug.m_autoRecvHelp)
                DelayedCall.delayCall(0.3f, () => OnBtnHelpOK());
            // The timeout is what remains of 60 seconds after passTime, with a floor of 10:
            // passTime 20 gives 40 seconds, and passTime 55 gives 10.
            float time = 60f - request.passTime;
            if (time < 10)
                time = 10;
            var checkCoroutine = StartCoroutine(CheckHelpWindowShowTime(time));
			// Stops the timeout once the request window becomes inactive, so a request that is
			// already closed does not call OnBtnRequestCancel later and remove the next queued
			// one.
			WaitCallback.Subscribe(
				() => !m_RequestHelpWindow.activeSelf,
				() => StopCoroutine(checkCoroutine));
        }
    }

    private bool HelpProcess(BattleHelpRequest helpRequest)
    {
        // Remaining daily helps; when none are left, the request is dropped and no window opens.
        int helpCount = PlayerHeros.Account.daily_reset.helps;
        if(helpCount <= 0)
        {
            RequestManager.RemoveFirstRequest();
            return false;
        }

        SetCurrentWindow(m_RequestHelpWindow);
        // The guide is stopped while a request is shown; OnBtnRequestCancel lifts the stop once
        // the queue is empty.
        if (m_GuidSystem)
            m_GuidSystem.Stop(true);

        m_Request = helpRequest;

        MapInfo info = GameData_EX<MapData, MapInfo>.GetData(helpRequest.map_id);
        string mapName = info.Name;

        m_RequestHelp_Label.text = LocalizeManager.Translate("KEY_BattleHelpRequst", helpRequest.help_name, mapName);
        
        AccountLevelExpInfo accountInfo = AccountLevelExpData.GetData(PlayerHeros.Account.level);
        // The count text shows the remaining helps against the daily maximum for the account
        // level.
        int maxCount = accountInfo.DailyHelpCount;
        m_RequestHelpCount.text = LocalizeManager.Translate("KEY_HelpNumber", helpCount, maxCount);

        // EventDelegate.Set replaces any earlier OK handler, since the same button serves both
        // request types.
        EventDelegate.Set(m_RequestButtonOK.onClick, OnBtnHelpOK);
        SetRequestButtonLabel( m_RequestButtonOK, LocalizeManager.Translate("KEY_Accept") );
        m_RequestButtonCancel.gameObject.SetActive(true);
        m_RequestButtonGrid.Reposition();
        return true;
    }

    private bool PartyGameInviteProcess(PartyGameInviteRequst request)
    {
        SetCurrentWindow(m_RequestHelpWindow);
        if (m_GuidSystem)
            m_GuidSystem.Stop(true);

        m_Request = request;

        PartyFieldInfo info = GameData_EX<PartyFieldData, PartyFieldInfo>.GetData(request.party_field_id);

        string message = LocalizeManager.Translate("KEY_PartyGameInviteMessage", request.name, info.Name, request.difficulty);

        m_RequestHelp_Label.text = message;
        m_RequestHelpCount.text = LocalizeManager.Translate("KEY_PartyNumber", request.party_id);
        // Invites can be accepted only from the lobby. Elsewhere the single button just dismisses
        // the request, and the cancel button is hidden.
        if (LobbyScene.Instance != null)
        {
            EventDelegate.Set(m_RequestButtonOK.onClick, OnBtnInviteOK);
            SetRequestButtonLabel(m_RequestButtonOK, LocalizeManager.Translate("KEY_Accept"));
            m_RequestButtonCancel.gameObject.SetActive(true);
        }
        else
        {
            EventDelegate.Set(m_RequestButtonOK.onClick, OnBtnRequestCancel);
            SetRequestButtonLabel(m_RequestButtonOK, LocalizeManager.Translate("KEY_Confirm3"));
            m_RequestButtonCancel.gameObject.SetActive(false);
        }
        // The grid is repositioned after the cancel button is toggled so that the remaining
        // buttons lay out again.
        m_RequestButtonGrid.Reposition();
        return true;
    }

    public void OnBtnInviteOK()
    {
        m_RequestHelpWindow.SetActive(false);
        RequestManager.RemoveFirstRequest();

        PartyGameInviteRequst request = m_Request as PartyGameInviteRequst;

        // The wait indicator stays up through entering the party service and the join request; it
        // is hidden on failure or in OnEnterRoom.
        WaitPrgs.show(true, false);
        PartyGameManager.EnterPartyService((isEnter) =>
        {
            if (isEnter)
            {
                ClientNet.webSocket.REQ_JoinParty(request.party_id, PlayerHeros.Level, request.usn, OnEnterRoom);
            }
            else
            {
                WaitPrgs.hide();
            }
        });
    }

    void OnEnterRoom(int rcode, JsonData data)
    {
        // Result code 0 means the join succeeded: the room is joined, and the screen fades through
        // black before WaitPartyRoom.
        if (rcode == 0)
        {
            A2X.LogWarning("파티 참여 성공 : " + data.ToDecodeString());
            MonoSingleton<PartyGameManager>.instance.JoinPartyRoom(data);

            Color color = Color.black;
            AutoFade.StarDelayFade(0, 0.15f, 0.15f, color, () => WaitPartyRoom());
        }
        else
        {
            A2X.LogWarning("파티 참여 실패 : " + data.ToDecodeString());
            ClientNet.popErrorMsgBox(rcode);
        }
        // The wait indicator is hidden whether the join succeeded or failed.
        WaitPrgs.hide();
    }

    /// <summary>
    /// Hides the lobby UI and the main camera, asks for the party room scene, and polls every 0.1
    /// seconds until its instance exists.
    /// </summary>
    IEnumerator WaitPartyRoom()
    {
        LobbyUIPanel.SetVisible(false);
        PlayerControlManager.SetMainCameraEnable(false);
        PartyRoomScene.ExistCheckAndAction(null);
        while (PartyRoomScene.Instance == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    void SetRequestButtonLabel(UIButton button, string text )
    {
        // Expects a UILabel among the button's children.
        button.GetComponentInChildren<UILabel>().text = text;
    }

    IEnumerator CheckHelpWindowShowTime(float showTime)
    {
        yield return new WaitForSeconds(showTime);
        // Running out of time is handled the same as a cancel.
        OnBtnRequestCancel();
    }

    public void OnBtnHelpOK()
    {
        m_RequestHelpWindow.SetActive(false);
        RequestManager.RemoveFirstRequest();

        BattleHelpRequest helpRequest = m_Request as BattleHelpRequest;
        // From the lobby the help is accepted at once. From the dungeon the player leaves first,
        // and the help is accepted only when leaving succeeds.
        if (LobbyScene.Instance != null)
        {
            ClientNet.webSocket.REQ_Accpet_Help(helpRequest.server_key, helpRequest.field_id, helpRequest.help_usn, helpRequest.map_id, RecvAcceptHelp);
        }
        else if (DungeonScene.Instance != null)
        {
            ClientNet.webSocket.REQ_Dungeon_Leave(
            (int rcode, JsonData data) =>
            {
                if (rcode == (int)Global.GameResultCode.SUCCESS)
                {
                    ClientNet.webSocket.REQ_Accpet_Help(helpRequest.server_key, helpRequest.field_id, helpRequest.help_usn, helpRequest.map_id, RecvAcceptHelp);
                }
            });
        }
    }

    public void RecvAcceptHelp(int rcode, JsonData data)
    {
        BattleHelpRequest helpRequest = m_Request as BattleHelpRequest;

        if (rcode == (int)Global.GameResultCode.SUCCESS)
        {
            if (LobbyScene.Instance != null)
            {
                LobbyScene.GoToBattleHelp(data, helpRequest);
            }
            else if (DungeonScene.Instance != null)
            {
                DungeonScene.GoToBattleHelp(data, helpRequest);
            }

            // The daily help count is lowered locally after a successful accept.
            PlayerHeros.Account.daily_reset.helps--;
        }
        else
        {
            // A failure after leaving the dungeon re-enters the field through ReturnDungeon before
            // the error is shown.
            if (DungeonScene.Instance != null)
            {
                ReturnDungeon();
            }
            ClientNet.popErrorMsgBox(rcode);
        }
    }

    void ReturnDungeon()
    {
        WaitPrgs.show(true, false);
        // Re-enters the stored field through the accept-help request, with an empty help id and
        // the current map. On failure the dungeon is left; on success the map reloads and the
        // player respawns at the same position.
        ClientNet.webSocket.REQ_Accpet_Help(ClientNet.webSocket.EnterFieldServerKey, ClientNet.webSocket.EnterFieldId, string.Empty, DungeonScene.ms_MapInfo.Id, (rcode, data) =>
        {
            WaitPrgs.hide();
            if (rcode != 0)
            {
                DungeonScene.Instance.LeaveDungeon();
                return;
            }
            DungeonScene.Instance.ReloadMapData(data);
            ClientNet.webSocket.REQ_FieldPlayerSpawn(PlayerHeros.Player.Position);
        });
    }

    public void OnBtnRequestCancel()
    {
        m_RequestHelpWindow.SetActive(false);
        RequestManager.RemoveFirstRequest();
        // After the shown request is removed, the queue is rearranged and the next request, if
        // any, is shown after 0.3 seconds.
        RequestManager.ArrangeList();
        RequestClass help = RequestManager.GetFirstRequest();
        if (help != null)
        {
            //바로 인터벌없이 팝업을 하면 창이 바로 안뜨는 버그가 있다..
            DelayedCall.delayCall(0.3f, () =>
            {
                OnRecvRequest(help);
            });
        }
        else
        {
            // With no requests left, the stop on the guide is lifted; the guide itself reappears
            // later through its timer.
            if (m_GuidSystem)
                m_GuidSystem.Stop(false);
        }
    }

    IEnumerator TimeMessageWait()
    {
        // Tutorial messages stay on screen for two seconds.
        yield return new WaitForSeconds(2.0f);
        HideTutorialMsg();
    }

    #endregion

    protected override void OnDisable()
    {
        base.OnDisable();
        // A tutorial message is hidden whenever the panel is disabled.
        HideTutorialMsg();
    }

    public void onClickEl()
    {
        m_GuidSystem.Hide();
        PopGuideList.Pop( null );
    }



    void ElNotify(ELScript script)
    {
        if (script == null)
        {
            return;
        }

        ShowTutorialMsg(script.Desc);
        AudioLive.PlayVoice(script.Voice, true);

        // Restarting by name resets the two-second timer when messages come in quick succession;
        // StopCoroutine with a string affects only coroutines that were started with a string.
        StopCoroutine("TimeMessageWait");
        StartCoroutine("TimeMessageWait");
    }

    /// <summary>
    /// These static entry points do nothing when no panel instance exists.
    /// </summary>
    public static void ElNotifyBread()
    {
        if (ElNotifyPanel.Instance != null)
        {
            ElNotifyPanel.Instance.ElNotify( El_IntroData.GetCustomScript("Bread") );
        }
    }

    public static void ElNotifyRune()
    {
        if (ElNotifyPanel.Instance != null)
        {
            ElNotifyPanel.Instance.ElNotify( El_IntroData.GetCustomScript("Rune") );
        }
    }
    

    public void SetCurrentWindow(GameObject window)
    {
        // Deactivates the previous window before activating the new one; either one may be null.
        if (m_CurrentWindow != null)  m_CurrentWindow.SetActive(false);
        m_CurrentWindow = window;
        if (m_CurrentWindow != null)  m_CurrentWindow.SetActive(true);
    }
}
