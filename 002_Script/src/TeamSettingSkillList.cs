using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Team skill tab of the team setting: the player's team skills, one TeamSkillCard each.
/// </summary>
public class TeamSettingSkillList : CUIListViewMono
{
	private List<TeamSkill> m_List = new List<TeamSkill>();

	public void SetData()
	{
		m_List = new List<TeamSkill>(PlayerTeamSkillList.TeamSKillList_Dic.Values);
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
		listObj.GetComponent<TeamSkillCard>().SetData(m_List[idx]);
	}
}
