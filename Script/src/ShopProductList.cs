/*
 * Base for the shop tabs: it feeds a CUIListView from m_List, and subclasses fill each row in
 * OnUpdateItem. ReqData either reuses the cached rows or requests the shop list from the server.
 * OnRecv parses the category's entries, sorts them by table order or by price and rebuilds the
 * view. When PopShop.m_goProduct names a listed product, OnRecv scrolls to it and opens its
 * purchase. m_goProduct is cleared after each successful parse, so that jump happens once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using fastJSON;

public class ShopProductList : MonoBehaviour
{
    public CUIListView m_ListView;
    /// <summary>
    /// Holds ShopPropertyInfo for Package, Crystal and Gold, and ShopItemInfo for the item shops;
    /// subclasses cast rows to the matching type.
    /// </summary>
    protected List<object> m_List = new List<object>();

    void Awake()
    {
        // Makes this list the view's row source: the view sizes itself through OnGetItemCount and
        // fills rows through the subclass's OnUpdateItem.
        m_ListView.OnGetItemCount += this.OnGetItemCount;
        m_ListView.OnUpdateItem += this.OnUpdateItem;
        m_ListView.Init();
        m_ListView.m_Item.SetActive(false);
    }

    public virtual void OnUpdateItem(int index, GameObject go)
    {
        if (m_List.Count == 0) return;
    }

    public virtual int OnGetItemCount()
    {
        return m_List.Count;
    }

    public void ReqData(string type, bool checkCache, Action<JsonData> onRecvCall)
    {
        // A cached non-empty list skips the network, and the callback then receives null instead
        // of data.
        if (checkCache && m_List.Count > 0)
        {
            this.gameObject.SetActive(true);
            if (onRecvCall != null)
                onRecvCall(null);
            return;
        }
        ClientNet.webServer.REQ_ShopList(type, (rcode, data) =>
        {
            // For any other return code neither OnRecv nor the callback runs, so the list keeps
            // its previous rows.
            if (rcode == (int)RecvCode.RCODE_OK)
            {
                OnRecv(false, type, rcode, data);
                if (onRecvCall != null)
                    onRecvCall(data);
            }
        });
    }

    protected virtual void OnRecv(bool isRenew, string type, int rcode, JsonData data)
    {
        if (rcode == (int)RecvCode.RCODE_OK)
        {
            JsonData jary = null;
            // A renew response carries its list directly. A full shop response is an array of
            // categories, searched for the one whose category_id equals type.
            if (isRenew)
            {
                jary = data.GetObject("list");
            }
            else
            {
                for (int i = 0; i < data.Count; i++)
                {
                    JsonData j = (JsonData)data[i];
                    if (j.GetString("category_id") == type)
                    {
                        jary = j.GetObject("list");
                        break;
                    }
                }
            }

            if (jary == null) A2X.LogError("list == null " + type);

            int selectIndex = -1;

            if (type == "Package" || type == "Crystal" || type == "Gold")
            {
                m_List.Clear();
                for (int i = 0; i < jary.Count; i++)
                {
                    ShopPropertyInfo item = new ShopPropertyInfo();
                    ((JsonData)jary[i]).FillObject(item);
                    m_List.Add(item);
                }

                // Gold rows sort by their first price ascending, so a 100 row comes before a 500
                // row. Other cash categories sort by the table's OrderId.
                if (type == "Gold")
                {
                    m_List.Sort((a, b) =>
                    {
                        var aPInfo = GameData_EX<ProductData, ProductInfo>.GetData((a as ShopPropertyInfo).product_id);
                        var bPInfo = GameData_EX<ProductData, ProductInfo>.GetData((b as ShopPropertyInfo).product_id);
                        return aPInfo.Prices[0].Price.CompareTo(bPInfo.Prices[0].Price);
                    });
                }
                else
                {
                    m_List.Sort((a, b) =>
                    {
                        var aPInfo = GameData_EX<CashProductData, CashProductInfo>.GetData((a as ShopPropertyInfo).product_id);
                        var bPInfo = GameData_EX<CashProductData, CashProductInfo>.GetData((b as ShopPropertyInfo).product_id);
                        return aPInfo.OrderId.CompareTo(bPInfo.OrderId);
                    });
                }

                // Finds the row for the product another screen asked to jump to; with no match
                // selectIndex stays -1 and nothing opens.
                if (!string.IsNullOrEmpty(PopShop.m_goProduct))
                {
                    for (int i = 0; i < m_List.Count; i++)
                    {
                        if ((m_List[i] as ShopPropertyInfo).product_id == PopShop.m_goProduct)
                        {
                            selectIndex = i;
                            break;
                        }
                    }
                }
            }
            else if (type == "ItemShop" || type == "FriendShop" || type == "EliteShop")
            {
                m_List.Clear();
                for (int i = 0; i < jary.Count; i++)
                {
                    ShopItemInfo item = new ShopItemInfo();
                    ((JsonData)jary[i]).FillObject(item);
                    m_List.Add(item);
                }

                // Item shops sort by the product table's Order field.
                m_List.Sort((a, b) =>
                {
                    var aPInfo = GameData_EX<ProductData, ProductInfo>.GetData((a as ShopItemInfo).product_id);
                    var bPInfo = GameData_EX<ProductData, ProductInfo>.GetData((b as ShopItemInfo).product_id);
                    return aPInfo.Order.CompareTo(bPInfo.Order);
                });

                if (!string.IsNullOrEmpty(PopShop.m_goProduct))
                {
                    for (int i = 0; i < m_List.Count; i++)
                    {
                        if ((m_List[i] as ShopItemInfo).product_id == PopShop.m_goProduct)
                        {
                            selectIndex = i;
                            break;
                        }
                    }
                }
            }
            else
            {
                // An unknown type only logs. m_List keeps its old rows and the view is still reset
                // below.
                A2X.LogError("type = " + type);
            }

            this.gameObject.SetActive(true);
            // The view is reset and repositioned before focusing, so SetFocus works on the newly
            // parsed list.
            m_ListView.Reset();
            m_ListView.RefreshInitPanelPos();

            if (selectIndex >= 0)
            {
                // When SetFocus returns an animation, the wait indicator covers the scroll and the
                // matching visible card's OnClickBuy runs when it finishes. Otherwise that card is
                // tapped at once.
                var sp = m_ListView.SetFocus(selectIndex, false);
                if (sp != null)
                {
                    WaitPrgs.show(false, false);
					sp.onFinished = () =>
                    {
                        foreach (var p in m_ListView.CurList)
                        {
                            ShopProductCard pu = UI_Utill.GetComponentRecursively<ShopProductCard>(p.m_GameObject);
                            if (p.m_Index == selectIndex) pu.OnClickBuy();
                        }
                        WaitPrgs.hide();
                    };
                }
                else
                {
                    foreach (var p in m_ListView.CurList)
                    {
                        ShopProductCard pu = UI_Utill.GetComponentRecursively<ShopProductCard>(p.m_GameObject);
                        if (p.m_Index == selectIndex) pu.OnClickBuy();
                    }
                }
            }
            // Cleared on every successful parse so a later reload does not reopen the same
            // purchase.
            PopShop.m_goProduct = null;
        }
    }
}
