/*
 * Ties the auto-battle toggle to GameSetting.Battle_Auto and, outside solo battles, watches for
 * player inactivity. StartInputCheck resets the idle timer and restarts the InputCheck coroutine.
 * Update clears the timer and hides the alarm whenever the primary mouse button or a touch is
 * active. After 15 seconds without input the alarm appears, and after 20 seconds auto battle is
 * switched on and the watch stops. StopInputCheck ends the watch and hides the alarm.
 */
using UnityEngine;
using System.Collections;

public class BattleAutoButton : MonoBehaviour
{
    const float InputCheckTime = 20f;
    const float AutoBattleWarningTime = 15f;

    public A2XToggle m_AutoButton;
    public GameObject m_AutoBattleAlarm;

    private bool m_IsInputCheck;
    private float m_InputCheckTime;
    private Coroutine m_CheckCorutine;

    void Awake()
    {
        m_AutoButton.value = GameSetting.Battle_Auto;        
    }

    public void Click()
    {
        m_AutoButton.value = m_AutoButton.value;
    }

    public void OnToggleAuto()
    {
        GameSetting.Battle_Auto = m_AutoButton.value;
    }

    void Update()
    {
        if ( m_IsInputCheck )
        {
            // Held, pressed and released all count as input, so even a single-frame tap resets the
            // idle timer.
            if ( Input.GetMouseButton( 0 ) || Input.GetMouseButtonDown( 0 ) || Input.GetMouseButtonUp( 0 )) {
                OnTouchEvent();
            }
        }
    }

    public void StartInputCheck()
    {
        // Solo battles never start the watch.
        if ( BattleManager.instance != null && BattleManager.instance.IsSoloBattle ) {
            return;
        }

        m_IsInputCheck = true;
        m_InputCheckTime = 0;
        if ( m_CheckCorutine != null )
            StopCoroutine( m_CheckCorutine );
        // Stopping any earlier coroutine first keeps the timer advancing only once per frame.
        m_CheckCorutine = StartCoroutine( InputCheck() );
    }

    public void StopInputCheck()
    {
        m_IsInputCheck = false;
        if ( m_AutoBattleAlarm )
            m_AutoBattleAlarm.SetActive( false );
        if ( m_CheckCorutine != null )
            StopCoroutine( m_CheckCorutine );
    }

    void OnTouchEvent()
    {
        if ( m_AutoBattleAlarm.activeSelf )
        {
            m_AutoBattleAlarm.SetActive( false );
        }
        m_InputCheckTime = 0;
    }

    IEnumerator InputCheck()
    {
        while ( m_IsInputCheck )
        {
            // This is re-checked every frame, so a switch into a solo battle while the watch is
            // running ends it.
            if ( BattleManager.instance != null && BattleManager.instance.IsSoloBattle ) {
                StopInputCheck();
                yield break;                
            }

            // Unscaled time keeps the idle limits in real seconds even when the game's time scale
            // is changed.
            m_InputCheckTime += Time.unscaledDeltaTime;
            // Example: at 16 s the alarm turns on. On later frames the alarm is already active, so
            // control reaches the else branch, and once the timer passes 20 s auto battle is
            // enabled.
            if ( m_InputCheckTime > AutoBattleWarningTime && !m_AutoBattleAlarm.activeSelf )
            {
                m_AutoBattleAlarm.SetActive( true );
            } else if ( m_InputCheckTime > InputCheckTime )
            {
                m_AutoButton.value = true;
                StopInputCheck();
                yield break;
            }
            yield return null;
        }
    }
}
