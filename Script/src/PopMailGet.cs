/*
 * Shows the reward from a collected mail. SetDataAndRecv parses the reward JSON and adds each item
 * or ally to the player's collections. When exactly one reward icon results, it is displayed large
 * with a matching title and amount; otherwise the popup closes right away. The icon count is
 * returned to the caller. Start ties the currency display's depth to the "PopMailGet destroy"
 * event, which OnDestroy dispatches, so the two strings must match.
 */
using System;
using UnityEngine;
using fastJSON;
using System.Collections.Generic;

public class PopMailGet : A2X_PopupBase
{
	public GameObject m_iconRootDummy;
	public UILabel m_lblTitle;
	public UILabel m_lblValue;

	public static PopMailGet Pop(JsonData data, GameObject goUnder = null)
	{
		PopMailGet ui = AddUI<PopMailGet>("Prefabs/In_Asset/NGUI/Lobby/PopMailGet", true);
		if (goUnder != null)
		{
			UI_Utill.SetPanelDepthUp(goUnder, ui.gameObject, 1, true);
		}
		return ui;
	}

	void Start()
	{
		if (UserGoodsInfo.instance != null)
		{
			UserGoodsInfo.AdjustGoodsDepthUnder(gameObject, "PopMailGet destroy");
		}
		// Fades the popup in from transparent to opaque over 0.7 seconds and plays the reward
		// sound.
		UI_Tweener.TweenAlpha(gameObject, 0.7f, 0f, 1f, null, UITweener.Method.EaseIn);
		AudioLive.PlayClip("UI_Reward", true);
	}

	override protected void OnDestroy()
	{
		base.OnDestroy();
		EventManager.dispatchEvent("PopMailGet destroy", null);
	}

	public int SetDataAndRecv(JsonData data)
	{
		List<System.Object> iconList = new List<System.Object>();
		List<System.Object> invenItemList = new List<System.Object>();

		// Rewards are read from the "items" and "list" keys, and account values such as currencies
		// are added to iconList separately.
		PopItemGetList.MakeItemList(data, new string[] { "items", "list" }, ref invenItemList, true);

		PopItemGetList.SetDataAndRecvAccount(iconList, data);

		for (int i = 0; i < invenItemList.Count; ++i)
		{
			PopItemGetList.AddIcon(iconList, invenItemList[i]);

			if (invenItemList[i] is InvenItem)
			{
				// Every received item or ally is added to the player's data here, before the count
				// check, so it is kept even when the popup closes without showing it.
				PlayerInventory.AddItem(invenItemList[i] as InvenItem, false);
			}
			else if (invenItemList[i] is CAlly)
			{
				PlayerAllyCharacterList.Add(invenItemList[i] as CAlly, true);
				RedDotMgr.UpdateAllList();
			}
		}

		// With zero icons or more than one, the popup closes at once and only the count is
		// returned.
		if (iconList.Count == 0 || iconList.Count > 1)
		{
			OnClosePopup();
			return iconList.Count;
		}

		UI_Utill.DestroyAllChild(m_iconRootDummy);

		if (iconList[0] is BaseIcon)
		{
			BaseIcon icon = iconList[0] as BaseIcon;
			icon.gameObject.SetActive(true);
			Transform tr = icon.transform;
			tr.parent = m_iconRootDummy.transform;
			tr.localPosition = Vector3.zero;
			tr.localRotation = Quaternion.identity;
			// The single icon is reparented under the dummy and scaled to 1.6 times; its button is
			// disabled so it cannot be clicked.
			tr.localScale = new Vector3(1.6f, 1.6f, 1f);
			icon.gameObject.layer = m_iconRootDummy.gameObject.layer;

			UIButton btn = icon.GetComponent<UIButton>();
			if (btn != null)
			{
				btn.enabled = false;
			}

			if (icon is MaterialIcon)
			{
				MaterialIcon matIcon = (MaterialIcon)icon;
				matIcon.m_useDefaultClickHandler = false;

				// The amount label copies the icon's count text with a multiplication sign, for
				// example "×100".
				m_lblValue.text = "×" + matIcon.m_lblCount.text;
				if (matIcon.m_info != null)
				{
					m_lblTitle.text = matIcon.m_info.Name;
				}
				else if (!matIcon.m_infoID.IsNullOrEmpty())
				{
					// Currency IDs are compared in lowercase, so "Gold" and "gold" match alike;
					// for currencies the icon's own count, background and frame are hidden, while
					// EXP keeps them visible.
					if (matIcon.m_infoID.ToLower() == "gold")
					{
						m_lblTitle.text = LM.Tr("KEY_Gold");
						matIcon.m_lblCount.gameObject.SetActive(false);
						matIcon.m_sprBg.gameObject.SetActive(false);
						matIcon.m_sprFrame.gameObject.SetActive(false);
					}
					else if (matIcon.m_infoID.ToLower() == "crystal" || matIcon.m_infoID.ToLower() == "cash" || matIcon.m_infoID.ToLower() == "cashcrystal")
					{
						m_lblTitle.text = LM.Tr("KEY_Crystal");
						matIcon.m_lblCount.gameObject.SetActive(false);
						matIcon.m_sprBg.gameObject.SetActive(false);
						matIcon.m_sprFrame.gameObject.SetActive(false);
					}
					else if (matIcon.m_infoID.ToLower() == "friendpoint" || matIcon.m_infoID.ToLower() == "friend_point")
					{
						m_lblTitle.text = LM.Tr("KEY_FriendshipCoin");
						matIcon.m_lblCount.gameObject.SetActive(false);
						matIcon.m_sprBg.gameObject.SetActive(false);
						matIcon.m_sprFrame.gameObject.SetActive(false);
					}
					else if (matIcon.m_infoID.ToLower() == "elite_point")
					{
						m_lblTitle.text = LM.Tr("KEY_ShopElitePoint");
						matIcon.m_lblCount.gameObject.SetActive(false);
						matIcon.m_sprBg.gameObject.SetActive(false);
						matIcon.m_sprFrame.gameObject.SetActive(false);
					}
					else if (matIcon.m_infoID.ToLower() == "accountexp" || matIcon.m_infoID.ToLower() == "exp")
					{
						m_lblTitle.text = LM.Tr("KEY_EXP");
					}
				}
			}
			else if (icon is EquipIcon)
			{
				EquipIcon eIcon = (EquipIcon)icon;
				eIcon.m_useDefaultClickHandler = false;

				m_lblTitle.text = eIcon.ItemInfo.Name;
				m_lblValue.text = string.Empty;
			}
		}
		return iconList.Count;
	}
}
