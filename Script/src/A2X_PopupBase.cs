using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Popup over the screens. m_goDimmed is its dimmed background (the child holding popDimmed when
/// not set); a click on it calls OnClickDimmed. dimmedPannel is the background of the newest open
/// popup that has one, null when none is open.
/// </summary>
public class A2X_PopupBase : A2X_UI_Base
{
	public GameObject m_goDimmed;

	public static GameObject dimmedPannel = null;

	private static List<A2X_PopupBase> ms_DimmedPopups = new List<A2X_PopupBase>();

	private bool m_isDimmedSearched = false;

	public static bool isDimmed()
	{
		return dimmedPannel != null;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if (!m_isDimmedSearched)
		{
			m_isDimmedSearched = true;
			if (m_goDimmed == null)
			{
				popDimmed dim = GetComponentInChildren<popDimmed>(true);
				if (dim != null)
					m_goDimmed = dim.gameObject;
			}
		}

		ms_DimmedPopups.Remove(this);
		ms_DimmedPopups.Add(this);
		RefreshDimmed();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		ms_DimmedPopups.Remove(this);
		RefreshDimmed();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		ms_DimmedPopups.Remove(this);
		RefreshDimmed();
	}

	private static void RefreshDimmed()
	{
		dimmedPannel = null;
		for (int i = ms_DimmedPopups.Count - 1; i >= 0; i--)
		{
			A2X_PopupBase pop = ms_DimmedPopups[i];
			if (pop == null)
			{
				ms_DimmedPopups.RemoveAt(i);
				continue;
			}
			if (pop.m_goDimmed != null && pop.m_goDimmed.activeSelf)
			{
				dimmedPannel = pop.m_goDimmed;
				return;
			}
		}
	}

	/// <summary>
	/// Closes with the popup's close animation when it has one.
	/// </summary>
	public override void OnClosePopup()
	{
		PopupAnimation.ClosePopup(gameObject);
	}

	public void OnClose()
	{
		OnClosePopup();
	}

	/// <summary>
	/// A click on the dimmed background closes the popup.
	/// </summary>
	public virtual void OnClickDimmed(GameObject kBtn)
	{
		if (m_goDimmed)
			OnClosePopup();
	}
}
