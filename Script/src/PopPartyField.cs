/*
 * Shows the party dungeon world map as a full-screen popup. It hides the lobby, the nickname
 * labels and the main camera on open, and restores them on close. Pop creates the popup and asks
 * the server for the field list. SetData turns the reply into RecvPartyFieldInfo records, pushes
 * each into its matching world button and keeps them for later lookups. A room number, typed on
 * the native numeric keyboard or in the RoomEnterInputUI child, is parsed, the party service is
 * entered and the room is joined over the websocket. After a fade, the popup waits for the party
 * room scene before destroying itself.
 */
using UnityEngine;
using System;
using System.Collections;
using fastJSON;
using System.Collections.Generic;

/// <summary>
/// Filled by FillObject from one entry of the field list reply, so the field names follow the
/// server's JSON keys.
/// </summary>
public class RecvPartyFieldInfo {
    public bool is_open;
    public string party_field_id;
    public int last_step;
    public List<int> weekly = new List<int>();
}

public class PopPartyField : A2X_Full_Popup {
    public UIScrollView             m_scrollView;
    public UIWidget                 m_ScrollArea;
    public UITexture                m_WorldMap;
 
    public List<WorldButton>        m_WorldButtons = new List<WorldButton>();

    private bool                    m_IsDrag;
    private int                     m_ScrollMoveableX;
    private fastJSON.JsonData       m_JoinData;
    private List<RecvPartyFieldInfo> m_RecvPartyFieldInfos = new List<RecvPartyFieldInfo>();

    public static void Pop(MonoBehaviour under = null, bool isFade = true, Action onRecv = null) {
        string prefabPath = "Prefabs/In_Asset/UI/Party/PopPartyField";

        // Raises the new popup's panel depth one step above the caller's, then requests the field
        // list with SetData as the reply handler.
        Action<PopPartyField> action = (pop) => {
            if(under != null){
                UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject, 1, true);
            }
            ClientNet.webServer.REQ_PartyFieldList(pop.SetData);
        };
        
        // With fade, the action is handed to AddFullUI; without it, the popup is added and the
        // action runs at once.
        if(isFade == true){
            AddFullUI<PopPartyField>(prefabPath, action, true);
        }
        else {
            action( AddUI<PopPartyField>(prefabPath, true) );
        }

        // onRecv runs right after the popup is requested, not when the field list arrives.
        if(onRecv != null) {
            onRecv();
        }
    }
    
    /// <summary>
    /// Maps a button's list position to the digit in its texture names: 0→3, 1→1, 2→7, 3→4, 4→5.
    /// Any other index logs an error and returns -1.
    /// </summary>
    int ConvertWorldButtonTextureIndex(int nIndex) {
        if(nIndex == 0) {
            return 3;
        }
        else if(nIndex == 1) {
            return 1;
        }
        else if(nIndex == 2) {
            return 7;
        }
        else if(nIndex == 3) {
            return 4;
        }
        else if(nIndex == 4) {
            return 5;
        }
        A2X.LogError("ConvertWorldButtonTextureIndex error : " + nIndex);
        return -1;
    }

    void Awake() {
        PlayerControlManager.SetMainCameraEnable(false);
        Label_Nickname.Show(false);
        LobbyUIPanel.SetVisible(false);

        m_WorldMap.mainTexture = ResourceDB.GetTextureData("map_bg04");

        for(int i = 0; i < m_WorldButtons.Count; ++i) {
            int textureIndex = ConvertWorldButtonTextureIndex(i);
            // For example, button 2 loads "map_land07" and "map_select07". An index past 4 would
            // build a name ending in "0-1".
            m_WorldButtons[i].m_Texture.mainTexture = ResourceDB.GetTextureData("map_land0" + textureIndex.ToString());
            m_WorldButtons[i].m_Grow.mainTexture = ResourceDB.GetTextureData("map_select0" + textureIndex.ToString());
            m_WorldButtons[i].On_Click = OnClickWorldBtn;
        }

        m_scrollView.onDragStarted = StartDrag;
        m_scrollView.onStoppedMoving = EndDrag;
        // This is the scroll area's width minus 1280; a 2560-wide area gives 1280.
        m_ScrollMoveableX = m_ScrollArea.width - 1280;
    }

    protected override void OnDestroy() {
        AutoMoveManager.StopAll(false);
        base.OnDestroy();
    }

    public override void OnClosePopup() {
        Close(true);
    }

    public void OnClickTown() {
        Close(false);
    }

    /// <summary>
    /// Everything runs after the fade-out finishes: the state hidden in Awake is restored and the
    /// popup is destroyed. The field menu reopens only when the popup is closed through
    /// OnClosePopup, not through OnClickTown.
    /// </summary>
    void Close(bool isShowFieldMenu) {
        Fade_Close(() => {
            UI_Utill.UnloadUnusedAssetsGC();
            Label_Nickname.Show(PopGameOptionLobby.showNickName);
            LobbyUIPanel.SetVisible(true);
            PlayerControlManager.SetMainCameraEnable(true);
            Destroy(gameObject);
            
            if(isShowFieldMenu) {
                PopFieldMenu.Pop();
            }
        });
    }

    public void OnClickWorldBtn(WorldButton button) {
        int                 ui = (int)button.transform.localPosition.x;
        int                 sx = 0 + ui;
        float           scroll = (float)(sx) / (float)m_ScrollArea.width;
        float           scroll2 = (float)(sx) / (float)m_ScrollMoveableX;
        if(scroll2 > 1) {
            sx = m_ScrollMoveableX;
        }
        else if(scroll2 < 0) {
            sx = 0;
        }

        // Find returns null if no record with this id has arrived, and that null is passed on to
        // the dialog.
        RecvPartyFieldInfo info = m_RecvPartyFieldInfos.Find((w) => w.party_field_id == button.FieldId);
        PartyDungeonInfoDialog.Create(info);
    }

    public void SetData(int rcode, JsonData data) {
        // Every id in the reply must match some button's FieldId, or fieldData is null. Records
        // are appended, so a second reply adds duplicates, and lookups by id use the first match.
        foreach(JsonData info in data.ListData) {
            RecvPartyFieldInfo fieldInfo = new RecvPartyFieldInfo();
            info.FillObject(fieldInfo);

            string id = info.GetString("party_field_id");
            WorldButton fieldData = m_WorldButtons.Find((w) => w.FieldId == id);
            fieldData.SetData(fieldInfo);
            m_RecvPartyFieldInfos.Add(fieldInfo);
        }
    }

    void Update() {
        if(m_IsDrag) {
        }
    }

    void StartDrag() {
        m_IsDrag = true;
    }

    void EndDrag() {
        m_IsDrag = false;
    }

    void UpdateDrag() {
        
    }

    // 룸 번호 입력 버튼
    public void OnClickRoomEnter() {
        TouchScreenKeyboard.hideInput = false;
        TouchScreenKeyboard keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.NumberPad);
        StartCoroutine(WaitIntputKeyboard(keyboard));
    }

    /// <summary>
    /// Polls once per frame. Only a finished entry joins a room; closing or cancelling the keyboard
    /// ends the loop without entering, and only the finished path sets hideInput back to true.
    /// </summary>
    private IEnumerator WaitIntputKeyboard(TouchScreenKeyboard keyboard) {
        while(true) {
            if(keyboard.done) {
                string inputNumber = keyboard.text;
                EnterPartyRoom(inputNumber);

                TouchScreenKeyboard.hideInput = true;
                break;
            }
            else if (keyboard.active == false)  // 키보드 닫힘 처리
            {
                break;
            }
            else if (keyboard.wasCanceled) //키보드 취소버튼 처리
            {
                break;
            }

            yield return null;
        }
    }

    // 룸번호 입력후 입장
    public void OnBtnRoomNumberEnter() {
        Transform roomEnterInputUI = transform.Find("RoomEnterInputUI");
        UIInput roomNumberInput = roomEnterInputUI.GetComponentInChildren<UIInput>();
        EnterPartyRoom(roomNumberInput.value);
        // The panel is hidden right after the join starts; EnterPartyRoom does not wait for the
        // result.
        roomEnterInputUI.gameObject.SetActive(false);
    }

    // 룸번호 입력 창 취소
    public void OnBtnCancelInputRoomNumber() {
        Transform roomEnterInputUI = transform.Find("RoomEnterInputUI");
        roomEnterInputUI.gameObject.SetActive(false);
    }

    private void EnterPartyRoom(string strRoomNumber) {
        int roomNumber;
        // TryParse rejects empty, non-numeric and out-of-range text, which gets a localized error
        // box. For example, "0042" parses as 42.
        if(int.TryParse(strRoomNumber, out roomNumber)) {
            EnterPartyRoom(roomNumber);
        }
        else {
            string msg = LocalizeManager.Translate("KEY_InvalidEnterRoomNumber");
            PopTitleMsgBox.Pop(string.Empty, msg);
        }
    }

    private void EnterPartyRoom(int roomNumber) {
        WaitPrgs.show();
        // The wait spinner stays up through both steps. It is hidden here if the service refuses,
        // or in OnEnterRoom after the join reply.
        PartyGameManager.EnterPartyService((isEnter) => {
            if(isEnter) {
                // Joins with the hero's level and an empty string as the third argument, with
                // OnEnterRoom handling the reply.
                ClientNet.webSocket.REQ_JoinParty(roomNumber, PlayerHeros.Level, string.Empty, OnEnterRoom);
            }
            else {
                WaitPrgs.hide();
            }
        });
    }

    private void OnEnterRoom(int rcode, JsonData data) {
        if(rcode == 0) {
            A2X.LogWarning("파티 참여 성공 : " + data.ToDecodeString());
            MonoSingleton<PartyGameManager>.instance.JoinPartyRoom(data);

            Color color = Color.black;
            Func<IEnumerator> func = WaitPartyRoom;
            // Starts a black fade through AutoFade that runs WaitPartyRoom.
            AutoFade.StarDelayFade(0f, 0.15f, 0.15f, color, func);
        }
        else {
            A2X.LogWarning("파티 참여 실패 : " + data.ToDecodeString());
            ClientNet.popErrorMsgBox(rcode);
        }

        WaitPrgs.hide();
    }

    /// <summary>
    /// Shows nicknames again but keeps the lobby panel and main camera off for the room scene. It
    /// then checks every 0.1 seconds until PartyRoomScene.Instance exists before destroying the
    /// popup, and OnDestroy then stops AutoMoveManager.
    /// </summary>
    private IEnumerator WaitPartyRoom() {
        Label_Nickname.Show(PopGameOptionLobby.showNickName);
        LobbyUIPanel.SetVisible(false);
        PlayerControlManager.SetMainCameraEnable(false);

        PartyRoomScene.ExistCheckAndAction(null);

        while(PartyRoomScene.Instance == null) {
            yield return new WaitForSeconds(0.1f);
        }

        Destroy(gameObject);
    }
}
