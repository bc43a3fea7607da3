/*
 * Forwards messages to Unity's Debug log, warning or error output only while the static flag set
 * by SetLog is on, and it starts off.
 */
using UnityEngine;
public class A2X
{
	private static bool _isLog = false;
	public static void Log(object message)
	{
		if(isLog()) Debug.Log(message);
	}
	
	public static void LogWarning(object message)
	{
		if(isLog()) Debug.LogWarning(message);
	}
	
	public static void LogError(object message)
	{
		if(isLog()) Debug.LogError(message);
	}
	
	public static void SetLog(bool isOn)
	{
		_isLog = isOn;
	}
	
	public static bool isLog()
	{
		if(_isLog) return true;
		
		return false;
	}
}
