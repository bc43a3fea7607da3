/*
 * Team-skill variant of the battle skill icon. It loads from the team-skill table and shows an
 * element icon and element frame in place of the mana cost.
 */
using UnityEngine;
using Dalsanex.Net.Constants;

public class BattleTeamSkillIcon : BattleSkillIcon
{
	public UISprite m_AttrCover;
	public UISprite m_AttrSprite;

	protected override void LoadSkillInfo(string id, int level = 1)
	{
		// SetData has already set ID before it calls this.
		ID = id;
		m_SkillInfo = GameData_EX <TeamSkillData, TeamSkillInfo>.GetData(id);
		m_SkillLevelEffect = m_SkillInfo.GetLevelEffect(level);
	}

	/// <summary>
	/// Both sprites come from the same element, so the icon and the frame match.
	/// </summary>
	protected override void SetExtendedData()
	{
		SetAttrbuteIcon(m_SkillInfo.eElementId);
		SetAttrbuteCover(m_SkillInfo.eElementId);
	}

	public void SetAttrbuteIcon(ElementIds element)
	{
		string attrSpriteName = string.Empty;
		// Elements other than Fire, Tree and Water leave an empty sprite name, here and in the
		// cover.
		switch(element)
		{
		case ElementIds.Fire:
			attrSpriteName = "attribute_icon_fire";
			break;

		case ElementIds.Tree:
			attrSpriteName = "attribute_icon_tree";
			break;

		case ElementIds.Water:
			attrSpriteName = "attribute_icon_water";
			break;
		}

		m_AttrSprite.spriteName = attrSpriteName;
	}

	public void SetAttrbuteCover(ElementIds element)
	{
		string frameSpriteName = string.Empty;
		switch(element)
		{
		case ElementIds.Fire:
			frameSpriteName = "frame_skill_fire";
			break;

		case ElementIds.Tree:
			frameSpriteName = "frame_skill_tree";
			break;
			
		case ElementIds.Water:
			frameSpriteName = "frame_skill_water";
			break;
		}

		m_AttrCover.spriteName = frameSpriteName;
	}
}
