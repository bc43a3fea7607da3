/*
 * Static pass-throughs that keep no state and return LocalizeManager's results unchanged.
 */
using System.Collections.Generic;

/// <summary>
/// Short names for LocalizeManager.
/// </summary>
public class LM
{
	public static string Tr(string key, params object[] args)
	{
		return LocalizeManager.Translate(key, args);
	}

	public static Dictionary<string, string> GetTrInfo(string key)
	{
		return LocalizeManager.GetTrInfo(key);
	}
}
