/*
 * Offers to buy more inventory slots of one type with crystals. Pop looks up the next expansion
 * step and gives up with null when there is none. SetData shows the current size and the size
 * after the step's Add. OnClickByCrystal applies the returned account data, confirms, calls the
 * caller's callback and closes.
 */
using UnityEngine;
using System;

using fastJSON;

public class PopSlotExpand : A2X_PopupBase
{
	public UILabel m_lblTitle;
	public UILabel m_lblCurrent;
	public UILabel m_lblAfter;
	public UILabel m_lblCrystalCount;

	ExpandInfo m_info;
	Action     m_onRecv;
	string     m_type;

	/// <summary>
	/// Returns null without creating a popup when InvenExpandData has no next step for the type.
	/// </summary>
	public static PopSlotExpand Pop(string type, MonoBehaviour under, Action onRecv = null)
	{
		ExpandInfo info = InvenExpandData.GetNext(type);
		if (info == null)
		{
			A2X.LogError("can`t find " + type);
			return null;
		}

		PopSlotExpand pop = A2X_UI_Base.AddUI<PopSlotExpand>("Prefabs/In_Asset/NGUI/Lobby/PopSlotExpand");
		pop.SetData(type, info, onRecv);

		if (under != null)
			UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject, 1);

		return pop;
	}
	
	void Start()
	{

	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public void SetData(string type, ExpandInfo info, Action onRecv)
	{
		m_info = info;
		
		m_onRecv = onRecv;
		
		m_type = type;
		
		// Type names are compared in lower case. For example, MaxSize 50 with Add 10 shows 50 and
		// 60, plus the step's Cost.
		if (type.ToLower() == "weapon")
		{
			int curCount = PlayerHeros.Account.inven_weapon.MaxSize;
			m_lblTitle.text = LM.Tr("KEY_ExpandWeaponSlot");
			
			m_lblCurrent.text = curCount.ToString();
			m_lblAfter.text = (curCount + info.Add).ToString();
			m_lblCrystalCount.text = info.Cost.ToString();
		}
		else if (type.ToLower() == "armor")
		{
			int curCount = PlayerHeros.Account.inven_armor.MaxSize;
			m_lblTitle.text = LM.Tr("KEY_ExpandArmorSlot");
			
			m_lblCurrent.text = curCount.ToString();
			m_lblAfter.text = (curCount + info.Add).ToString();
			m_lblCrystalCount.text = info.Cost.ToString();
		}
		else if (type.ToLower() == "material")
		{
			int curCount = PlayerHeros.Account.inven_material.MaxSize;
			m_lblTitle.text = LM.Tr("KEY_ExpandMaterialSlot");

			m_lblCurrent.text = curCount.ToString();
			m_lblAfter.text = (curCount + info.Add).ToString();
			m_lblCrystalCount.text = info.Cost.ToString();
		}
		else if (type.ToLower() == "follow")
		{
			// Follow slots read no inventory size. Only the title and the cost come from data.
			m_lblTitle.text = LM.Tr("KEY_ExpandFollowSlot");
			
			m_lblCurrent.text = "?????";
			m_lblAfter.text = "???????";
			m_lblCrystalCount.text = info.Cost.ToString();
		}
	}

	public void OnClickQuest()
	{
		A2X.Log("PopSlotExpand : OnClickQuest");

		// Returns to the lobby before opening the quest popup, then closes this one.
		MyInfo.ToLobby(false, null);


		PopQuest.Pop(null);
		OnClosePopup();
	}

	public void OnClickByCrystal()
	{	
		// On a non-zero rcode nothing happens and the popup stays open.
		ClientNet.webServer.REQ_InvenExpand(m_type, (rcode, data) =>
		{
			if (rcode == 0)
			{
				if (m_type.ToLower() == "weapon") {
					AnalyticsTJ.TrackEvent("CyrtalUse", "ExtendBag", null, m_info.Cost);
				} else if (m_type.ToLower() == "armor") {
					AnalyticsTJ.TrackEvent("CyrtalUse", "ExtendBag", null, m_info.Cost);
				} else if (m_type.ToLower() == "material") {
					AnalyticsTJ.TrackEvent("CyrtalUse", "ExtendBag", null, m_info.Cost);
				} else if (m_type.ToLower() == "follow") {
					AnalyticsTJ.TrackEvent("CyrtalUse", "ExtendBag", null, m_info.Cost);
				}

				// Replaces the local account from the reply's "account" object, so slot sizes are
				// updated before m_onRecv runs.
				JsonData accountData = data.GetObject("account");
				PlayerHeros.Account.SetData(accountData);

				PopTitleMsgBox.Pop(this, string.Empty, LocalizeManager.Translate("KEY_BagSizeup"),
				                   "MT_OK", null, null);

				if (m_onRecv != null)
					m_onRecv();

				OnClosePopup();
			}
		});
	}
}
