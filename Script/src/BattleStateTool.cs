/*
 * Gate in front of LogTool for battle state: while systemLog stays false every call returns null
 * at once, and when it is true calls go straight to LogTool, which applies its own check.
 */
using UnityEngine;
public class BattleStateTool
{
    public static bool systemLog = false;
    public BattleStateTool()
    {}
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
    public static LogTool.LogData DrawSeprate(Color clr, string title = "")
    {
        if (!systemLog)
            return null;
        return LogTool.DrawSeprate(clr,title);
    }
    public void Clear()
    {}

}
