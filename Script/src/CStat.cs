/*
 * Holds one stat type and its value, storing the value as text that is formatted on set and parsed
 * on each read.
 */
using UnityEngine;
using Dalsanex.Net.Constants;

public class CStat
{
  string m_Value;

  public CStat()
  {
  }

  public CStat(StatTypes type, float value)
  {
    Type = type;
    m_Value = value.ToString();
  }

  public StatTypes Type { get; set; }

  public float Value
  {
    get
    {
      return float.Parse(m_Value);
    }
    set
    {
      m_Value = value.ToString();
    }
  }
}
