/*
 * Main party room popup that shows the dungeon, difficulty, room number, open type, member list
 * and rune entry cost, and drives the enter or ready button. SetData must be called after creation
 * to fill everything from the room data; later changes arrive through UpdateRoomData, UpdateMember
 * and UpdateRuneCount. The leader starts dungeon entry, other members toggle ready, and the static
 * OnWaitPartyFieldEnter switches to a countdown before the field is entered. Instance holds the
 * live panel between Awake and OnDestroy, and leaving the party tears down the room scene and this
 * panel inside a fade.
 */
using UnityEngine;
using fastJSON;
using Dalsanex.Net.Constants;
using System;

public class PartyRoomPanel : A2X_PopupBase
{
    public UILabel m_DungeonName;
    public UILabel m_OpenType;
    public GameObject m_OptionButton;

    public UILabel m_RoomNumber;
    public UILabel m_RuneCount;

    public GameObject m_EnableButton;
    public GameObject m_DisableButton;

    public UILabel m_EnterCost;
    public UILabel m_EnterButtonLabel;

    [HideInInspector]
    public PartyMemberList m_PartyMemberList;

    bool m_IsLeader;
    /// <summary>
    /// Field info is looked up from party_field_id in SetData. m_FieldStep is its step for the
    /// room's difficulty and supplies the rune entry amount that OnBtnEnter checks.
    /// </summary>
    PartyFieldInfo m_Info;
    PartyFieldInfo.FieldStep m_FieldStep;

    public static PartyRoomPanel Instance = null;

    public static PartyRoomPanel Create()
    {
        GameObject go = NGUIScene.AddChild("Prefabs/In_Asset/UI/Party/PartyRoomPanel", true);
        return go.GetComponent<PartyRoomPanel>();
    }

    void Awake()
    {
        Instance = this;

        // The member list is built here so that SetLeader and UpdateMember can use it from the
        // first SetData call.
        m_PartyMemberList = PartyMemberList.Create(transform);
        ChatDialog._instance.gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        PlayerControlManager.SetMainCameraEnable(true);

        // Removes every ready tag along with the panel.
        HasParent<CActor, PartyReadyTag>.Clear();

        Instance = null;
    }

    public void SetData(PartyRoomData data)
    {
        bool isLeader = data.leader_usn == UserAccount.USN;
        // SetLeader relies on the member list from Awake. UpdateMember then recomputes the add
        // buttons of empty slots from the same leader test.
        SetLeader(isLeader);

        m_Info = GameData_EX<PartyFieldData, PartyFieldInfo>.GetData(data.party_field_id);
        m_DungeonName.text = m_Info.Name;
        m_DungeonName.text += " " + LM.Tr("KEY_Difficulty", data.difficulty);
        m_RoomNumber.text = "No. " + data.party_id;

        UpdateRuneCount();

        UpdateRoomData(data);
        UpdateMember(data);

        m_FieldStep = m_Info.GetStep(data.difficulty);

        SetEnterCost(m_FieldStep.EntryItem.Amount);
        int count = PlayerInventory.GetRuneCount();
        if (count < m_FieldStep.EntryItem.Amount)
        {
            SetLackRuneMode();
        }

        // Actors that are present but inactive are shown, given a nickname label and placed at
        // their start position; active or missing actors are left alone.
        foreach (var player in data.players)
        {
            if (player.PlayerActor != null && player.PlayerActor.gameObject.activeSelf == false)
            {
                player.PlayerActor.SetActive(true);
                Label_Nickname.Create(player.PlayerActor, true);
                MonoSingleton<PartyGameManager>.instance.SetInitPostion(player);
            }
        }
    }

    public void UpdateRoomData(PartyRoomData data)
    {
        SetOpenType(data);
    }

    public void SetEnterCost(int cost)
    {
        m_EnterCost.text = cost.ToString();
    }
    public void UpdateRuneCount()
    {
        SetRuneCost(PlayerInventory.GetRuneCount());
    }
    public void SetRuneCost(int count)
    {
        // The "#,0" format groups thousands, so 12345 becomes "12,345" in an English culture.
        m_RuneCount.text = count.ToString("#,0");
    }

    public void SetOpenType(PartyRoomData data)
    {
        int type = data.public_type; //1 공개 2 비공개
        if (type == 1)
        {
            // Example: a public room with levels 0 and 0 shows the open-room text, a public room
            // with 10 and 30 shows "10-30 LV", and any type other than 1 shows the closed-room
            // text.
            if (data.min_level == 0 && data.max_level == 0)
            {
                m_OpenType.text = LocalizeManager.Translate("KEY_OpenRoom");
            }
            else
                m_OpenType.text = string.Format("{0}-{1} LV", data.min_level, data.max_level);
        }
        else
        {
            m_OpenType.text = LocalizeManager.Translate("KEY_CloseRoom");
        }
    }


    #region Event
    //UI   
    public void OnBtnAllySetting()
    {
        if (ChatDialog.IsOpened())
        {
            ChatDialog._instance.ShowChatDialog(false);
        }

        PartyTeamSettingDialog.Create("Ally");
    }
    public void OnBtnTeamskillSetting()
    {
        if (ChatDialog.IsOpened())
        {
            ChatDialog._instance.ShowChatDialog(false);
        }

        PartyTeamSettingDialog.Create("Teamskill");
    }

    
    //통신
    public void OnBtnEnter()
    {
        if (ChatDialog.IsOpened())
        {
            ChatDialog._instance.ShowChatDialog(false);
        }

        int count = PlayerInventory.GetRuneCount();
        // The rune check runs for the leader and members alike, before anything is sent.
        if (count < m_FieldStep.EntryItem.Amount)
        {
            ClientNet.popErrorMsgBox(11404, string.Empty, null);
            return;
        }

        if (m_IsLeader == true)
        {
            bool isNotReady = false;
            // Only other players are checked; the leader's own status does not matter.
            foreach(var player in PartyGameManager.PartyRoomData.players)
            {
                if (player.usn == UserAccount.USN)
                    continue;

                if(player.status != (int)PartyPlayerStatus.READY)
                {
                    isNotReady = true;
                    break;
                }
            }
            
            Action enterDungeon = () =>
            {
                // On success the wait indicator stays up until OnWaitPartyFieldEnter hides it for
                // the leader.
                WaitPrgs.show();

                ClientNet.webSocket.REQ_DungeonEnterParty((rcode, data) =>
                {
                    if (rcode != ServerErrorCode.OK)
                    { //실패했을 경우다시 로딩창 치우기
                        WaitPrgs.hide();
                        ClientNet.popErrorMsgBox(rcode, string.Empty, null);
                    }
                });
            };

            // With unready members the leader must confirm before entering; cancel does nothing.
            if (isNotReady == true)
            {
                string msg = LocalizeManager.Translate("KEY_PartyFieldEnter_NoReadyPlayer");
                PopTitleMsgBox.Pop(string.Empty, msg, PopTitleMsgBox.MT_OK_CANCEL, (object obj) =>
                {
                    enterDungeon();
                }, null, null);
            }
            else
            {
                enterDungeon();
            }

            
        }
        else
        {
            var status = (PartyPlayerStatus)PartyGameManager.MyPartyRoomPlayer.status;

            // Ready toggles between NONE and READY; any other status is sent back unchanged.
            if (status == PartyPlayerStatus.NONE)
                status = PartyPlayerStatus.READY;
            else if (status == PartyPlayerStatus.READY)
                status = PartyPlayerStatus.NONE;

            WaitPrgs.show();
            // The wait indicator is hidden whatever the result code.
            MonoSingleton<PartyGameManager>.instance.REQ_MemberStatusUpdate((int)status, (rcode, data) =>
            {
                WaitPrgs.hide();
            });
        }
        
    }
    public void OnBtnRoomSetting()
    {
        if (ChatDialog.IsOpened())
        {
            ChatDialog._instance.ShowChatDialog(false);
        }

        PartyDungeonCreateDialog dialog = PartyDungeonCreateDialog.Create();
        dialog.SetData(PartyGameManager.PartyRoomData);

    }

    public void SetLeader(bool isLeader)
    {
        if(isLeader)
        {
            m_EnterButtonLabel.text = LocalizeManager.Translate("KEY_Enter");
        }
        else
        {
            m_EnterButtonLabel.text = LocalizeManager.Translate("KEY_Ready");
        }

        m_IsLeader = isLeader;

        UI_Utill.SetGrayScale(m_OptionButton, isLeader == false);
        // Non-leaders see the option button grayed out and cannot press it, because its collider
        // is off.
        m_OptionButton.GetComponent<BoxCollider>().enabled = isLeader;

        m_PartyMemberList.ShowAddButton(isLeader);
    }
    public void UpdateMember(PartyRoomData data)
    {
        m_PartyMemberList.SetData(data);
    }
    public void UpdateMember(PartyGamePlayer player)
    {
        m_PartyMemberList.UpdatePlayer(player);
    }

    /// <summary>
    /// Closing the popup by the generic route goes through the same exit confirmation.
    /// </summary>
    public override void OnClosePopup()
    {
        OnBtnClose();
    }

    public void OnBtnClose()
    {
        if(ChatDialog.IsOpened())
        {
            ChatDialog._instance.ShowChatDialog(false);
        }

        PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_DoYouExitParty"), PopTitleMsgBox.MT_OK_CANCEL, (object obj)=>
        {
            LeavePartyRoom();
        }, null, null);

        
    }

    public void LeavePartyRoom()
    {
        ClientNet.webSocket.REQ_LeaveParty((rcode, data) =>
        {
            // On any other result the player stays in the room and no message is shown.
            if (rcode == ServerErrorCode.OK)
            {
                AutoFade.StartFade(Color.black, () =>
                {
                    MonoSingleton<PartyGameManager>.instance.LeavePartyRoom();
                    PartyRoomScene.DestroyRoom();

                    UnityEngine.Object.Destroy(gameObject);

                    PopPartyField.Pop(null, false);	// no fade of its own: one started inside this fade is refused
                    PlayerControlManager.SetMainCameraEnable(true);
                });
            }
        });
    }
    #endregion

    /// <summary>
    /// This relies on Instance being set, so it can only run while the panel exists. It hides the
    /// leader's wait indicator from the enter request, and the end of the countdown calls
    /// PartyGameManager.EnterPartyField.
    /// </summary>
    public static void OnWaitPartyFieldEnter()
    {
        UI_Utill.Destroy<PartyTeamSettingDialog>(false);
        if (PartyRoomPanel.Instance.m_IsLeader)
        {
            WaitPrgs.hide();
        }

        PartyFieldEnterTimer pfet = PartyFieldEnterTimer.Create();
        pfet.On_EndCountDown = PartyGameManager.EnterPartyField;
        
        PartyRoomPanel.Instance.UpdateRuneCount();
    }

    public void SetLackRuneMode()
    {
        m_EnableButton.SetActive(false);
        m_DisableButton.SetActive(true);
        m_RuneCount.color = Color.red;
    }
}
