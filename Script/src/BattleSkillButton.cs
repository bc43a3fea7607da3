/*
 * A drag-and-drop slot that wraps one BattleSkillIcon in battle. Unless the slot is locked, press
 * and click are forwarded to the icon through UICamera.Notify. On a locked slot, pressing pops up
 * the unlock level and releasing hides it. Dragging a skill that does not target self first
 * selects it through a forwarded click, then starts target selection on the player group. SetLock
 * and SetDisable control interactable.
 */
using UnityEngine;
using Dalsanex.Net.Constants;

public class BattleSkillButton : UIDragDropItem
{
	[SerializeField]private BattleSkillIcon m_SkillIcon;
	public GameObject m_Lock;
	public UISprite m_LockLevel;
	/// <summary>
	/// Level at which a locked skill opens; it is read only for the popup text shown while pressing
	/// a locked slot.
	/// </summary>
	private int m_openLevel;

	public BattleSkillIcon SkillIcon
	{
		get { return m_SkillIcon; }
	}

	public string ID
	{
		get
		{
			if (m_SkillIcon == null)
			{
				return string.Empty;
			}

			return m_SkillIcon.ID;
		}
	}

	public int Level
	{
		get
		{
			if (m_SkillIcon == null)
			{
				return 0;
			}

			return m_SkillIcon.Level;
		}
	}

	protected override void OnPress (bool isPressed)
	{
		base.OnPress (isPressed);

		if(m_SkillIcon == null)
		{
			return;
		}

		if(IsLock())
		{
			if(isPressed)
			{
				string pop = LM.Tr("KEY_SkillOpenDesc" , m_openLevel);
				InstantString.Pop(pop, this, new Vector2 (0f, 100f));
			}
			else
			{
				InstantString.hide();
			}

		}
		else
		{
			UICamera.Notify(m_SkillIcon.gameObject, "OnPress", isPressed);
		}
	}

	protected void OnClick()
	{
		if(m_SkillIcon != null && !IsLock())
		{
			UICamera.Notify(m_SkillIcon.gameObject, "OnClick", null);
		}
	}

	protected override void OnDragStart()
	{
		if(!interactable)
		{
			return;
		}

		SkillToolTip.HidePopup(false);

		if(BattleManager.instance != null && m_SkillIcon != null)
		{
			SkillLevelEffect levelEffect = m_SkillIcon.SkillLevelEffect;
			// Self-targeted skills need no target, so dragging them does nothing.
			if(levelEffect.GetMainEffect().eTarget == TargetTypes.Self)
			{
				return;
			}

			UICamera.Notify(m_SkillIcon.gameObject, "OnClick", null);
			// If the forwarded click leaves the icon unselected, no target drag starts.
			if(!m_SkillIcon.IsSelected)
			{
				return;
			}

			BattleGroup group = BattleManager.instance.GetGroup<PlayerGroup>() as PlayerGroup;
			(group as PlayerGroup).StartDragSelectTarget();
		}
	}

	protected override void OnDragEnd()
	{
		if(!interactable)
		{
			return;
		}
	}
	
	public void AttachIcon(BattleSkillIcon skillIcon)
	{
		m_SkillIcon = skillIcon;
	}

	public void SetLock(bool isLock, int openLevel = 0)
	{
		m_Lock.SetActive(isLock);
		m_SkillIcon.gameObject.SetActive(!isLock);
		m_openLevel = openLevel;

		// Unlocking leaves interactable unchanged; SetDisable(false) is what turns it back on.
		if(isLock)
		{
			interactable = false;
		}
	}

	public void SetData(string id, int level)
	{	
		if(m_SkillIcon == null)
		{
			return;
		}
		
		m_SkillIcon.SetData(id, level);
		m_SkillIcon.Select(false);
	}

	public bool IsLock()
	{
		if(m_Lock == null)
		{
			return false;
		}

		return m_Lock.activeSelf;
	}

	public void SetDisable(bool isDisable)
	{
		UI_Utill.SetGrayScale(m_SkillIcon.gameObject, isDisable);
		interactable = !isDisable;
	}
}
