/*
 * Formats messages and hands them to A2X.Log when A2X.isLog allows it; every method returns null,
 * so callers get no LogData back.
 */
using UnityEngine;

public class LogTool
{
    public static LogTool.LogData Log(string log, params object[] args)
    {
        if (!A2X.isLog())
            return null;
        // Skipping string.Format when no args are given lets text containing braces print as is.
        if (args.Length > 0)
            log = string.Format(log, args);

        A2X.Log(log);
        return null;
    }


    public static LogTool.LogData Log(Color clr, string log, params object[] args)
    {
        if (!A2X.isLog())
            return null;
        string color_log = "&C&" + UI_Utill.ColorToHex(clr, false);
        A2X.Log(color_log + string.Format(log, args));
        return null;
    }

    public static LogTool.LogData DrawSeprate(Color clr, string title = "")
    {
        if (!A2X.isLog())
            return null;
        // With the title "HP", this prints thirty dashes, then HP, then thirty dashes.
        return Log(clr, "------------------------------{0}------------------------------", title);
    }
    public void Clear()
    { }
    public class LogData
    {
        public LogData()
        {
        }
    }
}
