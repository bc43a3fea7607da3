/*
 * Shows a reinforce material's icon, name and description. Pop loads, fills and returns the popup.
 * Its only button returns to the lobby, opens the quest popup and closes this one.
 */
using UnityEngine;

public class PopGetReinforceMaterialItem : A2X_PopupBase
{
	public MaterialIcon m_materialIcon;
	public UILabel m_lblTitle;
	public UILabel m_lblDesc;

	public static PopGetReinforceMaterialItem Pop(MaterialInfo mInfo)
	{
		var pop = AddUI<PopGetReinforceMaterialItem>("Prefabs/In_Asset/NGUI/_BaseObj/PopGetReinforceMaterialItem", true);
		pop.SetData(mInfo);

		return pop;
	}

	// Use this for initialization
	void Start()
	{
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void SetData(MaterialInfo info)
	{
		m_materialIcon.SetData(info);
		m_lblTitle.text = info.Name;
		m_lblDesc.text = info.Desc;
	}

	public void OnClickQuest()
	{
		A2X.Log("PopGetReinforceMaterialItem : OnClickQuest");

		MyInfo.ToLobby(false);
		PopQuest.Pop();
		OnClosePopup();
	}
}
