/// <summary>
/// The platform service of this host. A desktop host has no native (Java) side: calls are logged
/// and answer the default value.
/// </summary>
public class PlatformService : IPlatformService
{
    private static PlatformService m_Instance;
    private bool m_IsInit = false;

    public static PlatformService Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = new PlatformService();
            return m_Instance;
        }
    }

    public void Init()
    {
        if (m_IsInit)
            return;
        m_IsInit = true;
        A2X.Log("PlatformService Init");
    }

    public void NativeCall(string method, params object[] args)
    {
        A2X.Log("PlatformService no native side : " + method);
    }

    public T NativeCallReturn<T>(string method, params object[] args)
    {
        A2X.Log("PlatformService no native side : " + method);
        return default(T);
    }
}
