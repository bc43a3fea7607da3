/*
 * Shows one ally's seven equipped items. SetEquipData reads each slot from the actor, caches the
 * item and passes it to the matching icon, and CurrentEquipItem later returns the cached item for
 * a slot. Both methods use one fixed order: Weapon, Helmet, Body, Pants, Hand, Foot, Accessory map
 * to indexes 0 through 6. The icon array and the cache must stay aligned with that order.
 */
using UnityEngine;

public class ActorDetailInfo : MonoBehaviour
{
    /// <summary>
    /// Must hold seven assigned icons, because SetEquipData indexes all seven without a null check.
    /// </summary>
    public EquipIcon[] m_EquipItems = new EquipIcon[7];
    private readonly EquipInvenItem[] m_CurrentEquipItems = new EquipInvenItem[7];

    /// <summary>
    /// Returns the item cached by the last SetEquipData call. It returns null for a slot outside
    /// the seven handled ones, or before the first call.
    /// </summary>
    public InvenItem CurrentEquipItem(EquipSlot slot)
    {
        switch (slot)
        {
            case EquipSlot.Weapon: return m_CurrentEquipItems[0];
            case EquipSlot.Armor_Helmet: return m_CurrentEquipItems[1];
            case EquipSlot.Armor_Body: return m_CurrentEquipItems[2];
            case EquipSlot.Armor_Pants: return m_CurrentEquipItems[3];
            case EquipSlot.Armor_Hand: return m_CurrentEquipItems[4];
            case EquipSlot.Armor_Foot: return m_CurrentEquipItems[5];
            case EquipSlot.Accessory: return m_CurrentEquipItems[6];
        }
        return null;
    }

    public void SetEquipData(CAlly actor)
    {
        // Turns off every icon's equip base first, so each icon's SetData decides afresh what to
        // show for its item.
        for (var i = 0; i < 7; i++)
            m_EquipItems[i].ActiveEquipBase(false);

        m_CurrentEquipItems[0] = actor.GetEquipedItem(EquipSlot.Weapon);
        m_EquipItems[0].SetData(m_CurrentEquipItems[0]);

        m_CurrentEquipItems[1] = actor.GetEquipedItem(EquipSlot.Armor_Helmet);
        m_EquipItems[1].SetData(m_CurrentEquipItems[1]);

        m_CurrentEquipItems[2] = actor.GetEquipedItem(EquipSlot.Armor_Body);
        m_EquipItems[2].SetData(m_CurrentEquipItems[2]);

        m_CurrentEquipItems[3] = actor.GetEquipedItem(EquipSlot.Armor_Pants);
        m_EquipItems[3].SetData(m_CurrentEquipItems[3]);

        m_CurrentEquipItems[4] = actor.GetEquipedItem(EquipSlot.Armor_Hand);
        m_EquipItems[4].SetData(m_CurrentEquipItems[4]);

        m_CurrentEquipItems[5] = actor.GetEquipedItem(EquipSlot.Armor_Foot);
        m_EquipItems[5].SetData(m_CurrentEquipItems[5]);

        m_CurrentEquipItems[6] = actor.GetEquipedItem(EquipSlot.Accessory);
        m_EquipItems[6].SetData(m_CurrentEquipItems[6]);
    }
}
