/*
 * Fills optional skill widgets with the icon, name and description of one skill level, looked up
 * by skill key or taken from a given SkillInfo.
 */
using UnityEngine;

public class SimpleSkillInfoUI : MonoBehaviour
{
    public SkillIcon m_Icon;
    public UISprite m_IconImage;
    public UILabel m_SkillName;
    public UILabel m_SkillDesc;

    public virtual void SetData(string skill, int level)
    {
		SkillInfo skillInfo = GameData_EX<SkillData, SkillInfo>.GetData(skill);
        SetData(skillInfo, level);
    }

    public virtual void SetData(SkillInfo info, int level)
    {
        // A missing skill or level effect returns with every widget left as it was; any unassigned
        // widget is skipped.
        if (info == null) return;

        SkillLevelEffect levelEffect = info.GetLevelEffect(level);
        if (levelEffect == null) return;

        if (m_Icon != null)
        {
            m_Icon.SetSkill(info, level);
        }

        if (m_IconImage != null)
        {
            m_IconImage.spriteName = levelEffect.Icon;
            m_IconImage.Update();
        }

        if (m_SkillName != null)
        {
            m_SkillName.text = levelEffect.Name;
        }

        if (m_SkillDesc != null)
        {
            m_SkillDesc.text = levelEffect.Desc;
        }
    }
}
