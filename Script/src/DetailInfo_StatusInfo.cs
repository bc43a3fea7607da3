/*
 * Fills a character detail panel with skill icons and a stat list, either for a live hero (CAlly)
 * or for an ally described only by data. SetHeroData and SetAllyData each clear both skill grids,
 * spawn one icon per skill and schedule a grid reposition. Each then passes totals from
 * TotalStats, plus a base stat set, to SetStats, which writes labels into rows that already exist
 * in the grids. TotalStats turns percentage rates from base stats, item stats and active passive
 * skills into multipliers before it combines the values for each stat. m_actor keeps the last hero
 * so UpdateData can rebuild the panel, and the ally path clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DetailInfo_StatusInfo : MonoBehaviour
{
    public UIGrid m_statTitles;
    public UIGrid m_stats;
    /// <summary>
    /// Optional background rows. SetStats null-checks this grid, unlike the title and value grids.
    /// </summary>
    public UIGrid m_statBG;
    public UIGrid m_gridActionSkill;
    public UIGrid m_gridPassiveSkill;
    /// <summary>
    /// Last hero shown. SetAllyData sets it to null, which turns UpdateData into a no-op.
    /// </summary>
    private CAlly m_actor;

    public Color m_NormalStatColor = Color.cyan;
    /// <summary>
    /// Used when a value exceeds its base stat. Other values get m_NormalStatColor (see
    /// SetStatColor).
    /// </summary>
    public Color m_UpStatColor = Color.yellow;

    public void UpdateData()
    {
        if (m_actor != null)
        {
            SetHeroData(m_actor);
        }
    }

    /// <summary>
    /// Rebuilds the whole panel from the hero's current skills and stats. actor must not be null,
    /// because its Skill collections and stats are read directly.
    /// </summary>
    public void SetHeroData(CAlly actor)
    {
        m_actor = actor;
        // Old icons are removed first, so repeated calls do not stack duplicates.
        UI_Utill.DestroyAllChild(m_gridActionSkill.gameObject);
        UI_Utill.DestroyAllChild(m_gridPassiveSkill.gameObject);
        foreach (KeyValuePair<int, CSkill> pair in m_actor.Skill.ActiveSkills)
        {
            CSkill skill = pair.Value;

            GameObject skillProto = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/ActionSkillIcon");
            skillProto = NGUITools.AddChild(m_gridActionSkill.gameObject, skillProto);
            ActionSkillIcon skillComp = skillProto.GetComponent<ActionSkillIcon>();

            skillComp.m_useDefaultClickHandler = true;
            skillComp.SetSkill(skill);

            // A skill at level 0 gets a default level display worked out from the actor.
            if (skill.Level == 0)
            {
                skillComp.SetDefaultLv(skill, m_actor);
            }

            // Skills the actor cannot currently use are shown in grayscale instead of being left
            // out.
            if (m_actor.IsSkillActive(skill.SkillInfo) == true)
            {
                UI_Utill.SetGrayScale(skillProto, false);
            }
            else
            {
                UI_Utill.SetGrayScale(skillProto, true);
            }

            UIEventListener.Get(skillProto).onClick += OnClickSkillIcon;
        }


        foreach (KeyValuePair<int, CSkill> pair in m_actor.Skill.PassiveSkills)
        {
            CSkill skill = pair.Value;

            GameObject skillProto = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/SkillIcon");
            skillProto = NGUITools.AddChild(m_gridPassiveSkill.gameObject, skillProto);
            SkillIcon skillComp = skillProto.GetComponent<SkillIcon>();

            skillComp.m_useDefaultClickHandler = true;
            skillComp.SetSkill(skill);

            if (skill.Level == 0)
            {
                skillComp.SetDefaultLv(skill, m_actor);
            }

            if (m_actor.IsSkillActive(skill.SkillInfo) == true)
            {
                UI_Utill.SetGrayScale(skillProto, false);
            }
            else
            {
                UI_Utill.SetGrayScale(skillProto, true);
            }

            UIEventListener.Get(skillProto).onClick += OnClickSkillIcon;
        }

        // Layout is deferred by 0.01 seconds instead of running inline. Both grids are
        // repositioned in the same callback, after all icons have been added.
        DelayedCall.delayCall(0.01f, () =>
        {
            m_gridActionSkill.Reposition();
            m_gridPassiveSkill.Reposition();

        }, null);

        // The base stats passed second are what SetStats compares each total against when it picks
        // the value colour.
        CStats totStat = TotalStats(actor);
        SetStats(totStat, actor.CalcBaseStats());
    }


    /// <summary>
    /// Shows an ally from data alone. No CAlly exists, so skills come from ids and passive-skill
    /// bonuses are not part of the totals.
    /// </summary>
    public void SetAllyData(AllyCharacterInfo allyInfo, CStats stats, CStats itmStats)
    {
        // Clearing the hero stops a later UpdateData from overwriting this ally view.
        m_actor = null;
        UI_Utill.DestroyAllChild(m_gridActionSkill.gameObject);
        UI_Utill.DestroyAllChild(m_gridPassiveSkill.gameObject);

        foreach (HeroSkillInfo skillInfo in allyInfo.SkillActives)
        {
            // Empty skill slots get no icon.
            if (StringExtension.IsNullOrEmpty(skillInfo.SkillId)) continue;

            GameObject skillProto = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/ActionSkillIcon");
            skillProto = NGUITools.AddChild(m_gridActionSkill.gameObject, skillProto);
            ActionSkillIcon skillComp = skillProto.GetComponent<ActionSkillIcon>();

            skillComp.m_useDefaultClickHandler = true;
            UIEventListener.Get(skillProto).onClick += OnClickSkillIcon;

            SkillInfo sinfo = GameData_EX<SkillData, SkillInfo>.GetData(skillInfo.SkillId);
            // Every ally skill is shown at level 1, and none is grayed out.
            skillComp.SetSkill(sinfo, 1);
        }


        foreach (HeroSkillInfo skillInfo in allyInfo.SkillPassives)
        {
            if (StringExtension.IsNullOrEmpty(skillInfo.SkillId)) continue;

            GameObject skillProto = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/SkillIcon");
            skillProto = NGUITools.AddChild(m_gridPassiveSkill.gameObject, skillProto);
            SkillIcon skillComp = skillProto.GetComponent<SkillIcon>();
            skillComp.m_useDefaultClickHandler = true;
            UIEventListener.Get(skillProto).onClick += OnClickSkillIcon;

            SkillInfo sinfo = GameData_EX<SkillData, SkillInfo>.GetData(skillInfo.SkillId);
            skillComp.SetSkill(sinfo, 1);
        }

        DelayedCall.delayCall(0.01f, () =>
        {
            m_gridActionSkill.Reposition();
            m_gridPassiveSkill.Reposition();

        }, null);

        // A null actor skips the passive-skill loop in TotalStats. itmStats may also be null, and
        // then only base stats count.
        CStats totStat = TotalStats(null, stats, itmStats);
        SetStats(totStat, stats);

    }


    /// <summary>
    /// Hides every row, then turns on one row for each stat shown, in the order totalStats yields
    /// them. Index cnt picks matching children in the title, value and background grids, so each
    /// grid needs at least as many children as there are stats shown. Rows past the last stat stay
    /// hidden.
    /// </summary>
    public void SetStats(CStats totalStats, CStats baseStats)
    {
        UILabel lblName = null;
        UILabel lblValue = null;
        List<Transform> _list_name = m_statTitles.GetChildList();
        for (int i = 0; i < _list_name.Count; i++)
        {
            _list_name[i].gameObject.SetActive(false);
        }

        List<Transform> _list_value = m_stats.GetChildList();
        for (int i = 0; i < _list_value.Count; i++)
        {
            _list_value[i].gameObject.SetActive(false);
        }

        List<Transform> _list_BG = null;
        if (m_statBG != null)
        {
            _list_BG = m_statBG.GetChildList();
            for (int i = 0; i < _list_BG.Count; i++)
            {
                _list_BG[i].gameObject.SetActive(false);
            }
        }

        int cnt = 0;
        foreach (KeyValuePair<Dalsanex.Net.Constants.StatTypes, CStat> pair in totalStats.Stats)
        {
            Dalsanex.Net.Constants.StatTypes key = pair.Key;
            CStat value = pair.Value;

            // The two rate stats are multipliers already folded into Attack and Health by
            // TotalStats. They get no row and do not advance cnt.
            if ((key == Dalsanex.Net.Constants.StatTypes.AttackRate) || (key == Dalsanex.Net.Constants.StatTypes.HealthRate)) continue;

            // Rows that were hidden above are turned back on here only for stats that are actually
            // shown.
            _list_name[cnt].gameObject.SetActive(true);
            _list_value[cnt].gameObject.SetActive(true);
            if (_list_BG != null)
            {
                _list_BG[cnt].gameObject.SetActive(true);
            }
            lblName = _list_name[cnt].GetComponent<UILabel>();
            lblValue = _list_value[cnt].GetComponent<UILabel>();

            // The stat enum name becomes the localisation key, for example "KEY_Attack".
            lblName.text = LM.Tr("KEY_" + key.ToString());

            bool isPct = isPercent(key);
            // Attack and Health always print as plain numbers. isPercent is false for both, so
            // they never get a % suffix.
            if ((key == Dalsanex.Net.Constants.StatTypes.Attack) || (key == Dalsanex.Net.Constants.StatTypes.Health))
            {
                lblValue.text = value.Value.ToString();
                float totStat = baseStats.GetStat(key);
                // The up colour is used only when the value is strictly above base. Equal or lower
                // values use the normal colour.
                lblValue.color = SetStatColor(value.Value > totStat);
            }
            else
            {
                if (isPct)
                {
                    // N2 gives two decimals. For example, 12.5 shows as 12.50 and becomes 12.50%
                    // below.
                    lblValue.text = value.Value.ToString("N2");
                }
                else
                {
                    lblValue.text = value.Value.ToString();
                }

                float totStat = baseStats.GetStat(key);
                lblValue.color = SetStatColor(value.Value > totStat);
            }

            if (isPct)
            {
                lblValue.text += "%";
            }
            cnt++;
        }
    }

    /// <summary>
    /// Stats listed here are shown with two decimals and a % suffix. All other stats show as plain
    /// numbers.
    /// </summary>
    public static bool isPercent(Dalsanex.Net.Constants.StatTypes Key)
    {
        if ((Key == Dalsanex.Net.Constants.StatTypes.EscapeSkill) ||
             (Key == Dalsanex.Net.Constants.StatTypes.Evade) ||
             (Key == Dalsanex.Net.Constants.StatTypes.Critical) ||
             (Key == Dalsanex.Net.Constants.StatTypes.CriDamage) ||
             (Key == Dalsanex.Net.Constants.StatTypes.Resistance) ||
             (Key == Dalsanex.Net.Constants.StatTypes.Drain)
           )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the actor's own base and item stats. actor must be non-null.
    /// </summary>
    public static CStats TotalStats(CAlly actor)
    {
        return TotalStats(actor, actor.CalcBaseStats(), actor.CalcItemStats());
    }

    /// <summary>
    /// Merges base and item stats into a new CStats. Multipliers start at 1.0 and gain
    /// AttackRate/HealthRate from both sources, plus matching passive effects, each as percent/100.
    /// Flat-bonus stats gain passive effect values directly. Example: Attack base 100, AttackRate
    /// 25 in base and 25 in items, an active PassiveAttackUp of 50 and item Attack 30 give a
    /// multiplier of 2.0 and Floor(100 × 2.0 + 30) = 230.
    /// </summary>
    public static CStats TotalStats(CAlly actor, CStats stats, CStats itmStats)
    {
        float total_offAtMult = 1.0f;
        float total_healthMult = 1.0f;
        float total_defAtMult = 1.0f;
        float total_magicAtMult = 1.0f;
        float total_critical = 0;
        float total_criDamage = 0;
        float total_vsDebuff = 0;
        float total_escape = 0;

        if (stats.Stats.ContainsKey(Dalsanex.Net.Constants.StatTypes.AttackRate))
        {
            total_offAtMult = total_offAtMult + (stats.Stats[Dalsanex.Net.Constants.StatTypes.AttackRate].Value / 100f);
        }
        if (stats.Stats.ContainsKey(Dalsanex.Net.Constants.StatTypes.HealthRate))
        {
            total_healthMult = total_healthMult + (stats.Stats[Dalsanex.Net.Constants.StatTypes.HealthRate].Value / 100f);
        }
        if (itmStats != null)
        {
            if (itmStats.Stats.ContainsKey(Dalsanex.Net.Constants.StatTypes.AttackRate))
            {
                total_offAtMult = total_offAtMult + (itmStats.Stats[Dalsanex.Net.Constants.StatTypes.AttackRate].Value / 100f);
            }
            if (itmStats.Stats.ContainsKey(Dalsanex.Net.Constants.StatTypes.HealthRate))
            {
                total_healthMult = total_healthMult + (itmStats.Stats[Dalsanex.Net.Constants.StatTypes.HealthRate].Value / 100f);
            }
        }

        if (actor != null)
        {
            foreach (KeyValuePair<int, CSkill> pair in actor.Skill.PassiveSkills)
            {
                CSkill _skill = pair.Value;
                // Passives the actor cannot currently use add nothing.
                if (actor.IsSkillActive(_skill.SkillInfo) == false) continue;

                // Effects with other ids are ignored. Several matching effects, across one skill
                // or many, stack by addition.
                for (int i = 0; i < _skill.LevelEffect.Effects.Count; i++)
                {
                    if (_skill.LevelEffect.Effects[i].EffectId == "PassiveAttackUp")
                    {
                        total_offAtMult = total_offAtMult + (_skill.LevelEffect.Effects[i].IntValue1 / 100f);
                    }
                    else if (_skill.LevelEffect.Effects[i].EffectId == "PassiveHealthUp")
                    {
                        total_healthMult = total_healthMult + (_skill.LevelEffect.Effects[i].IntValue1 / 100f);
                    }
                    else if (_skill.LevelEffect.Effects[i].EffectId == "PassiveDefenceUp")
                    {
                        total_defAtMult = total_defAtMult + (_skill.LevelEffect.Effects[i].IntValue1 / 100f);
                    }
                    else if (_skill.LevelEffect.Effects[i].EffectId == "PassiveElementalUp")
                    {
                        total_magicAtMult = total_magicAtMult + (_skill.LevelEffect.Effects[i].IntValue1 / 100f);
                    }
                    else if (_skill.LevelEffect.Effects[i].EffectId == "PassiveCriticalUp")
                    {
                        total_critical += _skill.LevelEffect.Effects[i].IntValue1;
                    }
                    else if (_skill.LevelEffect.Effects[i].EffectId == "PassiveCriDamageUp")
                    {
                        total_criDamage += _skill.LevelEffect.Effects[i].IntValue1;
                    }
                    else if (_skill.LevelEffect.Effects[i].EffectId == "PassiveEvadeUp")
                    {
                        total_escape += _skill.LevelEffect.Effects[i].IntValue1;
                    }
                    else if (_skill.LevelEffect.Effects[i].EffectId == "PassiveResistanceUp")
                    {
                        total_vsDebuff += _skill.LevelEffect.Effects[i].IntValue1;
                    }
                }
            }
        }

        // The key set is every base stat key followed by keys found only in items, so a stat that
        // exists only on items still appears.
        List<Dalsanex.Net.Constants.StatTypes> keyList = new List<Dalsanex.Net.Constants.StatTypes>();
        foreach (KeyValuePair<Dalsanex.Net.Constants.StatTypes, CStat> pair in stats.Stats)
        {
            keyList.Add(pair.Key);
        }

        if (itmStats != null)
        {
            foreach (KeyValuePair<Dalsanex.Net.Constants.StatTypes, CStat> pair in itmStats.Stats)
            {
                if (keyList.Contains(pair.Key) == false)
                {
                    keyList.Add(pair.Key);
                }
            }
        }

        CStats totalStat = new CStats();
        foreach (Dalsanex.Net.Constants.StatTypes key in keyList)
        {
            if ((key == Dalsanex.Net.Constants.StatTypes.AttackRate) || (key == Dalsanex.Net.Constants.StatTypes.HealthRate))
                continue;
            float statBase = 0;
            float itmStat = 0;
            if (stats.Stats.ContainsKey(key))
            {
                statBase = stats.Stats[key].Value;
            }
            // Only positive item values count. Zero or negative item stats add 0.
            if ((itmStats != null) && (itmStats.GetStat(key) > 0f))
            {
                itmStat = itmStats.GetStat(key);
            }

            float result = 0f;
            // Attack, Health, Defence and ElementalPower scale the base by their multiplier, add
            // the flat item value and are floored. Evade, Critical, CriDamage and Resistance add
            // base, passive bonus and item value with no rounding.
            if (key == Dalsanex.Net.Constants.StatTypes.Attack)
            {
                result = Mathf.Floor(statBase * total_offAtMult + itmStat);
            }
            else if (key == Dalsanex.Net.Constants.StatTypes.Health)
            {
                result = Mathf.Floor(statBase * total_healthMult + itmStat);
            }
            else if (key == Dalsanex.Net.Constants.StatTypes.Defence)
            {
                result = Mathf.Floor(statBase * total_defAtMult + itmStat);
            }
            else if (key == Dalsanex.Net.Constants.StatTypes.ElementalPower)
            {
                result = Mathf.Floor(statBase * total_magicAtMult + itmStat);
            }
            else if (key == Dalsanex.Net.Constants.StatTypes.Evade)
            {
                result = (statBase + total_escape + itmStat);
            }
            else if (key == Dalsanex.Net.Constants.StatTypes.Critical)
            {
                result = (statBase + total_critical + itmStat);
            }
            else if (key == Dalsanex.Net.Constants.StatTypes.CriDamage)
            {
                result = (statBase + total_criDamage + itmStat);
            }
            else if (key == Dalsanex.Net.Constants.StatTypes.Resistance)
            {
                result = (statBase + total_vsDebuff + itmStat);
            }
            else if (key == Dalsanex.Net.Constants.StatTypes.EscapeSkill)
            {
                result = (statBase + itmStat);
            }
            else if (key == Dalsanex.Net.Constants.StatTypes.MoveSpeed)
            {
                result = Mathf.Floor(statBase + itmStat);
            }
            else if (key == Dalsanex.Net.Constants.StatTypes.Drain)
            {
                result = (statBase + itmStat);
            }
            else if (key == Dalsanex.Net.Constants.StatTypes.AttackRange)
            {
                result = Mathf.Floor(statBase + itmStat);
            }
            else
            {
                // Any other stat is summed and cast to int, which truncates toward zero. For
                // example, 3.7 becomes 3.
                result = (int)(statBase + itmStat);
            }
            totalStat.SetStat(key, result);
        }

        return totalStat;
    }

    Color SetStatColor(bool isUpStat)
    {
        return (isUpStat) ? m_UpStatColor : m_NormalStatColor;
    }

    public void OnClickSkillIcon(GameObject kBtn)
    {
        A2X.Log("OnClickSkillIcon " + kBtn.name);
        SkillIcon skill = kBtn.GetComponent<SkillIcon>();
        if (skill == null)
        {
            return;
        }
    }

    /// <summary>
    /// NGUI toggles report both checking and unchecking. Returning when the value is false lets
    /// only the newly checked toggle switch which grid is visible.
    /// </summary>
    public void OnClickToggleActiveSkill()
    {
        if (!UIToggle.current.value)
            return;
        m_gridActionSkill.gameObject.SetActive(true);
        m_gridPassiveSkill.gameObject.SetActive(false);
    }
    
    public void OnClickTogglePassiveSkill()
    {
        if (!UIToggle.current.value)
            return;
        m_gridActionSkill.gameObject.SetActive(false);
        m_gridPassiveSkill.gameObject.SetActive(true);
    }


    void bth()
    {
        m_gridActionSkill.Reposition();
        m_gridPassiveSkill.Reposition();
    }
}
