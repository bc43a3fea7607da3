/*
 * Shows a skill's name, description, icon and formation icon, always taken from its level 1
 * effect. PopOpen loads the prefab and fills it in; OnClose destroys it.
 */
using UnityEngine;
using fastJSON;

public class PopSkillInfo : A2X_PopupBase {

	public SkillIcon m_SkillIcon;

    public UISprite m_sprFormation;

	public UILabel m_lblTitle;
	public UILabel m_lblDesc;

	[HideInInspector]
	public SkillInfo m_skillInfo;

	public static void PopOpen( SkillInfo skillInfo )
	{
		PopSkillInfo teamSkilInfolPrefab =
			A2X_UI_Base.AddUI<PopSkillInfo>(
				"Prefabs/In_Asset/NGUI/_BaseObj/PopSkillInfo");
	
		teamSkilInfolPrefab.SetData( skillInfo, true );
	}

	public void OnClose()
	{

		A2X.Log("TeamSkillCard :: OnClose");
		Destroy( gameObject );
	}

	/// <summary>
	/// Stores the skill; the isOpen argument is not read here.
	/// </summary>
	public void SetData( SkillInfo skillInfo, bool isOpen )
	{
		// 스킬 정보를 보여주도록 처리.. 어차피 기본 레벨에서 따로 값이 변하지 않으니..
		m_skillInfo = skillInfo;

		// 텍스트 처리
		var skillEffect = m_skillInfo.GetLevelEffect(1);

		m_lblTitle.text	= skillEffect.Name;
		m_lblDesc.text 	= skillEffect.Desc;

		m_SkillIcon.SetSkill(skillInfo, 1);
        m_sprFormation.spriteName = ScopePatternData.GetScopeIcon(skillEffect);
    }
}
