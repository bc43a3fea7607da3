/*
 * A preset chat button that shows its message and passes that label text to the On_Click callback
 * when clicked.
 */
using System;
using UnityEngine;

public class BattleChatButton : MonoBehaviour
{
    public UILabel m_MsgLable;
    public Action<string> On_Click;
    
    public void SetText( string msg )
    {
        m_MsgLable.text = msg;
    }

    public void OnBtnClick()
    {
        if ( On_Click != null)
            On_Click( m_MsgLable.text );
    }
}
