/*
 * Drives a full-screen party editor: it loads the current party group into five 3D slots, lets the
 * player drag allies in and out, auto-fill by Attack, switch between groups and pick a team skill.
 * Edits go into the static working copy m_tempGrp, never straight into PlayerHeros.partyGroup.
 * UpdateTempGroup rebuilds that copy from the slots after each change. SendCurGroupInfo then sends
 * the copy to the server before the player leaves the screen, switches group or opens a detail
 * view. The live group only takes the new members once the server answers OK.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using fastJSON;
using System.Linq;
using Dalsanex.Net.Constants;

public class PopMyInfoTeamSetting : A2X_Full_Popup
{
	/// <summary>
	/// Set when the prefab first loads or on reuse, and reset to null in OnDestroy, so the next Pop
	/// loads the prefab again.
	/// </summary>
	public static PopMyInfoTeamSetting m_Instance = null;

	/// <summary>
	/// Number of slots read by index in SetCurrentTeamSlot and the auto-fill loop, so m_ModelSlots
	/// must hold at least this many entries.
	/// </summary>
	private const int m_MaxTeamMemberCount = 5;

	public A2XGrid m_TeamGrid;
	public UILabel m_TeamNameLabel;
	public UILabel m_CombatLabel;

	public UIToggle m_FriendListToggle;
	public UIToggle m_TeamSkillToggle;

	public UILabel m_lblSkillTitle;
	public TeamSkillIcon m_skillIcon;

	public TeamSettingFriendList m_TeamList;
	public TeamSettingSkillList m_SkillList;

	/// <summary>
	/// Kept sorted by local x position in UpdateTempGroup, so the list index matches the
	/// left-to-right order on screen and the index in m_tempGrp.Members.
	/// </summary>
	public List<TeamSlot3D> m_ModelSlots = new List<TeamSlot3D>();

	/// <summary>
	/// Only set through SetSkill(TeamSkill), so UpdateData does nothing until a TeamSkill has been
	/// passed in that way.
	/// </summary>
	private TeamSkill m_skill;

	/// <summary>
	/// Quest whose RequireTeam filters and orders the auto-setup candidates; null means no
	/// restriction.
	/// </summary>
	public static QuestInfo m_refQuestInfo;

	/// <summary>
	/// Working copy cloned from PlayerHeros.partyGroup in SetCurrentTeamSlot; slot edits change
	/// only this copy until SendCurGroupInfo succeeds.
	/// </summary>
	public static PartyGroup m_tempGrp;

    /// <summary>
    /// Read in Awake to open on the team skill tab instead of the friend list; reset to false in
    /// OnDestroy.
    /// </summary>
    public static bool m_StartOpenSkill = false;

	/// <summary>
	/// Reuses a live instance behind a black fade, or loads the prefab and stores it in m_Instance;
	/// in both cases on_Open then hides the other info dialogs and raises this panel above `under`
	/// or the GUI root.
	/// </summary>
	public static void Pop(MonoBehaviour under = null, QuestInfo refQuestInfo = null, System.Action onLoad = null)
	{
		m_refQuestInfo = refQuestInfo;
		System.Action on_Open = (() =>
		{
            m_Instance.DisableOtherDialog();

			if (under != null)
            {
				UI_Utill.SetPanelDepthUp(under.gameObject, m_Instance.gameObject);
            }
            else
            {
                UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, m_Instance.gameObject);
            }

            // onLoad is cleared after it runs, so the caller's callback fires once per Pop.
            if( onLoad != null ){
              onLoad();
              onLoad = null;
            }
		});

		if (m_Instance != null)
		{
			AutoFade.StartFade(Color.black, () =>
			{
				m_Instance.gameObject.SetActive(true);
				on_Open();
			});
		}
		else    A2X_Full_Popup.AddFullUI<PopMyInfoTeamSetting>("Prefabs/In_Asset/NGUI/PartyManager/PopMyInfoTeamSetting", (pop => 
		{
			m_Instance = pop;
			on_Open();
		}));
	}

	// Use this for initialization
	void Awake () {
		// Stops auto-movement and hides the player's own model while the slot models are shown.
		AutoMoveManager.StopAll(false);
        PlayerHeros.Player.ToggleVisualModel(false);

        // Both startsActive and value are set so the skill tab is selected before the toggles run
        // their first update.
        if (m_StartOpenSkill)
        {
            m_FriendListToggle.startsActive = false;
            m_FriendListToggle.value = false;
            m_TeamSkillToggle.startsActive = true;
            m_TeamSkillToggle.value = true;
        }

	}

    /// <summary>
    /// Slot actors are shown and hidden together with the popup so they don't stay visible while it
    /// is inactive.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        foreach( var teamModel in m_ModelSlots )
        {
            if( teamModel.m_Actor != null )
            {
                teamModel.m_Actor.SetActive( true );
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        foreach( var teamModel in m_ModelSlots )
        {
            if( teamModel.m_Actor != null )
            {
                teamModel.m_Actor.SetActive( false );
            }
        }
    }

	/// <summary>
	/// The slots and m_tempGrp must be filled before the friend list builds, since the list is
	/// refreshed from the same team data elsewhere.
	/// </summary>
	void Start()
	{
		// load current party groups
		SetCurrentTeamSlot();

		// set friend grid
		m_TeamList.SetData();

		// set event
		m_TeamGrid.onRepositionComplete += OnTeamReposition;

		LobbyUIPanel.ShowUserGoods("left");

        UserGoodsInfo.AdjustGoodsDepthOver(gameObject, "PopMyInfoTeamSetting destroy");

        UI_Utill.SaveLobbyPlayerPlace();

        UI_Utill.SetDragRoot(gameObject);

        EventManager.dispatchEvent("PopMyInfoTeamSetting Start", null);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Clears the statics so a later Pop doesn't reuse the old quest filter or skill-tab flag;
        // m_tempGrp is not cleared here.
        m_refQuestInfo = null;

        m_StartOpenSkill = false;

        m_Instance = null;

        // Slots are emptied before the list is cleared so their actors are released along with the
        // popup.
        foreach( var teamModel in m_ModelSlots )
        {
            teamModel.SetEmpty();
        }
        m_ModelSlots.Clear();

        UI_Utill.ClearDragRoot();

        // The lobby player is placed back only when a dungeon or continuous battle scene exists.
        if( DungeonScene.Instance != null ||
            ContinuousBattleScene.Instance != null )
        {
            UI_Utill.PlaceLobbyPlayerCharacter();
        }

        EventManager.dispatchEvent("PopMyInfoTeamSetting destroy", null);
    }

    //___________________________

    //! 팀 스킬이 변경됐을때 UI 갱신 용으로 사용.
    public void UpdateData()
    {
        // Redraws the label and icon from the remembered m_skill at its current Level.
        if( m_skill != null )
        {
            SetSkill( m_skill.GetData(), m_skill.Level );
        }
    }

    /// <summary>
    /// Remembers the skill so UpdateData can redraw it after a level change.
    /// </summary>
    public void SetSkill(TeamSkill skill)
    {
        m_skill = skill;
        SetSkill(skill.GetData(), skill.Level);
    }

    /// <summary>
    /// Only updates the label and icon; m_skill is left as it was, so SetCurrentTeamSlot's call
    /// does not change what UpdateData redraws.
    /// </summary>
    public void SetSkill(TeamSkillInfo skillInfo, int level = 1)
    {
        var skillEffect = skillInfo.GetLevelEffect(level);

        m_lblSkillTitle.text = skillEffect.Name;
        m_skillIcon.SetSkill(skillInfo, level);
    }

	public void OnToggleFriendList()
	{
		if (m_FriendListToggle.value == true)
		{
			m_TeamList.gameObject.SetActive(true);
			m_SkillList.gameObject.SetActive(false);

			// Each list is filled on first use only; after that, tab switches just toggle
			// visibility.
			if (m_TeamList.GetItemCount() == 0)
			{
				m_TeamList.SetData();
			}
		}
	}

	public void OnToggleTeamskillList()
	{
		if (m_TeamSkillToggle.value == true)
		{
			m_TeamList.gameObject.SetActive(false);
			m_SkillList.gameObject.SetActive(true);

			if (m_SkillList.GetItemCount() == 0)
			{
				m_SkillList.SetData();
			}
		}
	}

	/// <summary>
	/// Saves the working group first; the switch goes ahead only on OK or on 1111111, the value
	/// SendCurGroupInfo passes back when nothing changed.
	/// </summary>
	public void OnClickPrevTeam()
	{
		// 이전 그룹 전환 처리

		SendCurGroupInfo(m_tempGrp, rcode =>
		{
			// On 1111111 nothing was sent, so the slots are rebuilt from the live group, which
			// drops any unsaved changes in m_tempGrp.
			if (rcode != (int)Errors.OK && rcode != 1111111) return;	// 에러 이거나.

			// 그룹 정보 저장
			if (rcode != (int)Errors.OK)
			{
				// 기존 그룹 동기 처리
				SetCurrentTeamSlot();
				m_TeamList.Refresh();
			}

			// Wraps backwards: with CurParty 1 the index becomes 0 and wraps to MaxPartyGroup;
			// with CurParty 3 it becomes 2.
			int nIndex = PlayerPartyManager.CurParty - 1;
			if (nIndex <= 0) nIndex = PlayerPartyManager.MaxPartyGroup;

			// 전환 처리
            WaitPrgs.show();

			Vector3 pos = m_TeamGrid.transform.localPosition;
			Vector3 new_pos = new Vector3(-3000.0f, pos.y);

			// The grid slides out to x -3000, the group is changed and rebuilt while off screen,
			// then it slides back from +3000 to its start position; WaitPrgs blocks input until
			// the second tween ends.
			UI_Tweener.TweenPos(m_TeamGrid.gameObject, 0.2f, pos, new_pos, () =>
			{
				// 그룹 전환 후 트윈
				Vector3 new_pos2 = new Vector3(3000.0f, pos.y);
				PlayerHeros.ChangePartyGroup(nIndex);
				SetCurrentTeamSlot();
				m_TeamList.Refresh();
				m_SkillList.Refresh(true);

				UI_Tweener.TweenPos(m_TeamGrid.gameObject, 0.2f, new_pos2, pos, () =>
				{
					AudioLive.PlayClip("UI_Tab", true);
                    WaitPrgs.hide();
				}, UITweener.Method.EaseIn);
			}, UITweener.Method.EaseIn);
		});
	}

	public void OnClickNextTeam()
	{
		// 다음 그룹 전환 처리

		SendCurGroupInfo(m_tempGrp, rcode =>
		{
			if (rcode != (int)Errors.OK && rcode != 1111111) return;	// 에러 이거나.

			// 그룹 정보 저장
			if (rcode != (int)Errors.OK)
			{
				// 기존 그룹 동기 처리
				SetCurrentTeamSlot();
				m_TeamList.Refresh();
			}

			// Wraps forwards: when CurParty equals MaxPartyGroup the index goes past it and resets
			// to 1.
			int nIndex = PlayerPartyManager.CurParty + 1;
			if (nIndex > PlayerPartyManager.MaxPartyGroup) nIndex = 1;

			// 전환 처리
			WaitPrgs.show();

			Vector3 pos = m_TeamGrid.transform.localPosition;
			Vector3 new_pos = new Vector3(3000.0f, pos.y);

			UI_Tweener.TweenPos(m_TeamGrid.gameObject, 0.2f, pos, new_pos, () =>
			{
				// 그룹 전환 후 트윈
				Vector3 new_pos2 = new Vector3(-3000.0f, pos.y);
				PlayerHeros.ChangePartyGroup(nIndex);
				SetCurrentTeamSlot();
				m_TeamList.Refresh();
				m_SkillList.Refresh(true);

				UI_Tweener.TweenPos(m_TeamGrid.gameObject, 0.4f, new_pos2, pos, () =>
				{
					AudioLive.PlayClip("UI_Tab", true);
                    WaitPrgs.hide();
				}, UITweener.Method.EaseIn);
			}, UITweener.Method.EaseIn);
		});
	}

	/// <summary>
	/// Shows whichever screen opened this popup again: the detail info popup (hiding MyInfo), else
	/// MyInfo, else the lobby, except that the lobby stays hidden when a PopQuest is open.
	/// </summary>
	void ClearData(bool toHome)
	{
		if (PopMyDetailInfo.m_Instance)
		{
			PopMyDetailInfo.m_Instance.gameObject.SetActive(true);
			PopMyDetailInfo.m_Instance.UpdateData();
			if (MyInfo.m_Instance) MyInfo.m_Instance.gameObject.SetActive(false);
		}
		else if (MyInfo.m_Instance)
		{
			MyInfo.m_Instance.gameObject.SetActive(true);
		}
		else if( UI_Utill.GetA2XComponent<PopQuest>() != null )         // 퀘스트에서 갔을때는 보이지 않도록
		{
            LobbyUIPanel.SetVisible(false);
        }
		else
		{
            LobbyUIPanel.SetVisible(true);
			Label_Nickname.Show(PopGameOptionLobby.showNickName);
		}

		// When going home, also shows the lobby goods bar and resumes player control, other
		// players and the main camera.
		if (toHome && LobbyUIPanel.instance != null)
		{
			LobbyUIPanel.SetVisible(true);
			Label_Nickname.Show(PopGameOptionLobby.showNickName);
			LobbyUIPanel.ShowUserGoods("normal");

            // 원복
            PlayerHeros.DeactivateMember(true);
            PlayerControlManager.Resume();
            OtherPlayerManager.instance.ShowOtherPlayer(true);
            PlayerControlManager.SetMainCameraEnable(true);
		}
	}

	/// <summary>
	/// The group is sent first, and the move to the lobby happens in the callback whatever the
	/// result code.
	/// </summary>
	public void OnClickHome()
	{
		// 로비로 나가기 처리
		SendCurGroupInfo(m_tempGrp, rcode =>
		{
			MyInfo.ToLobby(true, () =>
			{
				ClearData(true);
			});
		});
	}

	/// <summary>
	/// As with Home, the fade and close wait for the send to answer, whatever its code.
	/// </summary>
	public override void OnClosePopup()
	{
		SendCurGroupInfo(m_tempGrp, rcode =>
		{
			FadeClose(() =>
			{
				ClearData(false);
			});
		});
	}

	/// <summary>
	/// Rebuilds the team from scratch: every non-leader slot is emptied and the first four
	/// candidates fill the empty slots from the left.
	/// </summary>
	public void OnClickAutoSetUpTeam()
	{
		// 현재 보유 캐릭터를 전투력에 따라 나열 처리
        var partyList = PlayerAllyCharacterList.AllyCharacterList.OrderByDescending(a => DetailInfo_StatusInfo.TotalStats(a).GetStat(StatTypes.Attack)).ToList(); ;

        // Candidates are sorted by Attack, highest first. A quest requirement first drops allies it
        // does not allow, then moves its included allies to the front.
        if( m_refQuestInfo != null && m_refQuestInfo.RequireTeam != null )
        {
            // 요구 파티에 관한 정보가 있을 경우
            // Allow 되지 않은 캐릭터는 테이블에서 제거하고
            // IncludeID 에 해당하는 캐릭터들 우선 순위 최상위로 집어 넣음
            for (int i = 0; i < partyList.Count; i++)
            {
                // After Remove, the later items shift down one place, so i-- makes the next pass
                // check the item that moved into index i.
                var char_ = partyList[i];

                if (!RequireTeamInfo.isPlayableActor(m_refQuestInfo.RequireTeam, char_))
                {
                    partyList.Remove(char_);
                    i--;
                }
            }

            if( m_refQuestInfo.RequireTeam.IncludeAllyId != null )
            {
                var IncludeList = new List<CAlly>();
			    var targetInfo  = m_refQuestInfo.RequireTeam;

                // id로 없는 캐릭터는 패스
                for (int i = 0; i < targetInfo.IncludeAllyId.Count; i++ )
                {
                    var uniqueAllyId = targetInfo.IncludeAllyId[i];

                    var char_ = partyList.Find( a => { return a.Status.ID == uniqueAllyId; } );

                    if (char_ != null)
                    {
                        IncludeList.Add(char_);
                        partyList.Remove(char_);    // 따로 챙기니 리스트에서는 지워줌
                    }
                }

                // Inserting each at index 0 reverses the IncludeAllyId order: ids [X, Y] give [Y,
                // X, rest...].
                for (int i = 0; i < IncludeList.Count; i++)
                {
					partyList.Insert(0, IncludeList[i]);
                }
            }
        }

        // 슬롯의 캐릭터를 전부 제거
        for( int i = 0; i < m_ModelSlots.Count; i++ )
        {
            // The leader (PlayerHeros.Player) keeps its slot, and auto-fill goes around it.
            if( m_ModelSlots[i].m_Actor != PlayerHeros.Player )
            {
                m_ModelSlots[i].SetEmpty();
            }
        }

        // 5명의 캐릭터를 슬롯에 채움
		int max = (int)Mathf.Min(partyList.Count, 4/*4명*/);
        // 0부터 시작하되
        for( int i = 0; i < max; i++ )
        {

        	// With six candidates and the leader in slot 0, the top four go into slots 1 to 4;
        	// with two candidates, slots 3 and 4 stay empty.
        	var targetAlly = partyList[i];

        	// 비어있는 슬롯을 얻어와 
			for( int teamSlotIdx = 0; teamSlotIdx < m_MaxTeamMemberCount; teamSlotIdx++ )
			{
	            if( m_ModelSlots[teamSlotIdx].m_Actor == null )
	            {
	            	// 캐릭터를 추가
					m_ModelSlots[teamSlotIdx].SetActor(targetAlly, teamSlotIdx);
	            	break;
	            }
	        }
        }
        UpdateTempGroup();

        m_TeamList.Refresh();
	}

    /// <summary>
    /// Sorts m_ModelSlots by x so that Members[i] follows the on-screen order, then copies the
    /// header fields from the live group so only Members differ.
    /// </summary>
    private void UpdateTempGroup()
    {
		// TeamSlot3D에는 sort 없고 position으로 비교.
		m_ModelSlots.Sort( (a, b) => a.transform.localPosition.x.CompareTo(b.transform.localPosition.x) );

		m_tempGrp.Index = PlayerHeros.partyGroup.Index;
		m_tempGrp.Name = PlayerHeros.partyGroup.Name;
		m_tempGrp.team_skill_id = PlayerHeros.partyGroup.team_skill_id;
		m_tempGrp.viewer_id = PlayerHeros.partyGroup.viewer_id;

		// Members must be at least as long as m_ModelSlots, since every slot, empty ones included,
		// writes its actor or null.
		for( int i = 0; i < m_ModelSlots.Count; i++ )
		{
			m_tempGrp.Members[i] = m_ModelSlots[i].m_Actor;
		}
    }
    
    /// <summary>
    /// Sends the working group m_tempGrp.
    /// </summary>
    public void SendCurGroupInfo(System.Action<int> onRecvCallBack)
    {
		SendCurGroupInfo(m_tempGrp, onRecvCallBack);
    }

    /// <summary>
    /// Sends `group` to the server unless nothing differs from the live group; onRecvCallBack
    /// receives the server code, or 1111111 when no request was made.
    /// </summary>
    public static void SendCurGroupInfo(PartyGroup group, System.Action<int> onRecvCallBack)
	{
        // With no live group, it returns without calling onRecvCallBack, so any close or switch
        // waiting on it does not happen.
        if( PlayerHeros.partyGroup == null ) return;

        // nChanged stops at the first slot whose member reference differs and ends equal to
        // Members.Length when all match.
        int nChanged;
		for (nChanged = 0; nChanged < PlayerHeros.partyGroup.Members.Length; nChanged++)
			if (PlayerHeros.partyGroup.Members[nChanged] != group.Members[nChanged]) break;

        // If no member's CHARID matches viewer_id, the viewer is reset to the player's own
        // character.
        int i;
		for (i = 0; i < group.Members.Length; i++)
			if (group.Members[i] != null && group.Members[i].Status.CHARID == group.viewer_id) break;

		if (i == group.Members.Length)
		{
			// 뷰어 캐릭터가 외부에서 조작 한 듯!
			group.viewer_id = PlayerHeros.Player.Status.CHARID;
		}

		// A request is sent when the selected group index differs, or when members or the viewer
		// changed; only an unchanged group with the same viewer skips it.
		if (PlayerHeros.Account.group_num != group.Index)
			A2X.Log("Select group 변경 !");
		else if (nChanged == PlayerHeros.partyGroup.Members.Length)
		{
			if (group.viewer_id != PlayerHeros.partyGroup.viewer_id)
				A2X.Log("뷰 캐릭터 변경");
			else
			{
				A2X.Log("변경 된 멤버 없음");
                if( onRecvCallBack != null )
                {
					onRecvCallBack(1111111);
                }
                return;
			}
		}

		ClientNet.webServer.REQ_GroupChange(group, (rcode, json) =>
		{
			// Local state changes only on OK. After this, the live group holds its own copy of the
			// sent Members array.
			if (rcode == (int)Errors.OK)
			{
				PlayerHeros.Account.group_num = group.Index;

				PlayerHeros.partyGroup.Members = (CAlly[])group.Members.Clone();

				PlayerHeros.Player.SetAllyModel(group.viewer_id, false);

				A2X.Log("formation changed!!");
			}

            // Called for every server code, not only OK.
            if( onRecvCallBack != null )
            {
				onRecvCallBack(rcode);
            }
		});
	}

	/// <summary>
	/// Drops a list ally onto a slot. Returns false for the leader's slot, for a drop of the same
	/// ally, and during the main tutorial when the slot is occupied.
	/// </summary>
	public bool ListToMainSlotSwap(IllustIcon listMonster, TeamSlot3D slotMonster)
	{
		if (listMonster == null || listMonster.GetActor() == null || slotMonster == null)
		{
			A2X.LogError("ListToMainSlotSwap : Someting worng!!!");
			return false;
		}

		if (slotMonster.m_Actor == PlayerHeros.Player) return false;	// 리더는 무조건 false
		if (listMonster.GetActor() == slotMonster.m_Actor) return false;	// 동일슬롯 드레그
		if (TutorialManager.isMainTutorialInprogress() && slotMonster.m_Actor != null) return false;

		if (slotMonster != null)
		{

			// 현재 그룹에 있으면 없애기
			int index = m_tempGrp.GetIndex(listMonster.GetActor());
			if (index != -1)
			{
				for (int i = 0; i < m_ModelSlots.Count; i++)
				{
					if (m_ModelSlots[i] != slotMonster &&	// 현재 타겟이 아니면
						m_ModelSlots[i].m_Actor == listMonster.GetActor())		// 리스트에 있는 몬스터와 같은 몬스터
					{
						m_ModelSlots[i].SetEmpty();

						// 스왑 시킴
						if (listMonster.GetActor() != null)
						{
							slotMonster.SetActor((CAlly)listMonster.GetActor());
						}

						break;
					}
				}
			}
			else
			{                 // 그룹에 있었으면 스왑 된거니 생략
				if (listMonster.GetActor() != null)
				{
					slotMonster.SetActor((CAlly)listMonster.GetActor());
				}
			}

			// The temp group is rebuilt after either path so Members reflects the new slot
			// contents.
			UpdateTempGroup();

			AudioLive.PlayClip("UI_Party_In", true);

			m_TeamList.Refresh();
		}

		return true;
	}

	/// <summary>
	/// Input is blocked with WaitPrgs, and the temp group is rebuilt from slot positions after 0.2
	/// seconds.
	/// </summary>
	public void SetSlotMoved(TeamSlot3D slot)
	{
        WaitPrgs.show();

        DelayedCall.delayCall(0.2f, delegate()
		{
			UpdateTempGroup();
            WaitPrgs.hide();
        });
	}

	/// <summary>
	/// The leader can't be removed; a notice is shown instead.
	/// </summary>
	public void SetSlotEmpty(TeamSlot3D slot)
	{
		if (slot.m_Actor == null) return;

		if (slot.m_Actor == PlayerHeros.Player)
		{
			popSmallNotice.Pop(LocalizeManager.Translate("KEY_TeamChangeDisableLeader"), 2.0f);
			return;
		}


		slot.SetEmpty();

		UpdateTempGroup();

		AudioLive.PlayClip("UI_Party_Out", true);
    }

	void OnTeamReposition()
	{
		// Plays the sound and refreshes the list only when the grid has exactly five children.
		if (m_TeamGrid.GetChildList().Count != m_MaxTeamMemberCount) return;

		AudioLive.PlayClip("UI_Party_In", true);
		m_TeamList.Refresh();
	}

	public void SetCurrentTeamSlot()
	{
        // Starts a fresh working copy from the live group, which discards earlier unsent edits.
        m_tempGrp = PlayerHeros.partyGroup.Clone();

		// The group letter comes from CurParty: 1 gives 'A', 3 gives 'C'.
		char group = (char)('A' + (PlayerPartyManager.CurParty - 1));

		m_TeamNameLabel.text = String.Format("{0}", group);

        int nSlotIdx = 0;
		// All five slots are emptied before refilling, so slots whose member is null end up empty.
		for (nSlotIdx = 0; nSlotIdx < m_MaxTeamMemberCount; nSlotIdx++)
			m_ModelSlots[nSlotIdx].SetEmpty();

		// set visual model 
		for (nSlotIdx = 0; nSlotIdx < m_MaxTeamMemberCount; nSlotIdx++)
		{
			// The leader is placed as PlayerHeros.Player; other members are looked up by the
			// CHARID in PlayerHeros.PlayMember at the same slot index.
			if (m_tempGrp.Members != null && m_tempGrp.Members[nSlotIdx] != null)
			{
				if (m_tempGrp.Members[nSlotIdx] == PlayerHeros.Player)
				{
					m_ModelSlots[nSlotIdx].SetActor(PlayerHeros.Player, nSlotIdx);
				}
				else
				{
					CAlly mem = PlayerAllyCharacterList.Find(PlayerHeros.PlayMember[nSlotIdx].Status.CHARID);
					m_ModelSlots[nSlotIdx].SetActor(mem, nSlotIdx);
				}
			}
		}

		// Shows the current team skill without storing it in m_skill.
		var skill = PlayerTeamSkillList.GetCurrentTeamSkill();
		SetSkill(skill.GetData(), skill.Level);
    }

    /// <summary>
    /// Returns the first of the five slots holding the icon's actor, or null.
    /// </summary>
    private TeamSlot3D FindSlot3D(CharIcon mon)
    {
        for (int i = 0; i < m_MaxTeamMemberCount; i++)
        {
            if (m_ModelSlots[i].m_Actor == mon.GetActor()) return m_ModelSlots[i];
        }
        return null;
    }

    /// <summary>
    /// Saves the group before opening the detail popup under the nearest A2X_UI_Base parent; the
    /// popup opens whatever the result code.
    /// </summary>
    public void OnClickInvenIcon(CActor actor)
    {
        SendCurGroupInfo(rcode =>
		{
			A2X_UI_Base base_ui = UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject);

			PopMyDetailInfo.Pop(
				(CAlly)actor, base_ui.gameObject);
		});
    }

    public void DisableOtherDialog()
    {
        UI_Utill.SetActive<PopMyDetailInfo>(false);
        UI_Utill.SetActive<MyInfo>(false);

        // The lobby is hidden, and the player's place saved, only when no MyInfo instance exists.
        if (MyInfo.m_Instance == null)
        {
            LobbyUIPanel.SetVisible(false);
            UI_Utill.SaveLobbyPlayerPlace();
            Label_Nickname.Show(false);
        }
    }
}
