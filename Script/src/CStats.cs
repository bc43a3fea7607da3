using UnityEngine;
using System.Collections.Generic;
using Dalsanex.Net.Constants;

public class CStats
{
  public CStats() { }

  /// <summary>
  /// These fields are used without being initialised here, so HP, Mana and MaxMana rely on ACInt's
  /// default state.
  /// </summary>
  ACInt acHP;
  ACInt acMana;
  ACInt acMaxMana;
  Dictionary<StatTypes, CStat> m_Stats = new Dictionary<StatTypes, CStat>();

  public Dictionary<StatTypes, CStat> Stats
  {
    get { return m_Stats; }
  }

  public int HP
  {
    get
    {
      return acHP.value;
    }
    set
    {
      acHP.value = value;
    }
  }

  /// <summary>
  /// MaxHP lives in the stat table under Health, while HP lives in its own field; lowering MaxHP
  /// clamps HP down to it.
  /// </summary>
  public int MaxHP
  {
    get
    {
      return (int)GetStat(StatTypes.Health);
    }
    set
    {
      SetStat(StatTypes.Health, value);

      if (MaxHP < HP)
        HP = MaxHP;
    }
  }

  /// <summary>
  /// Returns infinity or NaN when MaxHP is zero; ManaRate behaves the same with MaxMana.
  /// </summary>
  public float HPRate
  {
    get
    {
      return (float)HP / (float)MaxHP;
    }
  }

  public int Mana
  {
    get
    {
      return acMana.value;
    }
    set
    {
      acMana.value = value;
    }
  }

  public int MaxMana
  {
    get
    {
      return acMaxMana.value;
    }
    set
    {
      acMaxMana.value = value;
    }
  }

  public float ManaRate
  {
    get
    {
      return (float)Mana / (float)MaxMana;
    }
  }

  public float this[StatTypes key]
  {
    get
    {
      return GetStat(key);
    }
    set
    {
      SetStat(key, value);
    }
  }

  public void SetStat(StatTypes type, float value)
  {
    if (m_Stats.ContainsKey(type))
    {
      CStat stat = m_Stats[type];
      stat.Value = value;
    }
    else
    {
      m_Stats[type] = new CStat(type, value);
    }
  }

  /// <summary>
  /// A missing stat counts as 0, so IncStat on an absent type creates it with the increment as its
  /// value.
  /// </summary>
  public void IncStat(StatTypes type, float value)
  {
    SetStat(type, GetStat(type) + value);
  }

  public float GetStat(StatTypes type)
  {
    if (m_Stats.ContainsKey(type))
      return m_Stats[type].Value;

    return 0;
  }

  /// <summary>
  /// 상태를 갱신
  /// 주어진 조건에 따라 달라질 수 있는 스텟 체크후 호출
  /// </summary>
  public void Renewal()
  {
  }

  /// <summary>
  /// 동적 할당되어 있는 모든 객체 복사하여 리턴
  /// </summary>
  /// <returns></returns>
  public CStats Clone()
  {
    CStats newStats = new CStats();
    foreach (CStat stat in Stats.Values)
      newStats[stat.Type] = stat.Value;

    newStats.HP = HP;
    newStats.Mana = Mana;
    newStats.MaxMana = MaxMana;

    return newStats;
  }
}
