/*
 * Icon for one style entry. SetData keeps the raw id and shows the sprite named by the lowercased
 * id. Selection state is the active state of m_sprSelected.
 */
using UnityEngine;

public class StyleIcon : BaseIcon {
	[HideInInspector]
	public string m_id;
	public UISprite m_sprSelected;

	protected override void Awake()
	{
		base.Awake();
	}

	public void SetData(string id)
	{
		m_id = id;
		m_BaseSprite.spriteName = m_id.ToLower();
	}
	
	//선택 여부 확인 및 상태 변경
	public bool isSelected()
	{
		if( m_sprSelected != null )
		{
			return m_sprSelected.gameObject.activeSelf;
		}
		// Without a selection sprite the icon never reports as selected, and SetSelected does
		// nothing.
		return false;
	}
	
	public void SetSelected(bool selected)
	{
		A2X.Log ("SkillIcon SetSelected");
		if( m_sprSelected != null )
		{
			m_sprSelected.gameObject.SetActive(selected);
		}
	}
}
