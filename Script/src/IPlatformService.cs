/// <summary>
/// The device platform's native side, reached by method name.
/// </summary>
public interface IPlatformService
{
    void Init();
    void NativeCall(string method, params object[] args);
    T NativeCallReturn<T>(string method, params object[] args);
}
