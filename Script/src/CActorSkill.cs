/*
 * Keeps an actor's skills in two index-keyed tables, active and passive, plus a separate base
 * attack. AddSkill by ID either updates the level of a matching skill at that index or builds a
 * new CSkill and stores it through the CSkill overload. Lookups return null when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class CActorSkill
{
  public CActorSkill() { }

  CSkill m_BaseAttack;
  Dictionary<int, CSkill> m_ActiveSkills = new Dictionary<int, CSkill>();
  Dictionary<int, CSkill> m_PassiveSkills = new Dictionary<int, CSkill>();

  public CSkill BaseAttack
  {
    get { return m_BaseAttack; }
  }

  public Dictionary<int, CSkill> ActiveSkills
  {
    get { return m_ActiveSkills; }
  }

  public Dictionary<int, CSkill> PassiveSkills
  {
    get { return m_PassiveSkills; }
  }

  public void AddSkill(bool isActiveSkill, int index, string skillId, int level, CActor owner)
  {
    if (isActiveSkill)
    {
      // Only an entry with both the same index and the same ID is updated in place. A different ID
      // at an occupied index falls through to Dictionary.Add, which throws ArgumentException for a
      // duplicate key.
      if (ActiveSkills.ContainsKey(index) &&
          ActiveSkills[index].ID == skillId)
      {
        ActiveSkills[index].Level = level;
        ActiveSkills[index].UpdateLevelEffect();
        return;
      }
    }
    else
    {
      if (PassiveSkills.ContainsKey(index) &&
          PassiveSkills[index].ID == skillId)
      {
        PassiveSkills[index].Level = level;
        PassiveSkills[index].UpdateLevelEffect();
        return;
      }
    }

    CSkill skill = new CSkill(index, skillId,level);
    skill.Owner = owner;
    AddSkill(isActiveSkill, index, skill);
  }

  public void AddSkill(bool isActiveSkill, int index, CSkill skill)
  {
    if (isActiveSkill)
    {
      m_ActiveSkills.Add(index, skill);
    }
    else
    {
      m_PassiveSkills.Add(index, skill);
    }
  }

  public CSkill GetSkill(bool isActiveSkill, int index)
  {
    Dictionary<int, CSkill> skills = isActiveSkill ? m_ActiveSkills : m_PassiveSkills;
    if (skills.ContainsKey(index))
    {
      return skills[index];
    }

    return null;
  }

  public CSkill GetActiveSkill(int index)
  {
    return GetSkill(true, index);
  }

  /// <summary>
  /// ID 값으로 Active된 스킬을 찾는다.
  /// NULL 리턴시 엑티브 스킬이 아님
  /// </summary>
  /// <param name="skillID"></param>
  /// <returns></returns>
  public CSkill GetActiveSkill(string skillID)
  {
    // Scans in dictionary order, and the first active skill whose ID matches is returned; passive
    // skills are not searched.
    Dictionary<int, CSkill>.Enumerator cEnumerator = m_ActiveSkills.GetEnumerator();
    while (cEnumerator.MoveNext())
    {
      if (cEnumerator.Current.Value.ID == skillID)
      {
        return cEnumerator.Current.Value;
      }
    }

    return null;
  }

  public void SetBaseAttack(string attackID, string animID)
  {
    // Reuses the existing base attack object at level 1 instead of replacing it, so anything
    // holding that reference sees the new data.
    if (m_BaseAttack != null)
    {
      m_BaseAttack.SetData(attackID, 1, animID);
    }
    else
    {
      m_BaseAttack = new CSkill(attackID, 1, animID);
    }
  }
}
