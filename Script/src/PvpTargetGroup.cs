/*
 * Runs per-turn bookkeeping for the PvP target side's monsters and keeps each monster's HP bar
 * showing its skill countdowns. StartBattleTurn ticks active-skill counters and pushes the battle
 * turn to each bar. OnActorTurnComplete calls EndAction once every member has acted, and EndAction
 * resets repeat counts for skills that reached turn zero and refreshes the bar counters. After a
 * normal-type attack, HitEnd does the same refresh for just the skill that was used. Members are
 * read as CMonster, and their bars are found through HasParent<CActor, BattleHP>.Find.
 */
using System;
using Dalsanex.Net.Constants;

public class PvpTargetGroup : BattleGroup {
    public override void StartBattleTurn()
    {
        base.StartBattleTurn();

        // Dead members are skipped, so their counters stay frozen.
        foreach (BattleMember member in m_BattleMembers)
        {
            if (member.IsDied)
            {
                continue;
            }

            CMonster mon = member.Actor as CMonster;

            // Each living monster's active skills count down one step per battle turn, before the
            // bar is told the current turn.
            if(mon.Skill.ActiveSkills.Count > 0)
            {
                foreach (CMonActiveSkill skill in mon.Skill.ActiveSkills.Values)
                {
                    skill.DecTurnCount();
                }
            }

            var battleTurn = BattleManager.instance.TurnCount;
            var hp = HasParent<CActor, BattleHP>.Find(member.Actor);
            if (hp != null)
            {
                hp.UpdateTurn(battleTurn);
            }
            else
            {
                A2X.LogError("없는 몬스터의 HP는 왜 찾아? - " + member.BattleObjectId); 
            }
        }
    }

    public override BattleMember AddMember(CActor actor, bool isPlayerMember = true)
    {
        BattleMember member = base.AddMember(actor, isPlayerMember);

        // Members join already marked ready.
        member.BattleReady = true;

        return member;
    }

    public override void OnActorTurnComplete(CActor actor)
    {
        base.OnActorTurnComplete(actor);

        // EndAction runs only on the completion that finishes the last member's action. The event
        // below is dispatched on every completion.
        if (this.IsAllMemberActionEnd())
        {
            this.Log_IsAllPlayerActionEnd();
            EndAction();
        }

        EventManager.dispatchEvent("SomeEnemyAttackEnd", null);
    }

    protected override void EndAction()
    {
        base.EndAction();

        foreach (BattleMember member in m_BattleMembers)
        {
            if (member == null || member.Actor == null)
                continue;

            if (member.IsDied)
            {
                continue;
            }

            BattleHP hp = HasParent<CActor, BattleHP>.Find(member.Actor);
            if (hp == null)
                continue;

            CMonster mon = member.Actor as CMonster;

            var battleTurn = BattleManager.instance.TurnCount;

            // Bosses only have their repeat counts reset here; HitEnd refreshes their bar counter
            // from the fastest skill.
            if (mon.Type == MonsterTypes.Boss)
            {
                foreach(CSkill skill in mon.Skill.ActiveSkills.Values)
                {
                    CMonActiveSkill actSkill = skill as CMonActiveSkill;
                    if (actSkill == null)
                        continue;

                    if (actSkill.CurrentTurn == 0)
                    {
                        actSkill.ResetRepeatCount();
                    }
                }
            }
            else
            {
                
                // For non-bosses with active skills, each skill that reaches zero is reset and its
                // CurrentTurn is shown on the bar. Monsters without active skills use frame skills
                // from the enemy data table instead.
                bool hasActiveSkill = mon.Skill.ActiveSkills.Values.Count > 0;
                if (hasActiveSkill)
                {
                    foreach (CSkill skill in mon.Skill.ActiveSkills.Values)
                    {
                        CMonActiveSkill actSkill = skill as CMonActiveSkill;
                        if (actSkill == null)
                            continue;

                        if (actSkill.CurrentTurn == 0)
                        {
                            actSkill.ResetRepeatCount();

                            if (hp is BattleHP_Boss)
                            {
                                (hp as BattleHP_Boss).SetSkillTurnCount(actSkill.ID, actSkill.CurrentTurn);
                            }
                            else
                            {
                                hp.SetSkillTurnCount(actSkill.CurrentTurn);
                            }

                        }
                    }
                }
                else
                {
                    MonsterEnemyInfo monInfo = GameData_EX<MonsterEnemyData, MonsterEnemyInfo>.GetData(mon.Status.ID);
                    if (monInfo == null)
                    {
                        A2X.LogError("mInfo == null  " + mon.Status.ID);
                        continue;
                    }

                    foreach (EnemyFrameSkillInfo enemySkInfo in monInfo.FrameSkills)
                    {
                        // A frame skill that is due this turn shows its next countdown plus one.
                        // If the lookup gives 0 for turn 5 and 2 for turn 6, the bar shows 3.
                        int skillturn = mon.GetCurrentSkillTurn(enemySkInfo.SkillId, battleTurn);
                        if (skillturn == 0)
                        {
                            skillturn = mon.GetCurrentSkillTurn(enemySkInfo.SkillId, battleTurn + 1);

                            if (hp is BattleHP_Boss)
                            {
                                (hp as BattleHP_Boss).SetSkillTurnCount(enemySkInfo.SkillId, skillturn + 1);
                            }
                            else
                            {
                                hp.SetSkillTurnCount(skillturn + 1);
                            }
                        }

                    }
                }
            }

        }
    }

    public override void HitEnd(CActor attacker)
    {
        base.HitEnd(attacker);

        // Only attacks whose skill type is Normal refresh the counters; other types leave the bars
        // as they are.
        if (attacker.m_CurrentAttack.SkillInfo.eType == SkillTypes.Normal)
        {
            var mon = attacker as CMonster;
            var hp = HasParent<CActor, BattleHP>.Find(attacker);
            var battleTurn = BattleManager.instance.TurnCount;

            if (mon.Type == MonsterTypes.Boss)
            {
                var skill = attacker.m_CurrentAttack as CMonActiveSkill;
                // The used skill is reset first, then any other active skill sitting at turn zero.
                // After that the bar shows the fastest remaining countdown.
                skill.ResetRepeatCount();

                foreach (CSkill s in mon.Skill.ActiveSkills.Values)
                {
                    skill = s as CMonActiveSkill;
                    if (skill == null)
                        continue;

                    if (skill.CurrentTurn == 0)
                    {
                        skill.ResetRepeatCount();
                    }
                }

                var fastestSkill = mon.GetFastestSkillTurnCount(battleTurn);
                hp.SetSkillTurnCount(fastestSkill);


            }
            else
            {
                var skillId = attacker.m_CurrentAttack.ID;
                // Non-boss monsters may have a BattleHP_Boss bar or a plain bar. A plain bar takes
                // a single counter.
                var bossHp = hp as BattleHP_Boss;

                var mInfo = GameData_EX<MonsterEnemyData, MonsterEnemyInfo>.GetData(attacker.Status.ID);

                // The skill id is checked against the active, frame and terms lists in that order,
                // and the first list that contains it decides the update.
                if (mInfo.ActiveSkills.Find(skill => skill.SkillId == skillId) != null)
                {
                    var skill = attacker.m_CurrentAttack as CMonActiveSkill;
                    skill.ResetRepeatCount();

                    if (bossHp != null)
                        bossHp.SetSkillTurnCount(skillId, skill.CurrentTurn);
                    else
                        hp.SetSkillTurnCount(skill.CurrentTurn);
                }
                else if (mInfo.FrameSkills.Find(skill => skill.SkillId == skillId) != null)
                {
                    // As in EndAction, the frame-skill counter shown is the value for the next
                    // battle turn plus one.
                    int skillturn = mon.GetCurrentSkillTurn(skillId, battleTurn + 1);
                    if (bossHp != null)
                        bossHp.SetSkillTurnCount(skillId, skillturn + 1);
                    else
                        hp.SetSkillTurnCount(skillturn + 1);
                }
                else if (mInfo.TermsSkills.Find(skill => skill.SkillId == skillId) != null)
                {
                    // Terms skills only remove their icon, and only from a BattleHP_Boss bar; a
                    // plain bar is left unchanged.
                    if (bossHp != null)
                        bossHp.RemoveSkillIcon(skillId);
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

            // Coroutines are stopped and actor objects destroyed before base.Finish runs.
            actor.StopAllCoroutines();

            UnityEngine.Object.Destroy(actor.gameObject);
        }

        base.Finish();
    }

    public static BattleCell.TeamTypes ConvertCellType(SkillLevelEffect info)
    {
        // Uses the target type of the level effect's main effect.
        return ConvertCellType(info.GetMainEffect().eTarget);
    }

    public static BattleCell.TeamTypes ConvertCellType(TargetTypes targetType)
    {
        // Ally maps to the ally side. Every other target type means
        // enemy.
        if (targetType == TargetTypes.Ally)
        {
            return BattleCell.TeamTypes.Ally;
        }
        else
        {
            return BattleCell.TeamTypes.Enemy;
        }
    }
}
