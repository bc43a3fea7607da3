/*
 * Shows a material's icon, name and description with two ways to obtain it: going to quests from
 * the lobby or opening the shop. Pop fills the popup and optionally raises it above another UI.
 * Each button closes this popup after opening its target.
 */
using UnityEngine;

public class PopGetMaterialItem : A2X_PopupBase
{
	public MaterialIcon m_materialIcon;
	public UILabel m_lblTitle;
	public UILabel m_lblDesc;

	public static void Pop(MaterialInfo mInfo, MonoBehaviour under = null)
	{
		var pop = AddUI<PopGetMaterialItem>("Prefabs/In_Asset/NGUI/_BaseObj/PopGetMaterialItem", true);
		pop.SetData(mInfo);

		if (under != null)
		{
			UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject);
		}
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
		A2X.Log("PopGetMaterialItem : OnClickQuest");

		MyInfo.ToLobby(false);
		PopQuest.Pop();
		OnClosePopup();
	}

	public void OnClickBuy()
	{
		A2X.Log("PopGetMaterialItem : OnClickBuy");

		PopShop.Pop(this);
		OnClosePopup();
	}
}
