/*
 * Builds the purchase confirmation for a monthly cash product, which lists two item rows and a
 * price. Pop loads the prefab and calls SetData, which reads the product through CashProductData
 * using the shop entry's product_id. SetData fills the title and message, derives the second row
 * from a game variable, and chooses between a single price label and a before-and-after pair. The
 * depth is raised only when an owner is given; otherwise it is left as AddUI placed it.
 */
using UnityEngine;

public class PopPriceConfirmMonthly : A2X_PopupBase {
	
	/// <summary>
	/// Action run by OnOK after the popup is closed.
	/// </summary>
	System.Action _okFunc = null;
	
	public UILabel m_lblTitle;
	public UILabel m_lblMsg;
	
	public UISprite	m_sprIcon1;
	public UILabel m_lblCount1;
	public UILabel m_lblDesc1;
	
	public UISprite	m_sprIcon2;
	public UILabel m_lblCount2;
	public UILabel m_lblDesc2;
	
	public UILabel m_lblPrice;
	public UILabel m_lblBeforePrice;
	public UILabel m_lblAfterPrice;
	
	public UIButton m_btnOK;
	
	/// <summary>
	/// Shop entry kept from SetData; its is_first_buy and discount_rate decide the price layout.
	/// </summary>
	ShopPropertyInfo m_sInfo;
	
	public static PopPriceConfirmMonthly Pop(MonoBehaviour under, bool isCanBuy, ShopPropertyInfo sInfo, System.Action On_Ok) {
		
		PopPriceConfirmMonthly _ui = AddUI<PopPriceConfirmMonthly>("Prefabs/In_Asset/NGUI/Lobby/PopPriceConfirmMonthly");
		_ui.SetData(sInfo, On_Ok, isCanBuy);
		
		if (under != null) {
			UI_Utill.SetPanelDepthUp(under.gameObject, _ui.gameObject, 1);
		}
		
		return _ui;
	}

	void Awake () {
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	public void Close()
	{
		NGUITools.Destroy(gameObject);
	}
	
	public void OnOK()
	{		
		Close();
		
		if (_okFunc != null)
			_okFunc();
	}
	
	public void SetData(ShopPropertyInfo sInfo, System.Action On_Ok, bool isCanBuy)
	{
		_okFunc = On_Ok;
		m_sInfo = sInfo;
		
		// When the item can't be bought the OK button is disabled but the popup is still filled
		// and shown.
		if (!isCanBuy)
		{
			UI_Utill.ButtonEnable(m_btnOK, false);
		}
		
		CashProductInfo cInfo = CashProductData.GetData(sInfo.product_id);
		
		m_lblTitle.text = cInfo.Name;
		m_lblMsg.text = cInfo.Desc2;
		
		m_sprIcon1.spriteName = cInfo.Icon;
		// First row uses the first item of the product, e.g. Amount 300 gives "×300".
		m_lblCount1.text = "×" + cInfo.Items[0].Amount.ToString();
		m_lblDesc1.text = LM.Tr("KEY_ShopMothly1", cInfo.Items[0].Amount.ToString());
		
		var dailyCrystalAmount = GameVarData.GetData("DAILY_CRYSTAL_AMOUNT").Int32;
		m_sprIcon2.spriteName = cInfo.Icon;
		// Second row count is 29 times the daily amount, e.g. 50 gives "×1450"; its description
		// receives the daily amount itself.
		m_lblCount2.text = "×" + 29 * dailyCrystalAmount;
		m_lblDesc2.text = LM.Tr("KEY_ShopMothly2", dailyCrystalAmount);
		
		var startPrice = cInfo.Prices[0].Price;
		// The before-and-after layout needs both a first purchase and a positive rate; otherwise
		// only the plain price label is shown.
		if (m_sInfo.is_first_buy && m_sInfo.discount_rate > 0)
		{
			m_lblBeforePrice.gameObject.SetActive(true);
			m_lblPrice.gameObject.SetActive(false);
			
			m_lblBeforePrice.text = CashProductPriceInfo.GetPriceStr(startPrice);
			// After-price is the start price scaled by discount_rate percent, e.g. 10000 at rate
			// 80 gives 8000 before formatting.
			m_lblAfterPrice.text = CashProductPriceInfo.GetPriceStr(startPrice * m_sInfo.discount_rate / 100f);
			// Appends the rate in red using NGUI colour markup, e.g. "80OFF" on a new line under
			// the description.
			m_lblMsg.text += "\n[ff0000]" + m_sInfo.discount_rate + "OFF[-]";
		}
		else
		{
			m_lblBeforePrice.gameObject.SetActive(false);
			m_lblPrice.gameObject.SetActive(true);
			m_lblPrice.text = CashProductPriceInfo.GetPriceStr(startPrice);
		}
	}
}
