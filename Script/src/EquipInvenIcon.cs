/*
 * Extends the equipment icon with inventory markers: worn ribbon, better-than-current mark, lock,
 * dim, selection, check, unsellable mark and a lazily created red dot. SetData first fills the
 * base icon and resets lock, better, dim and ribbon, then sets the markers from whichever popup is
 * open. The detail popup compares the item with its actor's job and gear, the item list popup only
 * marks worn items, and with neither the icon is just undimmed. Selection and check state live
 * only in the active flag of their sprites.
 */
using System;
using UnityEngine;
using Dalsanex.Net.Constants;

public class EquipInvenIcon : EquipIcon
{
    public UISprite m_dimmedSprite;
    public UISprite m_BetterSprite;
    public UISprite m_sprEquipedItem;
    public UISprite m_sprSelected;
    public UISprite m_sprCheck;
    public GameObject m_goCantSell;
    public UISprite m_sprLock;
    [HideInInspector]
    public RedDot m_redDot;

    /// <summary>
    /// Ribbon, better mark and lock start hidden; SetData or the setters turn them on.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (m_sprEquipedItem != null)
            m_sprEquipedItem.gameObject.SetActive(false);

        if (m_BetterSprite != null)
            m_BetterSprite.gameObject.SetActive(false);

        if (m_sprLock != null)
            m_sprLock.gameObject.SetActive(false);
    }

    public void SetMainSlot(EquipInvenItem itemInfo)
    {
        // Calls EquipIcon.SetData directly, so none of this class's marker logic runs; only the
        // better mark and ribbon are hidden afterwards.
        base.SetData(itemInfo);

        if (m_BetterSprite != null)
            m_BetterSprite.gameObject.SetActive(false);
        
        if(m_sprEquipedItem!=null)
            m_sprEquipedItem.gameObject.SetActive(false);
    }

    public void SetEquiped( bool isEquip, bool enable)
    {
        if (m_sprEquipedItem == null)
            return;

        // The worn ribbon uses ribbon_equip01 when enable is true and ribbon_equip02 otherwise;
        // hiding it leaves the last sprite name in place.
        m_sprEquipedItem.gameObject.SetActive(isEquip);

        if (isEquip)
        {
            if (enable)
                m_sprEquipedItem.spriteName = "ribbon_equip01";
            else
                m_sprEquipedItem.spriteName = "ribbon_equip02";
        }
    }
    public void SetBetter(bool isValue)
    {
        if (m_BetterSprite == null)
            return;

        m_BetterSprite.gameObject.SetActive(isValue);
    }

    public void SetLock(bool isValue)
    {
        if (m_sprLock == null)
            return;

        m_sprLock.gameObject.SetActive(isValue);
    }

    public void SetDimmedSprite(bool isValue)
    {
        if (m_dimmedSprite == null)
            return;

        m_dimmedSprite.gameObject.SetActive(isValue);
    }

    public bool isCanReinforce()
    {
        return Item.isCanReinforce();
    }

    public override void SetData(EquipInvenItem itemInfo)
    {
        base.SetData(itemInfo);

        if (itemInfo == null)
            return;

        EquipInvenItem item = itemInfo;
        // Markers are reset before the branches, so an icon reused for another item does not keep
        // old state.
        SetLock(item.is_lock);
        SetBetter(false);
        DisableIcon(false);
        SetEquiped(false,false);

        if (PopMyDetailInfo.m_Instance != null)
        {
            CAlly originEquipedActor = item.GetEquipedActor();  // 원래 착용하고 있었던 Ally
            CAlly popActor = PopMyDetailInfo.m_Instance.Actor;
            
            EquipItemBase equipInfo = (EquipItemBase)item.GetStaticInfo();

            // JobId None means any job may use the item; the job test is skipped when the popup
            // has no actor.
            if (equipInfo.JobId != "None" && popActor != null && equipInfo.JobId != popActor.Status.JOB)
            {
                // 팝업창에 장착되어 있는 직업이 아니면 Disable 처리
                // 단, equip하고 있는 경우에는 Equiped 표시.
                DisableIcon(true);
                if (originEquipedActor != null)
                    SetEquiped(true, false);
            }
            // 해당 팝업창에 착용하고 있는 장비    
            else if (popActor == originEquipedActor)
            {
                DisableIcon(false);
                SetEquiped(true, true);
            }
            // 다른 Ally가 착용하고 있는 장비
            else if (originEquipedActor != null)
            {
                DisableIcon(false);
                SetEquiped(true,false);
            }
            // 팝업창에 빈 슬롯에 해야될 때
            else if (popActor != null)
            {
                DisableIcon(false);

                EquipInvenItem equipedItem = popActor.GetEquipedItem(EquipSlot.Weapon);

                if (equipedItem != null)
                {
                    if (m_sprEquipedItem != null)
                        m_sprEquipedItem.gameObject.SetActive(false);

                    // Only weapons are compared, against the actor's weapon slot, and only a
                    // strictly higher attack sets the mark; equal attack leaves it off.
                    if (item is WeaponItem)
                    {
                        var curAtk = item.Stats[StatTypes.Attack];
                        var exloAtk = equipedItem.Stats[StatTypes.Attack];

                        if (curAtk > exloAtk)
                            SetBetter(true);
                    }
                }
            }
        }
        else if (PopInvenItemList.Instance != null)
        {
            CAlly originEquipedActor = item.GetEquipedActor();
            if (originEquipedActor != null)
            {
                DisableIcon(false);
                SetEquiped(true, false);
            }
        }
        else
        {
            DisableIcon(false);
        }
    }

    /// <summary>
    /// Dimming is applied only when a UIButton sits on this object; without one the dim sprite is
    /// left as it was and null is returned.
    /// </summary>
    private UIButton DisableIcon( bool isDisable )
    {
        UIButton button = GetComponent<UIButton>();

        if (button == null)
            return null;

        SetDimmedSprite(isDisable);

        return button;
    }

    /// <summary>
    /// Matches an armor type name against the suffix of each armor slot, so Foot gives Armor_Foot;
    /// no match gives Armor_End.
    /// </summary>
    private EquipSlot GetTargetArmorSlot( string armorType )
    {
        string targetType = EquipSlotName(EquipSlot.Armor_Body);

        if (armorType == targetType)
            return EquipSlot.Armor_Body;

        targetType = EquipSlotName(EquipSlot.Armor_Foot);
        if (armorType == targetType)
            return EquipSlot.Armor_Foot;

        targetType = EquipSlotName(EquipSlot.Armor_Hand);
        if (armorType == targetType)
            return EquipSlot.Armor_Hand;

        targetType = EquipSlotName(EquipSlot.Armor_Helmet);
        if (armorType == targetType)
            return EquipSlot.Armor_Helmet;

        targetType = EquipSlotName(EquipSlot.Armor_Pants);
        if (armorType == targetType)
            return EquipSlot.Armor_Pants;

        return EquipSlot.Armor_End;
    }

    private string EquipSlotName( EquipSlot slot )
    {
        // The enum name must contain an underscore; the part after the first one is returned, so
        // Armor_Helmet gives Helmet.
        return slot.ToString().Split('_')[1];
    }

    public RedDot AddRedDot()
    {
        // Created once per icon; later calls return the same RedDot.
        if( m_redDot != null )
            return m_redDot;

        GameObject go = ResourceDB.GetResource("Prefabs/In_Asset/NGUI/_BaseObj/RedDot");
        go = NGUITools.AddChild(this.gameObject, go);
        go.gameObject.name = "RedDot";
        // Placed at a fixed local offset of 46,46 from the icon's origin.
        go.transform.localPosition = new Vector3(46, 46, 0);

        m_redDot = go.GetComponent<RedDot>();

        return m_redDot;
    }

    public bool isSelected()
    {
        // Selection is read back from the sprite's active flag, so an icon without m_sprSelected
        // always reports false.
        if (m_sprSelected != null)
            return m_sprSelected.gameObject.activeSelf;

        return false;
    }

    public void SetSelected( bool selected )
    {
        if (m_sprSelected != null)
            m_sprSelected.gameObject.SetActive(selected);
    }

    public bool isChecked()
    {
        if (m_sprCheck != null)
            return m_sprCheck.gameObject.activeSelf;

        return false;
    }

    public void SetChecked(bool selected)
    {
        if (m_sprCheck != null)
            m_sprCheck.gameObject.SetActive(selected);
    }

    public void SetCantSell(bool cantSell)
    {
        if (m_goCantSell != null)
        {
            m_goCantSell.SetActive(cantSell);
        }
    }
}
