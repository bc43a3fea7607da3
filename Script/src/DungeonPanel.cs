/*
 * Runs the dungeon and field HUD as a single instance that Create loads once from a prefab, and
 * Start calls Init to set up the UI for instance dungeons, party games or default fields. Start
 * also queues the scenario popup, tutorials, the inventory-shortage popup and the El guide through
 * EventManager listeners. Each of these listeners removes itself on its first event, so every step
 * runs once after the popup before it closes. SetBattleMode hides the panel during battle and
 * moves the gain-item display under BattlePanel. Open-field event icons are kept in m_EventIcons,
 * and while in an open field their records are mirrored into
 * PopOpenFieldCharge.recvOpenFieldInfo.events.
 */
using UnityEngine;
using System.Collections.Generic;
using Dalsanex.Net.Constants;
using fastJSON;
using Facebook.Unity;

#region Battle Item UI (드랍아이템, 골드 획득 표시) 위치
//여러 상황에서 Battle Item UI의 위치가 바뀌야 한다. 배틀때, 또 파티게임때,,, 해당 상황에서 Battle Gain Item의 위치를 바꾸는 코드
#endregion

/// <summary>
/// Battle 작업 주의!
/// 현재 UI루트에 달려있는 BattlePanel을 이용하여 전투UI를 띄우고있는데
/// 던전의 구조가 복잡하다보니 여러씬, 이미지 로딩, 페이드인 등등 시간의 제약상에 의존하는 부분이 많이있어
///따라서 DungeonPanel을 PlayerTown처럼 로드-UI초기화-Active의 느낌으로 싱글톤 UI로 바꾸고
/// 이후 파티던전이나 공개필드같은 모드에 따른 처리를 하고 추가되는 UI는 각각 모드별로 ch.을 만들어 넣어준다.
/// </summary>

public class DungeonPanel : A2X_UI_Base
{
	/// <summary>
	/// Set only by Create and read by other classes, such as FieldNameUI, to reach the panel.
	/// </summary>
	public static DungeonPanel Instance = null;

	/// <summary>
	/// Event icons created by AddOpenFieldEvent; FindFreeFieldEventIcon searches this list by event
	/// type and skips inactive icons.
	/// </summary>
	private List<FreeFieldEventIcon> m_EventIcons = new List<FreeFieldEventIcon>();
	[HideInInspector]
	public ChatDialog m_ChatDialog;
	[HideInInspector]
	public FieldQuestPanel m_FieldQuestPanel;

	public GameObject m_BattleGainItemUI;
	public GameObject m_BattleGainItemDummy;

    //공개필드의 BattleGainItemUI UI - it
	public GameObject m_BattleGainItemDummyOpenField;

	public GameObject m_ElButton;
	public GameObject m_ElNotifyWindow_Dummy;
	[HideInInspector]
	public ElNotifyPanel m_ElNotifyPanel;


	public UIButton m_btnOption;
	public DigToolItemsUI m_DigToolItemsUI;
	public UIButton m_BtnFollow;
	public UIToggle m_TogglePermitIntrude;
	public UIButton m_BtnRevive;

	//비전투 이벤트 - it
	public UIGrid m_FieldEventIconGrid;
	public GameObject m_FieldEventIconTemplete;
	
	public FieldBossGauge m_FieldBossGauge;

    public UILabel m_lblToDoCount = null;

    //공개필드의 인벤카운트 UI - it
    public UILabel m_lblOpenFieldInvenCount = null;
    public UISprite m_sprOpenFieldBag = null;


	/// <summary>
	/// Last value given to SetBattleMode, so a repeated call with the same value does nothing; the
	/// scenario-popup listener in Start also reads it so it doesn't re-show the panel during a
	/// battle.
	/// </summary>
	bool m_IsBattleMode = false;
	private PartyMemberList m_PartyMemberList = null;	//파티원 아이콘들
	/// <summary>
	/// Cached by OnFieldStateChange so that a party member list created later in Init still gets a
	/// state that arrived before it.
	/// </summary>
	private Dalsanex.Net.Constants.FieldState m_FieldState = FieldState.NONE;	//필드상태

    /// <summary>
    /// Returns the existing instance if there is one, so repeated calls never load a second copy of
    /// the prefab.
    /// </summary>
    public static DungeonPanel Create()
    {
        if (DungeonPanel.Instance == null)
            DungeonPanel.Instance = A2X_UI_Base.AddUI<DungeonPanel>("Prefabs/In_Asset/UI/Dungeon/panelDungeon");

        return Instance;
    }

    void Awake()
    {
        UseBackKey = false;
		// The subscription is paired with the Unsubscribe in OnDestroy; removing either leaves the
		// back key bound to a destroyed panel or never bound.
		BackKeyManager.Subscribe(BackKeyManager.BackKeyAction.ShowPopup_EscapeDungeon, OnClick_Option);
		m_lblToDoCount.gameObject.SetActive(false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        EventManager.dispatchEvent("DungeonPanel_OnEnable", null);
    }

	void Start ()
	{
		// Must run first: ElGuideinit, called later in Start or from the listeners, uses
		// m_ElNotifyPanel, which Init creates.
		Init();

		PopScenarioScript popScenariopopUI = null;
		//  regen popup 에 QuestManager.m_curQuestInfo가 ullable하게 되어 있는데
		//변수를  null로 override하는 코드 라인이 있어서 이 if문을 넣음.
		if (null != QuestManager.m_curQuestInfo && true == StringExtension.IsNullOrEmpty(PlayerHeros.PrevUncompleteQuest_ID))
		{
			//기연-바닐라 던전 진입시 || 워큐(싱게임) 진입시

			if (HelpBattleScene.Instance == null && SceneHistoryManager.GetPrevScene() != "HelpBattleScene")
			{
				//기연중이 아닌경우..자신의 진행중인 퀘스트의 REGEN노드면 기연팝업 띄우기
				//기연팝업 띄우기는 DungeonScene에서 LoadStageSync 이후 일어나야한다.
				if (QuestManager.m_progressQuestInfo != null)
				{
					popScenariopopUI = PopScenarioScript.Pop(QuestManager.m_curQuestInfo, "Regen");
				}

				//기연 팝업 제거 이후에 ElGuide 쓰게하려고 처리
				if (popScenariopopUI != null)
				{
					// The panel stays hidden while the scenario popup is open; the listener below
					// shows it again, but only if no battle started in the meantime.
					this.gameObject.SetActive(false);

					EventManager.addEventListener("PopScenarioScript destroy", delegate(ZEvent e){
						EventManager.removeEventListener(e);
						
						if (!m_IsBattleMode)
							this.gameObject.SetActive(true);
						
						// m_progressQuestInfo needs no null check here because this listener is
						// only added when the popup was created, and that required
						// m_progressQuestInfo to be non-null.
						if (QuestManager.m_progressQuestInfo.quest_id == "QS_0004")
						{
							TutorialManager.TutorialStart("intrusion", true);
                        }
                        else if (QuestManager.m_progressQuestInfo.quest_id == "QS_0007")
						{
							TutorialManager.TutorialStart("attribute", true);
                        }
                        else if (QuestManager.m_progressQuestInfo.quest_id == "QS_0008")
						{
							TutorialManager.TutorialStart("zoomInOut", true);
                        }
					});
				}
				else if (QuestManager.m_progressQuestInfo != null && QuestManager.m_progressQuestInfo.quest_id == "QS_0004")
				{
					// With no scenario popup, the tutorial starts right away; only QS_0004 and
					// QS_0007 are handled on this path.
					TutorialManager.TutorialStart("intrusion", true);
                }
                else if (QuestManager.m_progressQuestInfo != null && QuestManager.m_progressQuestInfo.quest_id == "QS_0007")
				{
					TutorialManager.TutorialStart("attribute", true);
                }
			}
		}

		UpdateReviveBtn();

		//- 공개필드 던전오버플로우 처리
		if (PlayerOpenFieldInventory.OverflowList.Count > 0)
		{
			
			//가디언 초반 클리어 전에는..던전에 처음 진입하면 팝업이 넘 많다. 먼가 넘 길다
			//던전에 처음진입하자마자 타이틀 창이 생기고, 그 다음에 인벤 축갈 창이 생기고,
			//그다음에 가디언 팝업이 생기는데,, 가디언팝업후에 마지막으로 보여지는 팝업 타이틀 후로 인벤 축갈 창으로 바꾼다.
			if (false == DungeonScene.Instance.is_return_from_help && false == DungeonScene.Instance.is_return_from_instance_dungeon)
			{
				// On a normal entry the shortage popup opens at once; on return from help or an
				// instance dungeon it waits until the dungeon title popup closes.
				PopOpenFieldInvenShortage.Pop(null);
			}
			else
			{
				EventManager.addEventListener("PopDungeonTitle destroy", delegate(ZEvent e){
					EventManager.removeEventListener(e);
					PopOpenFieldInvenShortage.Pop(null);
				});
			}
			EventManager.addEventListener("PopOpenFieldInvenShortage destroy", delegate(ZEvent e){
					EventManager.removeEventListener(e);
					// The El guide waits for the shortage popup to close, so it doesn't start
					// while that popup is on screen.
					ElGuideinit();
				});
			
		}
		else
		{
			//기연 뜬상태라면 기연 제거후에 ElGuide 제대로 보여지게!!
			if (null != popScenariopopUI)
			{
				EventManager.addEventListener("PopScenarioScript destroy", delegate(ZEvent e){
						EventManager.removeEventListener(e);
						// Same deferral for the scenario popup: the guide starts only after that
						// popup is destroyed.
						ElGuideinit();
						});
			}
			else
			{
				ElGuideinit();
			}
		}
		RedDotMgr.UpdateList(this);




		A2X.Log("DungeonPanelStart");
	}

	public void UpdateReviveBtn()
	{
		// The revive button is shown only when some party member is dead and this is not a party
		// game.
		if (PlayerHeros.partyGroup.isHaveDie() && PartyGameManager.IsPartyGame == false)
		{
			m_BtnRevive.gameObject.SetActive(true);
		}
		else
		{
			m_BtnRevive.gameObject.SetActive(false);
		}
	}

    public void UpdateToDoCount()
    {
        // Only refreshes the red dot on the El button; m_lblToDoCount is hidden in Awake and never
        // changed here.
        RedDotMgr.UpdateRedDot(m_ElButton);
    }

	/// <summary>
	/// Picks one of three layouts: instance dungeon (boss gauge on, El button off), party game
	/// (member list on, El, follow and intrude controls off), or default field (El notify panel and
	/// El button on, boss gauge off).
	/// </summary>
	public void Init()
	{
		m_ChatDialog = ChatDialog.Create();

		//공개 필드에서 생성하지말자!
		//공개필드 인스턴스 필드는 로딩하다가 DungeonScene이 GameObject단위에서 destroy되는데,, 싱글톤이 초기화가 안되서 그러는듯,,,
		if (QuestManager.m_curQuestInfo != null && PartyGameManager.IsPartyGame == false)
		{
			// The field quest panel is made only when there is a current quest, it is not a party
			// game, and a DungeonScene instance exists.
			if (DungeonScene.Instance != null)
				m_FieldQuestPanel = FieldQuestPanel.Create();	// 날라가기전... 즉시 등록.. 필드퀘스트 패널을 생성하니 들어가면서? 함. 동네 나갔다가 돌아온담에 생김.


		}
		if (DungeonScene.IsInstanceDungeon)
		{
			m_FieldBossGauge.gameObject.SetActive(true);
			m_ElButton.SetActive(false);
		}
		else if (PartyGameManager.IsPartyGame)
		{
			m_PartyMemberList = PartyMemberList.Create(this.transform);
			m_PartyMemberList.SetData(PartyGameManager.PartyRoomData, false);
			if (m_FieldState != Dalsanex.Net.Constants.FieldState.NONE)
			{
				m_PartyMemberList.UpdateFieldState(m_FieldState);
			}
			m_ElButton.SetActive(false);
			m_BtnFollow.gameObject.SetActive(false);
			m_TogglePermitIntrude.gameObject.SetActive(false);
			m_FieldBossGauge.gameObject.SetActive(true);
		}
		else // Default Field
		{
			// The real notify panel takes the dummy's local position; the dummy is then destroyed
			// and the field is repointed, so afterwards m_ElNotifyWindow_Dummy refers to the live
			// panel.
			m_ElNotifyPanel = ElNotifyPanel.Create(this.gameObject);
			m_ElNotifyPanel.transform.localPosition = m_ElNotifyWindow_Dummy.transform.localPosition;
			
			Destroy(m_ElNotifyWindow_Dummy);
			m_ElNotifyWindow_Dummy = m_ElNotifyPanel.gameObject;

			m_FieldBossGauge.gameObject.SetActive(false);
			m_ElButton.SetActive(true);
			
		}
		// Mirrors the account option into the toggle; because the values then match,
		// OnTogglePermitIntrude sends no request if this assignment triggers it.
		m_TogglePermitIntrude.value = PlayerHeros.Account.option.is_intrude_deny;


		//- 비전투이벤트 세팅
		SetOpenFieldEvent();




		//-공개필드면 인벤토리 추가되니까 UI변화 필요.
		UpdateOpenFieldBag();
		

		if (DungeonScene.IsOpenField)
		{
			// In an open field the gain display is refilled from the open-field inventory totals,
			// and then the bag's gold and elite points are zeroed. For example, 500 gold in the
			// open-field inventory shows as 500, and inven_bag.gold becomes 0.
			m_sprOpenFieldBag.gameObject.SetActive(true);
				//BattleGainItem UI 재세팅(도로 다시 채워줌)
				DropItemSet(BattleGainItemUI.ItemTypes.Gold, PlayerOpenFieldInventory.Gold);
				DropItemSet(BattleGainItemUI.ItemTypes.ElitePoint, PlayerOpenFieldInventory.ElitePoint);
			//올라갔던 인벤 비워줌... (이동하면 hp온 얻어서이므로,,,값도 리셋해줘야한다.)

			PlayerHeros.Account.inven_bag.gold = 0;
			PlayerHeros.Account.inven_bag.elite_point = 0;
		}
		else
		{
			m_sprOpenFieldBag.gameObject.SetActive(false);
		}


		
		//전투 드랍표시 / 판다연못에서 낚기
		m_DigToolItemsUI.gameObject.SetActive(true);

		//비전투 AnnounceUI는 판다 연못옆 표시창으로 이동
        //드랍된 갯수, 소서작기 킬갯수.. 골드획득개수는 판다연못옆 표시창으로 들어간다.
		UpdateBattleGainItemUIPosition(false);


	}
	/// <summary>
	/// Acts only in default fields: it clears the "Field" wait timer and then starts the guide
	/// system if the notify panel exists.
	/// </summary>
	public void ElGuideinit()
	{
		if (DungeonScene.IsInstanceDungeon == false && PartyGameManager.IsPartyGame == false)
		{
			GuideData.ClearWaitTimer("Field");
			if( null != m_ElNotifyPanel)
				m_ElNotifyPanel.m_GuidSystem.Init();
		}
	}
	/// <summary>
	/// Reads each entry of the map's "events" array as a type plus a left_time in seconds and
	/// passes them to AddOpenFieldEvent; nothing happens if the map data or the key is missing.
	/// </summary>
	public void SetOpenFieldEvent()
	{
		if(RandomTile.ms_MapDataJson != null && RandomTile.ms_MapDataJson.ContainsKey("events"))
		{
			JsonData jsonEvents = RandomTile.ms_MapDataJson.GetArray("events");
			foreach(JsonData jsonData in jsonEvents.ListData)
			{
				string type = jsonData.GetString("type");
				int leftTime = jsonData.GetInt("left_time");
				AddOpenFieldEvent(type, leftTime);
			}
		}
	}
	/// <summary>
	/// Reuses the open-field record for this type if there is one; otherwise it makes a new record,
	/// which is added to the shared list only in an open field. A second call with the same type
	/// updates the existing record and icon instead of adding a new one.
	/// </summary>
	public void AddOpenFieldEvent(string type, int leftTime)
	{
		RecvFreeFieldEvent freeFieldEventInfo = null;
		if(DungeonScene.IsOpenField)
		{
			freeFieldEventInfo = PopOpenFieldCharge.recvOpenFieldInfo.GetEvent(type);
		}
		if(freeFieldEventInfo == null)
		{
			A2X.Log("fieldEvent 추가 됨.." + type);
			freeFieldEventInfo = new RecvFreeFieldEvent();
			freeFieldEventInfo.type = type;
			freeFieldEventInfo.sec = leftTime;
			if(DungeonScene.IsOpenField)
			{
				PopOpenFieldCharge.recvOpenFieldInfo.events.Add(freeFieldEventInfo);
			}
			
		}
		freeFieldEventInfo.sec = leftTime;
		FreeFieldEventIcon eventIcon = FindFreeFieldEventIcon(type);
		if(eventIcon == null)
		{
			// No icon exists for this type yet, so one is cloned from the template into the grid,
			// and the grid reposition is delayed by 0.2 seconds.
			GameObject icon = NGUITools.AddChild(m_FieldEventIconGrid.gameObject, m_FieldEventIconTemplete);
			icon.SetActive(true);
			
			DelayedCall.delayCall(0.2f, m_FieldEventIconGrid.Reposition);
			
			eventIcon = icon.GetComponent<FreeFieldEventIcon>();
			BaseIcon.AddIconEffect(icon);
			m_EventIcons.Add(eventIcon);
			
		}
		eventIcon.SetData(freeFieldEventInfo);
		
	}
	/// <summary>
	/// Does nothing if no active icon has this type; otherwise it removes the record from the
	/// open-field list, plays the icon effect, drops the icon from m_EventIcons and destroys it.
	/// </summary>
	public void RemveOpenFieldEvent(string type)
	{
		FreeFieldEventIcon eventIcon = FindFreeFieldEventIcon(type);
		if(eventIcon != null)
		{
			if(DungeonScene.IsOpenField)
			{
				PopOpenFieldCharge.recvOpenFieldInfo.events.Remove(eventIcon.m_recvEventInfo);
			}
			BaseIcon.AddIconEffect(eventIcon.gameObject);
			m_EventIcons.Remove(eventIcon);
			GameObject.Destroy(eventIcon.gameObject);
			DelayedCall.delayCall(0.2f, m_FieldEventIconGrid.Reposition);
		}
	}
	/// <summary>
	/// Returns the first active icon whose record type matches, or null if none does.
	/// </summary>
	private FreeFieldEventIcon FindFreeFieldEventIcon(string type)
	{
		foreach(FreeFieldEventIcon freeFielEventIcon in m_EventIcons)
		{
			if(freeFielEventIcon.gameObject.activeSelf == false) continue;
			if(freeFielEventIcon.m_recvEventInfo.type != type) continue;
			return freeFielEventIcon;
		}
		return null;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		BackKeyManager.Unsubscribe(BackKeyManager.BackKeyAction.ShowPopup_EscapeDungeon, OnClick_Option);

	}
	


	// Update is called once per frame
	void LateUpdate ()
	{

	}

	public void OnClick_Option()
	{
		// Ignored while a battle is running.
		if (BattleManager.IsBattle)
			return;

		PopMenu popMenu = PopMenu.Pop(null);
	}

	public void OnClick_Follow()
	{
		if (BattleManager.IsBattle)
			return;

		PopNewMeetHero.Pop(this);		// 함께 뛸 캐릭 정보 보여주기
	}

	/// <summary>
	/// The order matters: UpdateBattleGainItemUIPosition reparents the gain UI under BattlePanel
	/// before this object is deactivated, so the gain UI stays visible in battle. When leaving
	/// battle, the quest panel data is refreshed as it is shown again.
	/// </summary>
	public void SetBattleMode(bool on)
	{
		if (m_IsBattleMode == on)
			return;

		if (m_ChatDialog != null)
		{
			m_ChatDialog.gameObject.SetActive(!on);
		}
		else
		{
			A2X.LogError("m_ChatDialog != null");
		}

		if(m_FieldQuestPanel != null)
		{
			//전투시 키고 끌 때, 퀘스트 정보 UI는 재세팅안한다. 사실 어차피 전투시 퀘스트 변동은 없는거니까 ㅋ,, FieldQuestPanel은 대서사들과 퀘스트 초기화로 돌아오는 시점에서 재세팅/초기화 해준다.
			m_FieldQuestPanel.gameObject.SetActive(!on);
			if(on == false)
			{
				m_FieldQuestPanel.SetData();
			}
		}

		UpdateBattleGainItemUIPosition(on);

		this.gameObject.SetActive(!on);

		// Nicknames also need the lobby option to be on; the portal, elite, boss, party and friend
		// markers depend only on the battle state.
		HasParent<CActor, Label_Nickname>.Show(!on && PopGameOptionLobby.showNickName);
		HasParent<int, InstancePortalTag>.Show(!on);
		HasParent<int, InstanceEliteTag>.Show(!on);
		HasParent<int, FieldBossArrow>.Show(!on);
		HasParent<int, PartyMemberArrow>.Show(!on);
		HasParent<int, FriendsArrow>.Show(!on);

		m_IsBattleMode = on;
	}

	private void UpdateBattleGainItemUIPosition(bool isBattle)
	{
		BattleGainItemUI battleGainItemUI = m_BattleGainItemUI.GetComponent<BattleGainItemUI>();
		if(battleGainItemUI != null)
		{
			bool isOpenField = DungeonScene.IsOpenField;
			// An open field uses the battle-style layout even outside battle.
			battleGainItemUI.SetBattleMode(isBattle || isOpenField, isOpenField);
		}

		if(isBattle)
		{
			DropItemIcon.RemoveDropItemIcons();
			m_btnOption.gameObject.SetActive(false);
			// The gain UI moves under BattlePanel's player part at its dummy position, so it
			// survives this panel being deactivated.
			m_BattleGainItemUI.transform.parent = BattlePanel.Instance.m_PlayerPart.transform;
			m_BattleGainItemUI.transform.localPosition = BattlePanel.Instance.m_BattleGainItemDummy.transform.localPosition;
		}
		else
		{
			DropItemIcon.RemoveDropItemIcons();
			m_btnOption.gameObject.SetActive(true);
			// The gain UI returns under this panel, at the open-field dummy position or at the
			// normal dummy position.
			m_BattleGainItemUI.transform.parent = this.transform;
			if(DungeonScene.IsOpenField)
			{
				m_BattleGainItemUI.transform.localPosition = m_BattleGainItemDummyOpenField.transform.localPosition;
			}
			else
			{
				m_BattleGainItemUI.transform.localPosition = m_BattleGainItemDummy.transform.localPosition;
				if(m_FieldQuestPanel == null)
				{
					// With no field quest panel, the display is centred horizontally by setting x
					// to 0.
					Vector3 v = m_BattleGainItemUI.transform.localPosition;
					v.x = 0;
					m_BattleGainItemUI.transform.localPosition = v;
				}
			}			
		}
	}

	/// <summary>
	/// Overwrites the counter for this type, unlike DropItemAdd, which adds to it.
	/// </summary>
	public void DropItemSet(BattleGainItemUI.ItemTypes type, int value)
	{
		BattleGainItemUI battleGainItemUI = m_BattleGainItemUI.GetComponent<BattleGainItemUI>();
		battleGainItemUI.SetValue(type, value);
	}

	public void DropItemAdd(BattleGainItemUI.ItemTypes type, int value)
	{
		BattleGainItemUI battleGainItemUI = m_BattleGainItemUI.GetComponent<BattleGainItemUI>();

		battleGainItemUI.AddValue(type, value);
	}


	public void UpdateDigItem()
	{
		m_DigToolItemsUI.UpdateData();
	}

	public void OnTogglePermitIntrude()
	{
		// Only a real change to the option sets it, sends the intrude-deny request and shows a
		// notice.
		if(PlayerHeros.Account.option.is_intrude_deny != m_TogglePermitIntrude.value )
		{
			PlayerHeros.Account.option.is_intrude_deny = m_TogglePermitIntrude.value;
			ClientNet.webSocket.REQ_IntrudeDeny(PlayerHeros.Account.option.is_intrude_deny);

			if (PlayerHeros.Account.option.is_intrude_deny)
			{
				popSmallNotice.Pop(LM.Tr("KEY_IntrudeProhibit"), 2f, false, false);					// 침입불허
			}
			else
			{
				popSmallNotice.Pop(LM.Tr("KEY_IntrudeAllow"), 2f, false, false);						// 침입허가
			}
		}
	}

	public void SetFieldBossGauge(int value, int maxValue)
	{
		if(m_FieldBossGauge == null)
			return;
		// The gauge is the ratio value/maxValue, with 0 when maxValue is 0. For example, 30 of 120
		// gives 0.25.
		float gauge = 0;
		if (maxValue != 0)
		{
			gauge = (float)value / (float)maxValue;
		}
		m_FieldBossGauge.SetGauge(gauge);
	}

	public void onClickEl()
	{
		if ( null != m_ElNotifyPanel )
		{
			m_ElNotifyPanel.m_GuidSystem.Hide();
		}

		PopGuideList.Pop(null);
	}

	/// <summary>
	/// Does nothing until a bag is selected. The count includes overflow items, so 18 items plus 2
	/// overflow in a 20-slot bag shows "20/20" in red. Each call also plays a bounce scale tween.
	/// </summary>
	public void UpdateOpenFieldBag()
	{
		if(PopOpenFieldCharge.selectBag == null) return;
		
		int totalCount = PlayerOpenFieldInventory.ItemList.Count + PlayerOpenFieldInventory.OverflowList.Count;
		m_lblOpenFieldInvenCount.text = totalCount.ToString() + "/";
		m_lblOpenFieldInvenCount.text += PopOpenFieldCharge.selectBag.SlotCount;
		if(totalCount >= PopOpenFieldCharge.selectBag.SlotCount)
		{
			m_lblOpenFieldInvenCount.color = Color.red;
		}
		else
		{
			m_lblOpenFieldInvenCount.color = Color.white;
		}
		UI_Tweener.TweenScale(m_sprOpenFieldBag.gameObject, 0.6f, new Vector3(1.3f, 1.3f, 1f), Vector3.one, null, UITweener.Method.BounceIn);

        //UI 이미지
        if (PopOpenFieldCharge.selectBag.Id == "1")
        {
			m_sprOpenFieldBag.spriteName = "img_bag1";
        }
        else if (PopOpenFieldCharge.selectBag.Id == "2")
        {
            m_sprOpenFieldBag.spriteName = "img_bag2";
        }
        else
        {
			m_sprOpenFieldBag.spriteName = "img_bag3";
        }
	}

	public void onClickOpenFieldBag()
	{
		PopOpenFieldInven.Pop(this);
	}

	public void OnFieldStateChange(FieldState fieldState)
	{
		// Stored even when no member list exists, so Init can apply it later.
		m_FieldState = fieldState;
		if(m_PartyMemberList != null)
		{
			m_PartyMemberList.UpdateFieldState(fieldState);
		}
	}

	public void onClickRevive()
	{
		PopRevive.pop(null); // overall UI uses pop function defined on each script (PopNewMeetHero.Pop, PopMenu.Pop) so we shouldnt use PopupScript.Pop
	}
}
