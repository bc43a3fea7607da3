/*
 * Battle chat panel. Awake clones one preset-message button per localization key from a sample
 * button, then removes the sample. Clicking a preset, or submitting typed text, sends the message
 * over the websocket as battle talk, shows it above the player's hero, and closes the panel.
 * ShowDialog swaps the open and close buttons, subscribes the back key while the panel is open,
 * and plays every child TweenPosition forward or in reverse. On close, the dialog is only
 * deactivated once its tween has finished.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleChat : MonoBehaviour
{
	public GameObject m_ChatButtonSample;
	public UIGrid m_Grid;
	public GameObject m_ChatDialog;
	public UIInput m_Input;
    public UIButton m_BtnOpen;
    public UIButton m_BtnClose;

    List<BattleChatButton> m_BattleChatButtons = new List<BattleChatButton>();
    /// <summary>
    /// Each entry is a localization key that is translated to form the button text. The array order
    /// sets the button order in the grid.
    /// </summary>
    string[] msgs = new string[] {
        "KEY_BattleChat_1",
        "KEY_BattleChat_2",
        "KEY_BattleChat_3",
        "KEY_BattleChat_4",
        "KEY_BattleChat_5",
        "KEY_BattleChat_6",
        "KEY_BattleChat_7",
        "KEY_BattleChat_8",
    };
    
    public void Awake()
    {
        foreach ( var msg in msgs ) {
            var btnGo = NGUITools.AddChild( m_Grid.gameObject, m_ChatButtonSample );
            var btn = btnGo.GetComponent<BattleChatButton>();
            btn.SetText( LocalizeManager.Translate( msg ) );
            btn.On_Click = OnClickMsg;
            m_BattleChatButtons.Add( btn );
        }
        // DestroyImmediate removes the sample at once, so the Reposition call below lays out only
        // the cloned buttons.
        DestroyImmediate( m_ChatButtonSample );
        m_Grid.Reposition();
    }

    public void Start()
    {
        // The 200-character limit is applied only when A2X.isLog() returns true; otherwise the
        // input keeps its inspector setting.
        if ( A2X.isLog() ) {
            m_Input.characterLimit = 200;
        }
    }

    protected virtual void OnEnable() { }

    protected virtual void OnDisable()
    {
        // Releasing the back-key handler here stops a disabled panel from still reacting to the
        // back key.
        BackKeyManager.Unsubscribe( BackKeyManager.BackKeyAction.ClosePopup, OnBtnClose );
    }

    void OnClickMsg( string msg )
    {
        SendBattleChat( msg );
        OnBtnClose();
    }

    public static void SendBattleChat( string msg )
    {
        ClientNet.webSocket.REQ_Chat( msg, Dalsanex.Net.Constants.ChatTypes.CHAT_TALK_BATTLE );
        // The local display is skipped when there is no player hero, but the network request is
        // still sent.
        if(PlayerHeros.Player != null )
            BattleManager.instance.ShowBattleChat( PlayerHeros.Player, msg );
    }
        
    public static void SendHelloMessage() 
    {
        string hello = PlayerHeros.Account.option.hello;
        SendBattleChat( hello );
    }

    public  void OnBtnInput()
    {
        string msg = m_Input.value;
        // Removing the spaces first makes input such as "   " count as empty, so nothing is sent.
        if ( msg.Replace( " ", string.Empty ).IsNullOrEmpty() ) {
            return;
        }        
        // Slang is masked with "●" before sending, and the field is cleared so the next entry
        // starts empty.
        msg = SlangFilter.CheckChatSlang( msg, "●" );
        m_Input.value = string.Empty;
        
        SendBattleChat( msg );
        OnBtnClose();
    }

    public void OnBtnShow()
    {
        ShowDialog( true );
    }

    public void OnBtnClose()
    {
        ShowDialog( false );
    }

    public void ShowDialog( bool isShow )
    {
        m_BtnOpen.gameObject.SetActive( !isShow );
        m_BtnClose.gameObject.SetActive( isShow );
        
        if ( isShow ) {
            BackKeyManager.Subscribe( BackKeyManager.BackKeyAction.ClosePopup, OnBtnClose );
            m_ChatDialog.SetActive( true );
        } else {
            BackKeyManager.Unsubscribe( BackKeyManager.BackKeyAction.ClosePopup, OnBtnClose );
        }

        var tweeners = GetComponentsInChildren<TweenPosition>();
        foreach ( var tween in tweeners ) {
            // Passing isShow plays each tween forward to open the panel and in reverse to close
            // it.
            tween.Play( isShow );
            if ( tween.gameObject == m_ChatDialog ) {
                if ( !isShow ) {
                    // Deactivation waits for the close tween to end, so the slide-out animation
                    // stays visible.
                    tween.SetOnFinished( ()=> { m_ChatDialog.SetActive( false ); } );
                } else {
                    // Clearing the callback stops an earlier close from hiding the dialog after it
                    // has been reopened.
                    tween.onFinished.Clear();
                }
            }
        }

      
    }
}
