/*
 * Shows one truncated chat line for five seconds of unscaled time, then hides it. Each new SetText
 * restarts the five seconds, and the button opens the full chat dialog.
 */
using UnityEngine;
using System.Collections;

public class SimpleChat : MonoBehaviour
{
    public UILabel m_Msg;
    public ChatDialog m_ChatDialog;

    private const float SHOWTIME = 5.0f;
    private int m_DefaultWidth;
    private float m_ShowTime = 0.0f;

    private Coroutine m_CoroutineShowMessage;

    void Awake()
    {
        m_DefaultWidth = m_Msg.width;
    }

    void OnEnable()
    {
        if ((m_ShowTime < SHOWTIME) && m_Msg.gameObject.activeSelf == true)
        {
            // Resumes the countdown left over from before the disable, since Unity stops
            // coroutines when an object is disabled.
            m_CoroutineShowMessage = StartCoroutine(MsgShowProcess());
        }
    }
   
    void OnDisable()
    {
        // Cleared so that SetText can start a new countdown after the object is enabled again.
        m_CoroutineShowMessage = null;
    }

    public void SetText(string msg)
    {
        m_Msg.overflowMethod = UILabel.Overflow.ClampContent;
        m_Msg.overflowEllipsis = true;
        m_Msg.width = m_DefaultWidth;
        m_Msg.text = msg;

        // Clamping at the default width with ellipsis produces the cut text, and the label is then
        // set to resize freely around that text.
        string processMsg = m_Msg.processedText;

        m_Msg.overflowMethod = UILabel.Overflow.ResizeFreely;
        m_Msg.text = processMsg;

        if (m_Msg.gameObject.activeSelf == false)
        {
            m_Msg.gameObject.SetActive(true);
        }

        // Resetting the time extends a running countdown instead of starting a second one.
        m_ShowTime = 0.0f;        

        if (m_CoroutineShowMessage == null && this.gameObject.activeInHierarchy == true)
            m_CoroutineShowMessage = StartCoroutine(MsgShowProcess());
    }

    IEnumerator MsgShowProcess()
    {
        while (m_ShowTime < SHOWTIME)
        {
            m_ShowTime += Time.unscaledDeltaTime;
            yield return null;
        }

        m_Msg.gameObject.SetActive(false);
        m_CoroutineShowMessage = null;
    }

    public void SetText(string name, string msg)
    {
        string format = "{0} : {1}";

        string message = string.Format(format, name, msg);
        SetText(message);
    }

    public void OnBtnOpenChat()
    {
        m_ChatDialog.ShowChatDialog(true, false);
    }
}
