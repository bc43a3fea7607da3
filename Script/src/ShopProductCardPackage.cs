/*
 * Drives a cash package card. SetData reads the CashProductData entry for the server's product and
 * sets the limit label, the buy state, the price and the icon; monthly and newbie packages are
 * special cases whose state lives on PlayerHeros.Account. A tap opens one of three price-confirm
 * popups, chosen by product id, and its OK runs the guest check and purchase with OnBillResult as
 * the handler. A successful purchase redraws this card, reloads the package list and updates the
 * account and the lobby. The newbie limit label counts down through a SecTimerUnScaled listener
 * tagged with this card, removed in SetLimit and OnDestroy.
 */
using UnityEngine;
using Facebook.Unity;
using fastJSON;

public class ShopProductCardPackage : ShopProductCard
{
    /// <summary>
    /// Sale effect created under the card the first time it shows the newbie package; after that it
    /// is only toggled.
    /// </summary>
    GameObject newbieSaleMark = null;

    void OnDestroy()
    {
        // Drops the countdown listener SetLimit may have added, so its closure stops writing to
        // this card's label once the card is destroyed.
        EventManager.removeEventListenerByTag("SecTimerUnScaled", this);
    }

    public override void OnClickCard()
    {
        OnClickBuy();
    }

    public override void OnClickBuy()
    {
        if (current != null) return;
        current = this;

        A2X.Log("ShopProductCardPackage OnClickBuy");
        var cInfo = GameData_EX<CashProductData, CashProductInfo>.GetData((m_Info as ShopPropertyInfo).product_id);

        if ((m_Info as ShopPropertyInfo).product_id == "Package_Month")
        {
            // The buy flag passed to the popup is true while the cannot-buy label is hidden, which
            // is when SetData showed the buy button.
            bool bBUY = !m_lblCantBuy.gameObject.activeSelf;
            PopPriceConfirmMonthly.Pop(UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject), bBUY, (ShopPropertyInfo)m_Info, () =>
            {
                ShopProductCard.CheckGuestBuy(cInfo, OnBillResult);
            });
        }
        else if ((m_Info as ShopPropertyInfo).product_id == "Package_Newbie")
        {
            bool bBUY = !m_lblCantBuy.gameObject.activeSelf;
            PopPriceConfirmNewbie.Pop(UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject), bBUY, (ShopPropertyInfo)m_Info, () =>
            {
                ShopProductCard.CheckGuestBuy(cInfo, OnBillResult);
            });
        }
        else
        {
            bool bBUY = !m_lblCantBuy.gameObject.activeSelf;
            PopPriceConfirmPackage.Pop(UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject), bBUY, (ShopPropertyInfo)m_Info, () =>
            {
                ShopProductCard.CheckGuestBuy(cInfo, OnBillResult);
            });
        }
    }

    protected virtual void OnBillResult(PurchaseResult r)
    {
        // Any result other than PurchaseOK leaves the card, the list and the account as they were.
        if (r == PurchaseResult.PurchaseOK)
        {
            var wInfo = m_Info as ShopPropertyInfo;
            if (wInfo != null)
            {
                // SetData redraws this card from its current info before the reloaded list
                // arrives.
                this.SetData(wInfo);

                PopShop pop = UI_Utill.GetA2XComponent<PopShop>();
                // checkCache false forces a new Package request to the server instead of reusing
                // the cached rows.
                pop.m_packageList.ReqData("Package", false, (JsonData data)=> { });
                if (LobbyUIPanel.instance != null)
                {
                    if ((m_Info as ShopPropertyInfo).product_id == "Package_Month")
                    {
                        // Marks the monthly card as owned and seeds its remaining count from the
                        // table's LimitedValue. This and the newbie branch run only while a lobby
                        // panel exists.
                        CashProductInfo cInfo = GameData_EX<CashProductData, CashProductInfo>.GetData((m_Info as ShopPropertyInfo).product_id);
                        PlayerHeros.Account.month_card.is_apply = true;
                        PlayerHeros.Account.month_card.daily_count = cInfo.LimitedValue;
                        LobbyUIPanel.instance.UpdateMonthPackage();
                    }
                    else if ((m_Info as ShopPropertyInfo).product_id == "Package_Newbie")
                    {
                        CashProductInfo cInfo = GameData_EX<CashProductData, CashProductInfo>.GetData((m_Info as ShopPropertyInfo).product_id);
                        PlayerHeros.Account.newbie_card.is_apply = true;
                        PlayerHeros.Account.newbie_card.daily_count = cInfo.LimitedValue;
                        LobbyUIPanel.instance.UpdateNewbiePackage();
                    }
                }
                // Tracked for every successful purchase, whether or not a lobby panel exists.
                AnalyticsTJ.TrackEvent("CashBuy", wInfo.product_id, wInfo.product_id, 1);
            }
        }
    }

    public override void SetData(ShopPropertyInfo sInfo)
    {
        var cInfo = GameData_EX<CashProductData, CashProductInfo>.GetData(sInfo.product_id);
        // m_Info must be set before SetLimit, because the Newbie branch there reads the product id
        // from it.
        this.m_Info = sInfo;

        if (cInfo.Id == "Package_Month")
            this.SetLimit("Month");
        else if (cInfo.Id == "Package_Newbie")
            this.SetLimit("Newbie");
        else
            this.SetLimit(cInfo.LimitedSale);
        m_lblTitle.text = cInfo.Name;
        // Appends the product id under the title when A2X.isLog() is true.
        if (A2X.isLog()) m_lblTitle.text += "\n"+cInfo.Id;
        m_lblDesc.text = cInfo.Desc;

        if (newbieSaleMark != null)
        {
            // Hidden for every product first; only the newbie branch below shows it again.
            newbieSaleMark.gameObject.SetActive(false);
        }

        if (sInfo.product_id == "Package_Month")
        {
            // The server's daily_count is copied into the account, but whether the card counts as
            // owned comes from the account's is_apply flag.
            PlayerHeros.Account.month_card.daily_count = sInfo.daily_count;
            if (LobbyUIPanel.instance != null)
            {
                LobbyUIPanel.instance.UpdateMonthPackage();
            }
            if (PlayerHeros.Account.month_card.is_apply)
            {
                this.m_btnBUY.gameObject.SetActive(false);
                this.m_lblCantBuy.gameObject.SetActive(true);
                this.m_lblDiscount.gameObject.SetActive(false);
                // An owned card shows its remaining days in place of the buy button and hides the
                // discount label.
                this.m_lblCantBuy.text = LM.Tr("KEY_PostRemainDayTime", sInfo.daily_count);
            }
            else
            {
                this.m_btnBUY.gameObject.SetActive(true);
                this.m_lblCantBuy.gameObject.SetActive(false);
                SetPrice(cInfo.Prices[0], sInfo);
            }
        }
        else if (sInfo.product_id == "Package_Newbie")
        {
            PlayerHeros.Account.newbie_card.daily_count = sInfo.daily_count;
            if (LobbyUIPanel.instance != null)
            {
                LobbyUIPanel.instance.UpdateNewbiePackage();
            }
            if (PlayerHeros.Account.newbie_card.is_apply)
            {
                this.m_btnBUY.gameObject.SetActive(false);
                this.m_lblCantBuy.gameObject.SetActive(true);
                this.m_lblDiscount.gameObject.SetActive(false);
                this.m_lblCantBuy.text = LM.Tr("KEY_PostRemainDayTime", sInfo.daily_count);
            }
            else
            {
                this.m_btnBUY.gameObject.SetActive(true);
                this.m_lblCantBuy.gameObject.SetActive(false);
                SetPrice(cInfo.Prices[0], sInfo);
            }

            // Created once from the prefab as a child of this card at its origin; later calls only
            // reactivate it.
            if (newbieSaleMark == null)
            {
                GameObject ProductEffectPrefab = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/NewbieProductEffect");
                newbieSaleMark = NGUITools.AddChild(gameObject, ProductEffectPrefab);
                newbieSaleMark.gameObject.name = "saleMark";
                newbieSaleMark.transform.localPosition = new Vector3(0.0f, -0.0f, 0.0f);
            }
            else
            {
                newbieSaleMark.gameObject.SetActive(true);
            }

        }
        else
        {
            this.m_btnBUY.gameObject.SetActive(true);
            this.m_lblCantBuy.gameObject.SetActive(false);
            SetPrice(cInfo.Prices[0], sInfo);
        }
        m_sprIcon.spriteName = cInfo.Icon;
    }

    public override void SetLimit(string type)
    {
        // Removing any earlier listener first keeps repeated SetData calls from stacking several
        // countdown handlers on the same label.
        EventManager.removeEventListenerByTag("SecTimerUnScaled", this);
        m_lblLimit.gameObject.SetActive(true);
        if (type == "Account") { m_lblLimit.text = LM.Tr("KEY_OnePerAccount_Card"); }
        else if (type == "Month") { m_lblLimit.text = LM.Tr("KEY_OnePerMonth_Card"); }
        else if (type == "Newbie")
        {
            // Once the newbie card is owned, the limit label is hidden and no countdown starts.
            if (PlayerHeros.Account.newbie_card.is_apply)
            {
                m_lblLimit.gameObject.SetActive(false);
            }
            else
            {
                var cInfo = GameData_EX<CashProductData, CashProductInfo>.GetData((m_Info as ShopPropertyInfo).product_id);
                System.DateTime cDateTime = System.DateTime.Parse(PlayerHeros.Account.created_at);
                // The deadline is account creation plus LimitedValue2 hours. For example, an
                // account created at 10:00 with LimitedValue2 of 48, checked two hours later,
                // gives remainSec 165600 (46 hours).
                System.DateTime remainTime = cDateTime.AddHours(cInfo.LimitedValue2);
                double remainSec = (remainTime - System.DateTime.Now).TotalSeconds;

                // remainSec is computed once, and each tick subtracts the seconds carried in the
                // event. The label text is first written on the first tick.
                EventManager.addEventListener("SecTimerUnScaled", (ZEvent e) =>
                {
                    int delta = (int)e._data;
                    remainSec -= delta;
                    m_lblLimit.text = UI_Utill.SecToTimeStr(remainSec, false);
                }, this);
            }

        }
        else if (type == "Daily") { m_lblLimit.text = LM.Tr("KEY_OnePerDay_Card"); }
        else if (type == "Period") { m_lblLimit.text = LM.Tr("KEY_OnePerInDur_Card"); }
        else
        {
            // Any other limit type, including null or empty, clears and hides the label.
            m_lblLimit.text = string.Empty;
            m_lblLimit.gameObject.SetActive(false);
        }
    }
}
