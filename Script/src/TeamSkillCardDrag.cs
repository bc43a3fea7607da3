/*
 * The dragged clone is placed under the cursor and keeps a reference to the original card. When it
 * is dropped on an object with a "basicInfo" ancestor, it asks the server to set that team skill
 * for the current party. On success it updates the local party and refreshes the popup. The base
 * release and the original card's drag-end callback run whether or not the drop hit a valid
 * target.
 */
using UnityEngine;
using System;

public class TeamSkillCardDrag : UIDragDropItem
{
	protected TeamSkillCardDrag m_CurItem = null;
	[HideInInspector]
	public Action m_onDragEnd = null;

	protected override void OnClone(GameObject original)
	{
		m_CurItem = original.GetComponent<TeamSkillCardDrag>();

		Camera uiCamera = NGUIScene.GetCamera();
		Vector3 ToPos = uiCamera.ScreenToWorldPoint(Input.mousePosition);
		gameObject.transform.localPosition = gameObject.transform.parent.InverseTransformPoint(ToPos);
	}

	public void StartDragging(Action onDragEnd)
	{
		StartDragging();
		// The callback is stored on the card whose StartDragging was called, and the release
		// handler reads it through m_CurItem.
		m_onDragEnd = onDragEnd;
	}

	protected override void OnDragDropRelease(GameObject surface)
	{
		if (m_CurItem == null) return;

		GameObject basicInfo = UI_Utill.findGameObjectRecursivelyToParent(surface, "basicInfo");
		if (basicInfo != null)
		{
			TeamSkillCard card = m_CurItem.gameObject.GetComponent<TeamSkillCard>();
			PopMyInfoTeamSetting pop = UI_Utill.GetComponentToParent<PopMyInfoTeamSetting>(m_CurItem.gameObject);

			ClientNet.webServer.REQ_SkillSelectTeam(PlayerPartyManager.CurParty, card.m_teamSkillInfo.Id,
			(rcode, data) =>
			{
				// Local state is changed only when the server returns code 0.
				if (rcode == 0)
				{
					PlayerHeros.partyGroup.team_skill_id = card.m_teamSkill.Id;
					var skill = PlayerTeamSkillList.GetCurrentTeamSkill();
					pop.SetSkill(skill.GetData(), skill.Level);
					pop.m_SkillList.Refresh(true);
				}
			});
		}

		base.OnDragDropRelease(surface);

		if (m_CurItem.m_onDragEnd != null)
		{
			m_CurItem.m_onDragEnd();
		}
	}
}
