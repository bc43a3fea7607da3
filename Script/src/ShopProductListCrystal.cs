/*
 * Crystal tab list: each row's ShopProductCardCrystal is filled from the ShopPropertyInfo at that
 * index.
 */
using UnityEngine;
using fastJSON;

public class ShopProductListCrystal : ShopProductList
{
    public override void OnUpdateItem(int index, GameObject go)
    {
        if (m_List.Count == 0) return;

        var card = go.GetComponent<ShopProductCardCrystal>();
        var ci = (ShopPropertyInfo)m_List[index];

        card.SetData(ci);
    }
}
