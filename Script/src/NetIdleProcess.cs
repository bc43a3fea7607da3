using UnityEngine;

/// <summary>
/// Made on ZP_NET_IDLE, when the server reports the session idle. It shows the busy indicator
/// until the server is awake again (ZP_NET_AWAKE) or a relogin succeeds; if neither comes in time
/// it asks for a relogin itself.
/// </summary>
public class NetIdleProcess : MonoBehaviour
{
    public static NetIdleProcess Instance;

    public float m_ReloginTime = 10f;
    private float m_Elapsed = 0f;
    private bool m_ReloginAsked = false;

    void Awake()
    {
        Instance = this;
        WaitPrgs.show(true);
    }

    void Update()
    {
        if (m_ReloginAsked)
            return;
        m_Elapsed += Time.deltaTime;
        if (m_Elapsed >= m_ReloginTime)
        {
            m_ReloginAsked = true;
            if (!WebSocket.userDisconnect)
                UI_Utill.Get().Relogin();
        }
    }

    public void Recv_Awake()
    {
        Destroy(this);
    }

    public void Recv_Reconnect()
    {
        Destroy(this);
    }

    void OnDestroy()
    {
        WaitPrgs.hide();
        if (Instance == this)
            Instance = null;
    }
}
