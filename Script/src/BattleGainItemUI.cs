/*
 * Battle loot counter panel with one child unit per ItemTypes value, each found by a child name
 * equal to the enum name. The counts live in a static dictionary that outlives panel instances. A
 * new panel therefore restores the earlier values in Awake, until ClearCount empties the
 * dictionary. SetValue and AddValue update both the unit's display and the static count.
 * SetBattleMode sets the grid direction and which units are shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleGainItemUI : MonoBehaviour {

    public enum ItemTypes
    {
        Gold,
        Equipment,
        Item,
        ElitePoint
    }

    public UIGrid m_Grid;
    Dictionary<ItemTypes, BattleGainItemUnit> m_GainItemUnits = new Dictionary<ItemTypes, BattleGainItemUnit>();

    static Dictionary<ItemTypes, int> m_GainItemCount = new Dictionary<ItemTypes, int>();

    void Awake()
    {
        var types = System.Enum.GetValues( typeof( ItemTypes ) );
        foreach ( ItemTypes itemType in types ) {
            // Each enum value needs a child with exactly that name, for example "Gold", or there
            // is no unit to register.
            Transform t = transform.Find( itemType.ToString() );            
            BattleGainItemUnit unit = t.GetComponent<BattleGainItemUnit>();
            m_GainItemUnits.Add( itemType, unit );
            // After ClearCount the first Awake seeds each count with 0; later Awakes show the
            // stored count again.
            if ( m_GainItemCount.ContainsKey( itemType ) ) {
                var count = m_GainItemCount[itemType];
                unit.SetValue( count );
            } else {
                m_GainItemCount.Add( itemType, 0 );
            }            
                
        }
    }

    public void SetValue( ItemTypes type, int value )
    {
        m_GainItemUnits[type].SetValue(value);   
        m_GainItemCount[type] = value;
    }

    public void AddValue( ItemTypes type, int value )
    {
        m_GainItemUnits[type].AddValue( value );
        // Every key is present once Awake has run, so += always has an existing entry to add to.
        m_GainItemCount[type] += value;
    }

    public Vector3 GetIconPosition( ItemTypes type )
    {
        return m_GainItemUnits[type].m_Icon.transform.position;
    }

    public static void ClearCount() => m_GainItemCount.Clear();
   

    public void SetBattleMode( bool isVertical, bool isHaveBag )
    {
        if ( isVertical )
        {
            m_Grid.arrangement = UIGrid.Arrangement.Vertical;
        }
        else
        {
            m_Grid.arrangement = UIGrid.Arrangement.Horizontal;
        }

        foreach ( BattleGainItemUnit unit in m_GainItemUnits.Values )
        {
            // With a bag, only Gold and ElitePoint are shown; without one, every unit except
            // ElitePoint is shown.
            if ( isHaveBag )
            {
                if ( unit.m_ItemType == ItemTypes.Gold || unit.m_ItemType == ItemTypes.ElitePoint)
                    unit.gameObject.SetActive( true );
                else
                    unit.gameObject.SetActive( false );
            }
            else
            {
                if ( unit.m_ItemType == ItemTypes.ElitePoint ) {
                    unit.gameObject.SetActive( false );
                }
                else
                    unit.gameObject.SetActive( true );
            }
        }
        // Repositioning after the active states change closes the gaps left by hidden units.
        m_Grid.Reposition();
    }
}
