/*
 * Elite-shop tab list that fills ShopProductCardElitePoint rows, shows the elite shop description,
 * and lets the player pay crystals to renew the EliteShop stock. The cost depends on
 * m_nRefreshStep, which SetRefreshInfo updates from each renew response together with the
 * next-renewal countdown.
 */
using UnityEngine;
using System;
using fastJSON;

public class ShopProductListElitePoint : ShopProductList
{
    public UILabel m_lblRemainSec;

    /// <summary>
    /// Renewal step used to look up the cost; it stays 1 until a response supplies next_renew_step.
    /// </summary>
    int m_nRefreshStep = 1;

    public override void OnUpdateItem(int index, GameObject go)
    {
        if (m_List.Count == 0) return;

        var card = go.GetComponent<ShopProductCardElitePoint>();
        var ci = (ShopItemInfo)m_List[index];

        card.SetData(ci);
    }

    public void OnClickRenew()
    {
        int price = ShopRenewPayData.Get(m_nRefreshStep).Cost;
        var popup = PopPriceConfirm.Pop(UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject), LM.Tr("KEY_EliteShopRefresh"), () =>
        {
            string storeType = "EliteShop";
            // On success the account is updated when present. The products object then rebuilds
            // the list as a renew and provides the next renewal time and step.
            ClientNet.webServer.REQ_ShopRenew(storeType, (rcode, data) =>
            {
                if (rcode == (int)RecvCode.RCODE_OK)
                {
                    if (data.ContainsKey("account"))
                    {
                        PlayerHeros.Account.SetData(data.GetObject("account"));
                    }
                    JsonData datalist = data.GetObject("products");
                    OnRecv(true, storeType, rcode, datalist);
                    SetRefreshInfo(datalist);
                }
            });
        });
        popup.SetOkButtonLabel(LM.Tr("KEY_RefreshList"));
        popup.SetPrice(LM.Tr("KEY_RefreshCost") + ":", price, "Crystal");
    }

    public void OnClickDesc()
    {
        PopDescMsgBox.Pop(UI_Utill.GetComponentToParent<A2X_UI_Base>(gameObject), LM.Tr("KEY_ShopElitePoint"));
    }

    public void SetRefreshInfo(JsonData j)
    {
        DateTime nextTime = DateTime.Parse(j.GetString("next_renew_time"));
        TimeSpan remainTime = nextTime.Subtract(DateTime.Now);

        string txt = "00:00";
        // Shows hours and minutes left, so 5 h 12 min gives 5:12; a renewal time already passed
        // shows 00:00.
        if (remainTime.TotalSeconds > 0) txt = string.Format("{0}:{1}", remainTime.Hours, remainTime.Minutes);
        m_lblRemainSec.text = LM.Tr("KEY_NextRefresh") + " " + txt;
        // The stored step sets the price shown by the next OnClickRenew.
        m_nRefreshStep = j.GetInt("next_renew_step");
    }
}
