/*
 * Fills a skill card with a title, description, icon and scope sprite for either a team skill or a
 * regular skill, or hides all of these to show a single message. The TeamSkill and CSkill
 * overloads store the runtime object and then call the matching info-plus-level overload, which
 * reads the level effect and writes the labels. Each info overload first rebuilds the icon through
 * MakeSkillIcon, which swaps m_skillIcon for a new instance, so code holding the old icon
 * reference ends up with a destroyed object. m_sprFormation and m_lblNoMoreMsg are optional and
 * are null-checked wherever they are used.
 */
using Dalsanex.Net.Constants;
using UnityEngine;

/// <summary>
/// 스킬 카드 : 팀스킬, 액티브스킬 용 info 베이스 클래스
/// </summary>
public class SkillInfoBase : MonoBehaviour
{
	/// <summary>
	/// 스킬 아이콘
	/// </summary>
	public SkillIcon m_skillIcon;
	/// <summary>
	/// 속성&진형 아이콘 스프라이트
	/// </summary>
	public UISprite m_sprFormation;
	/// <summary>
	/// 타이틀 라벨
	/// </summary>
	public UILabel m_lblTitle;
	/// <summary>
	/// 설명 라벨
	/// </summary>
	public UILabel m_lblDesc;
	/// <summary>
	///  nomore 메세지
	///  nomore메세지가 탈시 이하데이터는 모두 숨김
	/// </summary>
	public UILabel m_lblNoMoreMsg;

	/// <summary>
	/// 로직에서 쓰이는 팀스킬
	/// </summary>
	[HideInInspector]
	public TeamSkill m_teamSkill;
	/// <summary>
	/// 로직에서 쓰이는 팀스킬 정적데이터
	/// </summary>
	[HideInInspector]
	public TeamSkillInfo m_teamSkillInfo;
	/// <summary>
	/// 로직에서 쓰이는 스킬
	/// </summary>
	[HideInInspector]
	public CSkill m_Skill;
	/// <summary>
	/// 로직에서 쓰이는 스킬정적 데이터
	/// </summary>
	[HideInInspector]
	public SkillInfo m_skillInfo;

	/// <summary>
	/// 팀스킬 데이터
	/// </summary>
	public virtual void SetData(TeamSkill skill)
	{
		m_teamSkill = skill;
		// This is a virtual call, so in a subclass such as TeamSkillCard it runs that subclass's
		// TeamSkillInfo override rather than the version below.
		SetData(m_teamSkill.GetData(), m_teamSkill.Level);
	}
	/// <summary>
	/// 팀스킬 데이터
	/// </summary>
	public virtual void SetData(TeamSkillInfo skillInfo, int lv)
	{
		m_teamSkillInfo = skillInfo;
		// The level effect supplies the name, the description and the data used to pick the scope
		// sprite.
		var data = skillInfo.GetLevelEffect(lv);
		// Turns the labels back on in case SetNoMoreMsg hid them earlier.
		m_lblTitle.gameObject.SetActive(true);
		m_lblDesc.gameObject.SetActive(true);
		m_lblTitle.text = data.Name;
		m_lblDesc.text = data.Desc;

		// This must run before SetSkill, because it replaces m_skillIcon; configuring first would
		// set up the icon that is about to be destroyed.
		MakeSkillIcon(skillInfo);
		m_skillIcon.SetSkill(skillInfo, lv);
		if (m_sprFormation != null)
		{
			m_sprFormation.gameObject.SetActive(true);
			// Both the sprite name and the flip come from the same level-effect data.
			m_sprFormation.spriteName = ScopePatternData.GetScopeIcon(data);
			m_sprFormation.flip = ScopePatternData.GetScopIconFilpState(data);
		}

		if (m_lblNoMoreMsg != null)
		{
			m_lblNoMoreMsg.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 스킬 데이터
	/// </summary>
	public virtual void SetData(CSkill skill, CAlly owner)
	{
		m_Skill = skill;

		// A level of 0 with a known owner is swapped for the default level that SkillInfo computes
		// for that owner; with a null owner, level 0 is passed on unchanged.
		if (skill.Level == 0 && owner != null)
			SetData(m_Skill.SkillInfo, m_Skill.SkillInfo.GetDefaultLv(owner));
		else
			SetData(m_Skill.SkillInfo, m_Skill.Level);

	}
	/// <summary>
	/// 스킬 데이터
	/// </summary>
	public virtual void SetData(SkillInfo skillInfo, int lv)
	{
		var data = skillInfo.GetLevelEffect(lv);

		m_lblTitle.gameObject.SetActive(true);
		m_lblDesc.gameObject.SetActive(true);
		MakeSkillIcon(skillInfo);
		// This activates the replacement icon; the previous icon, which SetNoMoreMsg may have
		// hidden, was destroyed in the call above.
		m_skillIcon.gameObject.SetActive(true);

		if (m_sprFormation != null)
		{
			// Only skills whose Type string equals "Active" show the scope sprite; for all other
			// skills it is hidden so a sprite left from an earlier bind does not stay visible.
			if (skillInfo.Type == "Active")
			{
				m_sprFormation.gameObject.SetActive(true);
				m_sprFormation.spriteName = ScopePatternData.GetScopeIcon(data);
				m_sprFormation.flip = ScopePatternData.GetScopIconFilpState(data);
			}
			else
			{
				m_sprFormation.gameObject.SetActive(false);
			}
		}

		m_skillInfo = skillInfo;
		m_lblTitle.text = data.Name;
		m_lblDesc.text = data.Desc;
		m_skillIcon.SetSkill(skillInfo, lv);

		if (m_lblNoMoreMsg != null)
		{
			m_lblNoMoreMsg.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Clears both static-info references and hides the content widgets. txt defaults to null,
	/// which leaves the message label empty.
	/// </summary>
	public virtual void SetNoMoreMsg(string txt = null)
	{
		m_skillInfo = null;
		m_teamSkillInfo = null;

		m_lblTitle.gameObject.SetActive(false);
		m_lblDesc.gameObject.SetActive(false);
		m_skillIcon.gameObject.SetActive(false);
		if (m_sprFormation != null)
			m_sprFormation.gameObject.SetActive(false);

		if (m_lblNoMoreMsg != null)
		{
			m_lblNoMoreMsg.gameObject.SetActive(true);
			m_lblNoMoreMsg.text = txt;
		}
	}

	/// <summary>
	/// Chooses the prefab in this order: team-type skills first, then skills with the Active
	/// activation type, and the generic icon for everything else.
	/// </summary>
	private void MakeSkillIcon(BaseSkillInfo skillInfo)
	{
		GameObject prefab = null;
		if (skillInfo.eType == SkillTypes.Team)
			prefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/TeamSkillIcon");
		else if (skillInfo.eActivationType == ActivationTypes.Active)
			prefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/ActionSkillIcon");
		else
			prefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/SkillIcon");

		// The new icon becomes a sibling of the current one under the same parent and copies its
		// local transform, so it appears in the same spot.
		GameObject go = NGUITools.AddChild(m_skillIcon.transform.parent.gameObject, prefab);
		var newIcon = go.GetComponent<SkillIcon>();
		newIcon.transform.localPosition = m_skillIcon.transform.localPosition;
		newIcon.transform.localRotation = m_skillIcon.transform.localRotation;
		newIcon.transform.localScale = m_skillIcon.transform.localScale;

		// Unity's Destroy takes effect at the end of the frame, so the field is pointed at the new
		// icon straight away.
		GameObject.Destroy(m_skillIcon.gameObject);
		m_skillIcon = newIcon;
	}
}
