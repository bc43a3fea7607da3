/*
 * Keeps one side of a battle and answers turn and targeting questions against the opposing side
 * held in MatchGroup, which must be set before any method that reads it. Members join through
 * AddMember, which links each actor back to this group, and leave through RemoveMember. Targeting
 * runs SelectRandomTarget into GetAttackTargetCandidates, which narrows the list by provocation,
 * then HP rate through GetLowestHPMember, then element. A turn moves from Ready and
 * StartBattleTurn, through Attack_Action or CastSkill, to HitEnd and OnActorTurnComplete.
 * IsAllMemberActionEnd decides when the round is over, and OnEndTurn resets every member for the
 * next one.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using System.Text;

/// <summary>
/// 전투 진행
/// </summary>
public abstract class BattleGroup : MonoBehaviour
{
    /// <summary>
    /// Raised last in EndAction, after any members marked with a dead sign have been killed.
    /// </summary>
    public Action On_EndAction;

	public enum AutoAttackType
	{
		None,
		WeakPointAtack,			// 약점 공격
		ConcentratedAttack,		// 집중 공격
	}

	public static AutoAttackType DefaultAutoAttackType = AutoAttackType.ConcentratedAttack;

    // 전투 자들
    public List<BattleMember> m_BattleMembers = new List<BattleMember>();
    /// <summary>
    /// The opposing group; GetMatchMember, GetFirstTarget, IsAllMemberCannotAction and
    /// IsAllMemberActionEnd read it without a null check.
    /// </summary>
    public BattleGroup MatchGroup{get;set;}

    // 멤버 추가
    public virtual BattleMember AddMember( CActor actor, bool isPlayerMember = true)
    {
        // Members are appended, so list order is join order, which NextCharacter and
        // GetFirstTarget follow; adding the same actor twice gives two entries.
        var character = new BattleMember();
        character.Actor = actor;
        character.IsPlayerMember = isPlayerMember;

        // Back-reference so the actor can reach the group it belongs to.
        actor.m_MyGroup = this;

        m_BattleMembers.Add(character);

        return character;
    }

    // 멤버 얻기
    public BattleMember GetMember(int battleObjectID)
    {
        // List.Find returns the first match or null, and IsMember relies on that null.
        var result = m_BattleMembers.Find( (character) => {
            return (character.BattleObjectId == battleObjectID);
            });

        return (result);
    }

	// 멤버 있는지 확인
	public bool IsMember(int objcetId)
	{
		return (GetMember(objcetId) != null);
	}

	public BattleMember GetMatchMember(int battleObjectID)
	{
		return MatchGroup.GetMember(battleObjectID);
	}

    // 멤버 삭제
    public virtual void RemoveMember( int battleObjectID, bool isDestroy = false)
    {
        // The ID must belong to this group: GetMember returns null otherwise and the next call
        // would throw.
        var member = GetMember(battleObjectID);
        var cell = member.GetBattleCell();
        if (cell != null)
        {
            // The cell drops its reference to the leaving member before its gauge is hidden.
            cell.Member = null;

            // 퇴장시 게이지를 숨김
            cell.Hide();
        }


        m_BattleMembers.Remove( member );

        if (isDestroy)
        {
            // The actor is taken out of Tomb before its GameObject is destroyed, so Tomb does not
            // keep a destroyed actor.
            if (HasParent<CActor, Tomb>.Find(member.Actor))
            {
                Tomb.Remove(member.Actor);
            }

            GameObject.Destroy(member.Actor.gameObject);
        }
    }

	// 플레이어 멤버 여럿 가져오기
	public List<BattleMember> GetPlayerMembers(string usn)
	{
		// Matches on the Status.USN string and returns a new list, which is empty when nothing
		// matches.
		var result = m_BattleMembers.FindAll((member) =>
			{
				return member.Actor.Status.USN == usn;
			});

		return result;
	}

    // 건물포함 첫번쨰 타켓 얻기
    public BattleMember GetFirstTarget()
    {
        // Returns the first opposing member in list order whose Status.IsDie is false, or null
        // when all are dead.
        foreach (var member in MatchGroup.m_BattleMembers)
        {
            if (member.Actor.Status.IsDie)
                continue;

            return member;
        }

        return null;
    }

	// 공격대상찾는 곳에서 사용할것
	public virtual BattleMember SelectRandomTarget(Dalsanex.Net.Constants.ElementIds attr = Dalsanex.Net.Constants.ElementIds.None,  BattleGroup.AutoAttackType autoAttackType = AutoAttackType.ConcentratedAttack )
	{
		var targets  = GetAttackTargetCandidates(attr, autoAttackType);

		if (targets.Count == 0)
		{
			return null;
		}

		// Usually only one candidate reaches this point, because HP narrowing returns a single
		// member.
		return targets[Utils.RandomCount(targets.Count)];
	}

	public List<int> GetStateEffectedMembers( Dalsanex.Net.Constants.EffectFlags flag )
	{
		// Collects battle object IDs rather than members, and skips dead members.
		var stateEffectedCharacters = new List<int>();

		// 상태 효과가 걸린 캐릭터 찾기.
		for( int i = 0; i < m_BattleMembers.Count; i++)
		{
			BattleMember curBM = m_BattleMembers[i];
			if( curBM.IsDied)
				continue;
			
			if( curBM.Actor.StateEffect.IsUsedEffectFlag( flag) )
			{
				stateEffectedCharacters.Add( curBM.BattleObjectId );
			}
		}

		return stateEffectedCharacters;
	}

    // 최소 최대 체력 비율에 맞는 캐릭터 중 체력이 가장 적은 캐릭터
    public BattleMember GetLowestHPMember(float minCutline = 0.0f, float maxCutline = 1.0f, List<BattleMember> members = null)
    {
		// A null list means the whole group is searched.
		if (members == null)
		{
			members = m_BattleMembers;
		}
        
		BattleMember curBM = null;
        foreach (var member in members)
        {
            if (member.IsDied)
                continue;

            float curHPRate = member.Actor.Stats.HPRate;
            // Both bounds are inclusive, so a member at exactly 0.5 passes a 0.5 maximum.
            if (curHPRate < minCutline || curHPRate > maxCutline)
                continue;

            // The strict comparison keeps the earlier member on a tie.
            if( null == curBM || curBM.Actor.Stats.HPRate > member.Actor.Stats.HPRate)
            {
                curBM = member;
            }
        }
        return curBM;
    }


    public List<BattleMember> GetAttackTargetCandidates(Dalsanex.Net.Constants.ElementIds attr = Dalsanex.Net.Constants.ElementIds.None, AutoAttackType autoAttackType = AutoAttackType.ConcentratedAttack)
    {
		// 도발 스킬 사용할 수 있는 대상.
		bool isUsedProvocatinoSkill = false;
		List<BattleMember> Candidates = new List<BattleMember>();

        // 도발자 캐릭터 찾기. 이 부분은 대상 판단부분과
        // 분리해서 따로 다른 곳에서 해도 됨.
		foreach (var member in m_BattleMembers)
		{
			//dead check
			if (member == null || member.IsValid == false) continue;

			// The first provoker found clears the non-provokers added before it, and after that
			// only provokers are added; for example, [A, B provoking, C, D provoking] gives [B,
			// D].
			bool isUsedMemberUseProvocation = member.Actor.StateEffect.IsUsedEffectFlag(Dalsanex.Net.Constants.EffectFlags.PROVOCATION);
			if (isUsedMemberUseProvocation)
			{
				// 도발을 사용하는 사람.
				if (!isUsedProvocatinoSkill)
				{
					isUsedProvocatinoSkill = true;
					Candidates.Clear();
				}
				Candidates.Add(member);
			}
			else
			{
				if (isUsedProvocatinoSkill)
					continue;
					
				Candidates.Add(member);
			}
		}

		

		// ConcentratedAttack keeps only members at or below half HP, while WeakPointAtack allows
		// up to full. For HP rates 0.8, 0.4 and 0.3 either type picks the 0.3 member; if all rates
		// are above 0.5, ConcentratedAttack finds nothing and falls through to the element filter.
		if (autoAttackType != AutoAttackType.None)
		{
			float minCutline = 0.5f;

			// The debug auto-quest flag forces WeakPointAtack whatever was passed.
			if (PopDebug.isAutoQuest)
			{
				autoAttackType = AutoAttackType.WeakPointAtack;
			}

			if (autoAttackType == AutoAttackType.WeakPointAtack)
			{
				minCutline = 1.0f;
			}

			BattleMember lowHpMember = GetLowestHPMember(0.0f, minCutline,Candidates);

			if (lowHpMember != null)
			{
				Candidates.Clear();
				Candidates.Add(lowHpMember);

				// Returning here skips the element filter and the provocation log.
				return Candidates;

			}
		}

        // 속성이 맞는 대상을 찾는다.
        if (attr != Dalsanex.Net.Constants.ElementIds.None)
        {
            // The weak element is tried before the attacker's own element. The first one that
            // matches any candidate's Status.ATTR string replaces the list, and if neither
            // matches, the list stays unchanged.
            var weekAttr = SkillData.GetWeekAttr(attr).ToString();

			List<string> findAttrs = new List<string>();

			findAttrs.Add(weekAttr);
			findAttrs.Add(attr.ToString());

			for (int i = 0; i < findAttrs.Count;++i )
			{
				string findAttr = findAttrs[i];

				var findTargetByAttr = Candidates.FindAll((member) =>
					{
						return (findAttr == member.Actor.Status.ATTR);
					});

				if (findTargetByAttr.Count > 0)
				{
					Candidates = findTargetByAttr;
					break;
				}
			}

        }

		// Only writes a log; the candidate list is not changed here.
		if (isUsedProvocatinoSkill)
		{
			if (Candidates.Count >= 1)
			{

				string log = "[PROVOCATION] 상대방에 도발을 사용하는 사람이 있다\n" ;

				Candidates.ForEach((BattleMember m) => {
					log += m.BattleObjectId + ",";
					});

				if (Candidates.Count >= 2)
				{
					log += "\n중에 한사람을 공격한다.";
				}

				A2X.Log(log);
			}
		}

		return Candidates;
    }

    // 전투 개시
    public virtual bool Ready()
    {
        // Resets finished members first, then reports whether any player member can act against a
        // visible, living opponent.
        StartBattleTurn();

        // 행동 불가 상태인 멤버가 있는지 체크
        return !IsAllMemberCannotAction(true);
    }

    // 전투 턴 시작
    public virtual void StartBattleTurn()
    {
        foreach (var member in m_BattleMembers)
        {
            // Only members that have finished acting are reset, using InitStatus(true).
            if (member.IsEndAction)
                member.InitStatus(true);
        }
    }

    // 다음 순번의 캐릭터
    public BattleMember NextCharacter()
    {
        foreach (var member in m_BattleMembers)
        {
            if (!member.IsPlayerMember)
                continue;

            if (member.IsCanAction)
            {
                return (member);
            }
        }

        return (null);
    }

    /// <summary>
    /// Cycles through the player members that can act. It returns the one after prevMember, or
    /// wraps to the first; with A, B and C able and prevMember C it returns A. It returns null when
    /// none can act.
    /// </summary>
    public BattleMember NextCharacter(BattleMember prevMember)
    {
        var next = false;
        BattleMember first = null;
        foreach (var member in m_BattleMembers)
        {
            if (!member.IsPlayerMember)
                continue;

            if (!member.IsCanAction)
                continue;

            if (first == null)
                first = member;

            if (next == true)
                return member;

            if (member == prevMember)
                next = true;
        }

        return first;
    }

    // 행동할 수 있는 멤버가 없는지 확인
    public bool IsAllMemberCannotAction(bool isPlayerOnly = false)
    {
        // Two checks: some member of this group can act, and the opposing group has a member that
        // is alive, still in battle and not INVISIBLE. The result is true when either check fails.
        bool isCanAction = false;
        foreach (var member in m_BattleMembers)
        {
            if (isPlayerOnly && member.IsPlayerMember == false)
                continue;

            if (member.IsCanAction)
            {
                isCanAction = true;
                break;
            }
        }

        // 행동할 수 있는 멤버가 있으면 공격할 대상이 있는지 확인
        if (isCanAction)
        {
            isCanAction = false;
            foreach (var member in MatchGroup.m_BattleMembers)
            {
                if (member.IsDied || member.IsBattleOut)
                    continue;

                if (!member.Actor.StateEffect.IsUsedEffectFlag(Dalsanex.Net.Constants.EffectFlags.INVISIBLE))
                {
                    isCanAction = true;
                    break;
                }
            }
        }

        return !isCanAction;
    }

    // 기본 공격
    public virtual void Attack_Action(BattleMember member, Dalsanex.Net.Protobuf.ZSP_BASIC_ATTACK packet)
    {
        // StartTurn and TurnReady are what IsAllMemberActionEnd reads. HitEnd is subscribed once
        // per action and removes itself when the hit ends.
        member.Actor.BasicAttack(packet);
        member.StartTurn = true;
        member.TurnReady = false;
        member.Actor.On_HitEnd += HitEnd;
    }

    // 스킬 사용
    public virtual void CastSkill(BattleMember member, Dalsanex.Net.Protobuf.ZSP_CAST_SKILL packet)
    {
        if (member == null || member.Actor == null)
        {
            A2X.LogError("CastSkill member == null || member.Actor == null");
            return;
        }

        // The skill data is used without a null check, so the skill ID must exist.
        var skillInfo = GameData_EX<SkillData, SkillInfo>.GetData(packet.SkillId);
        if (skillInfo.eType == Dalsanex.Net.Constants.SkillTypes.Deploy)
        {
            // 배치 스킬이면 지정된 셀로 배치
            var teamType = member.Actor.Status.IFF == IFFType.Enemy ? BattleCell.TeamTypes.Enemy : BattleCell.TeamTypes.Ally;
            // A Deploy skill reads cell_index from the first target's ExtJson, so Targets must
            // hold at least one entry; the team side comes from the actor's IFF.
            var extJson = StringExtension.ParseJson(packet.Targets[0].ExtJson);
            var cell = BattleManager.instance.GetCell(teamType, extJson.GetInt("cell_index"));
            member.SetBattleDeploy(cell);
        }
        else
        {
            member.Actor.CastSkill(packet);
        }

        member.StartTurn = true;
        member.TurnReady = false;
        member.Actor.On_HitEnd += HitEnd;
    }

    // 타격 종료
    public virtual void HitEnd(CActor attacker)
    {
        // Sets the member's HitEnd flag and unsubscribes, so one action gives one callback.
        var member = GetMember(attacker.BattleObjectId);
        member.HitEnd = true;
        attacker.On_HitEnd -= HitEnd;
    }

    // 캐릭터 턴이 끝났음
    public virtual bool IsAllMemberActionEnd(bool isPlayerOnly = false)
    {
        // Members that are dead and not battle-ready, or that carry the NO_ATTACK or PARALYZE
        // flags, are skipped. A member that has started or readied a turn without ending it makes
        // the result false at once.
        bool isAllActionEnd = true;
        foreach (var member in m_BattleMembers)
        {
            if ( isPlayerOnly && member.IsPlayerMember == false)
                continue;

				// 건물이 죽어 있는 상태면
				if (!member.BattleReady && member.IsDied )
					continue;

				if( member.Actor.StateEffect.IsUsedEffectFlag( Dalsanex.Net.Constants.EffectFlags.NO_ATTACK | Dalsanex.Net.Constants.EffectFlags.PARALYZE ))
				{	// 기절, 공포인 상태면 턴을 넘어간다.
					continue;
				}

        
            if ( (member.TurnReady || member.StartTurn) && !member.EndTurn)
                return (false);

            if (!member.IsEndAction)
            {
                isAllActionEnd = false;
                break;
            }
        }

        // 어쨌뜬 행동을 끝냈으면
        if (!isAllActionEnd)
        {
            // Even when a member has not finished, the round counts as ended if the opposing side
            // has no living, in-battle, visible member left to attack.
            isAllActionEnd = true;

            // 1. 모든 멤버 체크
            foreach (var member in MatchGroup.m_BattleMembers)
            {
                if (member.IsDied || member.IsBattleOut)
                    continue;

                // 공격할 수 있는 상대가 있으면 계속
                if( !member.Actor.StateEffect.IsUsedEffectFlag( Dalsanex.Net.Constants.EffectFlags.INVISIBLE) )
                {
                    isAllActionEnd = false;
                    break;
                }
            }
        }

        return isAllActionEnd;
    }


	public string Log_IsAllPlayerActionEnd()
	{
		// Builds a per-member dump of the turn flags, sends it to BattleStateTool and returns the
		// same text.
		StringBuilder log = new StringBuilder();

		log.Append("[Log_IsAllPlayerActionEnd]");
		foreach (var member in m_BattleMembers)
		{
			string l  = string.Format("\n<{0}>{1}", member.BattleObjectId, member.Actor.name);
			l += string.Format("\nmember.StartTurn = {0} && member.EndTurn == {1}", member.StartTurn.ToString(), member.EndTurn.ToString());

			log.Append(l);

			// 액션 종료 흐름이 온전히 끝났음을 체크
			if (member.StartTurn && !member.EndTurn)
			{
				continue;
			}

			log.AppendFormat("\nmember.IsEndAction = {0}", member.IsEndAction.ToString());
			if (!member.IsEndAction)
			{
				continue;
			}
		}

		BattleStateTool.Log(log.ToString());
		return log.ToString();
	}



    public virtual void OnActorTurnComplete(CActor actor)
    {
        var member = GetMember(actor.BattleObjectId);
        if (null != member)
        {
            // Sets EndTurn, which IsAllMemberActionEnd checks against StartTurn and TurnReady.
            member.EndTurn = true;

			BattleStateTool.Log("<{0}>[OnActorTurnComplete] - {1}",member.BattleObjectId , actor.Status.NAME);
        }
        else
        {
            A2X.LogError("OnActorTurnComplete - member nothing " + actor.BattleObjectId);
        }
    }

    // 전투가 끝났다.
    protected virtual void EndAction()
    {
        // Stops every coroutine on this component before final deaths are processed.
        StopAllCoroutines();

        // 숨어있는 액터 파괴 처리
        foreach (var member in m_BattleMembers)
        {
            // Members not yet dead but carrying IsDeadSign are marked dead and play their death
            // before On_EndAction fires.
            if (!member.IsDied && member.Actor.IsDeadSign)
            {
                member.Actor.Status.IsDie = true;
                member.Actor.TurnOnHitDie();
            }
        }

        if (On_EndAction != null)
            On_EndAction();
    }

    public virtual void OnEndTurn()
    {
        foreach (var member in m_BattleMembers)
        {
            // Unlike StartBattleTurn, every member is reset here, using InitStatus(false).
            member.InitStatus(false);
        }
    }

    public virtual void Finish()
    {
        // Only empties the list; cells and actors are left as they are.
        m_BattleMembers.Clear();
    }

}
