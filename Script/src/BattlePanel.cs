/*
 * Drives the battle screen's heads-up display: turn banners and turn counter, the selected hero's
 * name, level, HP/MP bars, attribute background, status-effect icons and skill buttons, the
 * team-skill fury gauge, and the top-bar controls for leaving, help requests, battle speed,
 * skill-cut and camera view. Awake publishes the static Instance, subscribes to the player group's
 * and battle manager's events and builds the skill icons, and OnDestroy removes those same
 * handlers and clears Instance. BattleStart configures the panel for the kind of battle (intrude,
 * party, party-control, continuous, solo), after which each turn-start event refreshes the turn
 * display, hooks On_HitEnd on actors that can act and resyncs fury. Fury changes that are not
 * immediate wait in m_FuryCacheValue and reach the gauge only when an enemy hit ends with a
 * fury-dirty target. Using the team skill during auto battle switches auto off and chains event
 * listeners tagged with this panel until the skill ends.
 */
using Dalsanex.Net.Client;
using Dalsanex.Net.Constants;
using Dalsanex.Net.Protobuf;
using fastJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattlePanel : A2X_UI_Base
{
    /// <summary>
    /// Bit flags for ShowUIPart: TOP is 1, BOTTOM is 2 and BOTH is 3, so BOTH passes both of the
    /// &amp; tests and moves both halves of the panel.
    /// </summary>
    public enum UIPart
    {
        NONE = 0,
        TOP,
        BOTTOM,
        BOTH
    }

    public GameObject m_TopUI;
    public UISprite m_PlayerTurnSprite;
    public UISprite m_EnemyTurnSprite;
    public A2X_ImageNumber m_TurnCountLabel;
    public BattleAutoButton m_BattleAutoButton;
    public UIGrid m_TopButtonGrid;
    public GameObject m_OutButton;
    public UIToggle m_SkillCutToggle;
    public GameObject m_BattleSpeedButton;
    public GameObject m_BattleSpeedOnObject;
    public GameObject m_HelpButton;

    public GameObject m_ContinuousBattleCountObject;
    public UILabel m_ContinuousBattleCountLabel;

    public GameObject m_PlayerPart;

    public GameObject m_TeamSkillParent;
    public BattleTeamSkillIcon m_TeamSkillIcon;
    public UISprite m_TeamSkillGauage;
    public UISprite m_TeamSkillGauageBright;
    /// <summary>
    /// Widths for the bright gauge overlay, indexed by step - 1 where step = (int)(fury ratio * 5);
    /// a full gauge gives step 5 and reads index 4, so five entries are needed.
    /// </summary>
    public List<int> m_TeamSkillGaugeStep = new List<int>();
    public GameObject m_TeamSkillEffect;

    public UILabel m_CharacterName;
    public UITexture m_CharTxtr;
    public UILabel m_CharacterLevel;
    public UISprite m_CharaterAttrBG;
    public UIGrid m_BuffGrid;
    public GameObject m_BuffIconTemeplete;
    public UILabel m_HPLabel;
    public UILabel m_MaxHPLabel;
    public UISprite m_HPSprite;
    public UILabel m_MPLabel;
    public UILabel m_MaxMPLabel;
    public UISprite m_MPSprite;
    public GameObject m_PlayerPartDimmed;
    public List<BattleSkillButton> m_SkillBtns;
    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy; the static Show does nothing while it is null.
    /// </summary>
    public static BattlePanel Instance = null;

    /// <summary>
    /// The one skill or team-skill icon drawn as selected; SelectButton deselects the previous icon
    /// before storing a new one.
    /// </summary>
    BattleSkillIcon m_SelectedSkillIcon = null;
    /// <summary>
    /// Set by SetMember and read by IsEnableAction and OnHitEnd; stays null until the player group
    /// reports a member switch.
    /// </summary>
    private BattleMember m_SelectedMember = null;

    /// <summary>
    /// Holds fury that arrives without isImmediately so the gauge moves when the hit lands rather
    /// than when the value changes; OnHitEnd calls Pop and draws from Value.
    /// </summary>
    private CacheValue m_FuryCacheValue = new CacheValue();
    public IntruderGreetingUI m_IntruderGreetingUI;

    public GameObject m_WaitOtherPlayerAttack;
    public UILabel m_lblWaitOtherPlayer;

	public GameObject m_BattleChatButton;
    public BattleChat m_BattleChat;

    public GameObject m_BattleGainItemDummy;

    public UILabel m_lblOpenFieldInvenCount;
    public UISprite m_sprOpenFieldBag;
    public UIPanel m_EffectDepthPanel;
    /// <summary>
    /// True only when auto battle is off, it is the player's turn, a member is selected and that
    /// member can act; manual skill clicks and manual team-skill use check it.
    /// </summary>
    private bool IsEnableAction
    {
        get
        {
            if (GameSetting.Battle_Auto) return false;
			if (BattleManager.IsPlayerTurn == false) return false;
			if (m_SelectedMember == null) return false;
			return m_SelectedMember.IsCanAction;
		}
    }

    /// <summary>
    /// Instantiates the panel prefab under the NGUI scene; Instance is assigned by the new object's
    /// Awake, not here.
    /// </summary>
    public static BattlePanel Create()
    {
        string path = "Prefabs/In_Asset/UI/Dungeon/BattlePanel";
        GameObject go = NGUIScene.AddChild(path, true);
        return go.GetComponent<BattlePanel>();
    }

    public static void Show(bool isShow)
    {
        if (Instance == null)
            return;
        Instance.gameObject.SetActive(isShow);
    }
    /// <summary>
    /// Pool of buff icon objects reused by SetBuffIcons; it only grows, and surplus icons are
    /// hidden rather than destroyed.
    /// </summary>
    private List<GameObject> m_BuffIcons = new List<GameObject>();

    void Awake()
    {
        UseBackKey = false;
        Instance = this;

        // Until the firstRealBattle tutorial is complete, auto battle starts off; ShowUIPart later
        // starts or completes that tutorial according to the auto button.
        if (!TutorialManager.isCompleteEventTutorial("firstRealBattle"))
        {
            GameSetting.Battle_Auto = false;
        }

        // Subscribing and then calling once brings the battle manager and selection state in line
        // with the current auto setting.
        GameSetting.ms_BattleAutoModifier += SetAutoBattle;
        SetAutoBattle(GameSetting.Battle_Auto);

        // Handlers are attached only when a battle manager exists; OnDestroy applies the same
        // check before detaching them.
        if (BattleManager.instance)
        {
            PlayerGroup player = (PlayerGroup)BattleManager.instance.GetGroup<PlayerGroup>();
            player.On_SwitchMember += SetMember;
            player.On_ModifiedFury += UpdateFury;
            player.On_SelectBaseAttack += OnChangedBaseAttack;
            player.On_SelectSkill += OnChangedSkill;
            player.On_SelectTeamSkill += OnChangedTeamSkill;

            BattleManager.instance.On_PlayerTurnStart += OnPlayerTurnStart;
            BattleManager.instance.On_EnemyTurnStart += OnEnemyTurnStart;
            
            BattleManager.instance.On_EnterIntruder += m_IntruderGreetingUI.EnterIntruder;
        }

		if (DungeonScene.IsOpenField)
		{
			m_sprOpenFieldBag.gameObject.SetActive(true);
		}
		else
		{
			m_sprOpenFieldBag.gameObject.SetActive(false);
		}

		// Runs after the subscriptions, so the team-skill icon, skill icons and bag display are
		// ready before the first member switch or turn event is handled.
		Init();
    }
    /// <summary>
    /// Detaches every handler that Awake attached, then turns off the team-skill-in-auto mode,
    /// which closes its status message and removes every event listener tagged with this panel.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameSetting.ms_BattleAutoModifier -= SetAutoBattle;
        if (BattleManager.instance)
        {
            PlayerGroup player = (PlayerGroup)BattleManager.instance.GetGroup<PlayerGroup>();
            player.On_SwitchMember -= SetMember;
            player.On_ModifiedFury -= UpdateFury;
            player.On_SelectBaseAttack -= OnChangedBaseAttack;
            player.On_SelectSkill -= OnChangedSkill;
            player.On_SelectTeamSkill -= OnChangedTeamSkill;

            BattleManager.instance.On_PlayerTurnStart -= OnPlayerTurnStart;
            BattleManager.instance.On_EnemyTurnStart -= OnEnemyTurnStart;
            BattleManager.instance.On_EnterIntruder -= m_IntruderGreetingUI.EnterIntruder;
        }

        SetTeamSKillInAuto(false);
        Instance = null;
    }

    /// <summary>
    /// Grays the button and disables its collider, so NGUI stops delivering clicks while it is off.
    /// </summary>
    private void SetEnableButton(GameObject button, bool isEnable)
    {
        UI_Utill.SetGrayScale(button, !isEnable);
        button.GetComponent<Collider>().enabled = isEnable;
    }
    
    public void SetToggleUnlock()
    {
        SetToggleLock(m_BattleSpeedButton.gameObject, false);

        SetToggleLock(m_SkillCutToggle.gameObject, false);
    }

    /// <summary>
    /// Resets the panel for a new battle: the bottom part is snapped hidden, the waiting notice is
    /// cleared, and each control is shown, enabled or locked according to the kind of battle.
    /// </summary>
    public void BattleStart()
    {
        const bool isTrue = true;

        gameObject.SetActive(true);
        ShowUIPart(UIPart.BOTTOM, false, true);
        m_WaitOtherPlayerAttack.SetActive(false);

        // 난입전투 여부 체크
        var isIntrudeBattle = BattleManager.instance.IsIntrudeBattle;

        // 다중전투 여부 체크
        var isMultipleBattle = false;

        // 싱글전투 여부 체크
        var isSoloBattle = BattleManager.instance.IsSoloBattle;

        // 파티 플레이 여부
        var isPartyPlay = PartyGameManager.PartyRoomData != null;

        // 파티 제어 몬스터 전투여부 체크
        bool isPartyControlBattle = false;
        // A party-control battle requires a live DungeonScene, an instance dungeon and a battle
        // monster of type Partycontrol; every other case leaves the flag false.
        if (DungeonScene.Instance != null && DungeonScene.IsInstanceDungeon && DungeonScene.Instance.BattleMonster.Type == Dalsanex.Net.Constants.MonsterTypes.Partycontrol)
        {
            isPartyControlBattle = true;
        }

        // 팀스킬 acitve 관리

        bool isTeamSkillActive = !isIntrudeBattle;
        m_TeamSkillParent.SetActive(isTeamSkillActive);

        // 나가기 관리
        // 파티플레이나 파티제어 전투는 나가기 제한
        if (isPartyPlay || isPartyControlBattle)
        {
            SetEnableButton(m_OutButton, false);
        }
        else
        {
            SetEnableButton(m_OutButton, true);
        }

        /* 전투속도 조절 버튼 관리 */
        // 난입전투는 배속 버튼 제한, // 파티플레이도 배속불가능
        bool IsLock = (isPartyPlay || isIntrudeBattle == isTrue);
        // The speed button is locked for party play and for intrude battles.
        SetToggleLock(m_BattleSpeedButton.gameObject, IsLock);

        /* 스킬컷 토글 관리 */
        // 난입중이거나, 파티플레이면 스킵으로 시작안함.
        var isPlaySkillCut = (GameSetting.IsPlaySkillCut && isIntrudeBattle == false && isPartyPlay == false);
        m_SkillCutToggle.value = isPlaySkillCut;
        // 파티플레이면 호스트만 스킬컷이 결정되고, 파티원은 lock
        bool IsBroadCastFlag = (isPartyPlay == isTrue);

        SetToggleLock(m_SkillCutToggle.gameObject, IsBroadCastFlag);

        // 연속 전투
        bool isContinuousBattle = BattleManager.instance.m_BattleType == BattleType.Continuous;
        m_ContinuousBattleCountObject.SetActive(isContinuousBattle);
        if (isContinuousBattle)
        {
            int battle_count = BattleManager.instance.ContinuousBattleCount;
            int total_battle_max_count = BattleManager.instance.ContinuousBattleCountMax;
            m_ContinuousBattleCountLabel.text = LocalizeManager.Translate("KEY_WaveCount", battle_count, total_battle_max_count);
            // Marks the final wave of a continuous battle, e.g. wave 3 of 3 gives true and wave 2
            // of 3 stays false; the help button below can appear only then.
            if (battle_count == total_battle_max_count)
            {
                isMultipleBattle = true;
            }
        }

		// 도움 요청
		bool isHelpActive = (!isIntrudeBattle && isMultipleBattle);
		isHelpActive = isHelpActive && !isPartyPlay;
		m_HelpButton.SetActive(isHelpActive);

        // 턴 표시 관리, 캐릭터 정보 관리
        m_PlayerTurnSprite.gameObject.SetActive(false);
        m_EnemyTurnSprite.gameObject.SetActive(false);
        m_TurnCountLabel.gameObject.SetActive(false);


        // 전투 카메라 관리
        var cameraType = GameSetting.BattleCameraType;
        // The stored camera type is read and then cleared before ChangeBattleCamera is called with
        // it.
        GameSetting.BattleCameraType = string.Empty;
        PlayerControlManager.ChangeBattleCamera(cameraType, true);

        // 협공, 연속전투 시 출력부 호스트 출력설정
        SetCooperationBattle(isSoloBattle == false);

		// The speed icon starts from the account's saved battle speed option.
		SetBattleSpeed(PlayerHeros.Account.option.battle_speed);
    }

    /// <summary>
    /// Dimming also clears the highlight on every skill icon, since the player cannot choose skills
    /// during the enemy turn.
    /// </summary>
    public void PlayerPartDimmed(bool isDimmed)
    {
        m_PlayerPartDimmed.SetActive(isDimmed);
        if (isDimmed)
        {
            for (int i = 0; i < m_SkillBtns.Count; i++)
            {
                BattleSkillButton btn = m_SkillBtns[i];
                btn.SkillIcon.Select(false);
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        if (m_BattleChat != null)
        {
            m_BattleChat.ShowDialog(false);
        }

        if (m_WaitOtherPlayerAttack != null)
        {
            m_WaitOtherPlayerAttack.SetActive(false);
        }
        SkillToolTip.HidePopup(true);
    }

    /// <summary>
    /// Called once from Awake; InitSkill adds a new icon child to each skill button, so its effects
    /// build on the buttons' current children.
    /// </summary>
    public void Init()
    {
        // 팀스킬, 스킬, 버프
        InitTeamSkill();
        InitSkill();
        UpdateOpenFieldBag();
    }

    #region 팀스킬
    /// <summary>
    /// Returns early when there is no current team skill or it has no id, leaving the icon without
    /// data; otherwise the icon is attached to the BattleSkillButton on m_TeamSkillParent.
    /// </summary>
    void InitTeamSkill()
    {
        TeamSkill teamSkill = PlayerTeamSkillList.GetCurrentTeamSkill();
        if (teamSkill == null || teamSkill.Id.IsNullOrEmpty()) return;

        string spriteName = teamSkill.Id;
        int level = teamSkill.Level;
        m_TeamSkillIcon.SetData(spriteName, level);
        m_TeamSkillIcon.On_Press = OnPressSkillIcon;

        BattleSkillButton skillBtn = m_TeamSkillParent.GetComponent<BattleSkillButton>();
        skillBtn.AttachIcon(m_TeamSkillIcon);
    }

    public void ShowTeamSkill(bool isShow)
    {
        m_TeamSkillParent.SetActive(isShow);
    }

    /// <summary>
    /// Skips a zero max. An immediate update stores the value in the cache and redraws the gauge at
    /// once; any other update only goes into the cache and waits for OnHitEnd.
    /// </summary>
    private void UpdateFury(int value, int max, bool isImmediately)
    {
        if (max == 0) return;

        if (isImmediately)
        {
            m_FuryCacheValue.Set(value);
            SetTeamSkillGauge(value, max);
        }
        else
        {
            m_FuryCacheValue.Add(value);
        }
    }

    /// <summary>
    /// Keeps a fixed 6-pixel sliver so an empty gauge is still visible. Example with width 106 and
    /// fury 50 of 100: amount 0.5, tmpWidth 100, fill = 100 * 0.5 / 106 + 6 / 106 ≈ 0.528, step = 2
    /// so the bright overlay takes m_TeamSkillGaugeStep[1]. Below 20 percent step is 0 and the
    /// overlay hides; the icon loses its gray and the ready effect shows only when value reaches
    /// max.
    /// </summary>
    private void SetTeamSkillGauge(int value, int max)
    {
        if (max == 0) return;

        var amount = (float)value / max;

        const float space = 6;
        float tmpWidth = m_TeamSkillGauage.width - space;
        var fillAmount = tmpWidth * amount / m_TeamSkillGauage.width + (space / m_TeamSkillGauage.width);

		m_TeamSkillGauage.fillAmount = fillAmount;
        int step = (int)(amount * 5);
        if (step == 0)
        {
            m_TeamSkillGauageBright.gameObject.SetActive(false);
        }
        else
        {
            m_TeamSkillGauageBright.gameObject.SetActive(true);
            m_TeamSkillGauageBright.width = m_TeamSkillGaugeStep[step - 1];
        }

        if (value < max)
        {
            m_TeamSkillIcon.m_Icon.GrayScale(true);
            m_TeamSkillEffect.SetActive(false);
        }
        else
        {
            m_TeamSkillEffect.SetActive(true);
            m_TeamSkillIcon.m_Icon.GrayScale(false);
        }
    }

    /// <summary>
    /// True while a team skill is pending or running on behalf of auto battle; OnBtnTeamSKill,
    /// SetAutoBattle and ReleaseBattle read it to cancel that mode.
    /// </summary>
    public bool isTeamskillInAuto = false;
    /// <summary>
    /// On: selects the icon, shows a waiting message and waits for NextHeroSelected, then asks for
    /// a target, uses the team skill and grays every unlocked skill button. HeroTeamSkillCast
    /// closes the message and HeroTeamSkillEnd turns this mode off and sets auto battle back on.
    /// Each listener removes itself after its first call. Off: closes the message, drops every
    /// listener tagged with this panel, deselects the icon and re-enables unlocked skill buttons.
    /// </summary>
    public void SetTeamSKillInAuto(bool isSet)
    {
        if (isSet)
        {
            isTeamskillInAuto = true;
            m_TeamSkillIcon.Select(true);
            // Clearing the tagged listeners first stops a second activation from stacking on
            // listeners left from an earlier one.
            EventManager.removeEventListenerByTag(this);

			System.Action TeamSkillInAutoFunc = () =>
			 {
				 BattleManager.instance.UseTeamSkill();
				 EventManager.addEventListener("HeroTeamSkillCast", (e) =>
				 {
					 EventManager.removeEventListener(e);
					 StatusMsg.Close();
				 }, this);
				 EventManager.addEventListener("HeroTeamSkillEnd", (e) =>
				 {
					 EventManager.removeEventListener(e);
					 SetTeamSKillInAuto(false);
					 GameSetting.Battle_Auto = true;
				 }, this);
			 };


			StatusMsg.Pop(LM.Tr("KEY_TeamSkillWaiting"), this);
            EventManager.addEventListener("NextHeroSelected", (e) =>
            {
                StatusMsg.Pop(LM.Tr("KEY_TeamSkillTargetSelect"), this);
                EventManager.removeEventListener(e);
                TeamSkillInAutoFunc();
                for (int i = 0; i < m_SkillBtns.Count; i++)
                {
                    BattleSkillButton skillBtn = m_SkillBtns[i];
                    if (!skillBtn.IsLock())
                    {
                        UI_Utill.ButtonEnable(skillBtn.GetComponentInChildren<UIButton>(), false);
                    }
                }
            }, this);

        }
        else
        {
            StatusMsg.Close();
            EventManager.removeEventListenerByTag(this);
            isTeamskillInAuto = false;
            m_TeamSkillIcon.Select(false);
            for (int i = 0; i < m_SkillBtns.Count; i++)
            {
                BattleSkillButton skillBtn = m_SkillBtns[i];
                if (!skillBtn.IsLock())
                {
                    UI_Utill.ButtonEnable(skillBtn.GetComponentInChildren<UIButton>(), true);
                }
            }
        }
    }
    /// <summary>
    /// A press while a team skill is pending for auto cancels it and goes back to auto. With the
    /// player's battle user wiped out, nothing happens. In auto battle, full fury switches auto off
    /// and enters the pending mode, while lower fury does nothing. In manual play a selected icon
    /// reverts to base attack, otherwise the team skill is used if IsEnableAction allows it.
    /// </summary>
    public void OnBtnTeamSKill()
    {
        if (isTeamskillInAuto)
        {
            SetTeamSKillInAuto(false);
            GameSetting.Battle_Auto = true;
            return;
        }
        BattleUser my_battle_user = BattleManager.instance.GetBattleUser(PlayerHeros.Player.BattleObjectId);
        if (my_battle_user.IsWipeOut) return;

        if (GameSetting.Battle_Auto)
        {
            // MAG-7493
            PlayerGroup player = (PlayerGroup)BattleManager.instance.GetGroup<PlayerGroup>();
            if (player.Fury >= player.MaxFury)
            {
                // Auto is switched off before the pending mode is set up.
                GameSetting.Battle_Auto = false;
                SetTeamSKillInAuto(true);
            }
        }
        else
        {
            if (m_TeamSkillIcon.IsSelected)
            {
                PlayerGroup group = (PlayerGroup)BattleManager.instance.GetGroup<PlayerGroup>();
                group.SelectBaseAttack();
                m_TeamSkillIcon.Select(false);
            }
            else
            {
                if (IsEnableAction == false) return;
                BattleManager.instance.UseTeamSkill();
            }
        }
    }

    /// <summary>
    /// Highlights the team-skill icon as the current selection and hides any open tooltip.
    /// </summary>
    void OnChangedTeamSkill()
    {
        SelectButton(m_TeamSkillIcon);
        SkillToolTip.HidePopup(false);
    }
    #endregion

    #region 자동전투
    /// <summary>
    /// Subscribed to GameSetting.ms_BattleAutoModifier. The value reaches the battle manager only
    /// while a battle is running; turning auto on clears any highlighted skill, and any call
    /// cancels a pending team skill for auto.
    /// </summary>
    public void SetAutoBattle(bool isAuto)
    {
        if (BattleManager.IsBattle)
            BattleManager.instance.SetAutoBattle(isAuto);

        if (isAuto)
        {
            if (m_SelectedSkillIcon != null)
            {
                SelectButton(null);
            }
        }

        if (isTeamskillInAuto)
        {
            SetTeamSKillInAuto(false);
        }
    }
    #endregion




    #region 턴표시
    /// <summary>
    /// The incoming banner takes the higher of the two depths so it draws above the outgoing one;
    /// e.g. depths 5 and 4 become 5 for the new side and 4 for the other. A hidden banner is
    /// activated and played forward, and a visible one plays in reverse and deactivates itself when
    /// the tween finishes.
    /// </summary>
    public void ChangeTurn(bool isPlayerTurn)
    {
        var max = Mathf.Max(m_PlayerTurnSprite.depth, m_EnemyTurnSprite.depth);
        TweenPosition twShow = null, twHide = null;
        if (isPlayerTurn)
        {
            m_PlayerTurnSprite.depth = max;
            m_EnemyTurnSprite.depth = max - 1;

            twShow = m_PlayerTurnSprite.GetComponent<TweenPosition>();
            twHide = m_EnemyTurnSprite.GetComponent<TweenPosition>();
        }
        else
        {
            m_EnemyTurnSprite.depth = max;
            m_PlayerTurnSprite.depth = max - 1;

            twShow = m_EnemyTurnSprite.GetComponent<TweenPosition>();
            twHide = m_PlayerTurnSprite.GetComponent<TweenPosition>();
        }


        if (!twShow.gameObject.activeSelf)
        {
            twShow.gameObject.SetActive(true);
            twShow.PlayForward(true);
            // Clears the callback a previous hide left on this tween, so finishing the show tween
            // does not deactivate the banner again.
            twShow.onFinished.Clear();
        }
        if (twHide.gameObject.activeSelf)
        {
            twHide.PlayReverse(true);
            twHide.SetOnFinished(() =>
            {
                twHide.gameObject.SetActive(false);
            });
        }

        if (isPlayerTurn)
        {
            PlayerPartDimmed(false);
        }
        else
        {
            PlayerPartDimmed(true);
        }
    }
    public void SetTurnCount(int turnCount)
    {
        m_TurnCountLabel.gameObject.SetActive(true);
        m_TurnCountLabel.Number = turnCount;
    }


    /// <summary>
    /// Order matters: banner and bottom part first, then one-shot hit hooks on acting players, then
    /// the turn count and a fury resync from the group's real values.
    /// </summary>
    public void OnPlayerTurnStart(int turnCount)
    {
        ChangeTurn(isPlayerTurn: true);
        ShowUIPart(UIPart.BOTTOM, show: true);
        ConnectOnHitEnd<PlayerGroup>();
        SetTurnCount(turnCount);
        CorrectData();
        m_WaitOtherPlayerAttack.SetActive(false);
    }
    /// <summary>
    /// The bottom part is not hidden here; the player part is only dimmed by ChangeTurn, and the
    /// monster hooks installed below are where fury-dirty hits update the gauge.
    /// </summary>
    public void OnEnemyTurnStart(int turnCount)
    {
        ChangeTurn(isPlayerTurn: false);
        if (m_SelectedSkillIcon)
        {
            SelectButton(null);
        }

        ConnectOnHitEnd<MonsterGroup>();
        CorrectData();
        m_WaitOtherPlayerAttack.SetActive(false);
    }

    /// <summary>
    /// Hooks only members that can act; OnHitEnd unsubscribes itself after one call, so each hook
    /// lasts one hit.
    /// </summary>
    private void ConnectOnHitEnd<T>() where T : BattleGroup
    {
        BattleGroup group = BattleManager.instance.GetGroup<T>();
        for (int i = 0; i < group.m_BattleMembers.Count; i++)
        {
            BattleMember member = group.m_BattleMembers[i];
            if (member.IsCanAction)
            {
                member.Actor.On_HitEnd += OnHitEnd;
            }
        }
    }

    /// <summary>
    /// Overwrites the cached fury and the gauge with the player group's current Fury and MaxFury.
    /// </summary>
    public void CorrectData()
    {
        PlayerGroup playerGroup = (PlayerGroup)BattleManager.instance.GetGroup<PlayerGroup>();
        UpdateFury(playerGroup.Fury, playerGroup.MaxFury, isImmediately: true);
    }

    #endregion

    #region 캐릭터 정보
    /// <summary>
    /// Null is ignored. Otherwise the member becomes the selected one and name, level, HP/MP, job
    /// texture, skill buttons, attribute background and buff icons are all redrawn from its actor.
    /// </summary>
    public void SetMember(BattleMember member)
    {
        if (member == null) return;

        m_SelectedMember = member;

        m_CharacterName.text = member.Actor.Status.NAME;
        m_CharacterLevel.text = member.Actor.Status.LV.ToString();
        Set_HPAndMP(member.Actor);

        UI_Utill.SetJobTexture(m_CharTxtr, member.Actor, "battle");

        CActorSkill memberSkill = member.Actor.Skill;

        SetSkillIcon(memberSkill, member.Actor);

        string attr = member.Actor.Status.ATTR;
        // With an attribute-changing effect active, the background uses the attribute from
        // CalcAttribute instead of the actor's own ATTR.
        if (member.Actor.StateEffect.IsUsedEffect(SkillEffectTypes.Attr.ToString()))
        {
            attr = CActor.CalcAttribute(attr, "weak");
        }

        m_CharaterAttrBG.spriteName = GetAttrBGName(attr);
        
        // 상태이상 표시
        SetBuffIcons(member.Actor.StateEffect);
    }

    /// <summary>
    /// Reuses pooled icons in StateList order, creating new ones only when the pool is short.
    /// Example with StateList [A, B] and a pool of 3: icons named A and B show, the third hides as
    /// "3Empty", and after sorting the shown ones are prefixed "1A" and "2B".
    /// </summary>
    void SetBuffIcons(CStateEffect effects)
    {
        int index = 0;
        foreach (var each in effects.StateList)
        {
            var effectInfo = GameData_EX<SkillEffectData, SkillEffectInfo>.GetData(each);

            GameObject buffIcon = null;
            UISprite spr = null;

            //이미 에셋은 있어, 할당한다.
            if (m_BuffIcons.Count > index)
            {
                buffIcon = m_BuffIcons[index];
            }
            else //없을 경우 추가.
            {
                buffIcon = m_BuffGrid.gameObject.AddChild(m_BuffIconTemeplete);
                m_BuffIcons.Add(buffIcon);
            }

            // 해당 스킬 정보 할당
            Transform tr = buffIcon.transform.Find("Icon");
            spr = tr.GetComponent<UISprite>();
            spr.spriteName = effectInfo.IconId;

            // 정렬을 위한 이름변경.
            buffIcon.name = each;

            //보이기.
            buffIcon.gameObject.SetActive(true);

            index++;
        }

        //남은 보드들은 숨김.
        for (int i = index; i < m_BuffIcons.Count; i++)
        {
            GameObject iconObj = m_BuffIcons[i];
            iconObj.SetActive(false);
            iconObj.name = i + 1 + "Empty";
        }

        //정렬.
        m_BuffIcons.Sort((a, b) =>
        {
            //둘 다 없을 경우
            if (a.gameObject.activeSelf == false && b.gameObject.activeSelf == false)
            {
                return 0;
            }

            //하나가 비었을 경우
            //b가 null일경우 a가 앞으로
            if (b.gameObject.activeSelf == false)
            {
                return -1;
            }
            //a가 null일경우 b가 앞으로
            if (a.gameObject.activeSelf == false)
            {
                return 1;
            }


            var eA = GameData_EX<SkillEffectData, SkillEffectInfo>.GetData(a.name);
            var eB = GameData_EX<SkillEffectData, SkillEffectInfo>.GetData(b.name);

            //둘 다 있을 경우
            //아군-적 구분
            if (eA.eSubType == eB.eSubType)
            {
                int idxA = effects.StateList.IndexOf(a.name);
                int idxB = effects.StateList.IndexOf(b.name);

                return idxA.CompareTo(idxB);
            }
            else
            {
                //아군이 앞
                if (eA.eSubType == SkillEffectBuffTypes.Boom)
                {
                    return 1;
                }
                else //적군이 앞
                {
                    return -1;
                }
            }

        });

        // The numeric prefixes are added only after sorting, because the comparator needs the bare
        // effect ids in the names.
        for (int i = 0; i < index; i++)
        {
            GameObject iconObj = m_BuffIcons[i];
            iconObj.name = (i + 1) + iconObj.name;
        }

        m_BuffGrid.Reposition();
    }

    /// <summary>
    /// Button i shows active skill number i + 1; a missing skill hides the button. A skill the
    /// actor cannot use yet is locked and shows the grade that opens it; otherwise the button is
    /// disabled when the actor is silenced or mana is short, e.g. 30 mana against a NeedGauge of
    /// 40.
    /// </summary>
    private void SetSkillIcon(CActorSkill memberSkill, CActor actor)
    {
        int currentMana = actor.Stats.Mana;
        for (int i = 0; i < m_SkillBtns.Count; i++)
        {
            BattleSkillButton skillBtn = m_SkillBtns[i];
            CSkill skill = memberSkill.GetActiveSkill(i + 1);
            if (skill == null)
            {
                skillBtn.gameObject.SetActive(false);
            }
            else
            {
                skillBtn.gameObject.SetActive(true);
                skillBtn.SetData(skill.ID, skill.Level);
                if (actor.IsSkillActive(skill.SkillInfo) == false)
                {
                    int grade = actor.GetSkillOpenActorGrade(skill.SkillInfo);
                    skillBtn.SetLock(true, grade);
                }
                else
                {
                    skillBtn.SetLock(false,0);
                    bool isSilence = actor.StateEffect.IsUsedEffectFlag(EffectFlags.SILENCE);
                    bool isNeedMana = currentMana < skill.SkillInfo.NeedGauge;
                    bool isPossibleSkill = (isSilence || isNeedMana);
                    skillBtn.SetDisable(isPossibleSkill);
                }
            }
        }
    }
    private void Set_HPAndMP(CActor actor)
    {
        SetHPAndMPValue(actor.Stats.HP, actor.Stats.MaxHP, m_HPSprite, m_HPLabel, m_MaxHPLabel);
        SetHPAndMPValue(actor.Stats.Mana, actor.Stats.MaxMana, m_MPSprite, m_MPLabel, m_MaxMPLabel);
    }

    /// <summary>
    /// Fills the bar by the plain ratio, e.g. 750 of 1000 gives 0.75, and writes both numbers into
    /// their labels.
    /// </summary>
    private void SetHPAndMPValue(int val, int max, UISprite spr, UILabel lable, UILabel maxLabel)
    {
        lable.text = val.ToString();
        maxLabel.text = max.ToString();
        spr.fillAmount = ((float)val) / ((float)max);
    }
    #endregion

    // 스킬초기화
    public void InitSkill()
    {
        Action<BattleSkillButton, Action<BattleSkillIcon>> addSkill = (battleSkillButton, func) =>
        {
            BattleSkillIcon skillIcon = battleSkillButton.gameObject.GetComponentInChildren<BattleSkillIcon>();
            skillIcon.On_Click = func;
            skillIcon.On_Press = OnPressSkillIcon;
            var renderQSetting = skillIcon.m_ActiveEffect.GetComponent<RenderQSetting>();
            renderQSetting.depthPanel = m_EffectDepthPanel;

            if (battleSkillButton != null)
            {
                battleSkillButton.AttachIcon(skillIcon);
            }
        };

        for (int id = 0; id < m_SkillBtns.Count; id++)
        {
            NGUITools.AddChild(m_SkillBtns[id].gameObject, BattleSkillIcon.GetPrefab());

            addSkill(m_SkillBtns[id], OnClickSkill);
        }
    }

    /// <summary>
    /// Returns the first button whose icon has the given skill id, or null when none matches.
    /// </summary>
    public BattleSkillButton GetSkillBtn(string skillID)
    {
        for (int i = 0; i < m_SkillBtns.Count; i++)
        {
            var skillBtn = m_SkillBtns[i];
            if (skillBtn.SkillIcon.SkillInfo.Id == skillID)
            {
                return m_SkillBtns[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Handler for a switch back to base attack: removes any skill highlight and hides the tooltip.
    /// </summary>
    public void OnChangedBaseAttack()
    {
        SelectButton(null);
        SkillToolTip.HidePopup(false);
    }

    /// <summary>
    /// Clicking the selected icon asks for base attack, any other icon asks for that skill; the
    /// highlight itself is set by OnChangedSkill and OnChangedBaseAttack, not here.
    /// </summary>
    private void OnClickSkill(BattleSkillIcon icon_skill)
    {
        if (IsEnableAction == false) return;

        if (BattleManager.instance != null)
        {
            if (icon_skill.IsSelected)
            {
                BattleManager.instance.SelectBaseAttack();
            }
            else
            {
                BattleManager.instance.SelectSkill(icon_skill.ID);
            }
        }
    }

    /// <summary>
    /// Finds the icon whose ID matches and selects it; with no match the selection is cleared.
    /// </summary>
    void OnChangedSkill(string skillID)
    {
        BattleSkillIcon btn = null;
        for (int i = 0; i < m_SkillBtns.Count; i++)
        {
            BattleSkillIcon skillIcon = m_SkillBtns[i].gameObject.GetComponentInChildren<BattleSkillIcon>();
            if (skillIcon.ID == skillID)
            {
                btn = skillIcon;
                break;
            }
        }
        SelectButton(btn);
    }

    #region 뷰
    /// <summary>
    /// Showing plays the tween in reverse and hiding plays it forward, so the forward direction
    /// moves a part out of view. With isImmediately the tween factor is first put at the end of the
    /// travel, so the part jumps there. Each call replaces the tween's finish callback.
    /// </summary>
    public void ShowUIPart(UIPart uipart, bool show, bool isImmediately = false)
    {
        Action<GameObject, Action> Show = (obj, OnTweenEnd) =>
       {
           TweenPosition tween = obj.GetComponent<TweenPosition>();
           tween.SetOnFinished(() =>
           {
               OnTweenEnd();
           });
           if (!show)
           {
               if (isImmediately) tween.tweenFactor = 1f;
               tween.PlayForward(false);
           }
           else
           {
               if (isImmediately) tween.tweenFactor = 0f;
               tween.PlayReverse(false);
           }
       };

        if ((uipart & UIPart.TOP) == UIPart.TOP)
        {
            Show(m_TopUI, () =>
            {
            });
        }

        if ((uipart & UIPart.BOTTOM) == UIPart.BOTTOM)
        {
            // The tutorial check runs only after the bottom part finishes showing, no main
            // tutorial is running, the battle is not ending and it is not an intrude battle; auto
            // off starts firstRealBattle and auto on marks it complete.
            Show(m_PlayerPart, () =>
            {
                // 자동전투가 꺼져있는지체크 튜토리얼 시작
                if (show && TutorialManager.isMainTutorialInprogress() == false)
                {
                    if (BattleManager.instance.isBattleEndProcess || BattleManager.instance.IsIntrudeBattle)
                    {
                        // 전투 종료중 이거나, 난입전투이면 튜토를 띄우지 않고 종료
                        return;
                    }

                    //자동전투가 꺼져있을 경우 튜토리얼
                    if (m_BattleAutoButton.m_AutoButton.value == false)
                    {
                        TutorialManager.TutorialStart("firstRealBattle", true);
                    }
                    else
                    {
                        TutorialManager.CompleteTutorial("firstRealBattle");
                    }
                }
            });
        }
    }
    #endregion

    #region UI Event
    /// <summary>
    /// Holding a skill or team-skill icon shows its tooltip and releasing hides it.
    /// </summary>
    void OnPressSkillIcon(BattleSkillIcon icon, bool isPress)
    {
        if (isPress)
        {
            SkillToolTip.ShowPopup(icon);
        }
        else
        {
            SkillToolTip.HidePopup(false);
        }
    }

    /// <summary>
    /// For an enemy attacker, any target whose ExtJson has is_fury_dirty true makes the cached fury
    /// pop and the gauge redraw against MaxFury. For any attacker, buff icons refresh when it is
    /// the selected member's actor, and the handler detaches itself so it fires once per hook; a
    /// null attacker does nothing.
    /// </summary>
    public void OnHitEnd(CActor attacker)
    {
        if (attacker != null && attacker.Status.IFF == IFFType.Enemy)
        {
            bool isTeamDirty = false;
            foreach (var each in attacker.m_CurrentAttack.Targets)
            {
                JsonData extData = each.ExtJson.ParseJson();
                if (extData.ContainsKey("is_fury_dirty"))
                {
                    if (extData.GetBool("is_fury_dirty"))
                    {
                        isTeamDirty = true;
                        break;
                    }
                }
            }

            if (isTeamDirty)
            {
                m_FuryCacheValue.Pop();
                PlayerGroup playerGroup = (PlayerGroup)BattleManager.instance.GetGroup<PlayerGroup>();
                SetTeamSkillGauge(m_FuryCacheValue.Value, playerGroup.MaxFury);
            }
        }

        if (attacker != null)
        {
            if (m_SelectedMember != null && attacker == m_SelectedMember.Actor)
            {
                //상태이상 현황 새량
                SetBuffIcons(attacker.StateEffect);
            }

            attacker.On_HitEnd -= OnHitEnd;
        }
    }

    /// <summary>
    /// Passing null only clears the current highlight.
    /// </summary>
    public void SelectButton(BattleSkillIcon skillButton)
    {
        if (m_SelectedSkillIcon != null)
        {
            m_SelectedSkillIcon.Select(false);
        }
        m_SelectedSkillIcon = skillButton;

        if (skillButton != null)
        {
            skillButton.Select(true);
        }
    }
    #endregion

    #region static methods
    /// <summary>
    /// Matches case-insensitively, e.g. "Fire" gives "bg_battle_fire"; any other attribute yields
    /// an empty sprite name.
    /// </summary>
    public static string GetAttrBGName(string attr)
    {
        string returnValue = string.Empty;
        switch (attr.ToLower())
        {
            case "fire":
                returnValue = "bg_battle_fire";
                break;
            case "tree":
                returnValue = "bg_battle_tree";
                break;
            case "water":
                returnValue = "bg_battle_water";
                break;
        }
        return returnValue;
    }

    #endregion
    #region Button Event
    /// <summary>
    /// Leaving asks for confirmation first, except in continuous battles, which leave at once.
    /// </summary>
    public void OnBtnOut()
    {
        if (BattleManager.instance.m_BattleType != BattleType.Continuous)
        {
            var popup = PopTitleMsgBox.Pop(null, string.Empty, LM.Tr("KEY_BattleOutWarning"), PopTitleMsgBox.MT_OK_CANCEL, o =>
            {
                BattleManager.instance.OnClickLeave();

            }, null);
        }
        else
        {
            BattleManager.instance.OnClickLeave();
        }
    }

    /// <summary>
    /// Returns early while IsSendedPacket reports the help packet. On code 0 a notice confirms the
    /// request and the button hides; code 13502 shows its localized error as a notice and also
    /// hides the button; any other code goes to the standard error box.
    /// </summary>
    public void OnBtnHelp()
    {
        if (WebSocket.IsSendedPacket(PacketIds.ZP_PLAYER_HELP_ME)) return;

        ClientNet.webSocket.REQ_Help_Me((rcode, data) =>
        {
            if (rcode == 0)
            {
                string msg = LocalizeManager.Translate("KEY_HelpRequestToFriend");
                popSmallNotice.Pop(msg, 2f, true, false);

				m_HelpButton.SetActive(false);
			}
			else if (rcode == 13502)
			{
                string msg = LocalizeManager.GetErrorString(rcode);
                popSmallNotice.Pop(msg, 2f, false, false);
				m_HelpButton.SetActive(false);
			}
			else
			{
				ClientNet.popErrorMsgBox(rcode);
			}
		});
    }
	#endregion

	#region Toast
	/// <summary>
	/// Uses the first active child component of type T on this panel and passes the callback on to
	/// its Show.
	/// </summary>
	public void ShowToast<T>(Func<IEnumerator> onHide_Complete) where T : BattleToast
    {
        gameObject.GetComponentInChildren<T>().Show(onHide_Complete);
    }
    #endregion

	#region ShowWaitOtherPlayerAttack
	/// <summary>
	/// A null or empty message falls back to the localized default waiting text.
	/// </summary>
	public void ShowWaitOtherPlayerAttack(string msg = null)
    {
        if (msg.IsNullOrEmpty())
        {
            m_lblWaitOtherPlayer.text = LM.Tr("KEY_WaitOtherPlayerAttack");
        }
        else
        {
            m_lblWaitOtherPlayer.text = msg;
        }
        m_WaitOtherPlayerAttack.SetActive(true);
    }

    public void HideWaitOtherPlayerAttack()
    {
        m_WaitOtherPlayerAttack.SetActive(false);
    }
    #endregion

    public void StartInputCheck()
    {
        m_BattleAutoButton.StartInputCheck();
    }

    public void StopInputCheck()
    {
        m_BattleAutoButton.StopInputCheck();
    }

    /// <summary>
    /// Closes message boxes, reloads the skill-cut setting from saved prefs (default true) so
    /// in-battle changes that were not saved are dropped, stops the input check and, when a team
    /// skill was pending for auto, cancels it and turns auto back on.
    /// </summary>
    public void ReleaseBattle()
    {
       
        UI_Utill.Destroy<PopTitleMsgBox>(false);
        GameSetting.IsPlaySkillCut = ExtendPlayerPrefs.GetBool("IsPlaySkillCut", true);
        StopInputCheck();

        if (isTeamskillInAuto)
        {
            SetTeamSKillInAuto(false);
            GameSetting.Battle_Auto = true;
        }
    }

    /// <summary>
    /// Switches to T1 only when the current type is T2; any other value, including empty, goes to
    /// T2.
    /// </summary>
    public void OnBattleViewChange()
    {
        if (GameSetting.BattleCameraType == "T2")
        {
            PlayerControlManager.ChangeBattleCamera("T1", false);
        }
        else
        {
            PlayerControlManager.ChangeBattleCamera("T2", false);
        }
    }

    /// <summary>
    /// The session setting always follows the toggle, but it is saved to prefs only when the toggle
    /// is unlocked and the battle is neither intrude nor party play.
    /// </summary>
    public void OnToggleSkillCut()
    {
        GameSetting.IsPlaySkillCut = m_SkillCutToggle.value;

        var isIntrudeBattle = BattleManager.instance.IsIntrudeBattle;
        var isPartyPlay = PartyGameManager.PartyRoomData != null;
        if (isLock(m_SkillCutToggle.gameObject) == false && isIntrudeBattle == false && isPartyPlay == false)
        {
            ExtendPlayerPrefs.SetBool("IsPlaySkillCut", GameSetting.IsPlaySkillCut);
        }
    }

    /// <summary>
    /// A cooperative battle starts the auto button's input check and a solo one stops it. Outside
    /// party games a cooperative battle locks skill cut and forces it off, while a solo battle
    /// unlocks it and restores the session setting; user names on HP bars show only in cooperative
    /// battles.
    /// </summary>
    public void SetCooperationBattle(bool isCoop)
    {
        if (isCoop)
        {
            StartInputCheck();
        }
        else
        {
            StopInputCheck();
        }

        if (PartyGameManager.IsPartyGame == false)
        {
            SetToggleLock(m_SkillCutToggle.gameObject, isCoop);
			if (isCoop)
			{
				m_SkillCutToggle.value = false;
			}
			else
			{
				m_SkillCutToggle.value = GameSetting.IsPlaySkillCut;
			}
		}

        BattleHP.SetShowUserName(isCoop);
    }

    /// <summary>
    /// Ignored while the option packet is pending or before the battle sequence has started and is
    /// ready. Speed 1.4 becomes 2 and any other value becomes 1.4; only the player who is the
    /// battle's main object sends the request, and everyone else updates just the icon here.
    /// </summary>
    public void OnBtnBattleSpeed()
    {
        if (WebSocket.IsSendedPacket(PacketIds.ZP_PLAYER_OPTION))
            return;

        if (BattleManager.instance.m_BattleSequence == BattleSequence.None || BattleManager.instance.IsBattleReadyComplete == false)
            return;

        float newBattleSpeed = 0;

        if (BattleManager.BattleSpeed == 1.4f)
            newBattleSpeed = 2f;
        else
            newBattleSpeed = 1.4f;

        SetBattleSpeed(newBattleSpeed);

		// 메인 플레이어 배속변경 요청
		if (BattleManager.instance.m_BattleMainObjectId == PlayerHeros.Player.BattleObjectId)
		{
			ClientNet.webSocket.REQ_BattleSpeed(newBattleSpeed);
		}
	}

    /// <summary>
    /// The speed-on marker shows for every speed except 1.4.
    /// </summary>
    public void SetBattleSpeed(float speed)
    {
        A2X.Log("SetBattleSpeed " + speed);

        if (speed == 1.4f)
        {
            m_BattleSpeedOnObject.SetActive(false);
        }
        else
        {
            m_BattleSpeedOnObject.SetActive(true);
        }
    }

    /// <summary>
    /// Locking depends on a child named "Lock": it shows the child and disables the collider. A
    /// button without that child is left untouched, and isLock then reports false.
    /// </summary>
    public void SetToggleLock(GameObject button, bool isLock)
    {
        var lockObj = button.transform.Find("Lock");
        if (lockObj == null) return;

        lockObj.gameObject.SetActive(isLock);
        Collider collider = button.GetComponent<Collider>();
        collider.enabled = !isLock;
    }

    public bool isLock(GameObject button)
    {
        var lockObj = button.transform.Find("Lock");
        if (lockObj == null) return false;
        
        return lockObj.gameObject.activeSelf;
    }

	/// <summary>
	/// Does nothing until a bag is selected. The count adds items and overflow, e.g. 18 + 2 against
	/// 20 slots shows "20/20" in red; the bag bounces on every call, and ids "1" and "2" pick their
	/// own sprite while any other id uses img_bag3.
	/// </summary>
	public void UpdateOpenFieldBag()
	{
		if (PopOpenFieldCharge.selectBag == null) return;

        long curValue = PlayerOpenFieldInventory.ItemList.Count + PlayerOpenFieldInventory.OverflowList.Count;
        m_lblOpenFieldInvenCount.text = curValue.ToString() + "/";
        m_lblOpenFieldInvenCount.text += PopOpenFieldCharge.selectBag.SlotCount;
        
        if (curValue >= PopOpenFieldCharge.selectBag.SlotCount)
        {
            m_lblOpenFieldInvenCount.color = Color.red;
        }
        else
        {
            m_lblOpenFieldInvenCount.color = Color.white;
        }

        UI_Tweener.TweenScale(m_sprOpenFieldBag.gameObject, 0.6f, new Vector3(1.3f, 1.3f, 1f), Vector3.one, null, UITweener.Method.BounceIn);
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

    /// <summary>
    /// Opens the open-field inventory popup with this panel as its owner.
    /// </summary>
    public void onClickOpenFieldBag()
    {
        PopOpenFieldInven.Pop(this);
    }
}
