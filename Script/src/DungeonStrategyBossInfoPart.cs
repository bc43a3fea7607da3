/*
 * Fills a boss panel with the monster's icon, name, description and a vertical list of its skills.
 * SetData gathers the frame, terms and passive skill lists into one list with no repeats and skips
 * the basic attack. It clones one row per skill from a hidden template, and each row after the
 * first is placed under the previous row's divider line.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DungeonStrategyBossInfoPart : MonoBehaviour
{
    public MonIcon m_MonIcon;
    public UILabel m_MonName;
    public UILabel m_MonDesc;

    public UIScrollView m_SkillInfoScrollView;
    public GameObject m_SkillInfoParent;
    public EnemySkillInfoUI m_SkillInfoTemplete;

    void Awake()
    {
        // The template stays hidden and is used only as the source for clones, which CreateSkill
        // activates.
        m_SkillInfoTemplete.gameObject.SetActive(false);
    }

    public void SetData(MonsterEnemyInfo info)
    {
        m_MonIcon.SetMonster(info);

        m_MonName.text = info.Name;
        m_MonDesc.text = info.Desc;

        // Holds the previously created row so the next one can be placed under its divider.
        EnemySkillInfoUI line = null;

        List<EnemySkillInfo> skills = new List<EnemySkillInfo>();

        // Keeps the first entry for each SkillId in list order, frame skills before terms before
        // passive, so a skill found in two lists shows once with the first list's level.
        Action<EnemySkillInfo> collect = skill => {
            if (skill.SkillId == "BasicAttack")
                return;

            if (skills.Find(s => s.SkillId == skill.SkillId) == null)
                skills.Add(skill);

        };

        info.FrameSkills.ForEach(skill => collect(skill));
        info.TermsSkills.ForEach(skill => collect(skill));
        info.PassiveSkills.ForEach(skill => collect(skill));

        foreach (var skill in skills)
        {
            var skillUI = CreateSkill();

            skillUI.SetData(skill.SkillId, skill.SkillLevel);

            if (line != null)
            {
                // The previous row's line is shown first so its position is resolved before the
                // new row is placed there.
                line.ShowLine();

                skillUI.transform.position = line.m_Line.transform.position;
                // This zeroes the local x and moves the row 61 units below the line; a row placed
                // at x 20, y -100 ends at x 0, y -161.
                skillUI.transform.localPosition += new Vector3(-skillUI.transform.localPosition.x, -61, 0);
            }
            line = skillUI;
        }
    }

    private EnemySkillInfoUI CreateSkill()
    {
        var gameObj = NGUITools.AddChild(m_SkillInfoParent, m_SkillInfoTemplete.gameObject);
        gameObj.SetActive(true);

        return gameObj.GetComponent<EnemySkillInfoUI>();
    }

}
