/*
 * Fills one row of a post list from a PopPost.PostMsg: setData keeps the message in m_noti, shows
 * or hides the new marker, builds a remaining-time text from limited_time, and turns on at most
 * one of four icon widgets for the attached goods. It then builds the description line from the
 * message type and the title line from the goods name and amount. GetIcon reads back whichever
 * icon setData left active, so its result only means something after setData has run.
 */
using System;
using UnityEngine;

public class PostSlot : MonoBehaviour
{
	public UILabel m_desc;

	public UILabel m_title;

	public UILabel m_lblTimeLimit;

	public UISprite m_sprNew;

	public CharIcon m_CharIcon;

	public MaterialIcon m_MaterialIcon;

	public MaterialIconPiece m_MaterialPieceIcon;

	public EquipIcon m_EquipIcon;

	/// <summary>
	/// Last message passed to setData, set at runtime rather than in the Inspector.
	/// </summary>
	[HideInInspector]
	public PopPost.PostMsg m_noti;

	private void Start()
	{
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Checks the icons in a fixed order (character, material, material piece, equipment) and
	/// returns the first active one. It returns null when setData activated none, as for an
	/// unmatched goods_type or a material id missing from the data table.
	/// </summary>
	public GameObject GetIcon()
	{
		if (m_CharIcon.gameObject.activeSelf)
		{
			return m_CharIcon.gameObject;
		}
		if (m_MaterialIcon.gameObject.activeSelf)
		{
			return m_MaterialIcon.gameObject;
		}
		if (m_MaterialPieceIcon.gameObject.activeSelf)
		{
			return m_MaterialPieceIcon.gameObject;
		}
		if (m_EquipIcon.gameObject.activeSelf)
		{
			return m_EquipIcon.gameObject;
		}
		return null;
	}

	public void setData(PopPost.PostMsg noti)
	{
		m_noti = noti;
		// m_desc gets the raw desc here, but the type-based label overwrites it near the end of
		// this method.
		m_desc.text = noti.desc;
		if (noti.is_new)
		{
			m_sprNew.gameObject.SetActive(true);
		}
		else
		{
			m_sprNew.gameObject.SetActive(false);
		}
		// Stays empty when limited_time is missing, so the time label is cleared for posts without
		// a limit.
		string timeLimitText = string.Empty;
		if (!noti.limited_time.IsNullOrEmpty())
		{
			// limited_time must be a string DateTime.Parse accepts, and it is measured against
			// local time now.
			DateTime limitTime = DateTime.Parse(noti.limited_time);
			TimeSpan remain = limitTime.Subtract(DateTime.Now);
			// The casts truncate, so 2.9 remaining days show as 2. TotalHours is the whole span in
			// hours, not the hour component: 20h30m left gives hours 20 and minutes 30.
			int days = (int)remain.TotalDays;
			int hours = (int)remain.TotalHours;
			int minutes = remain.Minutes;
			// More than one day shows days only, while one day or less shows hours and minutes.
			// For example, exactly 24h left gives TotalDays 1.0, so it shows 24 hours and 0
			// minutes.
			if (remain.TotalDays > 1.0)
			{
				timeLimitText = LM.Tr("KEY_PostRemainDayTime", days.ToString());
			}
			else
			{
				timeLimitText = LM.Tr("KEY_RemainHourMinute", hours.ToString(), minutes.ToString());
			}
		}
		// goodsAmount stays 0 for equipment and allies, so their title shows the name without a
		// count.
		string goodsName = string.Empty;
		int goodsAmount = 0;
		// Hide every icon first so a reused slot doesn't keep the previous post's icon; the
		// branches below turn on at most one.
		m_CharIcon.gameObject.SetActive(false);
		m_EquipIcon.gameObject.SetActive(false);
		m_MaterialIcon.gameObject.SetActive(false);
		m_MaterialPieceIcon.gameObject.SetActive(false);
		if (noti.goods_type == "Item")
		{
			if (noti.item.item_type == "Material")
			{
				MaterialInfo materialInfo = GameData_EX<MaterialData, MaterialInfo>.GetData(noti.item.id);
				if (materialInfo != null)
				{
					// Soulstone subtypes use the piece icon, and every other material uses the
					// plain material icon.
					if (materialInfo.SubType == "LeaderSoulstone" || materialInfo.SubType == "AllySoulstone")
					{
						m_MaterialPieceIcon.gameObject.SetActive(true);
						m_MaterialPieceIcon.SetData(materialInfo, noti.item.amount);
					}
					else
					{
						m_MaterialIcon.gameObject.SetActive(true);
						m_MaterialIcon.SetData(materialInfo, noti.item.amount);
					}
					goodsName = materialInfo.Name;
					goodsAmount = noti.item.amount;
				}
			}
			else if (noti.item.item_type == "Weapon" || noti.item.item_type == "Armor" || noti.item.item_type == "Accessory")
			{
				// The icon is shown before the lookup. When the id is not found, it stays shown
				// without new data and goodsName stays empty.
				m_EquipIcon.gameObject.SetActive(true);
				ItemBase staticInfo = ItemBase.GetStaticInfo(noti.item.item_type, noti.item.id);
				if (staticInfo != null)
				{
					// Grade, level and quality come from the post's item, not from the static
					// data.
					m_EquipIcon.SetData(staticInfo as EquipItemBase, "Normal");
					m_EquipIcon.SetGradeStar(noti.item.grade);
					m_EquipIcon.SetItemLV(noti.item.level);
					m_EquipIcon.SetFrameSprite(noti.item.quality);
					goodsName = staticInfo.Name;
				}
			}
			else if (noti.item.item_type == "Ally")
			{
				m_CharIcon.gameObject.SetActive(true);
				AllyCharacterInfo allyInfo = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(noti.item.id);
				if (allyInfo != null)
				{
					m_CharIcon.SetAlly(allyInfo);
					goodsName = allyInfo.Name;
				}
			}
			else
			{
				// Unknown item types are only logged and show no icon.
				A2X.LogError(noti.item.item_type);
			}
		}
		else if (noti.goods_type == "Gold")
		{
			m_MaterialIcon.gameObject.SetActive(true);
			goodsName = LM.Tr("KEY_Gold");
			goodsAmount = noti.gold;
			m_MaterialIcon.SetData(noti.goods_type, noti.gold);
		}
		else if (noti.goods_type == "Crystal")
		{
			m_MaterialIcon.gameObject.SetActive(true);
			goodsName = LM.Tr("KEY_Crystal");
			goodsAmount = noti.crystal;
			m_MaterialIcon.SetData(noti.goods_type, noti.crystal);
		}
		else if (noti.goods_type == "CashCrystal")
		{
			// CashCrystal reads the same crystal field and label as Crystal; only the goods_type
			// passed to the icon differs.
			m_MaterialIcon.gameObject.SetActive(true);
			goodsName = LM.Tr("KEY_Crystal");
			goodsAmount = noti.crystal;
			m_MaterialIcon.SetData(noti.goods_type, noti.crystal);
		}
		else if (noti.goods_type == "FriendPoint")
		{
			m_MaterialIcon.gameObject.SetActive(true);
			goodsName = LM.Tr("KEY_Friendship");
			goodsAmount = noti.friend_point;
			m_MaterialIcon.SetData(noti.goods_type, noti.friend_point);
		}
		else if (noti.goods_type == "ElitePoint")
		{
			m_MaterialIcon.gameObject.SetActive(true);
			goodsName = LM.Tr("KEY_ShopElitePoint");
			goodsAmount = noti.elite_point;
			m_MaterialIcon.SetData(noti.goods_type, noti.elite_point);
		}
		// Most types below put a translated tag in parentheses and add a MetaData string, which
		// falls back to empty when the key or MetaData is absent.
		string label = string.Empty;
		if (noti.type == "Event")
		{
			string eventTitle = string.Empty;
			if (noti.MetaData != null && noti.MetaData.ContainsKey("title"))
			{
				eventTitle = noti.MetaData.GetString("title");
			}
			label = $"({LM.Tr("KEY_Event")}) {eventTitle}";
		}
		else if (noti.type == "Help")
		{
			string helperName = string.Empty;
			if (noti.MetaData != null && noti.MetaData.ContainsKey("name"))
			{
				helperName = noti.MetaData.GetString("name");
			}
			label = $"({LM.Tr("KEY_Help")}) {helperName}";
		}
		else if (noti.type == "Buy")
		{
			label = $"({LM.Tr("KEY_BuyedGoods")})";
		}
		else if (noti.type == "MonthlyCard")
		{
			if (noti.MetaData != null)
			{
				// With MetaData present, the label renders as the tag, then dailys, then ×amount,
				// e.g. tag 30 ×100 inside parentheses.
				int dailys = noti.MetaData.GetInt("dailys");
				int amount = noti.MetaData.GetInt("amount");
				label = $"({LM.Tr("KEY_MonthlyCard")} {dailys} ×{amount})";
			}
			else
			{
				label = $"({LM.Tr("KEY_MonthlyCard")})";
			}
		}
		else if (noti.type == "Quest")
		{
			label = $"({LM.Tr("KEY_Quest")}) {noti.desc}";
		}
		else if (noti.type == "Reward")
		{
			label = $"({"Reward"})";
		}
		else if (noti.type == "Invenfull" || noti.type == "ShopInvenfull")
		{
			// Looks up the item name in the table for its item type. Goods other than Item leave
			// the name empty.
			string itemName = string.Empty;
			if (noti.goods_type == "Item")
			{
				if (noti.item.item_type == "Material")
				{
					MaterialInfo materialInfo2 = GameData_EX<MaterialData, MaterialInfo>.GetData(noti.item.id);
					if (materialInfo2 != null)
					{
						itemName = materialInfo2.Name;
					}
				}
				else if (noti.item.item_type == "Weapon")
				{
					WeaponInfo weaponInfo = GameData_EX<WeaponData, WeaponInfo>.GetData(noti.item.id);
					if (weaponInfo != null)
					{
						itemName = weaponInfo.Name;
					}
				}
				else if (noti.item.item_type == "Armor")
				{
					ArmorInfo armorInfo = GameData_EX<ArmorData, ArmorInfo>.GetData(noti.item.id);
					if (armorInfo != null)
					{
						itemName = armorInfo.Name;
					}
				}
				else if (noti.item.item_type == "Accessory")
				{
					AccessoryInfo accessoryInfo = GameData_EX<AccessoryData, AccessoryInfo>.GetData(noti.item.id);
					if (accessoryInfo != null)
					{
						itemName = accessoryInfo.Name;
					}
				}
				else
				{
					A2X.LogError(noti.item.item_type);
				}
			}
			// ShopInvenfull uses the shop tag and Invenfull uses the inventory-shortage tag, both
			// followed by the item name.
			label = ((!(noti.type == "ShopInvenfull")) ? ("(" + LM.Tr("KEY_InvenShortage") + ") " + itemName) : ("(" + LM.Tr("KEY_Shop") + ") " + itemName));
		}
		else if (noti.type == "Achievement")
		{
			string achievementName = string.Empty;
			if (noti.MetaData != null && noti.MetaData.ContainsKey("name"))
			{
				achievementName = noti.MetaData.GetString("name");
			}
			label = $"({LM.Tr("KEY_Achievement")}) {achievementName}";
		}
		else if (noti.type == "AD")
		{
			label = LM.Tr("KEY_VidioReward");
		}
		else if (noti.type == "CS")
		{
			string csMessage = string.Empty;
			if (noti.MetaData != null && noti.MetaData.ContainsKey("message"))
			{
				csMessage = noti.MetaData.GetString("message");
			}
			label = $"({LM.Tr("KEY_Event")}) {csMessage}";
		}
		else if (noti.type == "DailyReward")
		{
			string dailyMessage = string.Empty;
			if (noti.MetaData != null && noti.MetaData.ContainsKey("message"))
			{
				dailyMessage = noti.MetaData.GetString("message");
			}
			label = $"({LM.Tr("KEY_DailyRewardPost")}) {dailyMessage}";
		}
		else if (noti.type == "EliteEnemyKill")
		{
			string killMessage = string.Empty;
			if (noti.MetaData != null && noti.MetaData.ContainsKey("message"))
			{
				killMessage = noti.MetaData.GetString("message");
			}
			label = $"({LM.Tr("KEY_EliteEnemyKillPost")}) {killMessage}";
		}
		else if (noti.type == "FirstReward")
		{
			// Without MetaData, FirstReward and RankUpReward leave the description empty.
			if (noti.MetaData != null)
			{
				label = LM.Tr("KEY_FirstReward");
			}
		}
		else if (noti.type == "RankUpReward")
		{
			if (noti.MetaData != null)
			{
				label = LM.Tr("KEY_RankUpReward");
			}
		}
		else if (noti.MetaData != null && noti.MetaData.ContainsKey("message"))
		{
			// Unlisted types show MetaData's message when present, otherwise the raw type string.
			label = noti.MetaData.GetString("message");
		}
		else
		{
			label = noti.type;
		}
		m_desc.text = label;
		m_lblTimeLimit.text = timeLimitText;
		// The title is empty without a goods name. With a set amount it is name×amount (Gold 500
		// gives name×500), otherwise just the name.
		if (goodsName.IsNullOrEmpty())
		{
			label = string.Empty;
		}
		else if (goodsAmount > 0)
		{
			label = $"{goodsName}×{goodsAmount.ToString()}";
		}
		else
		{
			label = goodsName;
		}
		m_title.text = label;
	}
}
