using System;
using UnityEngine;

/// <summary>
/// Holder of the two network components: the web API client (WebServer) and the real-time hub
/// (WebSocket), both on one kept object made by InitNet.
/// </summary>
public class ClientNet : MonoSingleton<ClientNet>
{
    public static WebServer webServer;
    public static WebSocket webSocket;

    /// <summary>
    /// Called by every scene start; only the first call makes the components.
    /// </summary>
    public static void InitNet()
    {
        if (webServer != null && webSocket != null)
            return;

        GameObject go = instance.gameObject;
        if (webServer == null)
            webServer = go.AddComponent<WebServer>();
        if (webSocket == null)
            webSocket = go.AddComponent<WebSocket>();
    }

    public static bool IsInternetReachability
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    /// <summary>
    /// Shows a server error: the server's message when given, else the code.
    /// </summary>
    public static void popErrorMsgBox(int rcode, string msg = "", Action<object> onOk = null)
    {
        A2X.LogWarning("popErrorMsgBox rcode : " + rcode + " " + msg);
        string text = string.IsNullOrEmpty(msg) ? string.Format("Error ({0})", rcode) : msg;
        PopTitleMsgBox.Pop(string.Empty, text, PopTitleMsgBox.MT_OK, onOk);
    }
}
