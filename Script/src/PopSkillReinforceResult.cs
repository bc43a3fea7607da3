/// <summary>
/// Shows a skill upgrade result for either a CSkill or a TeamSkill. Each Pop overload loads the
/// prefab, stores it in m_Instance, calls SetData and sets the panel depth above goUnder, or above
/// the GUI root when none is given. Awake hides UserGoodsInfo, and OnDestroy shows it again before
/// running onEnd. Start plays the summon sound.
/// </summary>
public class PopSkillReinforceResult : A2X_PopupBase
{
	private System.Action m_onEnd;

	public SkillIcon m_icon;

	public UILabel m_level;

	public UIButton m_btnClose;

	public static PopSkillReinforceResult m_Instance;

	public static PopSkillReinforceResult Pop(CSkill skill, System.Action onEnd, UnityEngine.GameObject goUnder = null)
	{
		PopSkillReinforceResult popup = A2X_UI_Base.AddUI<PopSkillReinforceResult>("Prefabs/In_Asset/NGUI/Gacha/PopSkillReinforceResult", true);
		m_Instance = popup;
		m_Instance.SetData(skill, onEnd);
		if (goUnder != null)
		{
			UI_Utill.SetPanelDepthUp(goUnder, popup.gameObject, 1, true);
		}
		else
		{
			UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, popup.gameObject, 1, true);
		}
		return m_Instance;
	}

	public static PopSkillReinforceResult Pop(TeamSkill skill, System.Action onEnd, UnityEngine.GameObject goUnder = null)
	{
		PopSkillReinforceResult popup = A2X_UI_Base.AddUI<PopSkillReinforceResult>("Prefabs/In_Asset/NGUI/Gacha/PopSkillReinforceResult", true);
		m_Instance = popup;
		m_Instance.SetData(skill, onEnd);
		if (goUnder != null)
		{
			UI_Utill.SetPanelDepthUp(goUnder, popup.gameObject, 1, true);
		}
		else
		{
			UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, popup.gameObject, 1, true);
		}
		return m_Instance;
	}

	private void Awake()
	{
		if (UserGoodsInfo.instance != null)
		{
			UserGoodsInfo.instance.gameObject.SetActive(false);
		}
	}

	private void Start()
	{
		AudioLive.PlayFxMusic("summon", false);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (UserGoodsInfo.instance != null)
		{
			UserGoodsInfo.instance.gameObject.SetActive(true);
		}
		if (this.m_onEnd != null)
		{
			this.m_onEnd();
		}
	}

	public void SetData(CSkill skill, System.Action onEnd)
	{
		this.m_onEnd = onEnd;
		this.m_icon.SetSkill(skill);
		// The icon is given level 0, and the level text goes to the separate m_level label through
		// SetLevel.
		this.m_icon.SetLevel(0);
		this.SetLevel(skill.Level);
	}

	public void SetData(TeamSkill skill, System.Action onEnd)
	{
		this.m_onEnd = onEnd;
		this.m_icon.SetSkill(skill);
		this.m_icon.SetLevel(0);
		this.SetLevel(skill.Level);
	}

	private void SetLevel(int level)
	{
		string text = string.Empty;
		// The max check runs first, so a skill at its top level shows "MAX" instead of a numeral.
		// The check is skipped when the icon has no m_skill_info.
		if (this.m_icon.m_skill_info != null && this.m_icon.m_skill_info.isMaxLv(level))
		{
			this.m_level.text = "MAX";
		}
		else if (level > 0)
		{
			// 8544 is Unicode U+2160, the Roman numeral one. Level 3 gives 8546, which is Roman
			// numeral three, and levels of 0 or below leave the label empty.
			text = ((char)(8544 + (level - 1))).ToString();
			this.m_level.text = text;
		}
		else
		{
			this.m_level.text = string.Empty;
		}
	}

	public void OnBtnClose()
	{
		A2X.Log("PopSkillReinforceResult : OnClickClose");
		// Closing goes through the base popup's close method.
		base.OnClosePopup();
	}
}
