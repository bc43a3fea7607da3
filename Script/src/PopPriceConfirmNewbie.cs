/*
 * Confirmation popup for a newbie package that splits the package contents across two grids. It
 * reuses every field and the OK and close flow of PopPriceConfirmPackage, and only replaces Pop
 * and SetData. SetData fills the title, sale-limit text, level limit and price the same way the
 * base does. It then clones one row per product item, placing items flagged SupplyDays in the
 * second grid and all others in the first. Both grids are laid out one frame later, once the new
 * rows exist.
 */
using UnityEngine;

public class PopPriceConfirmNewbie : PopPriceConfirmPackage 
{	
	/// <summary>
	/// Grid that receives the rows for items flagged SupplyDays.
	/// </summary>
	public UIGrid m_gridGoods2;
		
	/// <summary>
	/// Declared with new, so it hides the base Pop; calling it through PopPriceConfirmPackage loads
	/// the package prefab instead of this one.
	/// </summary>
	public static new PopPriceConfirmNewbie Pop(MonoBehaviour under, bool isCanBuy, ShopPropertyInfo sInfo, System.Action On_Ok) {
		
		PopPriceConfirmNewbie _ui = AddUI<PopPriceConfirmNewbie>("Prefabs/In_Asset/NGUI/Lobby/PopPriceConfirmNewbie", false);
		_ui.SetData(sInfo, On_Ok, isCanBuy);
		
		if (under != null) {
			UI_Utill.SetPanelDepthUp(under.gameObject, _ui.gameObject, 1);
		}
		
		return _ui;
	}
	
	public override void SetData(ShopPropertyInfo sInfo, System.Action On_Ok, bool isCanBuy) {
		_okFunc = On_Ok;
		
		if (!isCanBuy) {
			UI_Utill.ButtonEnable(m_btnOK, false);
		}
		
		CashProductInfo cInfo = CashProductData.GetData(sInfo.product_id);
		var salePrice = cInfo.Prices[0].Price;
		
		m_sInfo = sInfo;
		m_sprIcon.spriteName = cInfo.Icon;
		m_lblTitle.text = cInfo.Name;		
		m_lblMsg.text = cInfo.Desc2;
		
		// LimitedSale picks the limit text; an unknown or empty value leaves the label blank.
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
			// DateTime.Parse throws if StartDate or EndDate can't be parsed, which stops the rest
			// of SetData.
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
		
		// The level label is hidden only when both bounds are 0; otherwise its text is set and its
		// active state is left as the prefab has it.
		if (cInfo.LevelMin == 0 && cInfo.LevelMax == 0) {
			m_lblLimitLevel.gameObject.SetActive(false);
		}
		else {			
			m_lblLimitLevel.text = LM.Tr("KEY_BuyLevelLimit", cInfo.LevelMin, cInfo.LevelMax);
		}
		
		if (m_sInfo.is_first_buy && m_sInfo.discount_rate > 0)
		{
			m_lblBeforePrice.gameObject.SetActive(true);
			m_lblPrice.gameObject.SetActive(false);
			
			m_lblBeforePrice.text = CashProductPriceInfo.GetPriceStr(salePrice);
			m_lblAfterPrice.text = CashProductPriceInfo.GetPriceStr(salePrice * m_sInfo.discount_rate / 100f);
			m_lblMsg.text += "\n[ff0000]" + m_sInfo.discount_rate + "OFF[-]";
		}
		else
		{
			m_lblBeforePrice.gameObject.SetActive(false);
			m_lblPrice.gameObject.SetActive(true);
			m_lblPrice.text = CashProductPriceInfo.GetPriceStr(salePrice);
		}
		
		// The template row is hidden so that only its clones appear in the grids.
		m_lblProductTemplate.gameObject.SetActive(false);
		for (int i = 0; i < cInfo.Items.Count; i++) 
		{						
			var obj = default(GameObject);
			if (cInfo.Items[i].SupplyDays)
			{
				obj = NGUITools.AddChild(m_gridGoods2.gameObject, m_lblProductTemplate.gameObject);
			}
			else
			{
				obj = NGUITools.AddChild(m_gridGoods.gameObject, m_lblProductTemplate.gameObject);
			}
			obj.SetActive(true);
			var lblProduct = obj.GetComponent<UILabel>();
			var sprProduct = obj.transform.FindChild("SpriteProduct").GetComponent<UISprite>();
			// The size dummy is moved under each new row in turn, so after the loop it sits under
			// the last row created.
			m_goSizeDummy.transform.parent = obj.transform;
			m_goSizeDummy.transform.localPosition = Vector3.zero;
			
			ProductItemInfo pInfo = cInfo.Items[i];
			ItemBase item = null;
			// Rows whose SubType and Type match none of these branches keep the template's text
			// and sprite.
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
			
			if (cInfo.Items[i].SupplyDays) 
			{
				// Items that supply daily adds an ordinal built from LimitedValue to the text
				// already set above.
				lblProduct.text += " x" + LM.Tr("KEY_OrdinalCounting", cInfo.LimitedValue);
			}            
		}
		
		// Waiting one frame lets the new children register before both grids reposition them.
		DelayedCall.onFrameCountCall(1, () => {
			m_gridGoods.Reposition();
			m_gridGoods2.Reposition();
		});
	}
}
