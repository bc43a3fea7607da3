/*
 * Popup shell for an overflowing inventory: Pop creates it and passes the given object to SetData,
 * and Close destroys it with NGUITools.
 */
using System;
using UnityEngine;

public class PopInvenOverflow : A2X_PopupBase 
{
	public MaterialIcon m_matIcon;
	public EquipIcon m_equipIcon;
	public CharIcon m_charIcon;

	public static PopInvenOverflow Pop(UnityEngine.Object info)
	{
		PopInvenOverflow ui = AddUI<PopInvenOverflow>("Prefabs/In_Asset/NGUI/Lobby/PopInvenOverflow", true);
		ui.SetData(info);
		return ui;
	}

	void Awake()
	{
	}

	override protected void OnDestroy()
	{
		base.OnDestroy();
	}

	public void Close()
	{
		NGUITools.Destroy(gameObject);
	}

	public void SetData(UnityEngine.Object info)
	{

	}

	public void OnClickClear()
	{
		A2X.Log("Clicked : " + UIButton.current.gameObject.name);

	}

	public void OnClickExpand()
	{
		A2X.Log("Clicked : " + UIButton.current.gameObject.name);
	}

	public void OnClickRecv()
	{
		A2X.Log("Clicked : " + UIButton.current.gameObject.name);
	}
}
