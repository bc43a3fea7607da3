/*
 * Shop product cards show a product's title, purchase limit, price, bonus and discount labels, and
 * handle buying it. Subclasses override SetData to fill the card and then call one of the SetPrice
 * overloads, which sets button, sold-out, bonus, discount and price labels. OnClickBuy in a
 * subclass first checks the static current lock, which clears itself one second after being set,
 * so only one buy can start in that window across all cards. Item purchases go through BuyProduct,
 * which calls SetData again after a success so the card redraws with the new quantity. Cash
 * purchases go through CheckGuestBuy, which calls the platform store only after the server check
 * succeeds.
 */
using UnityEngine;
using System.Collections.Generic;
using fastJSON;

public class ShopProductCard : MonoBehaviour {
    public UILabel m_lblTitle;
    public UILabel m_lblDesc;
    public UILabel m_lblLimit;
    public UIButton m_btnBUY;
    public UILabel m_lblPrice;
    public UILabel m_lblBeforePrice;
    public UILabel m_lblAfterPrice;
    public UILabel m_lblCantBuy;
    public UILabel m_lblBonus;
    public UILabel m_lblDiscount;
    public UISprite m_sprPriceTypeIcon;
    public UISprite m_sprPriceTypeIconBefore;
    public UISprite m_sprPriceTypeIconAfter;

    public UISprite m_sprIcon;
    /// <summary>
    /// Holds the product shown on the card: a CashProductInfo for crystal cards, a ShopItemInfo for
    /// item and elite cards; BuyProduct lowers its quantity only when it is a ShopItemInfo.
    /// </summary>
    public object m_Info;

    /// <summary>
    /// Static, so one buy lock is shared by every card instance, whatever its subclass.
    /// </summary>
    private static ShopProductCard _current = null;
    /// <summary>
    /// Setting a value logs it and schedules a reset to null one second later. While it is
    /// non-null, the subclass OnClickBuy methods return at once, which ignores repeated taps.
    /// Setting null also schedules another reset.
    /// </summary>
    protected static ShopProductCard current {
        get { return ShopProductCard._current; }
        set {
            _current = value;
            A2X.Log("ShopProductCard set : " + _current);
            // Each set schedules its own reset, so a reset from an earlier set can clear a lock
            // set less than a second ago.
            DelayedCall.delayCall(1f, () => {
                _current = null;
            });
        }
    }

    /// <summary>
    /// Sends a billing-test request for the product id and reports PurchaseOK or PurchaseFail to
    /// onResult. The wait indicator is hidden whatever the result.
    /// </summary>
    public static void testBuy(CashProductInfo cInfo, System.Action<PurchaseResult> onResult) {
        ClientNet.webServer.REQ_BillingTest(cInfo.Id, (rcode, json) => {
            WaitPrgs.hide();

            if (rcode == 0) {
                PopItemGetList p = PopItemGetList.pop(LM.Tr("KEY_BuyedGoods"), NGUIScene.guiRoot, true);
                // Shows the granted goods from the response in a popup attached to the GUI root.
                p.SetDataAndRecv(json, null);

                // account
                JsonData act = json.GetObject("account");
                // The account block is optional here; the player account is updated only when the
                // response has one.
                if (act != null)
                    PlayerHeros.Account.SetData(act, true);

                if (onResult != null) {
                    onResult(PurchaseResult.PurchaseOK);
                    // Clearing the captured callback means that, if this response handler runs a
                    // second time, onResult does not fire again.
                    onResult = null;
                }
            } else {
                if (onResult != null) {
                    onResult(PurchaseResult.PurchaseFail);
                    onResult = null;
                }
            }
        });
    }

    /// <summary>
    /// Asks the server whether the product may be bought. Only on a zero result does it start the
    /// platform in-app payment, which receives onResult. On a non-zero result it returns without
    /// calling onResult, so the caller hears nothing.
    /// </summary>
    public static void CheckGuestBuy(CashProductInfo cInfo, System.Action<PurchaseResult> onResult = null) {
        System.Action mf = () => {
            ClientNet.webServer.REQ_BillingCheck(cInfo.Id, (rcode, data) => {
                if (rcode != 0) 
                    return;
                PlatformServiceInst.GetIAP().RequestPayment(cInfo, onResult);
            });
        };
        mf();
    }

    void Awake()
    {
        // Both labels start hidden; SetPrice shows them only when a bonus or first-buy discount
        // applies.
        m_lblBonus.gameObject.SetActive(false);
        m_lblDiscount.gameObject.SetActive(false);
    }
    public virtual void OnClickCard()
    {
    }
    public virtual void OnClickBuy()
    {
    }
    public virtual void SetData(ShopPropertyInfo sInfo)
    {
    }
    public virtual void SetData(ShopItemInfo sInfo)
    {
    }
    /// <summary>
    /// Maps the product's limit type to a localized "one per ..." label; an unknown type or null
    /// gives an empty label.
    /// </summary>
    public virtual void SetLimit(string type)
    {
        if (type == "Account")
        {
            m_lblLimit.text = LM.Tr("KEY_OnePerAccount");
        }
        else if (type == "Month")
        {
            m_lblLimit.text = LM.Tr("KEY_OnePerMonth");
        }
        else if (type == "Daily")
        {
            m_lblLimit.text = LM.Tr("KEY_OnePerDay");
        }
        else if (type == "Period")
        {
            m_lblLimit.text = LM.Tr("KEY_OnePerInDur");
        }
        else
        {
            m_lblLimit.text = string.Empty;
        }
    }

    /// <summary>
    /// Returns the first price entry that matches the currency group, or null when none matches.
    /// For example, with Prices [FriendPoint 10, Crystal 50], isFriend true gives the FriendPoint
    /// entry and isFriend false gives Crystal 50.
    /// </summary>
    public static ProductPriceInfo GetPrice(ProductInfo pInfo, bool isFriend)
    {
        ProductPriceInfo price=null;
        for (int i = 0; i < pInfo.Prices.Count; ++i)
        {
            if (isFriend)
            {
                if (pInfo.Prices[i].Type == "FriendPoint")
                {
                    price = pInfo.Prices[i];
                    break;
                }
            }
            else
            {
                if (isFriend == false)
                {
                    if (pInfo.Prices[i].Type != "FriendPoint")
                    {
                        price = pInfo.Prices[i];
                        break;
                    }
                }
            }
        }
        return price;
    }

    public void SetPrice(CashProductInfo pInfo, ShopItemInfo sInfo, Dalsanex.Net.Constants.ItemQualitys quality, string payType) {
        // Only disables buying at zero or less. A positive quantity does not turn the button back
        // on, so the caller's SetData must enable it first.
        if (sInfo.quantity <= 0) {
            m_btnBUY.gameObject.SetActive(false);
            m_lblCantBuy.gameObject.SetActive(true);
            m_lblCantBuy.text = LM.Tr("KEY_SoldOut");
        }

        int bonus = 0; 
        // Bonus for new buyers, keyed by product id.
        var promap = GameEventManager.GetProductNewBuyBonusInfos();
        if (promap.ContainsKey(sInfo.product_id))
        {
            bonus = promap[sInfo.product_id].Bonus;
            m_lblBonus.gameObject.SetActive(true);
            m_lblBonus.text = "+" + bonus;
        }
        else
        {
            m_lblBonus.gameObject.SetActive(false);
        }
        // This buy-bonus check runs after the new-buy check and always sets the label's visibility
        // again. Its result is what stays shown: the Crystal reward amount, or a hidden label when
        // the product has no entry or no Crystal reward.
        var proBuyBonus = GameEventManager.GetProductBuyBonusInfos();
        if (proBuyBonus.ContainsKey(sInfo.product_id))
        {
            GameEventManager.ProductBonusMeta.reward reward = proBuyBonus[sInfo.product_id].Rewards.Find(r => r.Type == "Crystal");
            if (reward != null)
            {
                m_lblBonus.gameObject.SetActive(true);
                m_lblBonus.text = "+" + reward.Amount;
            }
            else
            {
                m_lblBonus.gameObject.SetActive(false);
            }
        }
        else
        {
            m_lblBonus.gameObject.SetActive(false);
        }
        m_lblDiscount.gameObject.SetActive(false);
        m_lblBeforePrice.gameObject.SetActive(false);
        m_lblPrice.gameObject.SetActive(true);
        // Uses the first price entry only, formatted as a cash price string.
        float amount = pInfo.Prices[0].Price;
        m_lblPrice.text = CashProductPriceInfo.GetPriceStr(amount);
    }

    public void SetPrice(ProductInfo pInfo, ShopItemInfo sInfo, Dalsanex.Net.Constants.ItemQualitys quality, string payType)
    {
        // The displayed number comes from ProductInfo.GetPrice for the given pay type and quality,
        // while pp only supplies the currency type used for the icon.
        int price = ProductInfo.GetPrice(pInfo, payType, quality);
        ProductPriceInfo pp = pInfo.GetPriceInfo(payType);
        // Same sold-out handling as the cash overload: the button is only hidden here, never
        // shown.
        if (sInfo.quantity <= 0)
        {
            m_btnBUY.gameObject.SetActive(false);
            m_lblCantBuy.gameObject.SetActive(true);
            m_lblCantBuy.text = LM.Tr("KEY_SoldOut");
        }

        int bonus = 0;
        var promap = GameEventManager.GetProductNewBuyBonusInfos();
        if (promap.ContainsKey(sInfo.product_id))
        {
            bonus = promap[sInfo.product_id].Bonus;
            m_lblBonus.gameObject.SetActive(true);
            m_lblBonus.text = "+" + bonus;
        }
        else
        {
            m_lblBonus.gameObject.SetActive(false);
        }
        var proBuyBonus = GameEventManager.GetProductBuyBonusInfos();
        if (proBuyBonus.ContainsKey(sInfo.product_id))
        {
            GameEventManager.ProductBonusMeta.reward reward = proBuyBonus[sInfo.product_id].Rewards.Find(r => r.Type == "Crystal");
            if (reward != null)
            {
                m_lblBonus.gameObject.SetActive(true);
                m_lblBonus.text = "+" + reward.Amount;
            }
            else
            {
                m_lblBonus.gameObject.SetActive(false);
            }
        }
        else
        {
            m_lblBonus.gameObject.SetActive(false);
        }
        m_lblDiscount.gameObject.SetActive(false);
        // When the product has no price for payType, the price label and icon keep whatever they
        // showed before.
        if (pp != null)
        {
            // Type comparisons are case-insensitive. Types other than crystal or gold leave the
            // icon sprite unchanged.
            if (pp.Type.ToLower() == "crystal" && m_sprPriceTypeIcon != null)
            {
                m_sprPriceTypeIcon.spriteName = "icon_crystal";
            }
            else if (pp.Type.ToLower() == "gold" && m_sprPriceTypeIcon != null)
            {
                m_sprPriceTypeIcon.spriteName = "icon_gold";
            }

            m_lblBeforePrice.gameObject.SetActive(false);
            m_lblPrice.gameObject.SetActive(true);
            // A cash-typed price is logged as an error and the price text is not updated.
            if (pp.Type.ToLower() == "cash") {
                A2X.LogError("not cash product!");
            } else {
                m_lblPrice.text = "×" + price.ToString();
            }
        }
    }
    public void SetPrice(ProductPriceInfo info, ShopPropertyInfo sInfo)
    {
        // Maps the server sale status to the button and the "can't buy" label. A status outside
        // these four leaves both as they are.
        if(sInfo.product_status == "Standby")
        {
            m_btnBUY.gameObject.SetActive(false);
            m_lblCantBuy.gameObject.SetActive(true);
            m_lblCantBuy.text = LM.Tr("KEY_Standby");
        }
        else if (sInfo.product_status == "Sale")
        {
            m_btnBUY.gameObject.SetActive(true);
            m_lblCantBuy.gameObject.SetActive(false);
        }
        else if (sInfo.product_status == "Stop")
        {
            m_btnBUY.gameObject.SetActive(false);
            m_lblCantBuy.gameObject.SetActive(true);
            m_lblCantBuy.text = LM.Tr("KEY_SoldOut");
        }
        else if (sInfo.product_status == "Prohibition")
        {
            m_btnBUY.gameObject.SetActive(false);
            m_lblCantBuy.gameObject.SetActive(true);
            m_lblCantBuy.text = LM.Tr("KEY_SaleProhibition");
        }

        int bonus = 0;
        var promap = GameEventManager.GetProductNewBuyBonusInfos();
        if (promap.ContainsKey(sInfo.product_id))
        {
            bonus = promap[sInfo.product_id].Bonus;
            m_lblBonus.gameObject.SetActive(true);
            m_lblBonus.text = "+"+bonus;
        }
        else
        {
            m_lblBonus.gameObject.SetActive(false);
        }
        var proBuyBonus = GameEventManager.GetProductBuyBonusInfos();
        if (proBuyBonus.ContainsKey(sInfo.product_id))
        {
            GameEventManager.ProductBonusMeta.reward reward = proBuyBonus[sInfo.product_id].Rewards.Find(r => r.Type == "Crystal");
            if (reward != null)
            {
                m_lblBonus.gameObject.SetActive(true);
                m_lblBonus.text = "+" + reward.Amount;
            }
            else
            {
                m_lblBonus.gameObject.SetActive(false);
            }
        }
        else
        {
            m_lblBonus.gameObject.SetActive(false);
        }

        // The discount display applies only to a first purchase with a positive rate. The before
        // and after labels replace the plain price label.
        if (sInfo.is_first_buy && sInfo.discount_rate>0)
        {
            m_lblDiscount.gameObject.SetActive(true);
            m_lblDiscount.text = "%" + sInfo.discount_rate;
            m_lblBeforePrice.gameObject.SetActive(true);
            m_lblPrice.gameObject.SetActive(false);
            if (info.Type.ToLower() == "cash")
            {
                A2X.LogError("not cash product!");
            }
            else
            {
                m_lblBeforePrice.text = "×" + info.Price.ToString();
                // Truncated to an int: Price 300 with rate 30 shows 90, and Price 155 with rate 30
                // gives 46.5, shown as 46.
                m_lblAfterPrice.text = "×" + (int)(info.Price * sInfo.discount_rate / 100f);
            }
        }
        else
        {
            m_lblDiscount.gameObject.SetActive(false);
            // The currency icon is only set on the undiscounted path; the discounted path leaves
            // it as it was.
            if (info.Type.ToLower() == "crystal" && m_sprPriceTypeIcon != null)
            {
                m_sprPriceTypeIcon.spriteName = "icon_crystal";
            }
            else if(info.Type.ToLower() == "gold" && m_sprPriceTypeIcon != null)
            {
                m_sprPriceTypeIcon.spriteName = "icon_gold";
            }
            m_lblBeforePrice.gameObject.SetActive(false);
            m_lblPrice.gameObject.SetActive(true);
            if (info.Type.ToLower() == "cash")
            {
                A2X.LogError("not cash product!");
            }
            else
            {
                m_lblPrice.text = "×" + info.Price.ToString();
            }
        }
    }
    /// <summary>
    /// Same status, bonus and discount logic as the ProductPriceInfo overload, but prices are
    /// formatted as cash strings and the result is not truncated.
    /// </summary>
    public void SetPrice(CashProductPriceInfo info, ShopPropertyInfo sInfo)
    {
        if (sInfo.product_status == "Standby")
        {
            m_btnBUY.gameObject.SetActive(false);
            m_lblCantBuy.gameObject.SetActive(true);
            m_lblCantBuy.text = LM.Tr("KEY_Standby");
        }
        else if (sInfo.product_status == "Sale")
        {
            m_btnBUY.gameObject.SetActive(true);
            m_lblCantBuy.gameObject.SetActive(false);
        }
        else if (sInfo.product_status == "Stop")
        {
            m_btnBUY.gameObject.SetActive(false);
            m_lblCantBuy.gameObject.SetActive(true);
            m_lblCantBuy.text = LM.Tr("KEY_SoldOut");
        }
        else if (sInfo.product_status == "Prohibition")
        {
            m_btnBUY.gameObject.SetActive(false);
            m_lblCantBuy.gameObject.SetActive(true);
            m_lblCantBuy.text = LM.Tr("KEY_SaleProhibition");
        }

        int bonus = 0;
        var promap = GameEventManager.GetProductNewBuyBonusInfos();
        if (promap.ContainsKey(sInfo.product_id))
        {
            bonus = promap[sInfo.product_id].Bonus;
            m_lblBonus.gameObject.SetActive(true);
            m_lblBonus.text = "+" + bonus;
        }
        else
        {
            m_lblBonus.gameObject.SetActive(false);
        }
        var proBuyBonus = GameEventManager.GetProductBuyBonusInfos();
        if (proBuyBonus.ContainsKey(sInfo.product_id))
        {
            GameEventManager.ProductBonusMeta.reward reward = proBuyBonus[sInfo.product_id].Rewards.Find(r => r.Type == "Crystal");
            if (reward != null)
            {
                m_lblBonus.gameObject.SetActive(true);
                m_lblBonus.text = "+" + reward.Amount;
            }
            else
            {
                m_lblBonus.gameObject.SetActive(false);
            }
        }
        else
        {
            m_lblBonus.gameObject.SetActive(false);
        }

        if (sInfo.is_first_buy && sInfo.discount_rate > 0)
        {
            m_lblDiscount.gameObject.SetActive(true);
            m_lblDiscount.text = "%" + sInfo.discount_rate;
            m_lblBeforePrice.gameObject.SetActive(true);
            m_lblPrice.gameObject.SetActive(false);
            float amount = info.Price;
            m_lblBeforePrice.text = CashProductPriceInfo.GetPriceStr(amount);
            // For example, amount 1200 with rate 50 gives 600, passed as a float to GetPriceStr.
            m_lblAfterPrice.text = CashProductPriceInfo.GetPriceStr((float)(amount * sInfo.discount_rate) / 100f);
        }
        else
        {
            m_lblDiscount.gameObject.SetActive(false);
            if (info.Type.ToLower() == "crystal" && m_sprPriceTypeIcon != null)
            {
                m_sprPriceTypeIcon.spriteName = "icon_crystal";
            }
            else if (info.Type.ToLower() == "gold" && m_sprPriceTypeIcon != null)
            {
                m_sprPriceTypeIcon.spriteName = "icon_gold";
            }
            m_lblBeforePrice.gameObject.SetActive(false);
            m_lblPrice.gameObject.SetActive(true);
            float amount = info.Price;
            m_lblPrice.text = CashProductPriceInfo.GetPriceStr(amount);
        }
    }

    /// <summary>
    /// Sends a shop purchase request for the product id and index in the given category. On a
    /// non-zero result it returns without calling onRecv.
    /// </summary>
    protected void BuyProduct(string category, string pid, int idx, System.Action onRecv) {
        ClientNet.webServer.REQ_ShopBuy(category, pid, idx, (int rcode, JsonData data) => {
            if (rcode != 0)
                return;

            // quantity
            if (m_Info is ShopItemInfo) {
                ((ShopItemInfo)m_Info).quantity--;
                // Calls the subclass SetData again so the remaining count and sold-out state
                // reflect the decrement; at zero, SetPrice hides the buy button.
                SetData(m_Info as ShopItemInfo);
            }

            // The response says whether the goods go to the mailbox or are granted now; the two
            // branches build the UI differently.
            bool sended = data.GetBool("is_send_mail");
            if (sended) {
                PopTitleMsgBox.Pop(string.Empty, LM.Tr("KEY_BuySendByPost"), PopTitleMsgBox.MT_OK);

                // items
                List<System.Object> itemList = new List<System.Object>();
                string[] names = new string[] { "items", "list" };
                // Collects entries under "items" and "list" in the response into itemList, which
                // the loop below adds to local state.
                PopItemGetList.MakeItemList(data, names, ref itemList, true);
                // account
                JsonData act = data.GetObject("account");
                // In this branch the account is updated before onRecv runs.
                PlayerHeros.Account.SetData(act, true);

                // update
                for (int i = 0; i < itemList.Count; ++i) {
                    // Inventory items and allies are added locally; other entry types are ignored.
                    if (itemList[i] is InvenItem)
                        PlayerInventory.AddItem(itemList[i] as InvenItem, false);
                    else if (itemList[i] is CAlly)
                        PlayerAllyCharacterList.Add(itemList[i] as CAlly, true);
                }
                if (onRecv != null) onRecv();
            } else {
                // items
                JsonData lData = data.GetObject("list");
                // The popup is attached to the nearest A2X_UI_Base above the card, so a card
                // must sit under one.
                PopItemGetList p = PopItemGetList.pop(LM.Tr("KEY_BuyedGoods"), UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject).gameObject, true);
                // Here onRecv runs before the account update below, so a callback that reads
                // account values sees the state from before the purchase.
                p.SetDataAndRecv(data, null);
                if (onRecv != null) onRecv();

                // account
                JsonData act = data.GetObject("account");
                PlayerHeros.Account.SetData(act, true);
            }
        });
    }
}
