/*
 * Shows a recommended-products popup. Create instantiates the prefab, passes the JSON product data
 * to the product list, and raises the panel depth above the given object, or above the GUI root
 * when none is given. Awake swaps in a background texture when one is found. On destruction the
 * popup dispatches an event so that listeners can react to it closing.
 */
using UnityEngine;


public class PopRecommendShop: A2X_PopupBase
{

	public UITexture            m_SceneBG;
    public ShopProductListRecommend m_ShopProductListCrystal;
    public UILabel              m_CurCrystal;

    public PopRecommendShop()
    {
    }

    public static void Create(GameObject under , fastJSON.JsonData data)
    {
        PopRecommendShop popup = A2X_UI_Base.AddUI<PopRecommendShop>("Prefabs/In_Asset/NGUI/_BaseObj/PopRecommendShop", true);
        popup.SetData(data);

        if(under != null)
        {
            UI_Utill.SetPanelDepthUp(under, popup.gameObject);
        }
        else
        {
            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot , popup.gameObject);
        }
    }

    private void Awake()
    {
        Texture bg = ResourceDB.GetResource<Texture>("bg_products");

        if(bg != null)
        {
            m_SceneBG.mainTexture = bg;
        }
    }

    private void SetData(fastJSON.JsonData data)
    {
        // The JSON is handed on unchanged; the popup itself reads no fields from it.
        m_ShopProductListCrystal.SetJsonData(false, data);

    }

    protected override void OnDestroy()
    {

        base.OnDestroy();

        EventManager.dispatchEvent("PopRecommendShop destroy", null);

    }

    
    public void OnBtnClose()
    {
        OnClosePopup();
    }
}
