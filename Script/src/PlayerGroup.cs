/*
 * Runs the player side of a grid-based, turn-based battle: it picks which member acts, lets the
 * player choose a skill and a target cell by tapping and dragging (or chooses automatically), and
 * sends attack, skill, move and team-skill requests over the web socket. A turn starts in Ready,
 * then AttackReady, which sets m_OrderMember. In manual mode, ClickOrderMemberWait and
 * SelectBaseAttack lead through ChangeSkill, SelectTarget, DragSelectingTarget and
 * SelectTargetCell to UseBasicAttack, UseSkill or UseTeamSkill. Server replies arrive in
 * Attack_Action, CastSkill, HitEnd and CastTeamSkill, and HitEnd (for basic attacks) and
 * OnEndTeamSkill move on through NextMemberProcess. m_SelectSkill and m_SelectSkillEffect are
 * shared by all the targeting routines, and the two coroutine handles let each selection loop be
 * stopped before another starts. Each member's TurnReady flag blocks a second request for the same
 * member.
 */
using System;
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using fastJSON;

using Dalsanex.Net.Protobuf;
using Dalsanex.Net.Constants;

/* 플레이어 그룹
 */
public class PlayerGroup : BattleGroup
{
    // 현재 행동 유저
    private BattleMember m_OrderMember;

    // 다음 캐릭터 준비
    private Coroutine m_CoroutineSelectTarget;          // 타겟 선택 코루틴

    // 클릭 행동 준비
    private Coroutine m_CorutineClickOrderMemberWait;   // 플레이어 캐릭터 클릭 대기 코루틴

    // 선택된 스킬로 공격 처리
    private bool m_IsAutoBattle;                            // 자동전투 여부
    /// <summary>
    /// Read by the targeting and auto-play routines to decide how cells are shown and which request
    /// is sent. It is written by ChangeSkill and the auto paths and cleared by ResetData.
    /// m_SelectSkillEffect below is dereferenced without null checks in most of those routines, so
    /// it must be set whenever this is non-null.
    /// </summary>
    public BaseSkillInfo m_SelectSkill;                     // 선택된 스킬
    /// <summary>
    /// The level-specific effect data of m_SelectSkill. It supplies IsAllyTarget, MainScope and the
    /// main effect. ChangeSkill(null) clears m_SelectSkill but leaves this value as it was.
    /// </summary>
    public SkillLevelEffect m_SelectSkillEffect;

    // 인트루드 유저
    public List<BattleMember> m_OtherMembers = new List<BattleMember>();                 // 인트루드 팀

    // 분노
    private int m_Fury;                                     // 보유중 분노 게이지
    /// <summary>
    /// Zero is treated by InitMaxFury as having no team skill. SelectTeamSkill, DoTeamSkillAuto and
    /// the tutorial check all require Fury &gt;= MaxFury.
    /// </summary>
    private int m_MaxFury;                                  // 최대 분노 게이지

    // event
    public Action<int, int, bool> On_ModifiedFury;         // 분노 갱신 이벤트 (Fury, MaxFury, isUserAction)
    /// <summary>
    /// Invoked by SetCurrentMember on every change of acting member, including a change to null
    /// when nobody is left to act.
    /// </summary>
    public Action<BattleMember> On_SwitchMember;           // 멤버 스위칭 이벤트
    public Action On_SelectBaseAttack;                      // 기본 공격 이벤트 발생
    public Action<string> On_SelectSkill;                   // 스킬선택 이벤트 발생 : Default(skill id)
    public Action On_SelectTeamSkill;                       // 팀스킬 선택 이벤트 발생

    /// <summary>
    /// Set true by CastTeamSkill when this player's own team skill starts playing, and set back to
    /// false in that skill's end callback. While it is true, SetAutoBattle does not launch an auto
    /// attack.
    /// </summary>
    public bool m_IsPlayLocalTeamSkill = false;

    // proerty
    public BattleMember OrderMember { get { return m_OrderMember; } }
    /// <summary>
    /// The setter only stores the flag. Use SetAutoBattle to also cancel manual targeting and start
    /// an auto attack for the current member.
    /// </summary>
    public bool IsAutoBattle
    {
        get { return m_IsAutoBattle; }
        set { m_IsAutoBattle = value; }
    }
    public int Fury { get { return m_Fury; } }
    public int MaxFury { get { return m_MaxFury; } }

    /// <summary>
    /// Non-player members (intruders) are also kept in m_OtherMembers, so that EndBattle can
    /// destroy just those actors.
    /// </summary>
    public override BattleMember AddMember(CActor actor, bool isPlayerMember = true )
    {
        BattleMember member = base.AddMember(actor, isPlayerMember);

        if (!isPlayerMember)
        {
            m_OtherMembers.Add(member);
        }

        return member;
    }

    /// <summary>
    /// The member is dropped from m_OtherMembers before the base removal, so both lists stay in
    /// step.
    /// </summary>
    public override void RemoveMember(int objectID, bool isDestroy = false)
    {
        BattleMember member = GetMember(objectID);
        if (!member.IsPlayerMember)
        {
            m_OtherMembers.Remove(member);
        }

        base.RemoveMember(objectID, isDestroy);
    }

    // 난입 처리
    public BattleMember AddIntrudeUser(CActor actor)
    {
        // Passing false marks the intruder as a non-player member, which AddMember then records in
        // m_OtherMembers.
        BattleMember member = AddMember(actor, false);
        return member;
    }

    // Conver Skillinfo to Cell Status
    public static BattleCell.TeamTypes ConvertCellType(SkillLevelEffect info)
    {
        // Missing data is only logged, naming which of the two is absent.
        if (info == null || info.GetMainEffect() == null)
        {
            if (info == null)
            {
                A2X.LogError("info == null");
            }
            else
            {
                A2X.LogError("info.GetMainEffect() == null " + info.Name);
            }
        }

        // Only IsAllyTarget decides the result: ally-target effects work on Ally cells and every
        // other effect works on Enemy cells.
        if (info.IsAllyTarget)
            return BattleCell.TeamTypes.Ally;
        else
            return BattleCell.TeamTypes.Enemy;
    }

    public override bool Ready()
    {
        // The base class decides whether the turn can start. AttackReady then picks the first
        // member to act, and the PlayerTurnAttackReady event is sent even when AttackReady returns
        // false.
        bool result = base.Ready();
        if(result)
        {
            result = AttackReady();

            BattleStateTool.Log(Color.cyan, "[Player Turn Ready] - " + result.ToString());
            EventManager.dispatchEvent(BattleManager.BEvents.PlayerTurnAttackReady, null);
        }
        else
        {
            BattleStateTool.Log(Color.red, "[Player Turn Ready] - 플레이어 공격할 캐릭터 없음!!");
            // When no member can attack, the selection and coroutines are cleared and all ally
            // cells are hidden.
            ResetData();
        }

        return result;
    }


    // 이동 된 멤버 공격 처리
    public bool AttackReady()
    {
        // NextCharacter comes from the base group and gives null when no member is left to act,
        // which ends the turn setup with false.
        BattleMember member = NextCharacter();
        if (member != null)
        {
            // Ally cells get their general look first, so that SetCurrentMember can then mark the
            // chosen member's cell as selected on top of it.
            InitPlayerTeamCell();
            SetCurrentMember(member);

            // Input checking runs only outside solo battles. Attack_Action, CastSkill and
            // CastTeamSkill stop it again.
            if (!BattleManager.instance.IsSoloBattle)
            {
                BattlePanel.Instance.StartInputCheck();
            }

            #region 팩션슬롯(튜토리얼)
            // The first team-skill tutorial fires only if it is not yet completed, the battle is
            // neither an intrude nor a party battle, there are no intrude users, and fury is full.
            if (!TutorialManager.isCompleteEventTutorial("firstTeamSkill") && !BattleManager.instance.IsIntrudeBattle && !BattleManager.instance.IsPartyBattle && BattleManager.instance.IntrudeUsers.Count == 0)
            {
                PlayerGroup group = (PlayerGroup)BattleManager.instance.GetGroup<PlayerGroup>();
                if (group.Fury >= group.MaxFury)
                {
                    // The auto setting is saved and then turned off both globally and locally for
                    // the tutorial. The HeroTeamSkillEnd listener removes itself first, so it
                    // restores the saved value only once. If the tutorial cannot start, it is
                    // marked complete so this check does not fire again.
                    bool saveAuto = m_IsAutoBattle;
                    GameSetting.Battle_Auto = false;
                    m_IsAutoBattle = false;
                    if (TutorialManager.TutorialStart("firstTeamSkill", true))
                    {
                        EventManager.addEventListener(BattleManager.BEvents.HeroTeamSkillEnd, delegate(ZEvent e)
                        {
                            EventManager.removeEventListener(e);

                            GameSetting.Battle_Auto = saveAuto;
                            m_IsAutoBattle = saveAuto;
                        }, null);
                    }
                    else
                    {
                        TutorialManager.CompleteTutorial("firstTeamSkill");
                    }
                }
            }
            #endregion

            // In auto mode the member acts at once and may use skills. In manual mode the tap loop
            // starts and the base attack is preselected, which also begins target selection.
            if(m_IsAutoBattle)
            {
                AutoPlayAttack(member, true);
            }
            else
            {
                StartClickOrderMember();
                SelectBaseAttack();
            }
            
            // An automatic team skill is attempted only when both the global auto setting and
            // PopDebug.isAutoQuest are on.
            if(GameSetting.Battle_Auto && PopDebug.isAutoQuest)
            {
                DoTeamSkillAuto();
            }
        
            EventManager.dispatchEvent(BattleManager.BEvents.NextHeroSelected, new ZEvent(member));
        }
        else
        {
            BattleStateTool.Log(Color.red, "[Player Turn Ready] - firstMember == null");
            return false;
        }

        return true;
    }

    #region AUTO TEAM SKILL
    /// <summary>
    /// Does nothing unless fury is full. Otherwise it asks BattleManager for the best cell for the
    /// team skill's type and scope and sends the request through UseTeamSkill, which skips the send
    /// if a team-skill packet is already pending.
    /// </summary>
    void DoTeamSkillAuto()
    {
        PlayerGroup group = (PlayerGroup)BattleManager.instance.GetGroup<PlayerGroup>();

        if (group.Fury < group.MaxFury)
            return;

        // Auto is turned off while the team skill plays. The HeroTeamSkillEnd listener registered
        // below, tagged "teamAuto", sets it back to true, which matches the only way in here: the
        // caller requires Battle_Auto to be on.
        GameSetting.Battle_Auto = false;

        BattleManager.instance.UseTeamSkill();

        TeamSkillInfo info = TeamSkillData.GetData(PlayerHeros.TeamSkillID);

        TeamSkill teamSkill = PlayerTeamSkillList.GetTeamSkill(PlayerHeros.TeamSkillID);
        BattleCell.TeamTypes cellType = PlayerGroup.ConvertCellType(teamSkill.GetLvInfo());
        int cell_index = BattleManager.instance.GetBestCell(cellType, teamSkill.GetLvInfo().MainScope);
        UseTeamSkill(cell_index);

        EventManager.addEventListener(BattleManager.BEvents.HeroTeamSkillEnd, delegate(ZEvent e)
        {
            EventManager.removeEventListener(e);

            GameSetting.Battle_Auto = true;
        }, "teamAuto");
    }
    #endregion

    #region 아군 턴 모든 멤버 공격 비활성화
    /// <summary>
    /// 1. 턴 순서 보여 주는 셀 비활성화
    /// 2. 행동 가능한 멤버 표시
    /// 3. 셀의 경우 전부 Alpha 값 적용하고 감
    /// </summary>
    void InitPlayerTeamCell()
    {
        // For every player member, an actionable member's cell shows Select and any other shows
        // Disable. All of them are drawn at UnusableAlpha, so no cell looks chosen until
        // SetCurrentMember runs.
        for (int i = 0; i < m_BattleMembers.Count; i++)
        {
            BattleMember member = m_BattleMembers[i];
            if (member.IsPlayerMember)
            {
                BattleCell cell = member.GetBattleCell();

                BattleCell.ShowTypes showType = member.IsCanAction ? BattleCell.ShowTypes.Select : BattleCell.ShowTypes.Disable;
                cell.Show(showType);
                cell.SetAlpha(BattleCell.UnusableAlpha);
            }
        }
    }
    #endregion

    #region 현재 선택된 캐릭터 처리
    // 현재 플레이어의 Member를 셋팅함
    public void SetCurrentMember(BattleMember member)
    {
        // Choosing the same member again changes nothing, so the camera does not move and
        // On_SwitchMember is not raised twice.
        if (m_OrderMember == member)
            return;

        // The previous member's cell stops flickering and is dimmed before the new one is marked.
        if (m_OrderMember != null)
        {
            BattleCell beforeCell = m_OrderMember.GetBattleCell();
            beforeCell.StopFlicker();
            beforeCell.SetAlpha(BattleCell.UnusableAlpha);
        }

        m_OrderMember = member;
        if (member != null)
        {
            BattleCell cell = member.GetBattleCell();
            cell.Select(BattleCell.ShowTypes.Select);

            // The enemy arrows are coloured against the new member's attribute, and the camera
            // moves to the member's cell.
            SetMonsterBattleArrow(m_OrderMember.Actor.Status.ATTR);
            CActor.MoveCameraToTarget(cell.transform.position, BattleCameraArea.AreaType.Attack);
        }
        else
        {
            // A null member, as passed by NextMemberProcess when nobody is left, hides every enemy
            // arrow.
            HideMonsterBattleArrow();
        }

        if (On_SwitchMember != null)
        {
            On_SwitchMember(member);
        }
    }
    
    /// <summary>
    /// 현재 공격자의 속성을 보고 공격 가능 여부를 표시한다.
    /// </summary>
    /// <param name="attackerAttr"></param>
    public void SetMonsterBattleArrow(string attackerAttr)
    {
        // In auto battle the arrows are never shown.
        if (GameSetting.Battle_Auto)
        {
            HideMonsterBattleArrow();
            return;
        }

        // 몬스터 타입 처리
        string strongAttr = SkillData.GetStrongAttr(attackerAttr).ToString();
        string weekAttr = SkillData.GetWeekAttr(attackerAttr).ToString();
        // Each monster's attribute is compared with the strong and weak attributes that SkillData
        // returns for the attacker. A strong match gets a red tone, a weak match a green tone, and
        // anything else a yellow-brown tone, all at alpha 150. Members that are not CMonster
        // actors are skipped.
        foreach (BattleMember monsterMember in MatchGroup.m_BattleMembers)
        {
            CMonster monster = monsterMember.Actor as CMonster;
            if (monster != null)
            {
                if (strongAttr == monster.Status.ATTR)
                {
                    monster.SetBattleArrowColor(new Color32(100, 0, 0, 150));
                }
                else if (weekAttr == monster.Status.ATTR)
                {
                    monster.SetBattleArrowColor(new Color32(0, 100, 0, 150));
                }
                else
                {
                    monster.SetBattleArrowColor(new Color32(128, 104, 0, 150));
                }
            }
        }
    }

    public void HideMonsterBattleArrow()
    {
        // Only CMonster actors have arrows, so any other enemy member is skipped.
        foreach (BattleMember monsterMember in MatchGroup.m_BattleMembers)
        {
            CMonster monster = monsterMember.Actor as CMonster;
            if (monster != null)
                monster.ShowBattleArrow(false); // 초기화
        }
    }
    #endregion

    #region 캐릭터 클릭 처리
    /// <summary>
    /// 캐릭터 클릭을 시작한다.
    /// </summary>
    public void StartClickOrderMember()
    {
        // The null check keeps at most one tap loop running. StopClickOrderMember clears the
        // handle so the loop can be started again later.
        if( m_CorutineClickOrderMemberWait == null )
        {
            m_CorutineClickOrderMemberWait = StartCoroutine(ClickOrderMemberWait());
        }
    }

    /// <summary>
    /// 캐릭터 클릭 종료
    /// </summary>
    public void StopClickOrderMember()
    {
        if( m_CorutineClickOrderMemberWait != null )
        {
            StopCoroutine(m_CorutineClickOrderMemberWait);
            m_CorutineClickOrderMemberWait = null;
        }
    }

    // 캐릭터 터치 대기
    IEnumerator ClickOrderMemberWait()
    {
        // Runs every frame until StopClickOrderMember or EndBattle stops it, and reacts only on
        // the frame a press begins.
        while (true)
        {
            if ( Input.GetMouseButtonDown(0) )
            {
                #region 튜토리얼 진행 판단
                // During the main tutorial, the first-team-skill tutorial, or while the panel
                // reports a team skill in auto, presses are ignored for that frame.
                if(TutorialManager.isMainTutorialInprogress() || TutorialManager.curID == "firstTeamSkill")
                {
                    A2X.Log("튜토리얼 진행중에는 아군 이동처리 안한다..");
                    yield return null;
                    continue;
                }
                if(BattlePanel.Instance != null && BattlePanel.Instance.isTeamskillInAuto)
                {
                    yield return null;
                    continue;
                }
                #endregion

                // Only ally cells are checked. The press counts only if the touched cell holds a
                // player member that can still act.
                BattleCell cell = BattleManager.GetTouchCell(BattleCell.TeamTypes.Ally, Input.mousePosition);

                // 아군 전체 영역을 체크하여 이동 예정인 영역을 체크한다.
                if (cell != null && cell.Member != null && cell.Member.IsCanAction && cell.Member.IsPlayerMember == true)
                {
                    // Pressing the acting member starts a move: empty ally cells are shown, enemy
                    // highlights and target selection are cleared, and the loop waits until
                    // DragSelectingMoveTarget ends on release. Pressing another actionable member
                    // switches to it and preselects its base attack.
                    if (cell.Member == m_OrderMember)
                    {
                        Setting_MoveTarget();
                        Setting_RevertCell(BattleCell.TeamTypes.Enemy);
                        StopSelectTarget();
                        yield return StartCoroutine(DragSelectingMoveTarget());
                    }
                    else
                    {
                        SetCurrentMember(cell.Member);
                        SelectBaseAttack();                        
                    }
                }
            }//if 
            yield return null;
            
        }//while
    }
    #endregion

    #region 공격 타겟 선택
    /// <summary>
    /// 공격 할 타겟을 선택한다.
    /// </summary>
    void StartSelectTarget()
    {
        // The old selection coroutine is stopped first, so only one target-selection loop is
        // stored at a time.
        StopSelectTarget();

        m_CoroutineSelectTarget = StartCoroutine(SelectTarget());
    }

    /// <summary>
    /// 타겟 선택 종료
    /// </summary>
    void StopSelectTarget()
    {
        if (m_CoroutineSelectTarget != null)
        {
            StopCoroutine(m_CoroutineSelectTarget);
            m_CoroutineSelectTarget = null;
        }
    }

    /// <summary>
    /// Previews the hit area around the best cell for the selected skill. While the
    /// first-team-skill tutorial is running, the fixed cell index 8 is used instead of
    /// BattleManager's choice.
    /// </summary>
    void ShowBestCell()
    {
        if (m_SelectSkill == null || m_SelectSkillEffect == null)
            return;

        BattleCell.TeamTypes cellType = ConvertCellType(m_SelectSkillEffect);
        int bestCell_index = 8;
        if (TutorialManager.curID == "firstTeamSkill") // 플레이어 팀스킬 뺴면 스킬멤버 선택버프도 전부 최적셀 적용시키므로...
        {
            bestCell_index = 8;
        }
        else
        {
            bestCell_index = BattleManager.instance.GetBestCell(cellType, m_SelectSkillEffect.MainScope);
        }

        List<BattleCell> hitCells = new List<BattleCell>();
        hitCells = BattleManager.instance.GetHitCells(cellType, bestCell_index, m_SelectSkillEffect.MainScope);

        // A scope that covers one cell or none shows no preview.
        if (hitCells.Count <= 1)
            return;

        bool isSelect = false;
        TargetEffect mainEffect = m_SelectSkillEffect.GetMainEffect();
        SkillEffectInfo effectInfo = SkillEffectData.GetData(mainEffect.EffectId);
        // Heal-type main effects (DelayHeal, HealTurn) are previewed with the Select look. Every
        // other effect uses the Hit look.
        if (effectInfo.eEffectType == SkillEffectTypes.DelayHeal || effectInfo.eEffectType == SkillEffectTypes.HealTurn)
            isSelect = true;

        for (int i = 0; i < hitCells.Count; i++)
        {
            BattleCell cell = hitCells[i];
            cell.SetAlpha(BattleCell.UnusableAlpha);
            if (isSelect)
                cell.Show(BattleCell.ShowTypes.Select);
            else
                cell.Show(BattleCell.ShowTypes.Hit);
        }

    }

    
    /// <summary>
    /// 타겟을 선택하여주는 부분
    /// </summary>
    /// <returns></returns>
    IEnumerator SelectTarget()
    {
        // Ends at once if no skill is selected. Otherwise it shows the best-cell preview and waits
        // for a press on a cell of the skill's team.
        if (m_SelectSkill == null)
            yield break;

        BattleCell.TeamTypes cellType = ConvertCellType(m_SelectSkillEffect);

        ShowBestCell();
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // 스킬을 사용할 대상을 찾는다.
                BattleCell cell = BattleManager.GetTouchCell(cellType, Input.mousePosition);

                // 타겟 대상이 존재한다.
                if (cell != null)
                {
                    // The event name says whether the drag started on the enemy or the ally side.
                    // Listeners of these events are not part of this class.
                    if (cellType == BattleCell.TeamTypes.Enemy)
                    {
                        EventManager.dispatchEvent("dragStartForSelectEnemy", null);
                    }
                    else if(cellType == BattleCell.TeamTypes.Ally)
                    {
                        EventManager.dispatchEvent("dragStartForSelectAlly", null);
                    }
                    

                    // The one-frame wait means DragSelectingTarget starts on the frame after the
                    // press. After that, this loop ends.
                    yield return null;
                    StartCoroutine(DragSelectingTarget());

                    break;
                }
            }

            yield return null;
        }
    }
    #endregion

    #region 스킬 타겟 선택
    // SelectTarget에서 접근할 수 없어 생성함
    public void StartDragSelectTarget()
    {
        // A public way to go straight into dragging without waiting for a press. The pending
        // selection loop is stopped first.
        StopSelectTarget();
        StartCoroutine(DragSelectingTarget());
    }

    /// <summary>
    /// 대상 선택시 대상자의 캐릭터 점멸 처리, 타겟자 선택시 다른 캐릭터 출력되는 부분 처리..
    /// </summary>
    /// <returns></returns>
    IEnumerator DragSelectingTarget()
    {
        // Tracks the cell under the pointer while the button is held. Each time the hovered cell
        // changes, the old range is restored and the new range is painted. On release, the cells
        // are restored and SelectTargetCell decides the result.
        BattleCell selectCell = null;
        List<BattleCell> skillRangeCells = new List<BattleCell>();
        bool IsAllyTarget = m_SelectSkillEffect.IsAllyTarget;

        // For enemy-target skills, the provoke state is read once when the drag starts and used
        // each time range cells are restored.
        bool IsExistProvokeMember = false;
        if (m_SelectSkillEffect.IsAllyTarget == false)
        {
            List<int> provokeMembers = MatchGroup.GetStateEffectedMembers(EffectFlags.PROVOCATION);
            if (provokeMembers.Count > 0)
            {
                IsExistProvokeMember = true;
            }
        }


        BattleCell.TeamTypes cellType = ConvertCellType(m_SelectSkillEffect);
        // All cells of the skill's team are reset to the idle targeting look. The loop below then
        // stops their flicker at UsableAlpha, so nothing blinks while the player drags.
        Setting_SkillTarget(m_SelectSkillEffect);

        // Only cells that are flickering are touched. Their alpha is set to UsableAlpha.
        Action<BattleCell> StopFlicker = delegate(BattleCell cell)
        {
            if (cell.IsFlicker)
            {
                cell.StopFlicker();
                cell.SetAlpha(BattleCell.UsableAlpha);
            }
        };

        Dictionary<int, BattleCell> cells = BattleManager.instance.GetCellList(cellType);
        Dictionary<int, BattleCell>.Enumerator iter = cells.GetEnumerator();
        while (iter.MoveNext())
        {
            BattleCell cell = iter.Current.Value;
            StopFlicker(cell);
        }

        // Setting_SkillTargetCell can start a flicker again, so StopFlicker runs right after it.
        // Member tints are removed, and the list is emptied so the next change starts clean.
        Action RevertSelectRangeCells = delegate()
        {
            for (int i = 0; i < skillRangeCells.Count; ++i)
            {
                BattleCell cell = skillRangeCells[i];
                Setting_SkillTargetCell(m_SelectSkillEffect, cell, IsExistProvokeMember);
                StopFlicker(cell);

                if (cell.IsOnTheMember)
                {
                    cell.Member.Actor.ResetColorEffect();
                }
            }
            skillRangeCells.Clear();
        };

        while (true)
        {
            // 스킬 사용
            if (Input.GetMouseButtonUp(0))
            {
                // selectCell can be null if the button is released off the grid. IsAbleCastSkill
                // then fails and the selection is cancelled.
                RevertSelectRangeCells();
                SelectTargetCell(selectCell);
                break;
            }

            // Cell Change ( 새로운 셀을 참조해 스킬 효과적용 )
            BattleCell touchCell = BattleManager.GetTouchCell(cellType, Input.mousePosition);
            // Cells are repainted only when the hovered cell changes, not on every frame.
            if (selectCell != touchCell)
            {
                RevertSelectRangeCells();

                selectCell = touchCell;
                if (selectCell != null)
                {
                    BattleCell.ShowTypes showType = BattleCell.ShowTypes.Basic;
                    // A castable cell shows Buff for ally skills and Hit for enemy skills. A cell
                    // that cannot be cast on shows Disable across the whole range.
                    bool isAbleSkillCastCell = IsAbleCastSkill(selectCell, m_SelectSkillEffect);
                    if (isAbleSkillCastCell)
                    {
                        if (IsAllyTarget)
                            showType = BattleCell.ShowTypes.Buff;
                        else
                            showType = BattleCell.ShowTypes.Hit;
                    }
                    else
                    {
                        showType = BattleCell.ShowTypes.Disable;
                    }

                    // 범위 스킬에 대한 hit 범위 cell을 저장해 사용중이다.
                    skillRangeCells = BattleManager.instance.GetHitCells(cellType, selectCell.m_CellIndex, m_SelectSkillEffect.MainScope);
                    // Each cell in the hit range that holds a member, when the cast is allowed,
                    // tints the member green (ally skill) or red (enemy skill), gets UsableAlpha
                    // and a target mark. Any other cell gets UnusableAlpha. For example, a
                    // three-cell scope with one empty cell shows that cell dimmed.
                    for (int i = 0; i < skillRangeCells.Count; ++i)
                    {
                        BattleCell cell = skillRangeCells[i];
                        float cellAlpha = 1f;

                        // 범위 cell의 멤버가 존재
                        if (cell.IsOnTheMember &&
                            isAbleSkillCastCell)
                        {
                            Color actorEffectColor;

                            // 아군 회복 스킬이거나 / 공격 스킬 인 경우 빨간색 강조 처리 한다.
                            if (IsAllyTarget)
                                actorEffectColor = Color.green;
                            else
                                actorEffectColor = Color.red;

                            cell.Member.Actor.SetColorEffect(actorEffectColor);
                            cellAlpha = BattleCell.UsableAlpha;

                            cell.ShowTargetMark();
                        }
                        else
                        {
                            cellAlpha = BattleCell.UnusableAlpha;
                        }

                        cell.SetAlpha(cellAlpha);
                        cell.Show(showType);
                    }// for
                }// if
            }//if 셀이 다르다..

            yield return null;
            
        }//while
    }

    // 스킬을 사용할 수 있는 cell 위치 알아내기
    void SelectTargetCell(BattleCell selectCell)
    {
        // A cell that cannot be cast on restarts target selection. On success, the cells are
        // restored, then a basic attack, a TeamSkillInfo and any other skill are sent through
        // UseBasicAttack, UseTeamSkill and UseSkill respectively.
        if (IsAbleCastSkill(selectCell, m_SelectSkillEffect) == false)
        {
            CancelDragSelectingTarget();
        }

        else // success
        {
            BattleCell.TeamTypes cellType = ConvertCellType(m_SelectSkillEffect);

            A2X.Log("타겟 선택 성공 : " + selectCell.m_CellIndex);
            Setting_RevertCell(cellType);

            if (m_SelectSkill.IsBasicAttack)
                UseBasicAttack(m_OrderMember.BattleObjectId, selectCell.m_CellIndex);
            else if (m_SelectSkill is TeamSkillInfo)
                UseTeamSkill(selectCell.m_CellIndex,string.Empty);
                
            else
                UseSkill(selectCell.m_CellIndex);
        }
    }
    #endregion
    #region 스킬 사용가능 Cell 확인
    // Cell이 스킬을 사용할 수 있는지에 대한 여부
    bool IsAbleCastSkill(BattleCell selectCell, SkillLevelEffect skillLevelEffect)
    {
        // A null cell returns false without a log entry. Only a missing effect or acting member is
        // logged.
        if (selectCell == null || skillLevelEffect == null || m_OrderMember == null)
        {
            if (skillLevelEffect == null || m_OrderMember == null)
            {
                A2X.LogError("skillLevelEffect == null || m_OrderMember == null");
            }

            return false;
        }

        // 도발 상태 여부 판단 처리
        bool isProvoked = false;
        // For enemy-target skills, if any enemy has PROVOCATION, only a cell whose member has that
        // flag is accepted, whatever the scope. Without provocation, a single-target scope needs a
        // member on the chosen cell. A wider scope needs a member somewhere in its hit cells.
        if (skillLevelEffect.IsAllyTarget == false)
        {
            List<int> provokeMembers = MatchGroup.GetStateEffectedMembers(EffectFlags.PROVOCATION);
            if (provokeMembers.Count > 0)
            {
                isProvoked = true;
            }
        }

        // 도발 상태가 존재하는 경우 처리
        if (isProvoked == true)
        {
            if (selectCell.IsOnTheMember && 
                selectCell.Member.Actor.StateEffect.IsUsedEffectFlag(EffectFlags.PROVOCATION) == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        // 도발 상태가 아니면
        BattleCell.TeamTypes cellType = ConvertCellType(skillLevelEffect);
        ScopePatternInfo scopeInfo = ScopePatternData.GetData(skillLevelEffect.MainScope);
        if (scopeInfo.IsSingleTarget) // 단일 타겟
        {
            if (selectCell.IsOnTheMember == false)
                return false;
        }
        else // 복수 타겟
        {
            // The hit cells are taken from m_SelectSkillEffect's scope. Every caller in this class
            // passes m_SelectSkillEffect as the argument, so the two are the same here. For
            // example, an area skill aimed at an empty cell is accepted if an enemy stands within
            // its hit area.
            List<BattleCell> hitCells = BattleManager.instance.GetHitCells(cellType, 
                selectCell.m_CellIndex, m_SelectSkillEffect.MainScope);

            BattleCell findCell = hitCells.Find(delegate(BattleCell cell) 
            {
                return cell.IsOnTheMember;
            });
            if (findCell == null)
                return false;
        }

        return true;
    }

    //캐릭터 선택창을 띄우고 Select영역을 벗어났을 때 메인으로 돌아오는 부분 처리
    public void CancelDragSelectingTarget()
    {
        // 셀 초기값 처리
        Setting_SkillTarget(m_SelectSkillEffect);

        // 다시 flicker 처리 시작해 준다.
        StartSelectTarget();

        // Clearing TurnReady lets UseBasicAttack or UseSkill send a request for this member again.
        if (m_OrderMember != null)
        {
            m_OrderMember.TurnReady = false;
        }
    }

    #endregion
    #region 자동/수동 전투 활성화

    /// <summary>
    /// 자동 - 수동 전투 선택
    /// </summary>
    /// <param name="bAuto"></param>
    public void SetAutoBattle(bool bAuto)
    {
        // Does nothing if the mode is unchanged. Turning auto off only stores the flag. Turning it
        // on acts at once only if the current member can act, the battle has not ended and no
        // local team skill is playing.
        if (m_IsAutoBattle == bAuto)
            return;

        // The flag is stored before the checks, so auto mode stays on even when the not-ready
        // early return below is taken.
        m_IsAutoBattle = bAuto;

        if (bAuto && m_OrderMember != null && 
            m_OrderMember.IsCanAction && BattleManager.IsBattleEnd == false &&
            m_IsPlayLocalTeamSkill == false)
        {
            // 공격을 위한 준비가 안됬는대 자동 전환..
            if (BattleManager.instance.IsBattleReadyComplete == false)
            {
                A2X.LogError("아직 공격 준비 안됨.!!!");
                return;
            }

            // Manual targeting is undone before the automatic attack: highlights restored, the
            // selection loop and tap loop stopped.
            if (m_SelectSkill != null)
            {
                Setting_RevertCell(ConvertCellType(m_SelectSkillEffect));
            }
            StopSelectTarget();
            
            StopClickOrderMember();
            AutoPlayAttack(m_OrderMember);  
        }
    }
    #endregion

    #region 스킬 준비하기 처리
    /// <summary>
    /// 스킬 전투 처리( 수동적으로.. 매우 좋지 않는 로직...이거..)
    /// </summary>
    /// <param name="attackerMember"></param>
    /// <param name="isSkill"></param>
    public void AutoPlayAttack(BattleMember attacker, bool isSkill = true)
    {
        //  auto play process
        // 1. 자동전투이기 때문에 스킬 최우선으로 체크한다. (아군 회복 > 적 스킬)
        // 2. 스킬이 사용 불가능한 상태면 기본 공격으로 처리한다.
        if (isSkill && attacker.Actor.StateEffect.IsUsedEffectFlag(EffectFlags.SILENCE) == false)
        {
            // Skills are skipped if they are inactive, cost more gauge than the current mana, or
            // have a SetPosture main effect. The rest are split into heal skills (DelayHeal,
            // HealTurn) and all other skills. Heals are tried first, then other skills, and a
            // basic attack is the fallback. A silenced attacker goes straight to the basic attack.
            List<CSkill> heal_skills = new List<CSkill>();
            List<CSkill> attack_skills = new List<CSkill>();

            foreach (var iter in attacker.Actor.Skill.ActiveSkills)
            {
                CSkill skill = iter.Value;
                if (attacker.Actor.IsSkillActive(skill.SkillInfo) == false)
                    continue;

                // Example: a skill with NeedGauge 30 is skipped when the attacker has 25 mana.
                if (skill.SkillInfo.NeedGauge > attacker.Actor.Stats.Mana)
                    continue;

                TargetEffect effect = skill.LevelEffect.GetMainEffect();
                SkillEffectInfo effectInfo = SkillEffectData.GetData(effect.EffectId);

                // 태세 스킬은 체크하지 않는다.
                if (effectInfo.eEffectType == SkillEffectTypes.SetPosture)
                    continue;
                
                if (effectInfo.eEffectType == SkillEffectTypes.DelayHeal ||
                    effectInfo.eEffectType == SkillEffectTypes.HealTurn)
                    heal_skills.Add(skill);
                else
                    attack_skills.Add(skill);
            }

            // 1. 아군 체력회복 스킬 사용 여부 체크 : 아군(캐릭터 체력 50% 이하 인 캐릭터 존재시 무조건 회복 발동)
            //    만약 없다면 적 중에서 체력이 50% 이하인 캐릭터가 존재하면 회복 스킬 발동
            if(heal_skills.Count > 0)
            {
                if (AutoPlayProcess_Heal(heal_skills, attacker))
                {
                    // The helper has just stored the chosen skill in m_SelectSkill, so its button,
                    // if the panel has one, is marked as selected.
                    if (m_SelectSkill != null)
                    {
                        BattleSkillButton skillBtn = BattlePanel.Instance.GetSkillBtn(this.m_SelectSkill.Id);
                        if (skillBtn != null)
                        {
                            skillBtn.SkillIcon.Select(true);
                        }
                    }
                    
                    return;
                }
            }

            if(attack_skills.Count > 0)
            {
                if (AutoPlayProcess_Skill(attack_skills, attacker))
                {
                    if (m_SelectSkill != null)
                    {
                        BattleSkillButton skillBtn = BattlePanel.Instance.GetSkillBtn(this.m_SelectSkill.Id);
                        if (skillBtn != null)
                        {
                            skillBtn.SkillIcon.Select(true);
                        }
                    }
                    return;
                }
            }

        }// if (isSkill)

        // 기본 공격 처리
        int attackObjectID = attacker.BattleObjectId;
        // The attacker's attribute string is parsed to an element, and MatchGroup picks a random
        // enemy with the default auto-attack type.
        ElementIds attackerElement = attacker.Actor.Status.ATTR.ParseEnum<ElementIds>();
        BattleMember targetMember = MatchGroup.SelectRandomTarget(attackerElement, BattleGroup.DefaultAutoAttackType);
        // With no target, no request is sent and the member stays waiting.
        if (targetMember == null)
        {
            return;
        }
        CSkill skillBasicAttack = attacker.Actor.Skill.BaseAttack;

        // 기본 공격에 필요한 처리 셋팅
        this.m_SelectSkill = skillBasicAttack.SkillInfo;
        // Both selection fields are set to the base attack, so code that reads m_SelectSkill later
        // sees what was sent.
        this.m_SelectSkillEffect = skillBasicAttack.LevelEffect;
        UseBasicAttack(attackObjectID, targetMember.Cell_Index);
    }

    /// <summary>
    /// 스킬 선택 로직
    /// </summary>
    /// <param name="skill"></param>
    /// <param name="attacker"></param>
    bool AutoPlayProcess_Heal(List<CSkill> skills, BattleMember attacker)
    {
        // Heal skills are split by main target: Self in one list, every other target type in the
        // other. A self-heal is used when the attacker's HPRate is below 0.5. Otherwise an
        // other-target heal is used if GetLowestHPMember with a 0.5 limit returns a member.
        // Example: an attacker at 0.4 with a self-heal heals itself. At 0.6 with only self-heals,
        // nothing is cast and false is returned.
        List<CSkill> attakMemberHealSkills = new List<CSkill>();
        List<CSkill> enemyMemberHealSkills = new List<CSkill>();
        foreach (CSkill skill in skills)
        {
            TargetEffect effect = skill.LevelEffect.GetMainEffect();
            // 아군 자신을 회복시키느냐
            if (effect.eTarget == TargetTypes.Self)
                attakMemberHealSkills.Add(skill);
            else
                enemyMemberHealSkills.Add(skill);
        }

        // Stores the chosen heal in both selection fields and sends it with the attacker's id and
        // the target's cell index.
        Action<CSkill, BattleMember> SetSkillData = delegate(CSkill healSkill, BattleMember healTarget) 
        {
            this.m_SelectSkill = healSkill.SkillInfo;
            this.m_SelectSkillEffect = healSkill.LevelEffect;

            UseSkill(attacker.BattleObjectId, healTarget.Cell_Index);
        };

        // 공격자 자신을 회복시키는 스킬 우선 체크 50%
        if (attakMemberHealSkills.Count > 0 && attacker.Actor.Stats.HPRate < 0.5f)
        {
            CSkill healSkill = attakMemberHealSkills.Random() as CSkill;                                                             
            SetSkillData(healSkill, attacker);                                          //선택 된 스킬 데이터 셋
            return true;
        }
        else if (enemyMemberHealSkills.Count > 0)
        {
            // 아군 체력 가장 낮은 캐릭터가 체력 50% 이하일 경우 회복
            BattleMember healTarget = GetLowestHPMember(0, 0.5f, null);
            if (healTarget != null)
            {
                CSkill healSkill = enemyMemberHealSkills.Random() as CSkill;             //선택 된 스킬 셋              
                SetSkillData(healSkill, healTarget);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns false in about one call out of three (Random.Range(0, 3) gives 0, 1 or 2), which
    /// leads to the basic attack. Otherwise only skills that have at least one candidate are kept,
    /// and a random skill and a random target of that skill are chosen and sent.
    /// </summary>
    bool AutoPlayProcess_Skill(List<CSkill> skills, BattleMember attacker)
    {
        // 33% 확률 체크
        if (UnityEngine.Random.Range(0, 3) == 0)
            return false;

        int attackObjectID = attacker.BattleObjectId;

        Dictionary<CSkill, List<BattleMember>> skillParams = new Dictionary<CSkill, List<BattleMember>>();
        List<CSkill> availableSkills = new List<CSkill>();
        foreach (CSkill skill in skills)
        {
            List<BattleMember> candidates = GetSkillTargetCandidates(skill, attacker);
            if (candidates.Count == 0)
                continue;

            skillParams.Add(skill, candidates);
            availableSkills.Add(skill);
        }

        if (availableSkills.Count <= 0)
            return false;

        // 선택 가능한 스킬영역 평정
        CSkill resultSkill = availableSkills.Random() as CSkill;

        List<BattleMember> targetList = skillParams[resultSkill];
        // Skills with no candidates were left out above, so this list always has at least one
        // member.
        BattleMember targetMember = targetList.Random() as BattleMember;
        if(targetMember == null)
        {
            return false;
        }

        this.m_SelectSkill = resultSkill.SkillInfo;
        this.m_SelectSkillEffect = resultSkill.LevelEffect;

        UseSkill(attackObjectID, targetMember.Cell_Index);
        return true;
    }


    /// <summary>
    /// 스킬에 의한 사용이 가능한 대상자 여부 체크
    /// </summary>
    /// <param name="skill"></param>
    List<BattleMember> GetSkillTargetCandidates(CSkill skill, BattleMember attacker)
    {
        // Ally-target effects get either the attacker alone (Self) or every valid member of this
        // group. Enemy-target effects ask MatchGroup for candidates: damage skills pass the
        // attacker's element with ConcentratedAttack, and any other effect passes None for both.
        List<BattleMember> targetCandidates = new List<BattleMember>();
        TargetEffect effect = skill.LevelEffect.GetMainEffect();
        SkillEffectInfo effectInfo = SkillEffectData.GetData(effect.EffectId);
        

        if (effect.IsAllyTarget) // 스킬 사용자 자신 체크
        {
            if (effect.eTarget == TargetTypes.Self)
                targetCandidates.Add(attacker);
            else // 전체 대상
                targetCandidates = m_BattleMembers.FindAll(member => member.IsValid);
        }
        else
        {
            ElementIds attackSkillElement = ElementIds.None;
            AutoAttackType autoAttackType = AutoAttackType.None;
            if (effectInfo.IsDamageSkill) // 속성 계열 체크
            {
                attackSkillElement = attacker.Actor.Status.ATTR.ParseEnum<ElementIds>();
                autoAttackType = AutoAttackType.ConcentratedAttack;
            }

            targetCandidates = MatchGroup.GetAttackTargetCandidates(attackSkillElement, autoAttackType);
        }


        // 스킬에 의한 중첩 체크 리스트 우회
        List<BattleMember> fineResults = new List<BattleMember>();
        // Targets are dropped if they already have the state this effect type would give. Heal
        // effects drop targets at HPRate 0.5 or above, so exactly 0.5 is excluded. StateEffect
        // effects drop targets showing the SILENCE effect.
        foreach (BattleMember target in targetCandidates)
        {
            CStateEffect targetStateEffect = target.Actor.StateEffect;

            // 정상적으로 사용 가능한 경우 처리
            if (IsEffectedSkill(effectInfo.eEffectType, target.Actor))
            {
                continue;
            }

            if (effectInfo.eEffectType == SkillEffectTypes.DelayHeal ||
                effectInfo.eEffectType == SkillEffectTypes.HealTurn)
            {
                // 현재 체력 50% 이상의 사람들 제외
                if (target.Actor.Stats.HPRate >= 0.5f)
                    continue;
            }
            else  if (effectInfo.eEffectType == SkillEffectTypes.StateEffect)
            {
                // 침묵 당해 사용 불가능한 상태라면 스킬 사용 대상에서 제외한다.
                if (targetStateEffect.IsUsedAniEffect(EffectFlags.SILENCE))
                    continue;
            }

            fineResults.Add(target);
        }

        targetCandidates = fineResults;
        return targetCandidates;
    }

    /// <summary>
    /// 이미 대상자에게 사용되는 효과들 체크
    /// </summary>
    /// <param name="effectType"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    bool IsEffectedSkill(SkillEffectTypes effectType, CActor target)
    {
        // Only Provocation (checked against PROVOCATION) and Sacrifice (checked against GUARD) are
        // checked. Every other effect type returns false, so it is never filtered here.
        EffectFlags effectFlag = EffectFlags.NONE;
        switch (effectType)
        {
            case SkillEffectTypes.Provocation:
                effectFlag = EffectFlags.PROVOCATION; 
                break;
            case SkillEffectTypes.Sacrifice:
                effectFlag = EffectFlags.GUARD;
                break;
        }

        if (effectFlag == EffectFlags.NONE)
            return false;

        return target.StateEffect.IsUsedEffectFlag(effectFlag);
    }
    #endregion

    #region 스킬 선택 처리
    /// <summary>
    /// 스킬 변경
    /// </summary>
    /// <param name="skillInfo"></param>
    void ChangeSkill(BaseSkillInfo skillInfo, int level = 1 )
    {
        // Cell highlights of the old skill are undone using its effect before the new skill is
        // stored. A null skill stops here.
        if(m_SelectSkill != null)
        {
            BattleCell.TeamTypes cellType = ConvertCellType(this.m_SelectSkillEffect);
            Setting_RevertCell(cellType);
        }
        
        this.m_SelectSkill = skillInfo;
        if (skillInfo == null)
            return;

        this.m_SelectSkillEffect = skillInfo.GetLevelEffect(level);
        TargetEffect effect = this.m_SelectSkillEffect.GetMainEffect();
        // Ally-target skills stop the tap loop, so members cannot be switched or moved while one
        // is selected. Other skills restart the loop if it is not running.
        if (effect.IsAllyTarget)
        {
            // 아군 타겟이면 이동 스킬 선택 시 공격은 불가능
            StopClickOrderMember();
        }
        else if( m_CorutineClickOrderMemberWait == null )
        {
            StartClickOrderMember();
        }

        string effectID = effect.EffectId;
        SkillEffectInfo effectInfo = SkillEffectData.GetData(effectID);

        // 스킬에 대한 대상 재설정
        if (effectInfo.eEffectType == SkillEffectTypes.Revive) // 부활 처리는 비활성화 시킨다.
        {
            // Revive skills use their own dead-member highlighting and selection loop instead of
            // the normal one.
            Setting_ReviveSkill();
            StartSelectReviveTarget();
        }
        else
        {
            // Self-target skills need no target selection. SelectSkill casts them at once.
            if (this.m_SelectSkillEffect.GetMainEffect().eTarget == TargetTypes.Self) // 자신밖에 사용이 안되니...ㅋㅋ
                return;

            // 아군 스킬 대상 설정
            Setting_SkillTarget(this.m_SelectSkillEffect);
            // 스킬 대상 스킬 선택
            StartSelectTarget();
        }
    }
    #endregion

    #region 다음 차례 멤버 준비 시키기
    /**
     * 턴 끝나는 부분 상황별 처리
     * 1. 다음 멤버 행동 가능 유무 (멤버 0명 -> 적 턴 진행 )
     * 2. 타겟 유무, 대기상태 일때는, Null , 차후 타겟 등에는 코멘트 추가
     * 3. 다음 멤버 행동 준비
     */
        
    /// <summary>
    /// 다음 멤버 차례인지 체크
    /// </summary>
    public void NextMemberProcess()
    {
        A2X.Log("NextMemberProcess");

        // The local mode follows the global auto setting, so a change to GameSetting takes effect
        // when the next member is chosen.
        if (GameSetting.Battle_Auto != m_IsAutoBattle)
        {
            m_IsAutoBattle = GameSetting.Battle_Auto;
        }
        
        // With nobody left to act, the current member is cleared, which hides the enemy arrows and
        // raises On_SwitchMember with null.
        BattleMember nextMember = NextCharacter();
        if (nextMember != null)
        {
            BattleStateTool.Log("NextMemberProcess - {0}", nextMember.BattleObjectId);
            BattleMember before = m_OrderMember;
            SetCurrentMember(nextMember);
           

            if (m_IsAutoBattle)
            {
                AutoPlayAttack(nextMember);
            }   
            else
            {
                // In manual mode the tap loop is not started here directly. The ChangeSkill call
                // inside SelectBaseAttack starts it for base attacks that target enemies.
                SelectBaseAttack();

                if (BattlePanel.Instance != null && !BattleManager.instance.IsSoloBattle)
                    BattlePanel.Instance.StartInputCheck();
            }

            EventManager.dispatchEvent(BattleManager.BEvents.NextHeroSelected, new ZEvent(nextMember));
        }
        else
        {
            BattleStateTool.Log("NextMemberProcess - {0}", "NULL");
            SetCurrentMember(null);
        }
    }
    #endregion

    #region 기본 공격 선택
    public void SelectBaseAttack()
    {
        // Without a current member there is nothing to select.
        if (m_OrderMember == null)
            return;

        CSkill skillBasicAttack = m_OrderMember.Actor.Skill.BaseAttack;
        SkillInfo skillInfo = m_OrderMember.Actor.Skill.BaseAttack.SkillInfo;
        // The base attack is selected at its own level, so ChangeSkill also sets up target
        // selection for it.
        ChangeSkill(skillInfo, skillBasicAttack.Level);

        if (On_SelectBaseAttack != null)
            On_SelectBaseAttack();

    }//void SelectBaseAttack
    #endregion

    #region 스킬 대상자 설정/재설정
    /// <summary>
    /// 이전 상태의 셀을 선택한다.
    /// </summary>
    /// <param name="teamType"></param>
    /// <param name="ignoreCells"></param>
    void Setting_RevertCell(BattleCell.TeamTypes teamType, List<BattleCell> ignoreCells = null)
    {
        // Cells in ignoreCells are left untouched. Ally cells: the acting member's cell is
        // selected at full alpha, other actionable members show Select dimmed, dead members and
        // empty cells are hidden, and the rest show Disable dimmed. Every enemy cell is hidden.
        Dictionary<int, BattleCell> cells = BattleManager.instance.GetCellList(teamType);

        Dictionary<int, BattleCell>.Enumerator iter = cells.GetEnumerator();
        while (iter.MoveNext())
        {
            BattleCell cell = iter.Current.Value;

            if (ignoreCells != null)
            {
                if (ignoreCells.Contains(cell) == true)
                    continue;
            }

            // 반짝이는것 초기화
            if (cell.IsFlicker)
            {   
                cell.StopFlicker();
            }

            if (teamType == BattleCell.TeamTypes.Ally)
            {
                // 현재 유닛이 존재하면
                if (cell.IsOnTheMember)
                {
                    // 선택된 유닛
                    if (cell.Member == m_OrderMember)
                    {
                        cell.Select(BattleCell.ShowTypes.Select);
                        cell.SetAlpha(BattleCell.UsableAlpha);
                    }
                    // 다른 유닛
                    else
                    {
                        if (cell.Member.IsCanAction)
                        {
                            cell.Show(BattleCell.ShowTypes.Select);
                            cell.SetAlpha(BattleCell.UnusableAlpha);
                        }
                        else if (cell.Member.IsDied)
                        {
                            cell.Hide();
                        }
                        else
                        {
                            cell.Show(BattleCell.ShowTypes.Disable);
                            cell.SetAlpha(BattleCell.UnusableAlpha);
                        }
                    }
                }
                // 유닛 없음
                else
                {
                    cell.Hide();
                }
            }
            else
            {
                cell.Hide();
            }
        }//while
    }

    /// <summary>
    /// 스킬 효과에 대한 대상자 셋팅
    /// </summary>
    /// <param name="skillID"></param>
    void Setting_SkillTarget(SkillLevelEffect skill)
    {
        // The provoke check is done once for the whole team and passed to each cell, so every cell
        // follows the same rule.
        BattleCell.TeamTypes cellType = ConvertCellType(skill);
        Dictionary<int, BattleCell> cells = BattleManager.instance.GetCellList(cellType);

        bool isExistProvokeMember = false;
        if (skill.IsAllyTarget == false)
        {
            List<int> provokeMembers = MatchGroup.GetStateEffectedMembers(EffectFlags.PROVOCATION);
            if (provokeMembers.Count > 0)
            {
                isExistProvokeMember = true;
            }
        }

        
        Dictionary<int, BattleCell>.Enumerator iter = cells.GetEnumerator();
        while (iter.MoveNext())
        {
            BattleCell cell = iter.Current.Value;
            Setting_SkillTargetCell(skill, cell, isExistProvokeMember);
        }//while
    }

    /// <summary>
    /// Setting Skill Target CELL
    /// 일부 공통 몸값중..
    /// </summary>
    /// <param name="skill"></param>
    /// <param name="cell"></param>
    /// <param name="isExistProvokeMember"></param>
    void Setting_SkillTargetCell(SkillLevelEffect skill, BattleCell cell, bool isExistProvokeMember)
    {
        // Every cell is reset to Basic with no flicker or mark. When provocation is present, only
        // provoking members flicker and every other cell is made invisible. Otherwise occupied
        // cells flicker. Empty cells are invisible for single-target scopes and dimmed for wider
        // ones, since an empty cell can still be aimed at.
        cell.StopFlicker();
        cell.HideTargetMark();
        cell.Show(BattleCell.ShowTypes.Basic);

        // 스킬 사용 가능 셀 여부 표시
        if (isExistProvokeMember)
        {
            // 도발 가능 여부 체크
            if (cell.IsOnTheMember && 
                cell.Member.Actor.StateEffect.IsUsedEffectFlag(EffectFlags.PROVOCATION))
            {
                cell.PlayFlicker(BattleCell.UnusableAlpha, BattleCell.UsableAlpha);
            }
            else
            {
                cell.SetAlpha(0.0f);
            }
        }
        else
        {
            // 유닛이 존재하면 모두 점멸
            if (cell.IsOnTheMember)
            {
                cell.PlayFlicker(BattleCell.UnusableAlpha, BattleCell.UsableAlpha);
            }
            else
            {
                ScopePatternInfo scopeInfo = ScopePatternData.GetData(skill.MainScope);
                if (scopeInfo.IsSingleTarget)
                {
                    cell.SetAlpha(0.0f);
                }
                else
                {
                    cell.SetAlpha(BattleCell.UnusableAlpha);
                }
            }
        }
    }
    #endregion

    #region 스킬 공격 처리
    /// <summary>
    /// 기본 공격을 처리한다.
    /// </summary>
    public void UseBasicAttack(int attackObjectID, int cell_index)
    {
        // Ignored once the battle has ended or if the member is unknown. TurnReady stays set after
        // the send, and CancelDragSelectingTarget is the place in this class that clears it.
        if (BattleManager.IsBattleEnd)
        {
            return;
        }

        BattleMember attackMember = GetMember(attackObjectID);
        if (attackMember == null)
        {
            A2X.LogError("attakMember == null");
            return;
        }

        // 이미 차례가 돌아와서 요청된 상태면, 요청 무시 ( 2중 처리 방지 )
        if (attackMember.TurnReady) // 이미 이벤트에 의한 패킷처리 대기 상태
            return;

        attackMember.TurnReady = true;

        ClientNet.webSocket.REQ_Attack(attackObjectID, cell_index);
    }
    
    /// <summary>
    /// 기본 공격 처리
    /// </summary>
    public override void Attack_Action(BattleMember member, ZSP_BASIC_ATTACK packet)
    {
        // When the server's basic-attack reply arrives, input checking stops outside solo battles.
        base.Attack_Action(member, packet);

        if (!BattleManager.instance.IsSoloBattle)
        {
            BattlePanel.Instance.StopInputCheck();
        }
    }//Attack_Action

    /// <summary>
    /// 스킬을 선택한 경우 동작 발생(스킬 ID)
    /// </summary>
    public void SelectSkill(string skillID)
    {
        // Gauge and silence are checked before ChangeSkill, so a rejected pick keeps the current
        // selection and raises no On_SelectSkill.
        if (m_OrderMember == null)
        {
            return;
        }

        CSkill skill = m_OrderMember.Actor.Skill.GetActiveSkill(skillID);
        SkillInfo skillInfo = skill.SkillInfo;

        // 1. 게이지 부족
        if (skillInfo.NeedGauge > m_OrderMember.Actor.Stats.Mana)
            return;

        // 2. 침묵상태
        if(m_OrderMember.Actor.StateEffect.IsUsedEffectFlag(EffectFlags.SILENCE))
            return;
        
        // 스킬 선택
        ChangeSkill(skillInfo, skill.Level );

        if(On_SelectSkill != null)
            On_SelectSkill(skill.ID);

        // 대상 선택일 필요 없는 경우 즉시 스킬 사용
        if (skill.LevelEffect.GetMainEffect().eTarget == TargetTypes.Self)
        {
            // Self-target skills are cast at once on the acting member's own cell.
            UseSkill(m_OrderMember.Cell_Index);
        }
    }

    // 일반 스킬 사용
    void UseSkill(int cell_index)
    {
        // The overloads narrow down to the last one: this one uses m_OrderMember, the next uses
        // m_SelectSkill with a member id, and the third looks up the member by id. The last
        // parameter is named targetObjectID, but every caller passes a cell index.
        UseSkill(m_SelectSkill.Id, m_OrderMember, cell_index);
    }

    // 스킬 공격 요청
    void UseSkill(int attackObjectID, int cell_index)
    {
        UseSkill(this.m_SelectSkill.Id, attackObjectID, cell_index);
    }

    void UseSkill(string skillID, int attackObjectID, int targetObjectID)
    {
        BattleMember attackMember = GetMember(attackObjectID);
        UseSkill(skillID, attackMember, targetObjectID);
    }

    void UseSkill(string skillID, BattleMember attackMember, int targetObjectID)
    {
        if (BattleManager.IsBattleEnd)
        {
            return;
        }

        // The TurnReady check below blocks a second skill request until the flag is cleared.
        int attackObjectID = attackMember.BattleObjectId;

        // 이미 차례가 돌아와서 요청된 상태면, 요청 무시 ( 2중 처리 방지 )
        if (attackMember.TurnReady) // 이미 이벤트에 의한 패킷처리 대기 상태
            return;
        attackMember.TurnReady = true;

        ClientNet.webSocket.REQ_UseSkill(skillID, attackObjectID, targetObjectID);
    }
   
    /// <summary>
    /// 캐스팅 공격 처리( 스킬 캐스팅 처리 )
    /// </summary>
    public override void CastSkill(BattleMember member, ZSP_CAST_SKILL packet)
    {
        // If the client has the skill, its level is compared with the level the server sent, and
        // any difference is logged.
        base.CastSkill(member, packet);
        // 내 스킬 래밸과 서버 스킬 비교
        CSkill clientSkill = member.Actor.Skill.GetActiveSkill(packet.SkillId);
        if (clientSkill != null && clientSkill.Level != packet.SkillLevel)
        {
            A2X.LogError("내가 가진 스킬 래밸과 서버에서 보내준 스킬 래밸이 다른다. ( Client " + clientSkill.Level + ", Sever " + packet.SkillLevel + ")");
        }

        if (!BattleManager.instance.IsSoloBattle)
        {
            BattlePanel.Instance.StopInputCheck();
        }

        // Any skill tooltip is hidden when the cast starts.
        SkillToolTip.HidePopup(false);
    }//void CastSkill

    /// <summary>
    /// 혜택 공격이 끝나는 부분으로 적, 그리고 아군의 차례로 넘어간다.
    /// 팀 스킬사용 여부를 판단
    /// UI동작 매칭처리
    /// </summary>
    /// <param name="attacker"></param>
    #region HitEnd
    public override void HitEnd(CActor attacker)
    {
        // After the base handling, only a player member's cell is dimmed and unmarked. The next
        // member is chosen only after a basic attack in a battle that is still running. Other
        // attacks do not move the turn on from here.
        A2X.Log("attacker HitEnd : " + attacker.BattleObjectId);

        base.HitEnd(attacker);
        BattleMember attackMember = GetMember(attacker.BattleObjectId);
        if (attackMember.IsPlayerMember)
        {
            BattleCell cell = attackMember.GetBattleCell();
            cell.Show(BattleCell.ShowTypes.Disable);
            cell.HideTargetMark();
            cell.SetAlpha(BattleCell.UnusableAlpha);

            if (attackMember.Actor.m_CurrentAttack.IsBasicAttack() && !BattleManager.IsBattleEnd )
            {
                NextMemberProcess();
            }
            else
            {
                A2X.Log("HitEnd can't NextMemberProcess !");
            }
        }
    }
    #endregion
    #endregion

    #region TeamSkill
    #region 팀스킬 선택 처리
    public void SelectTeamSkill()
    {
        // Uses the team skill that PlayerHeros has set.
        string skillID = PlayerHeros.TeamSkillID;
        SelectTeamSkill(skillID);
    }
    public void SelectTeamSkill(string skillID)
    {
        // Only on the player's turn while some member can still act, and only with full fury.
        // Because the selected info is a TeamSkillInfo, SelectTargetCell later sends it through
        // UseTeamSkill.
        if (!BattleManager.IsPlayerTurn || IsAllMemberCannotAction(false))
            return;   
        if (Fury < MaxFury)
            return;

        TeamSkillInfo skillInfo = TeamSkillData.GetData(skillID);

        TeamSkill teamSkill = PlayerTeamSkillList.GetTeamSkill(skillID);
        ChangeSkill(skillInfo,teamSkill.Level);

        // 팀 필살기 Event
        if (On_SelectTeamSkill != null)
        {
            On_SelectTeamSkill();
        }
    }

    // 팀스킬 사용
    void UseTeamSkill(int cell_index, string skillID = "")
    {
        if (BattleManager.IsBattleEnd)
        {
            return;
        }

        // Team skills have no per-member TurnReady, so a pending ZP_CAST_TEAM_SKILL packet is what
        // stops a second send. Both the auto path and a manual drag can reach this method in the
        // same turn.
        if (WebSocket.IsSendedPacket(Dalsanex.Net.Client.PacketIds.ZP_CAST_TEAM_SKILL))
        {
            return;
        }

        ClientNet.webSocket.REQ_UseTeamSkill(cell_index, string.Empty);
    }
    #endregion

    #region 팀스킬 시전 처리
    public void CastTeamSkill(ZSP_CAST_TEAM_SKILL skillPacket)
    {
        A2X.Log("CastTeamSkill - " + skillPacket.ToString());
        
        // When the caster list shows this player's skill, the local flag and HeroTeamSkillCast are
        // raised once. The end callback moves the turn on and then raises HeroTeamSkillEnd, which
        // the tutorial and DoTeamSkillAuto listeners wait for.
        bool isMyTeamSkill = TeamSkillScript.IsMyTeamSkill(skillPacket.Casters);
        if (m_IsPlayLocalTeamSkill == false && isMyTeamSkill)
        {
            m_IsPlayLocalTeamSkill = true;
            EventManager.dispatchEvent(BattleManager.BEvents.HeroTeamSkillCast, null);
        }

        TeamSkillScript.Load(skillPacket.TeamSkillId, skillPacket, isMyTeamSkill, delegate
        {
            OnEndTeamSkill();

            if (isMyTeamSkill)
            {
                m_IsPlayLocalTeamSkill = false;
                EventManager.dispatchEvent(BattleManager.BEvents.HeroTeamSkillEnd, null);
            }
        });

        if (!BattleManager.instance.IsSoloBattle)
        {
            BattlePanel.Instance.StopInputCheck();
        }
    }

    // 팀스킬 처리 끝 --> 로컬 캐릭터 변경..
    void OnEndTeamSkill()
    {
        // Ends the team skill as an attack (event plus AttackHitEnd with null), moves on to the
        // next member while the battle is running, and turns input checking back on outside solo
        // battles.
        EventManager.dispatchEvent(BattleManager.BEvents.SomeHeroAttackEnd, null);
        BattleManager.instance.AttackHitEnd(null);
        if (BattleManager.IsBattleEnd == false)
        {
            NextMemberProcess();
        }
        else
        {
            A2X.Log("OnEndTeamSkill can't NextMemberProcess !");
        }

        if (BattlePanel.Instance != null && !BattleManager.instance.IsSoloBattle)
            BattlePanel.Instance.StartInputCheck();
    }
    #endregion
    #endregion

    #region 분노 게이지 갱신
    /// <summary>
    /// 분노 게이지 초기화
    /// </summary>
    /// <param name="fury"></param>
    /// <param name="maxFury"></param>
    public void InitMaxFury(int fury, int maxFury)
    {
        // Both values are always stored. With a maximum of zero the UI event is skipped, and
        // otherwise it is reported as a user action.
        m_Fury = fury;
        m_MaxFury = maxFury;

        if (m_MaxFury == 0) // 팀 필살기 없음
            return;

        if (On_ModifiedFury != null)
            On_ModifiedFury(Fury, MaxFury, true );
    }

    public void UpdateFury(JsonData data)
    {
        // Reads the fury, max_fury and type keys from the JSON and parses the type into
        // FuryModTypes.
        int fury = data.GetInt("fury");
        int maxFury = data.GetInt("max_fury");
        string typeStr = data.GetString("type");

        UpdateFury(fury, maxFury, typeStr.ParseEnum<FuryModTypes>());
    }
    
    /// <summary>
    /// 팀 스킬 이펙트에 의한 갱신
    /// </summary>
    /// <param name="fury"></param>
    /// <param name="maxFury"></param>
    /// <param name="type"></param>
    public void UpdateFury(int fury, int maxFury, FuryModTypes type = FuryModTypes.NONE)
    {
        m_Fury = fury;
        m_MaxFury = maxFury;

        // AP 차지 제어
        bool isUserAction = false;
        // Only EFFECT changes are reported as not done by the user. NONE, the default, and every
        // other type count as user actions.
        if (type == FuryModTypes.EFFECT)
        {
            isUserAction = false;
        }
        else
        {
            isUserAction = true;
        }

        if (On_ModifiedFury != null)
            On_ModifiedFury(Fury, MaxFury, isUserAction);
    }
    #endregion

    #region 캐릭터 이동 처리
    /// <summary>
    /// Empty ally cells are shown at full alpha as move destinations, and other members' cells are
    /// hidden. The acting member's own cell is left as it was.
    /// </summary>
    void Setting_MoveTarget()
    {
        BattleCell.TeamTypes cellType = BattleCell.TeamTypes.Ally;

        Dictionary<int, BattleCell> cells = BattleManager.instance.GetCellList(cellType);

        Dictionary<int, BattleCell>.Enumerator iter = cells.GetEnumerator();
        while (iter.MoveNext())
        {
            BattleCell cell = iter.Current.Value;
            if (cell.Member == null)
            {
                cell.Show(BattleCell.ShowTypes.Basic);
                cell.SetAlpha(BattleCell.UsableAlpha);
            }
            else if (cell.Member != m_OrderMember)
            {
                cell.Hide();
            }
        }//while
    }

    IEnumerator DragSelectingMoveTarget()
    {
        // The acting member's own cell is treated as nothing under the pointer. The hovered cell
        // is tinted until the button is released.
        BattleCell selectCell = null;
        while (true)
        {
            if (Input.GetMouseButtonUp(0))
            {
                EndMoveTargetSelect(selectCell);
                break;
            }

            BattleCell touchCell = BattleManager.GetTouchCell(BattleCell.TeamTypes.Ally, Input.mousePosition);
            if (touchCell != null && touchCell.Member == m_OrderMember)
                touchCell = null;

            if (selectCell != touchCell)
            {
                if (selectCell != null)
                {
                    selectCell.RevertColor();
                }
                    
                selectCell = touchCell;

                if (selectCell != null)
                {
                    selectCell.SetColor(BattleCell.ShowTypes.Select);
                }
            }
            yield return null;
            
        }//while
    }

    void EndMoveTargetSelect(BattleCell selectCell)
    {
        // 이동 실패
        if (selectCell == null || selectCell.Member != null)
        {
            // Releasing off the grid or over an occupied cell restores the ally cells and the
            // current skill's targeting, then starts target selection again.
            Setting_RevertCell(BattleCell.TeamTypes.Ally);
            Setting_SkillTarget(m_SelectSkillEffect);
            StartSelectTarget();
        }

        // 이동 성공
        else
        {
            A2X.Log("이동 선택 성공 : " + selectCell.m_CellIndex);
            // The old and new cells are hidden, the other ally cells are restored around them, and
            // the move is sent as the skill "Move" with the destination cell index. This goes
            // through UseSkill, so TurnReady applies.
            BattleCell beforeCell = m_OrderMember.GetBattleCell();
            beforeCell.Hide();
            selectCell.SplashHide();

            List<BattleCell> ignoreCells = new List<BattleCell>();
            ignoreCells.Add(selectCell);
            ignoreCells.Add(beforeCell);
           
            Setting_RevertCell(BattleCell.TeamTypes.Ally, ignoreCells);
            UseSkill("Move", m_OrderMember.BattleObjectId, selectCell.m_CellIndex);
        }
    }
    #endregion

    #region 부활 스킬 사용 처리
    /// <summary>
    /// 부활할 대상을 선택한다.
    /// </summary>
    public void StartSelectReviveTarget()
    {
        // The revive loop is stored in the same handle as normal target selection, so
        // StopSelectTarget stops either one.
        StopSelectTarget();
        m_CoroutineSelectTarget = StartCoroutine(SelectReviveTarget());
    }

    /// <summary>
    /// 부활할 대상자를 전부 다 깜박이게 함.
    /// </summary>
    void Setting_ReviveSkill()
    {
        // Only cells holding dead members are shown, at full alpha and flickering. Every other
        // ally cell is hidden.
        BattleCell.TeamTypes cellType = BattleCell.TeamTypes.Ally;

        Dictionary<int, BattleCell> cells = BattleManager.instance.GetCellList(cellType);

        Dictionary<int, BattleCell>.Enumerator iter = cells.GetEnumerator();
        while (iter.MoveNext())
        {
            BattleCell cell = iter.Current.Value;
            if ( cell.Member != null && cell.Member.IsDied)
            {
                cell.Show(BattleCell.ShowTypes.Basic);
                cell.SetAlpha(BattleCell.UsableAlpha);
                cell.PlayFlicker( BattleCell.UnusableAlpha, BattleCell.UsableAlpha );
            }
            else
            {
                cell.Hide();
            }
        }//while
    }

    IEnumerator SelectReviveTarget()
    {
        // Works like SelectTarget but only on ally cells and without any drag-start event. After
        // one frame it hands over to DragSelectingReviveTarget.
        BattleCell.TeamTypes cellType = BattleCell.TeamTypes.Ally;
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                BattleCell cell = BattleManager.GetTouchCell(cellType, Input.mousePosition);
                if (cell != null)
                {
                    yield return null;
                    StartCoroutine(DragSelectingReviveTarget());
                    break;
                }
            }

            yield return null;
        }
    }

    public void StartDragSelectReviveTarget()
    {
        StopSelectTarget();
        StartCoroutine(DragSelectingReviveTarget());
    }

    IEnumerator DragSelectingReviveTarget()
    {
        // Flicker is stopped for the drag. When the pointer leaves a cell, that cell's alpha goes
        // back to UsableAlpha if it holds a dead member and to UnusableAlpha otherwise.
        BattleCell selectCell = null;
        BattleCell.TeamTypes cellType = BattleCell.TeamTypes.Ally;

        Dictionary<int, BattleCell> cells = BattleManager.instance.GetCellList(cellType);

        Dictionary<int, BattleCell>.Enumerator iter = cells.GetEnumerator();
        while (iter.MoveNext())
        {
            BattleCell cell = iter.Current.Value;
            if (cell.IsFlicker)
            {
                cell.StopFlicker();
                cell.SetAlpha(BattleCell.UsableAlpha);
            }
        }

        while (true)
        {
            // 스킬 사용
            if (Input.GetMouseButtonUp(0))
            {
                EndRevieTargetSelect(selectCell);
                break;
            }

            BattleCell touchCell = BattleManager.GetTouchCell(cellType, Input.mousePosition);
            if (selectCell != touchCell)
            {
                if (selectCell != null)
                {
                    selectCell.RevertColor();
                    selectCell.SetAlpha(selectCell.Member != null && selectCell.Member.IsDied ? BattleCell.UsableAlpha : BattleCell.UnusableAlpha);
                }

                selectCell = touchCell;

                if (selectCell != null)
                {
                    BattleCell.ShowTypes showType = BattleCell.ShowTypes.Buff;
                    float alpha = 0;
                    // Any cell that is empty or holds a living member is drawn as Disable while
                    // hovered. Only a cell with a dead member is drawn as Buff.
                    if (selectCell.Member == null || selectCell.Member.IsDied == false)
                    {
                        showType = BattleCell.ShowTypes.Disable;
                        alpha = BattleCell.UnusableAlpha;
                    }
                    else
                    {
                        showType = BattleCell.ShowTypes.Buff;
                        alpha = BattleCell.UsableAlpha;
                    }
                    selectCell.Show(showType);
                    selectCell.SetAlpha(alpha);
                }
            }
            yield return null;
            
        }//while
    }
    /// <summary>
    /// Fails on no cell, an empty cell or a living member, and then re-arms the revive highlighting
    /// and loop. On success, every other ally cell is splash-hidden and the revive is sent through
    /// UseSkill for the acting member.
    /// </summary>
    void EndRevieTargetSelect(BattleCell selectCell)
    {
        // 스킬 사용 실패
        if (selectCell == null || selectCell.Member == null || 
            selectCell.Member != null && selectCell.Member.IsDied == false)
        {
            Setting_ReviveSkill();
            m_CoroutineSelectTarget = StartCoroutine(SelectReviveTarget());
        }

        // 스킬 사용 성공
        else
        {
            Dictionary<int, BattleCell> cells = BattleManager.instance.GetCellList(BattleCell.TeamTypes.Ally);
            Dictionary<int, BattleCell>.Enumerator iter = cells.GetEnumerator();
            while (iter.MoveNext())
            {
                BattleCell cell = iter.Current.Value;
                if (cell != selectCell)
                {
                    cell.SplashHide();
                }
            }

            A2X.Log("부활 선택 성공 : " + selectCell.m_CellIndex);
            UseSkill(selectCell.m_CellIndex);
        }
    }
    #endregion

    #region 행동 종료 후 처리
    /// <summary>
    /// 캐릭터 액션이 끝난 경우 
    /// </summary>
    /// <param name="actor"></param>
    public override void OnActorTurnComplete(CActor actor)
    {
        // A member marked as out of battle is removed and its actor destroyed. Once every player
        // member has finished acting, EndAction clears the turn. After that, BattleManager is told
        // when the group as a whole has finished.
        base.OnActorTurnComplete(actor);

        BattleMember member = GetMember(actor.BattleObjectId);
        if(member !=null)
        {
            if (member.IsBattleOut)
            {
                RemoveMember(member.BattleObjectId, true);
            }

            if (member.IsPlayerMember && IsAllMemberActionEnd(true))
            {
                EndAction();
            }

            EventManager.dispatchEvent(BattleManager.BEvents.SomeHeroAttackEnd, null);
        }
        
        if (IsAllMemberActionEnd(false))
        {
            BattleManager.instance.OnAllMemberAttackEnd(this);
        }
    }
    
    /// <summary>
    /// 공격을 해서 처리 가능 하면 다음 공격 캐릭터에 대해서 움직이게 처리
    /// </summary>
    protected override void EndAction()
    {
        // Returns the camera to the centre and clears the selection, the coroutines and the ally
        // cells.
        base.EndAction();

        CActor.ReturnCameraToCenter();
        ResetData();
    }

    /// <summary>
    /// 플레이어 턴에서 사용 되는 전투 관련 변수 초기화
    /// </summary>
    void ResetData()
    {
        // Both coroutines are stopped and both selection fields are cleared, so the next turn
        // starts with no skill selected.
        StopSelectTarget();
        StopClickOrderMember();

        m_SelectSkill = null;
        m_SelectSkillEffect = null;

        // 아군 전체 셀 숨기기
        BattleManager.instance.HideAllCell(BattleCell.TeamTypes.Ally);
    }
    #endregion 

    #region 전투 종료시 처리
    public void EndBattle()
    {
        // Intruder actors are destroyed and removed from m_BattleMembers. StopAllCoroutines also
        // ends drag loops that were never stored in a handle, and the handles are nulled so the
        // Start methods can run again.
        foreach (BattleMember member in m_OtherMembers)
        {
            CActor actor = member.Actor;
            m_BattleMembers.Remove(member);
            GameObject.Destroy(actor.gameObject);
        }
        A2X.Log("EndBattle >> m_Others.Clear!");
        m_OtherMembers.Clear();


        StopAllCoroutines();
        m_CorutineClickOrderMemberWait = null;
        m_CoroutineSelectTarget = null;
    }

    public override void Finish()
    {
        // Members without an actor are skipped. For viewer members, the actor name is restored
        // from AllyCharacterData by status ID. The member list is cleared before the base Finish
        // runs.
        foreach (BattleMember member in m_BattleMembers)
        {
            CActor actor = member.Actor;
                
            // 난입 유저 ( 스킵.. 이후 스테이지 변경.. 이전 위치 돌아오기 )
            if (actor == null)
                continue;

            actor.ResetColorEffect();
            actor.CleanStateEffectObject();
            // 원래 자리의 캐릭터들 전부 이름 복구 처리
            if(member.IsViewer)
            {
                AllyCharacterInfo cinfo = AllyCharacterData.GetData(member.Actor.Status.ID);
                member.Actor.Status.NAME = cinfo.Name;
            }
        }

        m_BattleMembers.Clear();
        base.Finish();
    }
    #endregion
}
