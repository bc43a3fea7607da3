/*
 * Shows the open-field exit result. Pop resets the static totals and requests the field inventory.
 * From the response it stores the account's gold and elite points, rebuilds the cached drop and
 * mail lists, then loads the full-screen popup. GetGold and GetElitePoint report the gain as
 * stored total minus current value, and OnDestroy later writes the totals into PlayerHeros.
 * SetReward adds boost icons for gold and experience events that still have time left, and closing
 * leaves the dungeon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalsanex.Net.Constants;
using fastJSON;
using UnityEngine;

public class PopOpenFieldExit : PopResultBase
{
    /// <summary>
    /// Static so the server callback in Pop can fill them before the popup instance exists. Each
    /// Pop call resets them to zero.
    /// </summary>
    private static int nTotalElitePoint = 0;
    private static int nTotalGold = 0;

    public UIGrid m_evIconGrid;
    public FreeFieldEventIcon m_goldEventIcon;
    public FreeFieldEventIcon m_expEventIcon;

    public static void Pop(JsonData data = null, Action<PopOpenFieldExit> onLoad = null)
    {
        nTotalGold = 0;
        nTotalElitePoint = 0;
        ClientNet.webServer.REQ_FreeFieldInvenRecv((rcode, dataRecv) =>
        {
            // On a non-zero result code no popup opens and onLoad is never called.
            if (rcode != 0)
                return;

            if (dataRecv.ContainsKey("account"))
            {
                var dataAccount = dataRecv.GetObject("account");
                if (dataAccount.ContainsKey("gold"))
                    nTotalGold = dataAccount.GetInt("gold");
                if (dataAccount.ContainsKey("elite_point"))
                    nTotalElitePoint = dataAccount.GetInt("elite_point");
            }

            var itemList = new List<object>();
            var keywords = new string[]
            {
                "inven_items"
            };
            // Only the inven_items key is turned into items, and entries that are not InvenItem
            // are skipped below.
            PopItemGetList.MakeItemList(dataRecv, keywords, ref itemList);
            // Both caches are cleared before refilling, so they hold only this response's items.
            PlayerInventory.CacheDropItemsToMail.Clear();
            PlayerInventory.CacheDropItems.Clear();
            for (var i = 0; i < itemList.Count; i++)
            {
                if (itemList[i] is InvenItem)
                {
                    var item = itemList[i] as InvenItem;
                    PlayerInventory.AddFieldDropItem(item);
                }
            }

            var mailItems = dataRecv.GetObject("mail_items");
            if (mailItems != null && mailItems.Count > 0)
            {
                for (var i = 0; i < mailItems.Count; i++)
                {
                    // Each mail entry is read for type, id and amount.
                    var data2 = (JsonData) mailItems[i];
                    var type = data2.GetString("type");
                    var id = data2.GetString("id");
                    var amount = data2.GetInt("amount");
                    PlayerInventory.AddFieldDropItemToMail(type, id, amount);
                }
            }

            A2X_Full_Popup.AddFullUI<PopOpenFieldExit>("Prefabs/In_Asset/NGUI/OpenField/PopOpenFieldExit", (pop) =>
            {
                pop.SetData(data, dataRecv);
                PopResultBase.StatUpdate();
                UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);

                // onLoad is cleared after its call, so it runs at most once.
                if (onLoad != null)
                {
                    onLoad(pop);
                    onLoad = null;
                }
            });
        });
    }

    /// <summary>
    /// Gain is total minus held gold, so 1500 received with 1200 held returns 300. A zero or
    /// negative difference logs an error and returns 0.
    /// </summary>
    protected override int GetGold()
    {
        if (nTotalGold - PlayerHeros.Gold > 0)
            return nTotalGold - PlayerHeros.Gold;
        else
            A2X.LogError("nTotalGold - PlayerHeros.Gold");
        return 0;
    }

    protected override int GetElitePoint()
    {
        if (nTotalElitePoint - PlayerHeros.ElitePoint > 0)
            return nTotalElitePoint - PlayerHeros.ElitePoint;
        else
            A2X.LogError("nTotalElitePoint - PlayerHeros.ElitePoint");
        return 0;
    }

    protected override void Awake()
    {
        m_goldEventIcon.gameObject.SetActive(false);
        m_expEventIcon.gameObject.SetActive(false);
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        AudioLive.PlayClip("UI_StageClear", true);
    }

    /// <summary>
    /// Writing the totals only here keeps PlayerHeros at the old values while the popup is open,
    /// which the gain methods rely on. Totals of zero leave the values unchanged.
    /// </summary>
    protected override void OnDestroy()
    {
        if (nTotalGold>0)
            PlayerHeros.Gold = nTotalGold;
        if (nTotalElitePoint>0)
            PlayerHeros.ElitePoint = nTotalElitePoint;
        if (PlayerHeros.Account.inven_bag != null)
            PlayerHeros.Account.inven_bag.is_status = false;
        base.OnDestroy();
    }

    public override void OnClosePopup()
    {
        // Records the open field as the previous field. The dungeon is left in the shop-check
        // callback whatever isPop holds.
        LobbyScene.m_PrevField = "OpenField";
        UI_Utill.Get().CheckRecommendShop(GameVarData.RECOMMEND_PRODUCT_NORMAL, (isPop) =>
        {
            if (DungeonScene.Instance != null)
                DungeonScene.Instance.LeaveDungeon();
            else
                A2X.LogError("PopOpenFieldExit OnClickClose");
        });
    }

    public void SetData(JsonData data, JsonData dataRecv)
    {
        StartCoroutine(eSetData(null));        
    }

    protected override IEnumerator SetReward(List<RewardInfo> lst, string qid = "")
    {
        m_expEventIcon.gameObject.SetActive(false);
        m_goldEventIcon.gameObject.SetActive(false);
        // Base SetReward starts at once, and the boost icons appear 0.4 s later. The grid is
        // repositioned 0.1 s after the icons are enabled.
        DelayedCall.delayCall(0.4f, () =>
        {
            var icdata = PopOpenFieldCharge.recvOpenFieldInfo.GetEvent("BoostGold");
            // An event counts only if it exists with sec above zero.
            if (icdata != null && icdata.sec > 0)
            {
                m_goldEventIcon.gameObject.SetActive(true);
                m_goldEventIcon.SetData(icdata);
                BaseIcon.AddIconEffect(m_goldEventIcon.gameObject);
            }
            icdata = PopOpenFieldCharge.recvOpenFieldInfo.GetEvent("BoostExp");
            if (icdata != null && icdata.sec > 0)
            {
                m_expEventIcon.gameObject.SetActive(true);
                m_expEventIcon.SetData(icdata);
                BaseIcon.AddIconEffect(m_expEventIcon.gameObject);
            }
            DelayedCall.delayCall(0.1f, m_evIconGrid.Reposition);
        });
        yield return base.SetReward(lst);
    }

}
