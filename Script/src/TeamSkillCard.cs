/*
 * Adds team-skill usage, selection and unlock-material state to the skill card. SetData(TeamSkill)
 * handles an owned skill: it marks the card as in use when its id matches the party's team skill,
 * and otherwise shows an upgrade-material count as "have/need". SetData(TeamSkillInfo, int)
 * handles a locked skill: it dims the card and shows either the unlock-material count or a
 * can-open badge. A click goes to On_ClickEvent when that is set; otherwise it opens the info
 * popup or the unlock confirmation.
 */
using System;
using UnityEngine;

/// <summary>
/// 스킬 카드 : 팀스킬 용 info 베이스 클래스
/// </summary>
public class TeamSkillCard : SkillInfoBase
{
	public UILabel m_lblPrice;							// 해금 가격
	public UISprite m_sprMaterial;						// 해금용 재료 아이콘
	public UISprite m_sprCanOpen;						// 해금 가능한 팀스킬(재료 다 모음) 아이콘
	public UISprite m_sprDimmed;
	public UISprite m_sprUsing;							// 사용중인 팀스킬인지
	public UISprite m_sprSelect;						// 카드 선택됨
	
	public Action<TeamSkill> On_ClickEvent;

	void Awake()
	{

	}

	public void OnClickCard()
	{
		A2X.Log("TeamSkillCard :: OnClick");

		// When an On_ClickEvent handler is assigned, it completely replaces the default popup
		// behaviour.
		if (On_ClickEvent != null)
			On_ClickEvent(m_teamSkill);
		else
			ClickEvent();
	}

	void ClickEvent()
	{
		// m_teamSkill is set only by the TeamSkill overload, so a card bound only through the info
		// overload takes the unlock branch instead.
		if (m_teamSkill != null)
		{
			PopTeamSkillInfo.Pop(m_teamSkill, UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject));
		}
		else if(m_sprCanOpen.gameObject.activeSelf == true)
		{
			A2X.Log("PopTeamSkillInfo :: OnClickOpen");
			PopTeamSkillConfirm.Pop(m_teamSkillInfo, null);
		}
	}


	/// <summary>
	/// 팀스킬 데이터
	/// </summary>
	public override void SetData(TeamSkill skill)
	{
		// The base call dispatches back to this class's info override, which turns on the dimmed
		// and can-open sprites; the lines below then turn them off, so this order must be kept.
		base.SetData(skill);

		if(m_sprDimmed)
			m_sprDimmed.gameObject.SetActive(false);

		if (m_sprCanOpen)
			m_sprCanOpen.gameObject.SetActive(false);

		int currentItemCount = 0;
		int needItemCount = 0;

		if (PlayerHeros.partyGroup.team_skill_id == skill.Id)
		{
			if(m_sprUsing)
				m_sprUsing.gameObject.SetActive(true);

			if (m_sprSelect)
				m_sprSelect.gameObject.SetActive(true);

			if (m_lblPrice)
				m_lblPrice.gameObject.SetActive(false);
		}
		else
		{
			if (m_sprUsing)
				m_sprUsing.gameObject.SetActive(false);

			if (m_sprSelect)
				m_sprSelect.gameObject.SetActive(false);

			// 강화 데이터
			SkillUpgradeChargeInfo upgradeInfo = TeamSkillUpgradeChargeData.GetData(skill.Level + 1);
			// 스킬 데이터
			TeamSkillInfo skillInfo = skill.GetData();

			// 강화 데이터가 있는 경우
			if (upgradeInfo != null)
			{
				if (upgradeInfo.Materials.Count > 1)
					A2X.LogError("skillInfo.UpgradeMaterials.Count == 1" + upgradeInfo.Materials.Count);

				// Only the first material is counted, using the charge data for level Level+1. If
				// no charge data exists, the counts stay at 0/0.
				needItemCount = upgradeInfo.Materials[0].Count;

				// 인벤토리 아이템
				var invenItem = PlayerInventory.GetItemByID(upgradeInfo.Materials[0].Id);
				if (invenItem != null)
				{
					currentItemCount = invenItem.Count;
				}
			}

			// 구매 가능 여부 체크
			if (m_lblPrice)
			{
				if (skill.isMaxLv())
				{
					m_lblPrice.gameObject.SetActive(false);
					m_lblPrice.color = Color.white;
				}
				else
				{
					m_lblPrice.gameObject.SetActive(true);
					// For example, holding 3 with 5 needed shows "3/5" in red; holding 5 shows
					// "5/5" in white.
					m_lblPrice.text = string.Format("{0}/{1}", currentItemCount, needItemCount);
					// 구매 가능 여부 체크
					if (currentItemCount < needItemCount)
					{
						m_lblPrice.color = Color.red;
					}
					else
					{
						m_lblPrice.color = Color.white;
					}
				}
			}
		}
	}

	/// <summary>
	/// 스킬 데이터
	/// </summary>
	public override void SetData(TeamSkillInfo skillInfo, int lv)
	{
		// This override keeps the existing icon instead of rebuilding it, and uses IconDesc rather
		// than Desc for the description.
		m_teamSkillInfo = skillInfo;
		var data = m_teamSkillInfo.GetLevelEffect(lv);
		m_lblTitle.text = data.Name;
		m_lblDesc.text = data.IconDesc;

		m_skillIcon.SetSkill(skillInfo, lv);

		if (m_lblNoMoreMsg != null)
		{
			m_lblNoMoreMsg.gameObject.SetActive(false);
		}

		if (m_sprUsing)
			m_sprUsing.gameObject.SetActive(false);

		// This line has no null check, so this card needs m_sprFormation to be assigned.
		m_sprFormation.gameObject.SetActive(true);
		m_sprFormation.spriteName = ScopePatternData.GetScopeIcon(data);
		m_sprFormation.flip = ScopePatternData.GetScopIconFilpState(data);

		if (m_sprSelect)
			m_sprSelect.gameObject.SetActive(false);

		int currentItemCount = 0;
		int needItemCount = 0;

		// If there are no open materials, the need stays at 0, so 0 >= 0 leads to the can-open
		// branch below.
		if (skillInfo.OpenMaterials.Count > 0)
		{
			if (skillInfo.OpenMaterials.Count > 1)
				A2X.LogError("skillInfo.OpenMaterials.Count == 1" + skillInfo.OpenMaterials.Count);

			needItemCount = skillInfo.OpenMaterials[0].Count;
			
			var invenItem = PlayerInventory.GetItemByID(skillInfo.OpenMaterials[0].Id);
			if (invenItem != null)
			{
				currentItemCount = invenItem.Count;
			}

			// 해금용 아이템 아이콘
			var matInfo = GameData_EX<MaterialData, MaterialInfo>.GetData(skillInfo.OpenMaterials[0].Id);
			if (matInfo != null && m_sprMaterial != null)
			{
				m_sprMaterial.gameObject.SetActive(true);
				m_sprMaterial.spriteName = matInfo.Icon;
			}
		}
		else
		{
			if (m_sprMaterial)
				m_sprMaterial.gameObject.SetActive(false);
		}

		// The card is always dimmed here; the TeamSkill overload turns dimming off again for owned
		// skills.
		if(m_sprDimmed)
			m_sprDimmed.gameObject.SetActive(true);

		if(m_lblPrice)
			m_lblPrice.text = string.Format("{0}/{1}", currentItemCount, needItemCount);

		// For example, with 10 needed, holding 10 hides the price and shows the can-open badge,
		// while holding 4 shows "4/10" in red.
		if(currentItemCount >= needItemCount)
		{
			if(m_lblPrice)
				m_lblPrice.gameObject.SetActive(false);

			if (m_sprCanOpen)
			{
				m_sprCanOpen.gameObject.SetActive(true);
				UI_Utill.SetGrayScale(m_sprCanOpen.gameObject, false);
			}
		}
		else
		{
			if(m_lblPrice)
			{
				m_lblPrice.gameObject.SetActive(true);
				m_lblPrice.color = Color.red;
			}

			if (m_sprCanOpen)
				m_sprCanOpen.gameObject.SetActive(false);
		}
	}

}
