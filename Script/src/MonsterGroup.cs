/*
 * Battle group for enemy monsters that adds skill-turn tracking to BattleGroup. At the start of
 * each battle turn, every living monster's active skills count down and its HP bar receives the
 * turn number. When the group's actions end, and after each hit from a Normal-type skill, the next
 * skill turn shown on the HP bar is recalculated. Rampage monsters show only their fastest
 * upcoming skill turn. Others show per-skill counts, keyed by skill id when the bar is a
 * BattleHP_Boss. Finish destroys every member's game object before the base cleanup runs.
 */
using UnityEngine;
using Dalsanex.Net.Constants;

public class MonsterGroup : BattleGroup
{
    public override void StartBattleTurn()
    {
        base.StartBattleTurn();

        foreach (BattleMember member in m_BattleMembers)
        {
            if (member.IsDied == true)
                continue;

            CMonster monster = member.Actor as CMonster;

            // 몬스터가 사용한 스킬 턴카운트 감소
            if (monster.Skill.ActiveSkills.Count > 0)
            {
                foreach (CMonActiveSkill skill in monster.Skill.ActiveSkills.Values)
                {
                    skill.DecTurnCount();
                }
            }
                        
            // 다음 턴에 사용될 스킬 아이콘
            int current_turn_count = BattleManager.instance.TurnCount;
            
            // Every living monster's HP bar gets the current turn count; a missing bar is only
            // logged.
            BattleHP battleHP = HasParent<CActor, BattleHP>.Find(member.Actor);
            if (battleHP != null)
                battleHP.UpdateTurn(current_turn_count);
            else
                A2X.LogError("없는 몬스터의 HP는 왜 찾아? - " + member.BattleObjectId);
        }
    }

    public override BattleMember AddMember(CActor actor, bool isPlayerMember = true)
    {
        BattleMember member = base.AddMember(actor, isPlayerMember);
        // Monster members are marked ready on joining, so their IsValid depends only on their
        // death state.
        member.BattleReady = true;
        
        return member;
    }

    public override void OnActorTurnComplete(CActor actor)
    {
        base.OnActorTurnComplete(actor);

        // The group-wide end check runs after each monster's turn, while the event below is
        // dispatched after every completion, not only the last.
        if (IsAllMemberActionEnd(false))
        {
            Log_IsAllPlayerActionEnd();
            EndAction();
        }

        EventManager.dispatchEvent("SomeEnemyAttackEnd", null);
    }

    protected override void EndAction()
    {
        base.EndAction();

        // 몬스터는 턴엔드 OR 턴시작 시점에 스킬 턴카운트 갱신시키자
        foreach (BattleMember member in m_BattleMembers)
        {
            // Null members or actors, dead monsters and monsters whose HP bar is not found are all
            // skipped.
            if (member == null || member.Actor == null)
                continue;

            if (member.IsDied == true)
                continue;

            BattleHP battleHP = HasParent<CActor, BattleHP>.Find(member.Actor);
            if (battleHP == null)
                continue;

            CMonster monster = member.Actor as CMonster;
            int current_turn_count = BattleManager.instance.TurnCount;

            if (monster.Type == MonsterTypes.Rampage)
            {
                foreach (CSkill skill in monster.Skill.ActiveSkills.Values)
                {
                    CMonActiveSkill activeSkill = skill as CMonActiveSkill;

                    // Only skills whose CurrentTurn has reached 0 get their repeat count reset
                    // before the fastest upcoming turn is computed.
                    if (activeSkill != null && activeSkill.CurrentTurn == 0)
                        activeSkill.ResetRepeatCount();
                }

                // 가장 빠른 스킬 턴 카운트를 갱신하자
                int next_turn_count = monster.GetFastestSkillTurnCount(current_turn_count);
                battleHP.SetSkillTurnCount(next_turn_count);
            }
            else
            {
                bool hasActiveSkill = monster.Skill.ActiveSkills.Values.Count > 0;
                
                // 몬스터에게 액티브 스킬이 있는 경우 스킬 쿨타임을 우선적으로 적용
                if (hasActiveSkill == true)
                {
                    foreach (CSkill skill in monster.Skill.ActiveSkills.Values)
                    {
                        CMonActiveSkill activeSkill = skill as CMonActiveSkill;

                        if (activeSkill != null && activeSkill.CurrentTurn == 0)
                        {
                            activeSkill.ResetRepeatCount();

                            // A boss bar tracks each skill by id; a plain bar holds one count, so
                            // with several ready skills the last one processed is what shows.
                            if (battleHP is BattleHP_Boss)
                                (battleHP as BattleHP_Boss).SetSkillTurnCount(activeSkill.ID, activeSkill.CurrentTurn);
                            else
                                battleHP.SetSkillTurnCount(activeSkill.CurrentTurn);
                        }
                    }
                }
                else
                {
                    // Monsters without active skills fall back to the frame skills listed in the
                    // enemy table.
                    MonsterEnemyInfo mInfo = GameData_EX<MonsterEnemyData, MonsterEnemyInfo>.GetData(monster.Status.ID);
                    if (mInfo == null)
                    {
                        A2X.LogError("mInfo == null  " + monster.Status.ID);
                        continue;
                    }

                    // 일반적인 경우
                    foreach (EnemyFrameSkillInfo info in mInfo.FrameSkills)
                    {
                        int next_turn_count = monster.GetCurrentSkillTurn(info.SkillId, current_turn_count);

                        // Only frame skills whose turn value for the current turn is 0 are
                        // updated, and the bar gets the next turn's value plus one; a value of 2
                        // shows as 3.
                        if (next_turn_count == 0)
                        {
                            next_turn_count = monster.GetCurrentSkillTurn(info.SkillId, current_turn_count + 1);
                            
                            if (battleHP is BattleHP_Boss)
                                (battleHP as BattleHP_Boss).SetSkillTurnCount(info.SkillId, next_turn_count + 1);
                            else
                                battleHP.SetSkillTurnCount(next_turn_count + 1);
						}
                    }
                }
            }
        }
    }

    public override void HitEnd(CActor attacker)
    {
        base.HitEnd(attacker);

        // Only hits from Normal-type skills update the bar; other skill types leave it unchanged.
        if (attacker.m_CurrentAttack.SkillInfo.eType == SkillTypes.Normal)
        {
            CMonster lattack = attacker as CMonster;
            BattleHP battleHP = HasParent<CActor, BattleHP>.Find(attacker);

            int current_turn_count = BattleManager.instance.TurnCount;

            if (lattack.Type == MonsterTypes.Rampage)
            {
                // The skill just used is reset first, then every other skill at CurrentTurn 0, and
                // the bar shows the fastest next turn.
                CMonActiveSkill skill = attacker.m_CurrentAttack as CMonActiveSkill;
                skill.ResetRepeatCount();

                // 이 몬스터의 모든 스킬 턴상황을 갱신
                foreach (CSkill _skill in lattack.Skill.ActiveSkills.Values)
                {
                    skill = _skill as CMonActiveSkill;

                    if (skill != null && skill.CurrentTurn == 0)
                        skill.ResetRepeatCount();
                }

                int next_turn_count = lattack.GetFastestSkillTurnCount(current_turn_count);
                battleHP.SetSkillTurnCount(next_turn_count);
            }
            else
            {
                string skillId = attacker.m_CurrentAttack.ID;
                // Non-rampage monsters may have a boss HP bar that tracks skills by id.
                BattleHP_Boss battleHP_Boss = battleHP as BattleHP_Boss;

                MonsterEnemyInfo mInfo = GameData_EX<MonsterEnemyData, MonsterEnemyInfo>.GetData(attacker.Status.ID);
                // The skill id is matched against the active, then frame, then condition skill
                // lists; the first list containing it decides the update, and an id in none of
                // them leaves the bar alone.
                if (mInfo.ActiveSkills.Find(skill => skill.SkillId == skillId) != null)
                {
                    CMonActiveSkill skill = attacker.m_CurrentAttack as CMonActiveSkill;
                    skill.ResetRepeatCount();
                    if (battleHP_Boss != null)
                        battleHP_Boss.SetSkillTurnCount(skillId, skill.CurrentTurn);
                    else
                        battleHP.SetSkillTurnCount(skill.CurrentTurn);
                }
                // 프레임기법
                else if (mInfo.FrameSkills.Find(skill => skill.SkillId == skillId) != null)
                {
                    // Frame skills show the value computed for the next turn plus one, the same
                    // rule EndAction applies.
                    int next_turn_count = lattack.GetCurrentSkillTurn(skillId, current_turn_count + 1);
                    if (battleHP_Boss != null)
                        battleHP_Boss.SetSkillTurnCount(skillId, next_turn_count + 1);
                    else
                        battleHP.SetSkillTurnCount(next_turn_count + 1);
                }
                // 조건 기법 : 조건형일땐 다음 턴 정보를 알려주지 않음
                else if (mInfo.TermsSkills.Find(skill => skill.SkillId == skillId) != null)
                {
                    // Condition skills only remove their icon from a boss bar; a plain bar is not
                    // updated.
                    if (battleHP_Boss != null)
                        battleHP_Boss.RemoveSkillIcon(skillId);
                }
            }
        }
    }

    public override void Finish()
    {
        foreach (BattleMember member in m_BattleMembers)
        {
            CActor actor = member.Actor;
            if (actor == null)
                continue;

            // Unity's Object.Destroy takes effect at the end of the frame, so coroutines are
            // stopped first to keep them from running on the object in the meantime.
            actor.StopAllCoroutines();
            Object.Destroy(actor.gameObject);
        }

        base.Finish();
    }

    public static BattleCell.TeamTypes ConvertCellType(SkillLevelEffect info)
    {
        return ConvertCellType(info.GetMainEffect().eTarget);
    }

    public static BattleCell.TeamTypes ConvertCellType(TargetTypes targetType)
    {
        // Ally and AllyAll map to the ally side; every other target type maps to the enemy side.
        if (targetType == TargetTypes.Ally || targetType == TargetTypes.AllyAll)
            return BattleCell.TeamTypes.Ally;

        return BattleCell.TeamTypes.Enemy;
    }
}
