using UnityEngine;

/// <summary>
/// 스킬 아이콘.
/// 1개의 스킬을 표시함.
/// 스킬 정보 표시도 여기서 함.
/// ( 클릭 발생 -> 클릭에 대한 스킬정보 팝업 -> 인폼 )
/// </summary>
public class SkillIcon : BaseIcon
{
    /// <summary>
    /// 배경
    /// </summary>
	public UISprite m_bg;

    /// <summary>
    /// 선택 표시
    /// </summary>
    public UISprite m_sprSelected;

    /// <summary>
    /// 선택 불가능
    /// </summary>
    public UISprite m_sprDimmed;

    /// <summary>
    /// top 텍스트
    /// </summary>
    public UILabel m_lblTop;

    /// <summary>
    /// 레벨 텍스트
    /// </summary>
    public UILabel m_lblLevel;

    /// <summary>
    /// 이 스크립트가 붙은 스킬
    /// </summary>
    [HideInInspector]
    public CSkill m_skill;

    /// <summary>
    /// Set only by SetSkill(TeamSkill). It is independent of m_skill.
    /// </summary>
    [HideInInspector]
    public TeamSkill m_teamSkill;

    /// <summary>
    /// 클릭되면 표시될 스킬의 껍데기 데이터
    /// </summary>
    [HideInInspector]
    public BaseSkillInfo m_skill_info;

    /// <summary>
    /// 레벨
    /// </summary>
    [HideInInspector]
    public int m_nLv = 1;

    /// <summary>
    /// Created on demand by AddRedDot and reused afterwards.
    /// </summary>
    [HideInInspector]
    public RedDot m_redDot;

    /// <summary>
    /// 기본 클릭 핸들러를 사용할 것인가.
    /// ( 클릭시 InstantSkillInfo를 표시해줌 )
    /// </summary>
    public bool m_useDefaultClickHandler = false;

    protected override void Awake()
    {
        // Cleared before base.Awake runs so the top label starts out empty.
        m_lblTop.text = string.Empty;
        base.Awake();
    }

    /// <summary>
    /// 화면에 보이는 스킬을 클릭하면 실행되는 메서드.
    /// ( 각 아이콘을 클릭하면, 스킬 정보 객체가 화면에 보임 )
    /// </summary>
    public override void onClick()
    {
        A2X.Log("SkillIcon OnClick");

        if (m_useDefaultClickHandler)
        {
            DefaultClickHandler();
        }
    }

    public override void onLongClick()
    {
        A2X.Log("SkillIcon OnLongClick");
    }

    /// <summary>
    /// Releasing the press closes the instant skill info popup, whichever handler opened it.
    /// </summary>
    public override void onUnClick()
    {
        A2X.Log("SkillIcon OnUnClick");
        InstantSkillInfo.hide();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// 기본 클릭 핸들러.
    /// ( 클릭 핸들러는 SkillIcon을 상속하는 클래스가 오버라이드 할 수 있음 )
    /// </summary>
    public void DefaultClickHandler()
    {
        if (m_skill_info != null)
        {
            // The owner is passed only when an owning skill with an Owner exists. Otherwise the
            // popup opens without an owner.
            if (m_skill != null && m_skill.Owner != null)
            {
                InstantSkillInfo.PopOpen(m_skill_info.Id, m_nLv, m_skill.Owner as CAlly, this);
            }
            else
            {
                InstantSkillInfo.PopOpen(m_skill_info.Id, m_nLv, null, this);
            }
        }
    }

    public virtual void SetSelected(bool selected)
    {
        A2X.Log("SkillIcon SetSelected");
        if (m_sprSelected != null)
        {
            m_sprSelected.gameObject.SetActive(selected);
        }
    }

    public virtual void SetDimmed(bool dimmed)
    {
        A2X.Log("SkillIcon SetDimmed");
        if (m_sprDimmed != null)
        {
            m_sprDimmed.gameObject.SetActive(dimmed);
        }
    }

    public virtual void SetLevel(int nLv)
    {
        m_nLv = nLv;

        if (m_lblLevel == null)
            return;

        // Level 0 hides the level label instead of showing a numeral.
        if (nLv == 0)
        {
            m_lblLevel.gameObject.SetActive(false);
            return;
        }
        else
        {
            m_lblLevel.gameObject.SetActive(true);
        }

        if (m_skill_info != null && m_skill_info.isMaxLv(nLv))
        {
            m_lblLevel.text = "MAX";
        }
        else
        {
            // Maps levels to Unicode Roman numerals starting at code 8544. For example, level 1
            // shows Ⅰ and level 3 shows Ⅲ.
            m_lblLevel.text = ((char)(8544 + (nLv - 1))).ToString();    // 8544에서부터 'Ⅰ' 이런것들이 시작됨.
        }
    }

    public void SetDefaultLv(CSkill skill, CAlly actor)
    {
        int nSkillLv = skill.SkillInfo.GetDefaultLv(actor);
        // A default level of 0 or below leaves the current level display unchanged.
        if (nSkillLv > 0)
        {
            SetLevel(nSkillLv);
        }
    }

    public void SetUnkown()
    {
        UI_Utill.setTexture(m_BaseSprite, "iconSkill", "icon_skill_none", true);
    }
    /// <summary>
    /// An empty or null id shows the unknown skill picture and assigns no skill data.
    /// </summary>
    public virtual void SetSkillByID(string skillID, int lv = 1)
    {
        if(string.IsNullOrEmpty(skillID))
        {
            SetUnkown();
            return;
        }

        var info = GameData_EX<SkillData, SkillInfo>.GetData(skillID);

        SetSkill(info, lv);
    }

    public virtual void SetSkill(CSkill skill)
    {
        m_skill = skill;
        // m_nLv is set here, but SetLevel below also writes it, with the same value.
        m_nLv = m_skill.Level;

        var info = GameData_EX<SkillData, SkillInfo>.GetData(skill.ID);
        
        SetSkill(info, skill.Level);
    }

    public virtual void SetSkill(TeamSkill skill)
    {
        m_teamSkill = skill;
        m_nLv = m_teamSkill.Level;
        var info = skill.GetData();
        SetSkill(info, skill.Level);
    }

    public virtual void SetSkill(BaseSkillInfo skill_info, int lv)
    {
        m_skill_info = skill_info;
        // Must run after m_skill_info is assigned, because SetLevel uses it for the MAX check.
        SetLevel(lv);

        // The icon picture can differ by level, so it is looked up from the level effect for lv.
        SkillLevelEffect lvEffect = skill_info.GetLevelEffect(lv);

        UI_Utill.setTexture(m_BaseSprite, "iconSkill", lvEffect.Icon, true);
    }

    /// <summary>
    /// Returns the existing badge if there is one, so repeated calls never add a second badge.
    /// </summary>
    public RedDot AddRedDot()
    {
        if (m_redDot != null)
        {
            return m_redDot;
        }

        GameObject prefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/RedDot");
        prefab = NGUITools.AddChild(this.gameObject, prefab);
        // Places the badge at a fixed offset near the icon's top-right corner.
        prefab.transform.localPosition = new Vector3(61, 59, 0);
        m_redDot = prefab.GetComponent<RedDot>();
        return m_redDot;
    }
}
