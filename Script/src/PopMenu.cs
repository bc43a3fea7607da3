/*
 * Runs the options menu popup, which lists actions as localized labels in a CUIListView. SetData
 * chooses the labels by whether a DungeonScene exists and by the quest and party state, and the
 * list view pulls the row count and row text through callbacks wired in Start. OnClickBtn finds
 * the action by comparing the clicked label's text with the same translations, so any new entry
 * needs matching text on both sides. For child popups, the hideMenu helper hides the menu's
 * contents until a named event fires.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// dungeon menu에서 진행중인 퀘스트에 대한 나가기 항목
/// </summary>
public class PopMenu : A2X_PopupBase
{
    public CUIListView m_ListView;
    public GameObject m_dataRoot;

    List<string> m_List = new List<string>();

    /// <param name="goUnder">DungeonMenu의 go</param>
    public static PopMenu Pop(MonoBehaviour goUnder = null) {
        // The popup is raised above goUnder's panel when one is given, or above the GUI root
        // otherwise.
        PopMenu popup = A2X_UI_Base.AddUI<PopMenu>("Prefabs/In_Asset/NGUI/_BaseObj/PopMenu");

        if (goUnder != null)
            UI_Utill.SetPanelDepthUp(goUnder.gameObject, popup.gameObject);
        else
            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, popup.gameObject);

        return popup;
    }

    [ContextMenu("Test")]
    public virtual void Test()
    {
        SetData();
    }

    // Use this for initialization
    void Start()
    {
        // Handlers are attached before Init so that the list view can query the count and fill
        // rows.
        m_ListView.OnGetItemCount += OnGetItemCount;
        m_ListView.OnUpdateItem += OnUpdateItem;

        m_ListView.Init();

        SetData();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void SetData()
    {
        m_List.Clear();

        if (DungeonScene.Instance != null)
        {
            // Order matters: an instance dungeon offers return to field first; then no current
            // quest, a party game, a completed quest, and otherwise exit dungeon.
            if (DungeonScene.IsInstanceDungeon)
            {
                m_List.Add(LM.Tr("KEY_ReturnToField"));
            }
            else if (QuestManager.m_curQuestInfo == null)
            {
                m_List.Add(LM.Tr("KEY_ExitDungeon"));
            } 
            else if (PartyGameManager.IsPartyGame == true) { // 파티게임일때
                m_List.Add(LM.Tr("KEY_ExitDungeon"));
            } 
            else if (QuestManager.m_progressQuestInfo != null && QuestManager.m_progressQuestInfoFromG != null && QuestManager.m_progressQuestInfoFromG.isComplete())
            {
                m_List.Add(LM.Tr("KEY_QuestComplete"));
            }
            else
            {
                m_List.Add(LM.Tr("KEY_ExitDungeon"));
            }
            m_List.Add(LM.Tr("KEY_GameOption"));
            m_List.Add(LM.Tr("KEY_Account"));
            m_List.Add(LM.Tr("KEY_Support"));
            m_List.Add(LM.Tr("KEY_ETC_Info"));
            
        }
        else
        {
            m_List.Add(LM.Tr("KEY_ChangeChannel"));
            m_List.Add(LM.Tr("KEY_GameOption"));
            m_List.Add(LM.Tr("KEY_VoiceDataDownload"));
            m_List.Add(LM.Tr("KEY_Account"));
            m_List.Add(LM.Tr("KEY_Support"));
            m_List.Add(LM.Tr("KEY_ETC_Info"));
            m_List.Add(LM.Tr("KEY_DataBackup"));
            m_List.Add(LM.Tr("KEY_GotoTitle"));
            m_List.Add(LM.Tr("KEY_Logout"));
        }

        // The list view is reset after m_List is rebuilt so its rows read the new entries.
        m_ListView.Reset();
        m_ListView.RefreshInitPanelPos();
    }

    public void OnUpdateItem(int index, GameObject go)
    {
        UILabel label = go.GetComponentRecursively<UILabel>();
        label.text = m_List[index];

        // Every row's red dot is hidden, and each row prefab is expected to have a child named
        // "RedDot".
        RedDot redDot = go.transform.Find("RedDot").GetComponent<RedDot>();
        redDot.gameObject.SetActive(false);
    }

    public int OnGetItemCount()
    {
        return m_List.Count;
    }

    public void OnClickBtn()
    {
        // Hides the menu contents and listens once for the given event name; the listener removes
        // itself on the first event and shows the contents again.
        Action<string> hideMenu = delegate(string _event) {
            m_dataRoot.SetActive(false);
            EventManager.addEventListener(_event, delegate(ZEvent e) {
                EventManager.removeEventListener(e);
                m_dataRoot.SetActive(true);
            });
        };

        UILabel label = UIButton.current.GetComponentRecursively<UILabel>();
        A2X.Log("Click " + label.text);
        string labelText = label.text;

        // The action is matched by the displayed text, so it depends on LM.Tr returning the same
        // string that SetData put in the row.
        if (labelText == LM.Tr("KEY_QuestComplete"))
        {
            QuestManager.QuestComplete();
            OnClosePopup();
        }
        else if (labelText == LM.Tr("KEY_ExitDungeon"))
        {
            #region 설명 : 던전 나가기

            m_dataRoot.SetActive(false);
            // The contents stay hidden while the confirm box is open; cancel shows them again, and
            // OK closes the menu.
            var pop = PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_Exit_Dungeon"), PopTitleMsgBox.MT_OK_CANCEL, (e) =>
            {
                OnClosePopup();

                // An open field exit opens its own popup, a party game sends a leave request and
                // opens the retire popup, and any other case ends the quest.
                if (DungeonScene.IsOpenField) {
                    PopOpenFieldExit.Pop();
                }else if (PartyGameManager.IsPartyGame == true) { // 파티게임일때
                    ClientNet.webSocket.REQ_LeaveParty();

                    PartyGameRetire.Pop();  
                } else {
                    QuestManager.QuestEnd();
                }
            }, (o) =>
            {
                m_dataRoot.SetActive(true);
            });
            pop.SetOkButtonLabel(LocalizeManager.Translate("KEY_Exit"));
            pop.SetCancelButtonLabel(LocalizeManager.Translate("KEY_Continue"));

            UI_Utill.SetPanelDepthUp(this.gameObject, pop.gameObject, 1);
            #endregion
        }
        else if (labelText == LM.Tr("KEY_ReturnToField"))
        {
            // Returns early when an exit dungeon packet has already been sent, so repeated clicks
            // do not send another request.
            if (WebSocket.IsSendedPacket(Dalsanex.Net.Client.PacketIds.ZP_EXIT_DUNGEON))
                return;

            if (InstanceDungeonExitTimer.Inst != null)
                InstanceDungeonExitTimer.Inst.Stop();

            ClientNet.webSocket.REQ_InstanceDungeonExit();
            OnClosePopup();
        }
        else if (labelText == LM.Tr("KEY_GameOption"))
        {
            PopGameOptionLobby.Pop(this);
        }
        else if (labelText == LM.Tr("KEY_ChangeChannel"))
        {
            PopChannelList.pop(this);
        }
        else if (labelText == LM.Tr("KEY_VoiceDataDownload"))
        {
            // Offers the download only while the "voice_ally" bundle is not loaded; otherwise a
            // message box is shown instead.
            if (!ResourceDB.isLoadedAssetBundle("voice_ally"))
            {
                PopTitleMsgBox pop = null;
                pop = PopTitleMsgBox.Pop(this, LM.Tr("KEY_VoiceDataDownload"), LM.Tr("KEY_VoiceDownloadDesc", new object[] { "29" }), PopTitleMsgBox.MT_OK_CANCEL, delegate(object o)
                {
                    PopOption.LoadAllyVoice(this.gameObject);
                    OnClosePopup();
                }, null);
                pop.SetOkButtonLabel(LM.Tr("KEY_Download"));
            }
            else
            {
                PopTitleMsgBox pop = null;
                pop = PopTitleMsgBox.Pop(this, string.Empty, LM.Tr("KEY_PreVoiceDown"), "MT_OK", null, null);
            }
        }
        else if (labelText == LM.Tr("KEY_Account"))
        {
            PopOption popup = PopOption.Pop("account");
            UI_Utill.SetPanelDepthUp(this.gameObject, popup.gameObject);

            hideMenu("PopOption destroy");
        }
        else if (labelText == LM.Tr("KEY_Support"))
        {
            PopOption popup = PopOption.Pop("support");
            UI_Utill.SetPanelDepthUp(this.gameObject, popup.gameObject);

            hideMenu("PopOption destroy");
        }
        else if (labelText == LM.Tr("KEY_ETC_Info"))
        {
            PopOption popup = PopOption.Pop("etc_info");
            UI_Utill.SetPanelDepthUp(this.gameObject, popup.gameObject);

            hideMenu("PopOption destroy");
        }
        else if (labelText == LM.Tr("KEY_DataBackup"))
        {
            AccountLinkDialog l = AccountLinkDialog.Create(this);
            hideMenu("AccountLinkDialog destroy");
        }
        else if (labelText == LM.Tr("KEY_GotoTitle"))
        {
            // Clears the cached player, inventory, ally and party state, disconnects the socket
            // and clears the resource flag before loading the Login scene.
            OtherPlayerManager.instance.ClearOtherUsers();
            PlayerInventory.Clear();
            PlayerAllyCharacterList.Clear();
            PlayerPartyManager.Clear();
            PlayerHeros.ClearHero();
            ClientNet.webSocket.Disconnect();

            ResourceDB.ClearFlag();
            AutoFade.LoadLevel("Login", Color.black);
        }
        else if (labelText == LM.Tr("KEY_Logout"))
        {
            LogOutDialog pop = LogOutDialog.Create();
            UI_Utill.SetPanelDepthUp(this.gameObject, pop.gameObject, 1);

            hideMenu("LogOutDialog destroy");
        }
    }
}
