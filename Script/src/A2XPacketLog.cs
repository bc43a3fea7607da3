/*
 * Gate in front of LogTool: each static method returns null without logging unless the shared
 * systemLog flag is set, and otherwise passes its arguments through unchanged.
 */
using UnityEngine;
class A2XPacketLog
{
    public static bool systemLog = false;
    public A2XPacketLog()
    {
    }
    public static LogTool.LogData Log(string log, params object[] args)
    {
        if (!systemLog)
            return null;
        return LogTool.Log(log, args);
    }
    public static LogTool.LogData Log(Color clr, string log, params object[] args)
    {
        if (!systemLog)
            return null;
        return LogTool.Log(clr, log, args);
    }
    public static LogTool.LogData DrawSeprate(Color clr, string title="")
    {
        if (!systemLog)
            return null;
        return LogTool.DrawSeprate(clr, title);
    }
    public void Clear() {
    }

}
