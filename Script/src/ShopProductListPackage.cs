/*
 * Package tab list: fills each row's ShopProductCardPackage from the ShopPropertyInfo at that
 * row's index.
 */
using UnityEngine;
using fastJSON;

public class ShopProductListPackage : ShopProductList
{
    public override void OnUpdateItem(int index, GameObject go)
    {
        if (m_List.Count == 0) return;

        var card = go.GetComponent<ShopProductCardPackage>();
        var gi = (ShopPropertyInfo)m_List[index];

        card.SetData(gi);
    }
}
