/*
 * Displays one costume in the shop. SetData calls Init to hide the overlays, then fills the name,
 * illustration, price and sale-period labels from a CostumeInfo and decides whether the buy button
 * stays available. SetSelected toggles the selection highlight on its own. The two static helpers,
 * a sale-season date check and a lookup of who wears a costume UID, read no card state.
 */
using UnityEngine;

public class ShopCostumeCard : BaseIcon
{
	public UITexture m_txtureIllust;

	public UITexture m_txtureBG;

	public UISprite m_sprSelected;

	public UISprite m_sprUsing;

	public UISprite m_sprTimeLimit;

	public UISprite m_sprTimeNew;

	public UISprite m_sprCantSell;

	public UILabel m_lblTitle;

	public UILabel m_lblEvent;

	public UILabel m_lblEventDur;

	public UILabel m_lblPrice;

	public UIButton m_btnBuy;

	[HideInInspector]
	public CostumeInfo m_info;

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Hides the overlays so a reused card starts blank; SetData turns back on whatever applies.
	/// </summary>
	private void Init()
	{
		m_sprTimeLimit.gameObject.SetActive(false);
		m_sprTimeNew.gameObject.SetActive(false);
		m_lblEvent.gameObject.SetActive(false);
		m_lblEventDur.gameObject.SetActive(false);
		m_sprCantSell.gameObject.SetActive(false);
		m_btnBuy.gameObject.SetActive(false);
		m_sprUsing.gameObject.SetActive(false);
		m_lblEvent.gameObject.SetActive(false);
		m_lblEventDur.gameObject.SetActive(false);
	}

	public void SetSelected(bool selected)
	{
		if (selected)
		{
			m_sprSelected.gameObject.SetActive(true);
		}
		else
		{
			m_sprSelected.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Compares calendar dates only, so a sale ending today does not count as over; SaleEnd must
	/// parse.
	/// </summary>
	public static bool isOverSaleSeason(CostumeInfo info)
	{
		System.DateTime saleEnd = System.DateTime.Parse(info.SaleEnd);
		return System.DateTime.Now.Date > saleEnd.Date;
	}

	/// <summary>
	/// Checks the player first, then the ally list, and returns null when nobody wears cosUID.
	/// </summary>
	public static CAlly GetEquipActor(string cosUID)
	{
		if (cosUID == PlayerHeros.Player.Feature.CostumeUID)
		{
			return PlayerHeros.Player;
		}
		CAlly equipActor = PlayerAllyCharacterList.AllyCharacterList.Find((CAlly ally) => ally.Feature.CostumeUID == cosUID);
		if (equipActor != null)
		{
			return equipActor;
		}
		return null;
	}

	public void SetData(CostumeInfo info)
	{
		Init();
		m_info = info;
		m_lblTitle.text = m_info.Name;
		if (info.AllyId.IsNullOrEmpty())
		{
			// No AllyId means a player costume, whose texture name gets the player's gender
			// postfix.
			m_txtureIllust.mainTexture = ResourceDB.GetTextureData(info.Icon + PlayerHeros.Player.GetGenderPostFix());
		}
		else
		{
			m_txtureIllust.mainTexture = ResourceDB.GetTextureData(info.Icon);
		}
		m_lblPrice.text = m_info.Price.ToString();
		m_btnBuy.gameObject.SetActive(true);
		m_sprUsing.gameObject.SetActive(false);
		m_lblEvent.gameObject.SetActive(false);
		if (m_info.SaleType == "Limited")
		{
			m_sprTimeLimit.gameObject.SetActive(true);
		}
		else
		{
			m_sprTimeLimit.gameObject.SetActive(false);
		}
		// Without a SaleEnd, no period is shown and the buy button set above stays active.
		if (string.IsNullOrEmpty(m_info.SaleEnd))
		{
			m_lblEventDur.gameObject.SetActive(false);
			return;
		}
		// Once SaleEnd is set, SaleStart must also be a parseable date.
		System.DateTime saleStart = System.DateTime.Parse(info.SaleStart);
		System.DateTime saleEnd = System.DateTime.Parse(info.SaleEnd);
		m_lblEventDur.gameObject.SetActive(true);
		m_lblEventDur.text = string.Format(LM.Tr("KEY_MonthDayDate", saleStart.Month, saleStart.Day));
		UILabel eventDurLabel = m_lblEventDur;
		eventDurLabel.text = eventDurLabel.text + "\n ~" + string.Format(LM.Tr("KEY_MonthDayDate", saleEnd.Month, saleEnd.Day));
		// The card is buyable only strictly between the start and end timestamps. Otherwise the
		// can't-sell mark replaces the buy button.
		if (!(saleStart < System.DateTime.Now) || !(System.DateTime.Now < saleEnd))
		{
			m_sprCantSell.gameObject.SetActive(true);
			m_btnBuy.gameObject.SetActive(false);
		}
	}
}
