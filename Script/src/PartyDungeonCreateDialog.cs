/*
 * Shows the popup that creates a party room for a party field, or edits the settings of an
 * existing room. Create spawns the prefab, and SetData fills in the field name and the difficulty
 * range; the PartyRoomData overload switches the dialog to edit mode and loads the room's current
 * settings. Changing the difficulty updates the rune cost label against the rune count read in
 * Awake. OnBtnCreate checks that cost, then either enters the party service and sends a create
 * request, or sends an update request. After a successful create it fades out, closes the lobby
 * field popups, and waits for the party room scene.
 */
using UnityEngine;
public class PartyDungeonCreateDialog : A2X_PopupBase
{
    public UILabel m_DungeonName;
    public UILabel m_CostRuneCount;

    public UIToggle m_OpenRoomToggle;
    public UIToggle m_CloseRoomToggle;

    public DungeonDifficultyUI m_DifficultyUI;

    public UIToggle m_LevelLimitToggle;
    public UISprite m_DisableCover;
    public A2X_Slider m_MinSlider;
    public A2X_Slider m_MaxSlider;

    private int m_HaveRuneCount;
    private PartyFieldInfo m_Info;

    /// <summary>
    /// Room visibility sent with requests; the two toggle handlers only set it while their own
    /// toggle is on.
    /// </summary>
    private bool m_isOpenRoom = true;

    /// <summary>
    /// True for a new room; SetData(PartyRoomData) sets it false, so OnBtnCreate sends an update
    /// instead of a create.
    /// </summary>
    private bool m_isCreate = true;

    public static PartyDungeonCreateDialog Create()
    {
        const string PREFAB_PATH = "Prefabs/In_Asset/UI/Party/PartyDungeonCreateDialog";
        var go = NGUIScene.AddChild(PREFAB_PATH, true);

        var dlg = go.GetComponent<PartyDungeonCreateDialog>();

        return dlg;
    }

    public static PartyDungeonCreateDialog Create(string id, int difficulty = 1)
    {
        var dlg = PartyDungeonCreateDialog.Create();
        dlg.SetData(id, difficulty);
        return dlg;
    }

    private void Awake()
    {
        m_DifficultyUI.On_ModifiedValue = this.OnChangeDifficulty;

        // The rune count is read once here, and every cost check in this dialog compares against
        // this value.
        m_HaveRuneCount = PlayerInventory.GetRuneCount();
    }

    public void SetData(string id, int difficulty = 1)
    {
        m_Info = PartyFieldData.GetData(id);
        if (m_Info != null)
        {
            m_DungeonName.text = m_Info.Name;
            // The number of steps in the field sets the highest difficulty the control allows.
            m_DifficultyUI.SetMaxDifficulty(m_Info.Steps.Count);
            m_DifficultyUI.SetDifficulty(difficulty);
        }
    }

    public void SetData(PartyRoomData data)
    {
        m_isCreate = false;
        SetData(data.party_field_id, data.difficulty);
        // Difficulty is locked while editing an existing room; only visibility and level limits
        // can be changed.
        m_DifficultyUI.SetEnable(false);
        // A public_type of 1 means an open room; every other value selects the closed toggle.
        if (data.public_type == 1)
        {
            m_OpenRoomToggle.value = true;
        }
        else
        {
            m_CloseRoomToggle.value = true;
        }

        // A level range of 0–0 means no limit, which is also what the requests send when the
        // toggle is off, so the limit toggle is only turned on when either bound is nonzero.
        if (data.min_level != 0 || data.max_level != 0)
        {
            m_LevelLimitToggle.value = true;
            m_MinSlider.SetCurrentValue(data.min_level);
            m_MaxSlider.SetCurrentValue(data.max_level);
        }
    }

    #region events

    public void OnToggleOpenRoom()
    {
        if (m_OpenRoomToggle.value)
        {
            m_isOpenRoom = true;
        }
    }

    public void OnToggleCloseRoom()
    {
        if (m_CloseRoomToggle.value)
        {
            m_isOpenRoom = false;
        }
    }

    public void OnToggleLevelLimit()
    {
        var enable = m_LevelLimitToggle.value;
        // When the limit is off, the cover sprite is shown and the slider colliders are turned
        // off, so the sliders cannot be dragged.
        m_DisableCover.gameObject.SetActive(!enable);

        EnableCollider(m_MinSlider.gameObject, enable);
        EnableCollider(m_MaxSlider.gameObject, enable);
    }

    public void EnableCollider(GameObject go, bool enable)
    {
        var cols = go.GetComponentsInChildren<Collider>();
        foreach (var col in cols)
        {
            col.enabled = enable;
        }
    }

    #endregion


    public void OnChangeDifficulty(int difficulty)
    {
        if (m_Info == null)
            return;
        var stepInfo = m_Info.GetStep(difficulty);
        if (stepInfo == null)
            return;
        m_CostRuneCount.text = stepInfo.EntryItem.Amount.ToString();
        // Shows the cost in red when the player has fewer runes than the step needs, and in white
        // otherwise.
        if (m_HaveRuneCount < stepInfo.EntryItem.Amount)
        {
            m_CostRuneCount.color = new Color(1, 0.1f, 0.1f);
        }
        else
        {
            m_CostRuneCount.color = Color.white;
        }
    }

    public void OnBtnCreate()
    {
        // The rune check is made again here because the label colour only warns the player; it
        // does not block the button.
        if (m_HaveRuneCount < m_Info.GetStep(m_DifficultyUI.Difficulty).EntryItem.Amount)
        {
            ClientNet.popErrorMsgBox((int)ResultCode.REQUIRE_MORE_QUEST_ITEM, string.Empty);
            return;
        }
        if (m_isCreate)
        {
            // The wait indicator stays up across entering the service and the create request;
            // REQ_CreateParty hides it on each of its exit paths.
            WaitPrgs.show();
            PartyGameManager.EnterPartyService(isEnter =>
            {
                if (isEnter)
                {
                    REQ_CreateParty();
                }
                else
                {
                    WaitPrgs.hide();
                }
            });
        }
        else
        {
            REQ_UpdateParty();
        }
    }

    private void REQ_UpdateParty()
    {
        var difficulty = m_DifficultyUI.Difficulty;

        // Without the level-limit toggle, both bounds stay 0, which the room data reads as no
        // limit.
        int minLevel = 0, maxLevel = 0;
        if (m_LevelLimitToggle.value)
        {
            minLevel = m_MinSlider.CurrentValue;
            maxLevel = m_MaxSlider.CurrentValue;
            // A minimum above the maximum is rejected with a message, and no request is sent.
            if (minLevel > maxLevel)
            {
                PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_LevelLimitError"), "MT_OK");
                return;
            }
        }

        ClientNet.webSocket.REQ_UpdateParty(m_isOpenRoom, difficulty, minLevel, maxLevel, (rcode, data) =>
        {
            if (rcode == 0)
            {
                // On success the dialog closes; on failure it stays open after the error box so
                // the player can try again.
                GameObject.Destroy(this.gameObject);
            }
            else
            {
                ClientNet.popErrorMsgBox(rcode, string.Empty);
            }
        });
    }

    private void REQ_CreateParty()
    {
        var id = m_Info.Id;
        var difficulty = m_DifficultyUI.Difficulty;
        int minLevel = 0, maxLevel = 0;

        if (m_LevelLimitToggle.value)
        {
            minLevel = m_MinSlider.CurrentValue;
            maxLevel = m_MaxSlider.CurrentValue;
            if (minLevel > maxLevel)
            {
                PopTitleMsgBox.Pop(string.Empty, LocalizeManager.Translate("KEY_LevelLimitError"), "MT_OK");
                // The wait indicator shown in OnBtnCreate has to be hidden here because this early
                // return skips the request callback.
                WaitPrgs.hide();
                return;
            }
        }
        var playerLevel = PlayerHeros.Level;

        ClientNet.webSocket.REQ_CreateParty(m_isOpenRoom, id, difficulty, minLevel, maxLevel, playerLevel, (rcode, data) =>
        {
            if (rcode == 0)
            {
                A2X.LogWarning("파티 생성 성공 : " + JsonDataExtension.ToDecodeString(data));                
                MonoSingleton<PartyGameManager>.instance.CreatePartyRoom(data);
                // After a successful create, the screen fades to black and WaitPartyRoom runs as
                // the fade's routine.
                AutoFade.StarDelayFade(0, 0.15f, 0.15f, Color.black, WaitPartyRoom, null);
            }
            else
            {
                A2X.LogWarning("파티 생성 실패 : " + JsonDataExtension.ToDecodeString(data));
                ClientNet.popErrorMsgBox(rcode, string.Empty);
            }
            WaitPrgs.hide();
        });
    }

    private System.Collections.IEnumerator WaitPartyRoom()
    {
        // Closes the field and dungeon popups and hides the lobby UI and main camera before the
        // party room scene loads.
        UI_Utill.Destroy<PartyDungeonInfoDialog>(true);
        UI_Utill.Destroy<PopPartyField>(true);
        UI_Utill.Destroy<PopOpenField>(true);

        Label_Nickname.Show(PopGameOptionLobby.showNickName);
        LobbyUIPanel.SetVisible(false);
        PlayerControlManager.SetMainCameraEnable(false);
        PartyRoomScene.ExistCheckAndAction();
        // Polls every 0.1 s until the party room scene exists; only then is this dialog destroyed.
        while (PartyRoomScene.Instance == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        GameObject.Destroy(this.gameObject);
    }

    public void OnBtnCancel()
    {
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Keeps min ≤ max while sliding: with min dragged to 30 and max at 20, min is set back to 20.
    /// OnChagneMaxSlider does the same from the other side.
    /// </summary>
    public void OnChagneMinSlider()
    {
        if (m_MinSlider.CurrentValue > m_MaxSlider.CurrentValue)
        {
            m_MinSlider.SetCurrentValue(m_MaxSlider.CurrentValue);
        }
    }

    public void OnChagneMaxSlider()
    {
        if (m_MaxSlider.CurrentValue < m_MinSlider.CurrentValue)
        {
            m_MaxSlider.SetCurrentValue(m_MinSlider.CurrentValue);
        }
    }

}
