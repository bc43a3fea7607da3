/*
 * Holds one skill's runtime state: its id, level and slot index, plus the static SkillInfo, the
 * per-level effect and the visual data fetched from game data tables. The SetData overloads fill
 * all of these. LevelEffect and MainScope are cached, so after Level changes, UpdateLevelEffect
 * must be called to refresh them. IsUpgradible combines the max-level check, an owner, and the
 * next level's gold and material cost against the player's gold and inventory.
 */
using Dalsanex.Net.Constants;
using System;
using System.Collections.Generic;

// 스킬정보, 스킬마다 각각의 정보를 갖는다.
public class CSkill
{
    /// <summary>
    /// Empty means it has not been read yet. It is cleared whenever the level effect is replaced,
    /// so MainScope refetches it.
    /// </summary>
    string m_MainScope = string.Empty;

    //스택위치 정보
    int m_Index;

    //고유번호.
    protected string m_ID;
    protected int m_Level;

    //스킬 정보
    protected SkillInfo m_Info;

    //액션 정보
    protected SkillLevelEffect m_LevelEffect;

    //연출 정보
    protected SkillVisualInfo m_VisualInfo;
    protected CActor m_owner;

    public List<Dalsanex.Net.Protobuf.PB_TARGET_RESULT> Targets;

    public CSkill()
    {
    }


    public CSkill(int index, string skillId, int level)
    {
        SetData(index, skillId, level);
    }

    public CSkill(string id, int level = 1, string visualID = "")
    {
        SetData(id, level, visualID);
    }

    public int Index
    {
        get
        {
            return m_Index;
        }
    }

    public string ID
    {
        get
        {
            return m_ID;
        }
    }

    /// <summary>
    /// The setter does not refresh LevelEffect; call UpdateLevelEffect afterwards.
    /// </summary>
    public int Level
    {
        get
        {
            return m_Level;
        }
        set
        {
            m_Level = value;
        }
    }


    public SkillInfo SkillInfo
    {
        get
        {
            return m_Info;
        }
    }


    public SkillLevelEffect LevelEffect
    {
        get
        {
            return m_LevelEffect;
        }
    }


    public SkillVisualInfo VisualInfo
    {
        get
        {
            return m_VisualInfo;
        }
    }

    public CActor Owner
    {
        get
        {
            return m_owner;
        }
        set
        {
            m_owner = value;
        }
    }


    // 스킬이 최대 레벨인지 ?는 언제 얻어도 일정하므로 이런 함수를 추가했다.
    public bool isMaxLv()
    {
        return this.SkillInfo.isMaxLv(this.Level);
    }

    public string MainScope
    {
        get
        {
            // If LevelEffect's scope is itself empty, it is looked up again on every access.
            if (string.IsNullOrEmpty(m_MainScope))
                m_MainScope = LevelEffect.MainScope;
            return m_MainScope;
        }
    }


    public List<TargetEffect> Effects
    {
        get
        {
            return LevelEffect.Effects;
        }
    }

    /// <summary>
    /// Visual data is loaded only for skills whose activation type is not Reactive. A missing entry
    /// is logged and replaced with the "Basic_Attack_Blade" visual.
    /// </summary>
    public void SetData(int index, string skillId, int level)
    {
        m_Index = index;
        m_ID = skillId;
        m_Level = level;
        m_Info = GameData_EX<SkillData, SkillInfo>.GetData(skillId);
        m_LevelEffect = m_Info.GetLevelEffect(level);
        m_MainScope = string.Empty;

        if (m_Info.eActivationType != ActivationTypes.Reactive)
        {
            m_VisualInfo = GameData_EX<SkillVisualData, SkillVisualInfo>.GetData(m_ID);
            if (m_VisualInfo == null)
            {
                A2X.LogError("m_VisualInfo == null : " + m_ID);
                m_VisualInfo = GameData_EX<SkillVisualData, SkillVisualInfo>.GetData("Basic_Attack_Blade");
            }
        }
    }

    /// <summary>
    /// Uses visualID when one is given and the skill id otherwise. Here visuals are skipped for
    /// Passive skill types, and the index is always 0.
    /// </summary>
    public void SetData(string id, int level = 1, string visualID = "")
    {
        m_Index = 0;
        m_ID = id;
        m_Level = level;

        if (string.IsNullOrEmpty(visualID))
        {
            visualID = m_ID;
        }

        m_Info = GameData_EX<SkillData, SkillInfo>.GetData(id);
        m_LevelEffect = m_Info.GetLevelEffect(level);
        m_MainScope = string.Empty;

        if (m_Info.eType != SkillTypes.Passive)
        {
            m_VisualInfo = GameData_EX<SkillVisualData, SkillVisualInfo>.GetData(visualID);
            if (m_VisualInfo == null)
            {
                A2X.LogError("m_VisualInfo == null : " + m_ID);
                m_VisualInfo = GameData_EX<SkillVisualData, SkillVisualInfo>.GetData("Basic_Attack_Blade");
            }
        }
    }

    public void UpdateLevelEffect()
    {
        m_LevelEffect = m_Info.GetLevelEffect(Level);
        m_MainScope = string.Empty;
    }

    public bool IsLastSkill()
    {
        // True when there is no effect data for the next level; for example, level 5 with no
        // level-6 entry.
        return (m_Info.GetLevelEffect(m_Level + 1) == null);
    }

    public bool IsBasicAttack()
    {
        return m_Info.IsBasicAttack;
    }

    public bool IsSelfSkill()
    {
        return m_LevelEffect.IsSelfSkill;
    }

    public bool IsAllyTarget()
    {
        return m_LevelEffect.IsAllyTarget;
    }

    /// <summary>
    /// Checks run in order: not at max level, an actor (the argument is preferred over Owner), a
    /// level above 0, a cost row for the next level, enough gold, and every material in the
    /// required count. Example: level 3 reads the level-4 cost row.
    /// </summary>
    public bool IsUpgradible(CActor owner = null)
    {
        if (isMaxLv())
        {
            return false;
        }

        CActor actor = null;
        if (null != owner)
        {
            actor = owner;
        }
        else if (null != Owner)
        {
            actor = Owner;
        }

        if (null == actor)
        {
            return false;
        }

        if (Level == 0)
        {
            return false;
        }

        SkillUpgradeChargeInfo info = SkillUpgradeChargeData.GetData(Level + 1);
        if (null == info)
        {
            return false;
        }

        if (PlayerHeros.Gold < info.Gold)
        {
            return false;
        }

        for (int i = 0; i < info.Materials.Count; ++i)
        {
            MaterialValue materialInfo = info.Materials[i];
            // Material ids are lowercased before the table lookup; the inventory is then searched
            // by the table's id.
            MaterialInfo minfo = GameData_EX<MaterialData, MaterialInfo>.GetData(materialInfo.Id.ToLower());
            InvenItem inv = PlayerInventory.GetItemByID(minfo.Id);
            if (null == inv || inv.Count < materialInfo.Count)
            {
                return false;
            }
        }

        return true;
    }
}
