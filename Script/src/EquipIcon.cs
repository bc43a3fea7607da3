/*
 * Renders one equipment slot icon from either an owned inventory item or bare static item data,
 * and opens an item info popup when clicked. The inventory SetData overload records the item and
 * forwards its static info and quality to the static-info overload. That overload stores both,
 * sets frame and background by quality, and shows or hides the icon art; level text and new-item
 * state are applied afterwards. The stored m_Item and m_ItemInfo later decide which popup
 * DefaultClickHandler opens.
 */
using UnityEngine;
using Dalsanex.Net.Constants;

public class EquipIcon : BaseIcon
{
    private const string PATH = "Prefabs/In_Asset/NGUI/_BaseObj/EquipIcon";

    protected EquipInvenItem m_Item;
    protected EquipItemBase m_ItemInfo;

    public UISprite m_sprFrame;
    public UISprite m_sprBG;
    public UISprite m_GradeStar;
    public UILabel m_lblReinforcce;

    public bool m_useDefaultClickHandler;

    /// <summary>
    /// Quality name kept from the last SetData call; only the static-data popup reads it.
    /// </summary>
    private string m_Quality = "Normal";

    public static GameObject CreatePrefab()
    {
        return ResourceDB.GetResource(PATH);
    }
    public static EquipIcon Create(Transform parnet)
    {
        GameObject obj = NGUIScene.AddChild(PATH, parnet);
        return obj.GetComponent<EquipIcon>();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public EquipInvenItem Item { get { return m_Item; } }
    public EquipItemBase ItemInfo { get { return m_ItemInfo; } }

    /// <summary>
    /// The default popup opens only when m_useDefaultClickHandler is ticked on the instance;
    /// otherwise the click is only logged.
    /// </summary>
    public override void onClick()
    {
        A2X.Log("EquipIcon OnClick");
        if( m_useDefaultClickHandler )
        {
            DefaultClickHandler();
        }
    }

    public override void onLongClick()
    {
        base.onLongClick();
    }

    public override void onUnClick()
    {
        base.onUnClick();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// An owned item wins over static info: the first popup gets the EquipInvenItem, the second
    /// gets the static data plus m_Quality. Both popups receive the nearest A2X_UI_Base above this
    /// object as their owner, and with neither set nothing opens.
    /// </summary>
    public void DefaultClickHandler()
    {
        if( Item != null )
            InstantEquipItemInfo.Pop(Item,this, UI_Utill.GetComponentToParent<A2X_UI_Base>(this.gameObject));
        else if( ItemInfo != null )
            InstantEquipItemInfoNoStat.Pop(ItemInfo, m_Quality, this, UI_Utill.GetComponentToParent<A2X_UI_Base>(this.gameObject));
    }

    public virtual void SetGradeStar(int grade)
    {
        if (m_GradeStar != null)
        {
            // The grade is appended to a fixed prefix, so grade 3 selects star_s03.
            m_GradeStar.spriteName = string.Format("star_s0{0}", grade);
        }
    }

    /// <summary>
    /// Hides or shows the item art and star together and always clears the level text, so a caller
    /// that wants a level shown must call SetItemLV after this.
    /// </summary>
    public void ActiveEquipBase(bool active)
    {
        m_BaseSprite.gameObject.SetActive(active);

        if (m_GradeStar != null)
            m_GradeStar.gameObject.SetActive(active);

        if (m_lblReinforcce != null)
            m_lblReinforcce.text = string.Empty;
    }

    public void SetItemLV(int nC)
    {
        if (m_lblReinforcce != null)
        {
            // 0 gives an empty label, the maximum level from ItemUpgradeData gives green MAX, and
            // any other value such as 7 gives white +7; the zero test runs first.
            if (nC == 0)
                m_lblReinforcce.text = string.Empty;
            else if (nC == ItemUpgradeData.MaxLv())
            {
                m_lblReinforcce.text = "MAX";
                m_lblReinforcce.color = Color.green;
            }
            else
            {
                m_lblReinforcce.text = "+" + nC;
                m_lblReinforcce.color = Color.white;
            }
        }
    }

    public void SetFrameSprite( ItemQualitys qlt )
    {
        if (m_sprFrame == null)
            return;

        SetFrameSprite(qlt.ToString());
    }
    public void SetFrameSprite(string qlt)
    {
        if (m_sprFrame == null)
            return;

        m_sprFrame.spriteName = GetFrameSpriteNameByQuality(qlt);
        SetBgSprite(qlt);
    }

    public void SetBgSprite(string qlt)
    {
        if (m_sprBG == null)
            return;

        m_sprBG.spriteName = GetBGSpriteNameByQuality(qlt);
    }

    public virtual void SetData(EquipInvenItem item)
    {
        m_Item = item;

        if (m_Item == null)
        {
            m_ItemInfo = null;
            // A null item also clears the static info, so a later click opens nothing.
            ActiveEquipBase(false);
        }
        else
        {
            ItemBase info = m_Item.GetStaticInfo();
            // The static info is cast with as, so a non-equipment entry arrives as null and hides
            // the art; this call also clears the level label, which is why SetItemLV follows it.
            SetData(info as EquipItemBase, item.Quality.ToString());
            SetItemLV(item.ItemLv);
            SetFrameSprite(item.Quality);
            NewItem(RedDotMgr.IsNewItem(item));
        }
    }

    public virtual void SetData(string id, string subType, string Quality="Normal")
    {
        ItemBase info = ItemBase.GetStaticInfo(subType, id);
        SetData(info as EquipItemBase,Quality);
        SetFrameSprite(Quality);
    }
    public virtual void SetData(EquipItemBase info, string Quality = "Normal")
    {
        m_ItemInfo = info;
        m_Quality = Quality;
        SetFrameSprite(m_Quality);
        if (m_ItemInfo == null)
        {
            ActiveEquipBase(false);
        }
        else
        {
            ActiveEquipBase(true);

            m_BaseSprite.atlas = NGUIScene.GetAtlas(UI_Utill.GetItemAtlas(m_ItemInfo));
            SetBaseSprite(m_ItemInfo.Icon);
            SetGradeStar(m_ItemInfo.Grade);
        }
    }

    /// <summary>
    /// Draws a weapon-type icon instead of item art and clears the level label; the quality string
    /// is parsed into ItemQualitys before the frame is set.
    /// </summary>
    public void SetData( string type, int grade, string quality )
    {
        SetWeaponTypeIcon(type);
        SetGradeStar(grade);
        SetItemLV(0);
        m_Quality = quality;
        SetFrameSprite(quality.ParseEnum<ItemQualitys>());
    }

    public void SetWeaponTypeIcon(string type)
    {
        string icon = string.Empty;
        // An unlisted type leaves icon as an empty string, which is still passed to SetBaseSprite.
        switch (type)
        {
            case "Blade":   icon = "icon_class_BlackKnight2";   break;
            case "Sword":   icon = "icon_class_Paladin2";       break;
            case "Pistol":  icon = "icon_class_Gunner2";        break;
            case "Wand":    icon = "icon_class_Magician2";      break;
            case "Stick":   icon = "icon_class_Priest2";        break;
            case "Polearm": icon = "icon_class_Warrior2";       break;
            case "Dagger":  icon = "icon_class_Assassin2";      break;
            case "Bow":     icon = "icon_class_Archer2";        break;
        }
        m_BaseSprite.atlas = NGUIScene.GetAtlas("iconCommon");
        SetBaseSprite(icon);
    }
}
