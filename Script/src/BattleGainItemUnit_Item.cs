/*
 * Item counter that counts up at five items per second, for at most one second. A single-item gain
 * is set directly, and each gain pulses the icon.
 */
using UnityEngine;

public class BattleGainItemUnit_Item : BattleGainItemUnit {
    void Awake()
    {
        m_IncMaxCount = 5;
    }

    public override void AddValue( int value )
    {
        base.AddValue( value );
        if ( value == 1 ) {
            SetValue( m_Count );
        } else {
            StartCoroutine( ValueIncAnimation( m_Count ) );
        }

        TweenScale scaling = m_Icon.GetComponent<TweenScale>();
        scaling.PlayForward( true );       
    }
}
