/*
 * Gold counter. The first amount added sets the animation rate, so a later gain the same size as
 * the first takes one second to count up. A single coroutine loops the icon tweens while the label
 * counts, then sets them back to play once. OnDisable finishes the icon tweens and clears the
 * coroutine handle, because Unity stops coroutines on disable; the next AddValue then starts a
 * fresh one.
 */
using UnityEngine;
using System.Collections;

public class BattleGainItemUnit_Gold : BattleGainItemUnit {

    Coroutine m_GoldIncCoruoutine;

    void Awake()
    {
    }

    public override void AddValue( int value )
    {
        // Example: a first gain of 500 makes a later gain of 250 count up over 0.5 s.
        if ( m_IncMaxCount == 0 ) {
            m_IncMaxCount = value;
        }
        base.AddValue( value );
        // A running animation already follows m_Count, so further gains only update the count.
        if ( m_GoldIncCoruoutine == null )
        {
            m_GoldIncCoruoutine = StartCoroutine( GoldIncAnimation( m_Count ) );
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        var tweeners = m_Icon.GetComponents<UITweener>();
        foreach ( var tweener in tweeners )
        {
            tweener.tweenFactor = 1f;
            tweener.style = UITweener.Style.Once;
            tweener.PlayForward( false );
        }
        m_GoldIncCoruoutine = null;
    }

    IEnumerator GoldIncAnimation( int value )
    {
        var tweeners = m_Icon.GetComponents<UITweener>();
        foreach ( var tweener in tweeners ) {
            tweener.enabled = true;
            tweener.style = UITweener.Style.Loop;
            tweener.PlayForward( true );
        }

        yield return StartCoroutine( ValueIncAnimation( value ) );
        foreach ( var tweener in tweeners ) {            
            tweener.style = UITweener.Style.Once;
        }
        m_GoldIncCoruoutine = null;
    }
}
