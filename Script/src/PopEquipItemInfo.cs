/*
 * Shows one equipment inventory item in a popup and handles the player's equip, unequip, sell,
 * reinforce and lock actions for it. Pop creates the popup and fills it through SetData. For the
 * two side-by-side open types, Pop also records the popup in a static left or right slot, which
 * OnDestroy clears. SetData builds the title, reinforce dots, job restriction, stat rows, price
 * and quality tag, then enables buttons by open type and by who wears the item. Action handlers
 * call the server or the character-detail popup and, on a zero result code, update local inventory
 * and refresh the open list views.
 */
using System;
using UnityEngine;
using fastJSON;
using Dalsanex.Net.Constants;

public class PopEquipItemInfo : A2X_PopupBase
{
	public UISprite m_sprBG;
	public EquipIcon m_icon;
	public UILabel m_lblTitle;
	public UILabel m_lblJob;
	public UILabel m_lblTryCount;
	public UIGrid m_tryCountBgGrid;
	public UIGrid m_tryCountOnGrid;
	public UIGrid m_statTitles;
	public UIGrid m_stats;
	public UILabel m_lblDesc;
	public UILabel m_lblPrice;
	public UILabel m_lblQuality;
	public UISprite m_sprQualityBG;
	public UIButton m_btnEquip;
	public UIButton m_btnSell;
	public UIButton m_btnReinforce;
	public UIButton m_btnLeft;
	public UIButton m_btnRight;
	public UIToggle m_togLock;
	public UISprite m_sprReinforceDotBG;
	public UISprite m_sprReinforceDot;

	[HideInInspector]
	public EquipInvenItem m_item;
	/// <summary>
	/// Static slots for the popups opened as MyInfo_Left and MyInfo_Right; a later Pop with the
	/// same side overwrites the slot, so only the newest popup per side is tracked.
	/// </summary>
	static PopEquipItemInfo m_leftPop;
	static PopEquipItemInfo m_rightPop;
	/// <summary>
	/// Open-type string compared against MyInfo_Left, MyInfo_Right and inven; any other value takes
	/// the character-detail branches in SetData.
	/// </summary>
	string m_openType = "MyInfo";

	public string OpenType { get { return m_openType; } }

	/// <summary>
	/// Fills the popup before raising its panel depth one step above under, when under is given.
	/// </summary>
	public static PopEquipItemInfo Pop(EquipInvenItem itm, string openType, MonoBehaviour under)
	{
		var pop = AddUI<PopEquipItemInfo>("Prefabs/In_Asset/NGUI/PartyManager/PopEquipItemInfo", false);

		pop.SetData(itm, openType);

		if (under != null)
		{
			UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject, 1, true);
		}

		if (openType == "MyInfo_Right")
		{
			m_rightPop = pop;
		}
		else if (openType == "MyInfo_Left")
		{
			m_leftPop = pop;
		}

		return pop;
	}

	void Start()
	{
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Compares by reference, so a newer popup that replaced this one in a slot is left alone;
		// only the left side dispatches a destroy event.
		if (m_leftPop == this)
		{
			m_leftPop = null;
			EventManager.dispatchEvent("PopEquipItemInfo destroy left");
		}
		if (m_rightPop == this)
		{
			m_rightPop = null;
		}
	}

	public void OnClickEquip()
	{
		A2X.Log("PopEquipItemInfo :: OnClickEquip");

		// 캐릭터 상세보기가 아니라면 아무것도 하지 않는다.
		if (PopMyDetailInfo.m_Instance == null)
			return;

		// The wearer decides the action: the detail view's own actor unequips, no wearer equips
		// directly, and another ally first asks for confirmation.
		var ally = m_item.GetEquipedActor();
		if (PopMyDetailInfo.m_Instance.Actor != ally)
		{
			if (ally == null)
			{
				// 캐릭터 상세보기 - 아이템 장착
				PopMyDetailInfo.m_Instance.m_EquipInfo.EquipItem(m_item, (rcode, data) =>
				{
					// Closes the popup once the equip call answers, whatever its result code.
					UI_Utill.Destroy<PopEquipItemInfo>(false);
				});
			}
			else
			{
				// 다른 아군 장착 확인 메시지하기
				var popTitleMsg = PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_OtherAllyEquiped"), PopTitleMsgBox.MT_OK_CANCEL, o =>
				{
					// 캐릭터 상세보기 - 아이템 장착
					PopMyDetailInfo.m_Instance.m_EquipInfo.EquipItem(m_item, (rcode1, data1) =>
					{
						UI_Utill.Destroy<PopEquipItemInfo>(false);
					});
				}, null);
				popTitleMsg.SetOkButtonLabel(LM.Tr("KEY_Equip"));
				// Lifts the confirmation box above this popup so it is not drawn beneath it.
				UI_Utill.SetPanelDepthUp(gameObject, popTitleMsg.gameObject);
			}
		}
		else
		{
			// 캐릭터 상세보기 - 아이템 장착 해제
			PopMyDetailInfo.m_Instance.m_EquipInfo.UnEquipItem(m_item, (rcode, data) =>
			{
				UI_Utill.Destroy<PopEquipItemInfo>(false);
			});
		}
	}

	public void OnClickSell()
	{
		A2X.Log("PopEquipItemInfo :: OnClickSell");

		// Wraps the sell request in a delegate so it can run at once or from the confirmation
		// box's OK callback.
		System.Action Sellfunc = () =>
		{
			
			ClientNet.webServer.REQ_ItemSellOne(m_item, 1, (rcode, data) =>
					{
						// A non-zero result code leaves inventory, lists and this popup as they
						// were.
						if (rcode != 0)
							return;

						// 인벤토리 데이터 삭제
						PlayerInventory.RemoveItem(m_item.UID);

						// 아이템 목록 UI 갱신
						if (m_openType == "inven")
						{
							PopInvenItemList itemList = UI_Utill.GetComponentFromRoot<PopInvenItemList>();
							if (itemList != null)
							{
								itemList.m_itemList.SetData();
							}
						}
						else if (PopMyDetailInfo.m_Instance != null)
						{
							PopMyDetailInfo.m_Instance.m_EquipInfo.Refresh(false);
						}

						// Gold is read before and after SetDataAndRecv, so the difference (for
						// example 1450 - 1200 = 250) is what that call added, and that amount goes
						// to analytics.
						var old_gold = PlayerHeros.Gold;

						// 몇 골드 획득했는지 표시
						var pop = PopItemGetList.pop(LM.Tr("KEY_SellComplete"), this.gameObject, false);
						pop.SetDataAndRecv(data);

						var add_gold = PlayerHeros.Gold - old_gold;
						AnalyticsTJ.TrackEvent("GoldEarn", "Sell", null, add_gold);

						OnClosePopup();
					});			
		};
		// Confirmation is needed for grade 4 or higher, or quality Rare or above; a grade 5 item
		// always prompts, while a grade 2 item prompts only if its quality is at least Rare.
		var stInfo = (EquipItemBase)m_item.GetStaticInfo();
		if (stInfo.Grade >= 4 || m_item.Quality >= ItemQualitys.Rare)
		{
			PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_SellConfirm"), PopTitleMsgBox.MT_OK_CANCEL, o =>
			{
				Sellfunc();
			}, null);
		}
		else
		{
			Sellfunc();
		}
	}

	public void OnClickReinforce()
	{
		A2X.Log("PopEquipItemInfo :: OnClickReinforce");

		// The reinforce popup's callback closes this popup.
		PopItemReinforce.Pop(m_item, gameObject, pop =>
		{
			UI_Utill.Destroy<PopEquipItemInfo>(false);
		});
	}

	/// <summary>
	/// Destroys the object directly; OnDestroy then clears any static side slot pointing here.
	/// </summary>
	public override void OnClosePopup()
	{
		Destroy(gameObject);
	}

	public void OnClickLeft()
	{
		A2X.Log("PopEquipItemInfo :: OnClickLeft");
	}

	public void OnClickRight()
	{
		A2X.Log("PopEquipItemInfo :: OnClickRight");
	}

	public void OnToggleLock()
	{
		A2X.Log("PopEquipItemInfo :: OnToggleLock");

		// Ignores toggle callbacks where the toggle already matches the stored lock state, such as
		// when SetData assigns m_togLock.value, so no request is sent for them.
		if (m_item.is_lock == UIToggle.current.value)
			return;

		// Maps the item to the type string the lock request takes; an Accessory category wins over
		// Type, and an unrecognised type logs an error and sends nothing.
		var type = string.Empty;
		if (m_item.Category == ItemCategory.Accessory)
			type = "Accessory";
		else if (m_item.Type == "Weapon")
			type = "Weapon";
		else if (m_item.Type == "Armor")
			type = "Armor";
		else if (m_item.Type == "Accessory")
			type = "Accessory";
		else
		{
			A2X.LogError("type :: " + m_item.Type);
			return;
		}

		// Requests the inverted lock state; the local flag flips only after a zero result code.
		ClientNet.webServer.REQ_ItemLock(type, m_item.UID, !m_item.is_lock, (rcode, data)=>
		{
			if (rcode != 0)
				return;

			m_item.is_lock = !m_item.is_lock;
			m_icon.SetData(m_item);
			if (m_item.is_lock)
			{
				// A locked item cannot be sold, so the sell button follows the new lock state
				// before the open inventory and detail lists are redrawn.
				UI_Utill.ButtonEnable(this.m_btnSell, false, Color.gray);
			}
			else
			{
				UI_Utill.ButtonEnable(this.m_btnSell, true, Color.white);
			}

			PopInvenItemList itemList = UI_Utill.GetA2XComponent<PopInvenItemList>();
			if (itemList != null)
			{
				itemList.m_itemList.Refresh(true);
			}
			PopMyDetailInfo detailInfo = UI_Utill.GetA2XComponent<PopMyDetailInfo>();
			if (detailInfo != null)
			{
				detailInfo.m_EquipInfo.m_ListView.Refresh(true);
			}
		});
	}

	public void UpdateData()
	{
		// Rebuilds the whole display from the stored item and open type.
		SetData(m_item, m_openType);
	}

	public void SetData(EquipInvenItem itm, string openType)
	{
		m_openType = openType;
		m_item = itm;

		// Side types sit at a fixed offset of 321 to the left or right and hide the dimmer;
		// nulling m_goDimmed stops later calls from showing it again.
		if (m_openType == "MyInfo_Left")
		{
			transform.localPosition = new Vector3(-321, 17, 0);
			if (m_goDimmed != null)
			{
				m_goDimmed.SetActive(false);
			}
			m_goDimmed = null;
		}
		else if (m_openType == "MyInfo_Right")
		{
			transform.localPosition = new Vector3(321, 17, 0);
			if (m_goDimmed != null)
			{
				m_goDimmed.SetActive(false);
			}
			m_goDimmed = null;
		}
		else
		{
			if (m_goDimmed != null)
				m_goDimmed.SetActive(true);
		}

		var item = (EquipItemBase)m_item.GetStaticInfo();

		m_icon.SetData(itm);
		m_togLock.value = m_item.is_lock;

		m_lblTitle.text = string.Empty;
		// A positive level adds a "+N " prefix; for example, level 3 gives "+3 " before the name,
		// and level 0 shows the name alone.
		if (itm.ItemLv > 0)
		{
			m_lblTitle.text = "+" + itm.ItemLv + " ";
		}
		m_lblTitle.text += item.Name;
		// Level 10 or above hides the whole reinforce-count row.
		if (itm.ItemLv >= 10)
		{
			m_lblTryCount.text = string.Empty;
			m_tryCountBgGrid.gameObject.SetActive(false);
			m_tryCountOnGrid.gameObject.SetActive(false);
		}
		else
		{
			// Old dots are destroyed first because SetData can run again through UpdateData.
			UI_Utill.DestroyAllChild(m_tryCountOnGrid.gameObject);
			UI_Utill.DestroyAllChild(m_tryCountBgGrid.gameObject);

			m_tryCountBgGrid.gameObject.SetActive(true);
			// Shows used/max attempts, red when none remain (5/5) and cyan otherwise (2/5).
			m_lblTryCount.text = LM.Tr("KEY_ReinforceCount") + " " + itm.ReinforceCount + "/" + itm.ReinforceMaxCount;
			if (itm.ReinforceMaxCount - itm.ReinforceCount == 0)
			{
				m_lblTryCount.color = Color.red;
			}
			else
			{
				m_lblTryCount.color = Color.cyan;
			}

			// The two dot sprites are hidden templates: one background clone is made per maximum
			// attempt and one filled clone per used attempt, so 2/5 gives 5 background dots and 2
			// filled ones.
			m_sprReinforceDotBG.gameObject.SetActive(false);
			m_sprReinforceDot.gameObject.SetActive(false);
			for (int i = 0; i < itm.ReinforceMaxCount; i++)
			{
				var go = NGUITools.AddChild(m_tryCountBgGrid.gameObject, m_sprReinforceDotBG.gameObject);
				go.SetActive(true);
			}
			if (itm.ReinforceCount == 0)
			{
				m_tryCountOnGrid.gameObject.SetActive(false);
			}
			else
			{
				m_tryCountOnGrid.gameObject.SetActive(true);
				for (int i = 0; i < itm.ReinforceCount; i++)
				{
					var go = NGUITools.AddChild(m_tryCountOnGrid.gameObject, m_sprReinforceDot.gameObject);
					go.SetActive(true);
				}
			}
			DelayedCall.delayCall(0.1f, () =>
				{
					m_tryCountBgGrid.Reposition();
					m_tryCountOnGrid.Reposition();
				});
		}
		// The job label is blank when the item has no job id or the id has no translation;
		// otherwise it shows the job name plus the KEY_OnlyForOne text.
		if (string.IsNullOrEmpty(item.JobId))
		{
			m_lblJob.text = string.Empty;
		}
		else
		{
			var jobName = UI_Utill.translateJob(item.JobId);
			if (string.IsNullOrEmpty(jobName))
			{
				m_lblJob.text = string.Empty;
			}
			else
			{
				m_lblJob.text = UI_Utill.translateJob(item.JobId) + LM.Tr("KEY_OnlyForOne");
			}
		}

		// Every stat row is hidden, then row 0 gets the main stat and rows 1 and up get the other
		// stats in dictionary order; the grids need at least as many children as the item has
		// stats.
		var statTitles = m_statTitles.GetChildList();
		for (int i = 0; i < statTitles.Count; i++)
		{
			statTitles[i].gameObject.SetActive(false);
		}

		var stats = m_stats.GetChildList();
		for (int i = 0; i < stats.Count; i++)
		{
			stats[i].gameObject.SetActive(false);
		}

		var lblTitle = statTitles[0].GetComponent<UILabel>();
		var lblValue = stats[0].GetComponent<UILabel>();
		lblTitle.gameObject.SetActive(true);
		lblValue.gameObject.SetActive(true);
		lblTitle.text = LM.Tr("KEY_" + m_item.MainStat);
		lblValue.text = InstantEquipItemInfo.MakeStatString(itm.Stats[m_item.MainStat].ToString(), m_item.MainStat);

		var index = 1;
		foreach(var kvp in m_item.Stats.Stats)
		{
			if (m_item.MainStat == kvp.Key)
				continue;

			statTitles[index].gameObject.SetActive(true);
			stats[index].gameObject.SetActive(true);

			lblTitle = statTitles[index].GetComponent<UILabel>();
			lblValue = stats[index].GetComponent<UILabel>();
			lblTitle.text = LM.Tr("KEY_" + kvp.Key);

			// Non-main stat values are cast to int before formatting, which drops any fraction.
			lblValue.text = InstantEquipItemInfo.MakeStatString(((int)kvp.Value.Value).ToString(), kvp.Key);
			index++;
		}


		m_lblDesc.text = item.Desc;
		m_lblPrice.text = m_item.GetPrice().ToString();
		SetQuality(m_item.Quality);

		// 재련 최대 레벨이면 재련버튼 회색
		var data = ItemUpgradeData.GetData(itm.ItemLv+1, itm.Grade);
		if (data == null)
		{
			UI_Utill.ButtonEnable(m_btnReinforce, false, Color.gray);
		}

		var ally = m_item.GetEquipedActor();
		// In the inventory view, the equip, reinforce and arrow buttons are hidden, and selling is
		// allowed only when the item is neither worn nor locked.
		if (m_openType == "inven")
		{
			this.m_btnEquip.gameObject.SetActive(false);
			this.m_btnReinforce.gameObject.SetActive(false);
			this.m_btnLeft.gameObject.SetActive(false);
			this.m_btnRight.gameObject.SetActive(false);

			if (ally != null)
			{
				UI_Utill.ButtonEnable(this.m_btnSell, false, Color.gray);
			}
			else
			{
				if (m_item.is_lock)
				{
					UI_Utill.ButtonEnable(this.m_btnSell, false, Color.gray);
				}
				else
				{
					UI_Utill.ButtonEnable(this.m_btnSell, true, Color.white);
				}
			}
		}
		else
		{
			// 현재 장착된 놈이다.
			if(PopMyDetailInfo.m_Instance.Actor == ally)
			{
				// Every open type other than inven reads PopMyDetailInfo.m_Instance, so a detail
				// popup must be open; when its actor wears the item, the equip button becomes
				// unequip and selling is off.
				UILabel lbl = UI_Utill.GetComponentRecursively<UILabel>(m_btnEquip.gameObject);
				lbl.text = LM.Tr("KEY_EquipClear");

				UI_Utill.ButtonEnable(this.m_btnSell, false, Color.gray);
				UI_Utill.ButtonEnable(this.m_btnEquip, true, Color.white);
			}
			else
			{
				if (ally != null)
				{
					// Worn by another ally: equip stays active, since OnClickEquip asks to confirm
					// the swap, and selling is off.
					UI_Utill.ButtonEnable(this.m_btnSell, false, Color.gray);
					UI_Utill.ButtonEnable(this.m_btnEquip, true, Color.white);
				}
				else
				{
					UILabel lbl = UI_Utill.GetComponentRecursively<UILabel>(m_btnEquip.gameObject);

					// Unworn item: equip is greyed when the item's job is neither None nor the
					// actor's job, and selling follows the lock.
					var myAlly = PopMyDetailInfo.m_Instance.Actor;
					var equipItem = (EquipItemBase)m_item.GetStaticInfo();
					// 착용한 사람이 없다. 장착 시도를 한다.
					if (equipItem.JobId != "None" && equipItem.JobId != myAlly.Status.JOB)
					{
						UI_Utill.ButtonEnable(this.m_btnEquip, false, Color.gray);
					}
					else
					{
						UI_Utill.ButtonEnable(this.m_btnEquip, true, Color.white);
						lbl.text = LM.Tr("KEY_Equip");
					}
					if (m_item.is_lock)
					{
						UI_Utill.ButtonEnable(this.m_btnSell, false, Color.gray);
					}
					else
					{
						UI_Utill.ButtonEnable(this.m_btnSell, true, Color.white);
					}
				}
			}
		}

		// Uses a bitwise OR of the two flags; when neither equip nor reinforce is active, as in
		// inven, the background is set to a height of 520.
		if (!(m_btnEquip.gameObject.activeSelf | m_btnReinforce.gameObject.activeSelf))
		{
			m_sprBG.GetComponent<UIWidget>().height = 520;
		}

		RedDotMgr.UpdateRedDot(gameObject);
	}

	/// <summary>
	/// Maps Legend, Rare and Magic to their label key and tag sprite; any other quality gets the
	/// normal tag.
	/// </summary>
	void SetQuality(ItemQualitys quality)
	{
		string text = string.Empty;
		string spr = string.Empty;
		if (quality == ItemQualitys.Legend)
		{
			text = LM.Tr("KEY_LegendClass");
			spr = "bg_tag_legend";
		}
		else if (quality == ItemQualitys.Rare)
		{
			text = LM.Tr("KEY_RareClass");
			spr = "bg_tag_rare";
		}
		else if (quality == ItemQualitys.Magic)
		{
			text = LM.Tr("KEY_MagicClass");
			spr = "bg_tag_magic";
		}
		else
		{
			text = LM.Tr("KEY_NormalClass");
			spr = "bg_tag_normal";
		}

		m_lblQuality.text = text;
		m_sprQualityBG.spriteName = spr;
	}
}
