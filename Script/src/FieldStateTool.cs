/*
 * Forwards every log and separator call straight to LogTool with no gate of its own, so whether
 * anything prints rests only on LogTool's check of A2X.isLog.
 */
using UnityEngine;
public class FieldStateTool
{
    public static bool systemLog = false;
    public FieldStateTool()
    {
    }
    public static LogTool.LogData Log(string log, params object[] args)
    {
        return LogTool.Log(log, args);
    }
    public static LogTool.LogData Log(Color clr, string log, params object[] args)
    {
        return LogTool.Log(clr, log, args);
    }
    public static LogTool.LogData DrawSeprate(Color clr, string title = "")
    {
        return LogTool.DrawSeprate(clr, title);
    }
    public void Clear()
    {
    }

}
