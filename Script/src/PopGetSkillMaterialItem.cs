/*
 * Shows how a skill material is made by trade. Pop looks up the material's trade recipe and
 * returns null with an error log when none exists. Otherwise, SetData shows the produced material
 * and builds one scaled icon per required material from a template. It marks shortages in red and
 * disables the trade button.
 */
using UnityEngine;

public class PopGetSkillMaterialItem : A2X_PopupBase
{
	public MaterialIcon m_materialIcon;
	public UILabel m_lblTitle;
	public UILabel m_lblDesc;
	public UIButton m_btnTrade;
	public UIGrid m_gridFrom;
	public MaterialIcon m_matIconFromTemplate;
	public MaterialIcon m_matIconTo;

	MaterialInfo m_mInfo;
	TradeInfo m_tradeInfo;

	public static PopGetSkillMaterialItem Pop(MaterialInfo mInfo, GameObject under = null)
	{
		var tInfo = TradeData.GetMakeInfo(mInfo.Id);
		// Returns before any UI is created, so callers must handle a null result.
		if (tInfo == null)
		{
			A2X.LogError("교환 정보 없음. " + mInfo.Id);
			return null;
		}

		var pop = AddUI<PopGetSkillMaterialItem>("Prefabs/In_Asset/NGUI/_BaseObj/PopGetSkillMaterialItem", true);
		pop.SetData(tInfo);

		UI_Utill.SetPanelDepthUp(under, pop.gameObject);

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

	public void SetData(TradeInfo cInfo)
	{
		gameObject.SetActive(true);

		m_tradeInfo = cInfo;
		var mInfo = MaterialData.GetData(cInfo.TakeItemId);
		m_materialIcon.SetData(mInfo);
		m_materialIcon.m_lblCount.text = string.Empty;

		m_matIconTo.SetData(mInfo);
		m_mInfo = mInfo;
		m_lblTitle.text = mInfo.Name;
		m_lblDesc.text = mInfo.Desc;

		// Clears earlier icons so repeated calls do not stack them; each clone is named with a
		// two-digit index such as 00 or 01.
		NGUITools.DestroyChildren(m_gridFrom.transform);
		for (int i = 0; i < cInfo.GiveMaterials.Count; i++)
		{
			var go = NGUITools.AddChild(m_gridFrom.gameObject, m_matIconFromTemplate.gameObject);
			go.SetActive(true);
			go.name = i.ToString("00");
			go.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
			var matIcon = go.GetComponent<MaterialIcon>();
			matIcon.m_useDefaultClickHandler = true;
			var from_mInfo = MaterialData.GetData(cInfo.GiveMaterials[i].Id);
			matIcon.SetData(from_mInfo, cInfo.GiveMaterials[i].Amount);
			var item = (MaterialItem)PlayerInventory.GetItemByID(m_tradeInfo.GiveMaterials[i].Id);
			// A missing item or a count below the requirement (3 held against 5 needed) turns that
			// count red and greys the trade button; a single shortage is enough.
			if (item == null || item.Count < m_tradeInfo.GiveMaterials[i].Amount)
			{
				matIcon.m_lblCount.color = Color.red;
				UI_Utill.ButtonEnable(this.m_btnTrade, false, Color.gray);
			}
		}
		m_gridFrom.Reposition();
	}

	public void OnClickExchangeAll()
	{
		A2X.Log("PopGetSkillMaterialItem : OnClickExchangeAll");

		// Opens the exchange shop, then closes this popup.
		PopExchangeShop.Pop(null, true);

		OnClosePopup();
	}
}
