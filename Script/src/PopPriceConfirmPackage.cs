/*
 * Base confirmation popup for a cash package: it lists every item in the product, the sale and
 * level limits and the price, and runs a callback on OK. Pop loads the prefab and calls the
 * virtual SetData, which PopPriceConfirmNewbie overrides while sharing the protected fields.
 * SetData reads the product through CashProductData by the shop entry's product_id. It clones the
 * template row into m_gridGoods once per item and lays out the grid one frame later.
 */
using UnityEngine;

public class PopPriceConfirmPackage : A2X_PopupBase {
	
	/// <summary>
	/// Protected so the subclass SetData can store the OK action.
	/// </summary>
	protected System.Action _okFunc = null;
	
	public UISprite m_sprIcon;
	public UILabel m_lblTitle;
	public UILabel m_lblMsg;
	public UILabel m_lblLimit;
	public UILabel m_lblLimitLevel;
	public UILabel m_lblPrice;
	public UILabel m_lblBeforePrice;
	public UILabel m_lblAfterPrice;
	
	public UIGrid m_gridGoods;
	public UILabel m_lblProductTemplate;
	
	public UIButton m_btnOK;
	
	public GameObject m_goSizeDummy; //NGUI 크기조절 편의를 위한 더미 오브젝트
	
	/// <summary>
	/// Shop entry from SetData; is_first_buy and discount_rate choose the price layout.
	/// </summary>
	protected ShopPropertyInfo m_sInfo;
		
	public static PopPriceConfirmPackage Pop(MonoBehaviour under, bool isCanBuy, ShopPropertyInfo sInfo, System.Action On_Ok) {
		
		PopPriceConfirmPackage _ui = AddUI<PopPriceConfirmPackage>("Prefabs/In_Asset/NGUI/Lobby/PopPriceConfirmPackage", false);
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
		// Close is requested before the callback runs; a null action is skipped.
		Close();
		
		if (_okFunc != null)
			_okFunc();
	}
	
	/// <summary>
	/// Virtual so PopPriceConfirmNewbie can place items in two grids instead of one.
	/// </summary>
	public virtual void SetData(ShopPropertyInfo sInfo, System.Action On_Ok, bool isCanBuy) {
		_okFunc = On_Ok;
		
		// A disabled OK button still leaves the popup filled and visible.
		if (!isCanBuy) {
			UI_Utill.ButtonEnable(m_btnOK, false);
		}
		
		CashProductInfo cInfo = CashProductData.GetData(sInfo.product_id);
		
		// Only the first price entry is used.
		var salePrice = cInfo.Prices[0].Price;
		
		m_sInfo = sInfo;
		m_sprIcon.spriteName = cInfo.Icon;
		m_lblTitle.text = cInfo.Name;		
		m_lblMsg.text = cInfo.Desc2;
		
		if (cInfo.LimitedSale == "Account")
		{
			m_lblLimit.text = LM.Tr("KEY_OnePerAccount");
		}
		else if (cInfo.LimitedSale == "Month")
		{
			m_lblLimit.text = LM.Tr("KEY_OnePerMonth");
		}
		else if (cInfo.LimitedSale == "Daily")
		{
			m_lblLimit.text = LM.Tr("KEY_OnePerDay");
		}
		else if (cInfo.LimitedSale == "Period")
		{
			// DateTime.Parse throws on an unparseable date, which stops SetData before the price
			// and items are set.
			var startDate = System.DateTime.Parse(cInfo.StartDate);
			var endDate = System.DateTime.Parse(cInfo.EndDate);
			var startStr = LM.Tr("KEY_MonthDayDate", startDate.Month, startDate.Day);
			var endStr = LM.Tr("KEY_MonthDayDate", endDate.Month, endDate.Day);
			
			m_lblLimit.text = LM.Tr("KEY_OnePerInDurDetail", startStr, endStr);
		}
		else
		{
			m_lblLimit.text = string.Empty;
		}
		
		if (cInfo.LevelMin == 0 && cInfo.LevelMax == 0) {
			m_lblLimitLevel.gameObject.SetActive(false);
		}
		else {			
			m_lblLimitLevel.text = LM.Tr("KEY_BuyLevelLimit", cInfo.LevelMin, cInfo.LevelMax);
		}
		
		// Before-and-after prices show only for a first purchase with a positive rate, e.g. 10000
		// at rate 80 puts 10000 before and 8000 after.
		if (m_sInfo.is_first_buy && m_sInfo.discount_rate > 0)
		{
			m_lblBeforePrice.gameObject.SetActive(true);
			m_lblPrice.gameObject.SetActive(false);
			
			m_lblBeforePrice.text = CashProductPriceInfo.GetPriceStr(salePrice);
			m_lblAfterPrice.text = CashProductPriceInfo.GetPriceStr(salePrice * m_sInfo.discount_rate / 100f);
			// Appends the rate in red NGUI markup on a new line, e.g. "80OFF".
			m_lblMsg.text += "\n[ff0000]" + m_sInfo.discount_rate + "OFF[-]";
		}
		else
		{
			m_lblBeforePrice.gameObject.SetActive(false);
			m_lblPrice.gameObject.SetActive(true);
			m_lblPrice.text = CashProductPriceInfo.GetPriceStr(salePrice);
		}
		
		m_lblProductTemplate.gameObject.SetActive(false);
		
		for (int i = 0; i < cInfo.Items.Count; i++) 
		{						
			// Each row is a clone of the template label; its child named SpriteProduct holds the
			// icon.
			var obj = NGUITools.AddChild(m_gridGoods.gameObject, m_lblProductTemplate.gameObject);
			obj.SetActive(true);
			var lblProduct = obj.GetComponent<UILabel>();
			var sprProduct = obj.transform.FindChild("SpriteProduct").GetComponent<UISprite>();
			// The size dummy is reparented into each row and ends up under the last one.
			m_goSizeDummy.transform.parent = obj.transform;
			m_goSizeDummy.transform.localPosition = Vector3.zero;
			
			ProductItemInfo pInfo = cInfo.Items[i];
			ItemBase item = null;
			// Equipment and materials take their name and icon from static data; gold and crystal
			// use fixed icons from Common_Atlas.
			if (pInfo.SubType == "Weapon" || pInfo.SubType == "Armor" || pInfo.SubType == "Accessory")
			{
				item = ItemBase.GetStaticInfo(pInfo.SubType, pInfo.Id);
				lblProduct.text = item.Name + " x" + pInfo.Amount;			
				UI_Utill.setItemTexture(sprProduct, item, true);
			}
			else if (pInfo.SubType == "Material")
			{
				item = MaterialData.GetData(pInfo.Id);
				lblProduct.text = item.Name + " x" + pInfo.Amount;				
				UI_Utill.setTexture(sprProduct, "iconMaterial", item.Icon, true);
			}
			else if (pInfo.Type == "Gold")
			{
				lblProduct.text = LM.Tr("KEY_Gold") + " x" + pInfo.Amount;
				UI_Utill.setTexture(sprProduct, "Common_Atlas", "icon_gold", true);			
			}				
			else if (pInfo.Type == "Crystal")
			{
				lblProduct.text = LM.Tr("KEY_Crystal") + " x" + pInfo.Amount;				
				UI_Utill.setTexture(sprProduct, "Common_Atlas", "icon_crystal", true);
			}	
			
			// Daily-supply items get an ordinal suffix from LimitedValue appended to the row text.
			if (cInfo.Items[i].SupplyDays) 
			{
				lblProduct.text += " x" + LM.Tr("KEY_OrdinalCounting", cInfo.LimitedValue);
			}            
		}
		
		// Reposition waits one frame so the grid sees every new row.
		DelayedCall.onFrameCountCall(1, () => {
			m_gridGoods.Reposition();
		});
	}
}
