/*
 * Adds an attribute icon, a scope sprite and an element-coloured frame to SkillIcon for team
 * skills. SetSkillByID looks the id up in the team skill table, or shows the unknown state when
 * the id is null or empty.
 */
using UnityEngine;
using Dalsanex.Net.Constants;

public class TeamSkillIcon : SkillIcon
{
	public UISprite m_attribute;
	public UISprite m_formation;

	public override void SetSkillByID(string skillID, int lv)
	{
		if (string.IsNullOrEmpty(skillID))
		{
			SetUnkown();
			return;
		}

		var obj = GameData_EX<TeamSkillData, TeamSkillInfo>.GetData(skillID);
		SetSkill(obj, lv);
	}

	public override void SetSkill(BaseSkillInfo skill_info, int lv)
	{
		base.SetSkill(skill_info, lv);

		if (m_attribute != null)
		{
			// The attribute icon is hidden for any skill info that is not a TeamSkillInfo.
			if (skill_info is TeamSkillInfo)
				UI_Utill.SetAttrbuteIcon(m_attribute, skill_info.ElementId);
			else
				m_attribute.gameObject.SetActive(false);
		} 


		if (m_formation != null)
			m_formation.spriteName = ScopePatternData.GetScopeIcon(skill_info.GetLevelEffect(lv));

		SetTeamSkillFrame(skill_info.eElementId);

	}

	public virtual void SetTeamSkillFrame(ElementIds elementIds)
	{
		if (m_bg == null)
			return;

		string framSpriteName = string.Empty;
		// Only Fire, Water and Tree have a frame; any other element leaves the background and the
		// button unchanged.
		switch (elementIds)
		{
			case ElementIds.Fire: framSpriteName = "icon_frame_teamskill_fire"; break;
			case ElementIds.Water: framSpriteName = "icon_frame_teamskill_water"; break;
			case ElementIds.Tree: framSpriteName = "icon_frame_teamskill_tree"; break;
		}

		if (!string.IsNullOrEmpty(framSpriteName))
		{
			m_bg.spriteName = framSpriteName;

			UIButton btn = m_bg.GetComponent<UIButton>();
			if (btn != null)
			{
				// The button's normal sprite is updated as well, so a button state change does not
				// bring back the old frame.
				btn.normalSprite = framSpriteName;
			}
		}
	}
}
