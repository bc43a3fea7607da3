using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Team skill tab of the team setting: every team skill, one TeamSkillCard each (an owned one as
/// the player has it, the others to be opened).
/// </summary>
public class TeamSettingSkillList : CUIListViewMono
{
	private List<TeamSkillInfo> m_List = new List<TeamSkillInfo>();

	public void SetData()
	{
		m_List = new List<TeamSkillInfo>(GameData_EX<TeamSkillData, TeamSkillInfo>.InfoList);
		if (!IsInit)
			Init(-1);
		Reset();
		RefreshInitPanelPos();
	}

	public override int GetItemCount()
	{
		return m_List.Count;
	}

	protected override void UpdateList(int idx, GameObject listObj)
	{
		TeamSkillCard card = listObj.GetComponent<TeamSkillCard>();
		card.m_teamSkill = PlayerTeamSkillList.GetTeamSkill(m_List[idx].Id);
		if (card.m_teamSkill != null)
			card.SetData(card.m_teamSkill);
		else
			card.SetData(m_List[idx], 1);
	}
}
