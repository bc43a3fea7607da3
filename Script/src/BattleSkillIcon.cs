/*
 * Battle skill icon. SetData stores the id and level, loads the skill record and its level effect,
 * fills the icon and scope sprites from that effect, and then fills the extended fields, which
 * subclasses replace. Clicks and presses go to the On_Click and On_Press callbacks when they are
 * set. IsSelected mirrors whether the active-effect object is shown.
 */
using UnityEngine;

public class BattleSkillIcon : MonoBehaviour
{
	public UISprite m_Icon;
	public UILabel m_ManaValue;

	public UISprite m_Scope;
	public GameObject m_ActiveEffect;

	public System.Action<BattleSkillIcon>On_Click;
	public System.Action<BattleSkillIcon, bool>On_Press;

	/// <summary>
	/// The prefab is cached by the first GetPrefab call and shared by every icon.
	/// </summary>
	private static GameObject prefab;
	public string ID { get; set; }
	public int Level { get; set; }

	public bool IsSelected
	{
		get { return m_ActiveEffect.activeSelf; }
	}

	protected BaseSkillInfo m_SkillInfo;
	public BaseSkillInfo SkillInfo
	{
		get { return m_SkillInfo; }
	}

	protected SkillLevelEffect m_SkillLevelEffect;
	public SkillLevelEffect SkillLevelEffect
	{
		get { return m_SkillLevelEffect; }
	}

	public static GameObject GetPrefab()
	{
		if (prefab == null)
		{
			string path = "Prefabs/In_Asset/UI/Dungeon/BattleSkillIcon";
			prefab = ResourceDB.GetResource(path);
		}

		return prefab;
	}
	
	public void OnClickIcon()
	{
		if(On_Click != null)
		{
			On_Click(this);
		}
	}

	public void OnPress(bool isPressed)
	{
		if(On_Press != null)
		{
			On_Press(this, isPressed);
		}
	}

	protected virtual void LoadSkillInfo(string id, int level = 1)
	{	
		m_SkillInfo = GameData_EX <SkillData, SkillInfo>.GetData(id);
		m_SkillLevelEffect = m_SkillInfo.GetLevelEffect(level);
	}

	public void SetData(string id, int level)
	{
		ID = id;
		Level = level;
		// LoadSkillInfo must run first, because SetDefaultData and SetExtendedData read the fields
		// it sets.
		LoadSkillInfo(id, level);
		SetDefaultData();
		SetExtendedData();
	}

	protected void SetDefaultData()
	{	
		m_Icon.spriteName = m_SkillLevelEffect.Icon;
		SetScopeIcon(m_SkillLevelEffect);
	}

	protected virtual void SetExtendedData()
	{	
		// The cast relies on the record having come from the SkillInfo table, as the base
		// LoadSkillInfo loads it.
		m_ManaValue.text = (m_SkillInfo as SkillInfo).NeedGauge.ToString();
	}

	public void Select(bool isShow)
	{
		m_ActiveEffect.SetActive(isShow);
	}

	public void SetScopeIcon(SkillLevelEffect info)
	{
		m_Scope.spriteName = ScopePatternData.GetScopeIcon(info);
		m_Scope.flip = ScopePatternData.GetScopIconFilpState(info);
	}
}
