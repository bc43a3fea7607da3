/*
 * One loot counter. m_Count holds the true total, m_Value shows a number with thousands
 * separators, and m_AddValue pops up a signed delta with its tweens. AddValue updates m_Count but
 * writes the main label directly only when the object is inactive. While active, subclasses
 * animate the label with ValueIncAnimation, which counts the shown number toward m_Count and
 * follows changes made during the animation. OnDisable snaps the label to m_Count.
 */
using UnityEngine;
using System.Collections;

public class BattleGainItemUnit : MonoBehaviour {

    public BattleGainItemUI.ItemTypes m_ItemType;
    public UILabel m_Value;
    public UISprite m_Icon;
    public UILabel m_AddValue;
    protected int m_Count;
    protected int m_IncMaxCount;

    void Awake()
    {
        m_AddValue.gameObject.SetActive( false );
    }    

    /// <summary>
    /// 값 셋팅
    /// </summary>
    public void SetValue( int value )
    {        
        m_Count = value;        
        SetValueText( value );
    }

    public int GetValue() => m_Count;

    /// <summary>
    /// 값 텍스트 대입
    /// </summary>
    public void SetValueText( int value )
    {
        // "#,0" formats 12345 as "12,345" and 0 as "0".
        m_Value.text = value.ToString( "#,0" );
    }

    /// <summary>
    /// 값 추가
    /// </summary>
    public virtual void AddValue( int value )
    {
        if ( value >= 0 )
        {
            // Negative values already carry their own minus sign, so only non-negative ones get a
            // "+".
            m_AddValue.text = "+" + value.ToString( "#,0" );
        }else
        {
            m_AddValue.text = value.ToString( "#,0" );
        }

        m_Count += value;
        // Tweens and coroutines do not run on an inactive object, so in that case the label jumps
        // straight to the new total.
        if ( gameObject.activeInHierarchy )
        {
            m_AddValue.gameObject.SetActive( true );
            var tweeners = m_AddValue.GetComponents<UITweener>();
            foreach ( var tweener in tweeners )
            {
                tweener.PlayForward( true );
            }
        }else
        {
            SetValue( m_Count );
        }
    }

    protected virtual void OnDisable() {
        m_AddValue.gameObject.SetActive( false );
        SetValue( m_Count );
    }

    /// <summary>
    /// 보여지는 값을 올리는 잽싼 애니메이션
    /// </summary>
    protected IEnumerator ValueIncAnimation( int value)
    {
        // The starting point is read back from the label, which relies on the "#,0" format set by
        // SetValueText.
        int prev = int.Parse( m_Value.text.Replace(",",string.Empty) );
        int diff = value - prev;
        //트윈 속도는 최대 1초.
        //완료 되는데 최대 1초, 다 채워지는데 m_ MaxCount
        float playTime = Mathf.Min( (float)diff / (float)m_IncMaxCount, 1f );
        playTime = Mathf.Abs( playTime );

        int curr = prev;
        float time = 0;
        while ( true ) {
            //보상이 중간에 업데이트 될 경우,.
            if ( value != m_Count ) {
                value = m_Count;
                diff = value - curr;
                prev = curr;
                time = 0;
                playTime = Mathf.Min( (float)diff / (float)m_IncMaxCount, 1f );
                playTime = Mathf.Abs( playTime );
            }            
            time += Time.deltaTime;
            // Lerp clamps its factor to 1, so once time reaches playTime curr equals value and the
            // loop ends.
            curr = ( int)Mathf.Lerp( prev, value, time / playTime );
            SetValueText( curr );
            if ( curr == value )
                break;
            yield return null;
        }
    }
}
