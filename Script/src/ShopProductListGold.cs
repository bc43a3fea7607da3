/*
 * Gold tab list: fills each row's ShopProductCardGold from the ShopPropertyInfo at that index.
 */
using UnityEngine;
using fastJSON;

public class ShopProductListGold : ShopProductList
{
    public override void OnUpdateItem(int index, GameObject go)
    {
        if (m_List.Count == 0) return;

        var card = go.GetComponent<ShopProductCardGold>();
        var gi = (ShopPropertyInfo)m_List[index];

        card.SetData(gi);
    }
}
