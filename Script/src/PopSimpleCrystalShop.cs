/*
 * Shows a compact crystal shop. Awake requests the Crystal product list, shows the current
 * balance, and subscribes to balance changes. OnDestroy removes that subscription so that a
 * destroyed label is not updated later.
 */
using UnityEngine;

public class PopSimpleCrystalShop : A2X_UI_Base
{

    public ShopProductListCrystal m_ShopProductListCrystal;
    public UILabel              m_CurCrystal;

    public static void Create(GameObject under)
    {

        string prefabPath = "Prefabs/In_Asset/NGUI/_BaseObj/PopSimpleCrystalShop";

        GameObject popPrefab = NGUIScene.AddChild(prefabPath, true);
        if(under != null)
        {
            UI_Utill.SetPanelDepthUp(under, popPrefab);
        }
        else
        {
            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot , popPrefab);
        }


    }



    void Awake()
    {

        m_ShopProductListCrystal.ReqData("Crystal", true, null);
        SetCrystal(PlayerHeros.Crystal);

        // The subscription must be paired with the removal in OnDestroy.
        PlayerHeros.CrystalModifier += SetCrystal;

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        PlayerHeros.CrystalModifier -= SetCrystal;
    }

    void SetCrystal(int crystal)
    {
        // Formats with group separators; for example, 1234567 shows as 1,234,567 where the culture
        // groups with commas, and 0 shows as 0.
        m_CurCrystal.text         = crystal.ToString("#,0");
    }


    public void OnBtnClose()
    {
        OnClosePopup();
    }
}
