/*
 * Builds a monster's active skill from JSON data and tracks when it casts in turns, using a first
 * turn, a repeat interval and a running countdown to the next cast.
 */
using UnityEngine;
using Dalsanex.Net.Constants;
using fastJSON;

public class CMonActiveSkill : CSkill
{
  private int m_ActiveTurn;
  private int m_RepeatTurn;
  private int m_NextCastTurn;

  public int ActiveTurn
  {
    get { return m_ActiveTurn; }
  }

  public int RepeatTurn
  {
    get { return m_RepeatTurn; }
  }

  /// <summary>
  /// 다음 스킬을 써야 할 턴의 수.
  /// </summary>
  public int CurrentTurn
  {
    get { return m_NextCastTurn; }
  }

  /// <summary>
  /// Gives the turns left until the skill fires, counting to ActiveTurn + RepeatTurn and then every
  /// RepeatTurn after that. Example: ActiveTurn 2 and RepeatTurn 3 put the first cast at 5. Turn 4
  /// returns 1, turn 7 returns 3 - (2 % 3) = 1, and turn 8 returns 0.
  /// </summary>
  public int GetCurrentSkillTurn(int currentTurn)
  {
    int nextSeal = 0;
    int activeTurn = ActiveTurn + RepeatTurn;

    if (currentTurn <= activeTurn)
    {
      nextSeal = activeTurn - currentTurn;
    }
    else
    {
      nextSeal = (currentTurn - activeTurn) % RepeatTurn;
      if (nextSeal != 0)
      {
        nextSeal = RepeatTurn - nextSeal;
      }
    }

    return nextSeal;
  }

  /// <summary>
  /// 다음 까지 남은 턴
  /// </summary>
  public void DecTurnCount()
  {
    // A countdown at 0 or below is first reset to RepeatTurn and then decremented, so RepeatTurn 3
    // with a countdown of 0 gives 2.
    if (m_NextCastTurn <= 0)
    {
      ResetRepeatCount();
    }

    m_NextCastTurn--;
  }

  public void ResetRepeatCount()
  {
    m_NextCastTurn = m_RepeatTurn;
  }

  #region InitializeData

  public CMonActiveSkill(JsonData skillData)
  {
    // Main Skill
    string skillID = skillData.GetString("id");
    int activeTurn = skillData.GetInt("active_turn");
    int repeatTurn = skillData.GetInt("repeat_turn");
    int nextCastTurn = skillData.GetInt("next_cast_turn");
    int level = skillData.GetInt("level");

    m_ID = skillID;
    m_Level = level;
    m_Info = GameData_EX<SkillData, SkillInfo>.GetData(skillID);
    m_LevelEffect = m_Info.GetLevelEffect(level);
    
    m_VisualInfo = GameData_EX<SkillVisualData, SkillVisualInfo>.GetData(m_ID);
    // Missing visual data falls back to the Basic_Attack_Blade entry.
    if (m_VisualInfo == null)
    {
      A2X.LogError("m_VisualInfo == null : " + m_ID);
      m_VisualInfo = GameData_EX<SkillVisualData, SkillVisualInfo>.GetData("Basic_Attack_Blade");
    }

    m_ActiveTurn = activeTurn;
    m_RepeatTurn = repeatTurn;
    m_NextCastTurn = nextCastTurn;
  }

  #endregion
}
