using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The device back key (Escape). Handlers subscribe per action; a press runs the newest
/// ClosePopup handler, or, when none is left, the newest ShowPopup_EscapeDungeon handler.
/// </summary>
public class BackKeyManager : MonoBehaviour
{
	public enum BackKeyAction
	{
		ClosePopup,
		ShowPopup_EscapeDungeon,
	}

	private static BackKeyManager ms_Instance;
	private static Dictionary<BackKeyAction, List<Action>> ms_Handlers = new Dictionary<BackKeyAction, List<Action>>();

	public static void Initialize()
	{
		if (ms_Instance != null)
			return;
		GameObject go = new GameObject("BackKeyManager");
		DontDestroyOnLoad(go);
		ms_Instance = go.AddComponent<BackKeyManager>();
	}

	public static void Subscribe(BackKeyAction action, Action handler)
	{
		if (handler == null)
			return;
		List<Action> list;
		if (!ms_Handlers.TryGetValue(action, out list))
		{
			list = new List<Action>();
			ms_Handlers.Add(action, list);
		}
		// A handler subscribed again moves to the top.
		list.Remove(handler);
		list.Add(handler);
	}

	public static void Unsubscribe(BackKeyAction action, Action handler)
	{
		List<Action> list;
		if (ms_Handlers.TryGetValue(action, out list))
			list.Remove(handler);
	}

	/// <summary>
	/// Does what one back key press does; false when nothing handled it.
	/// </summary>
	public static bool OnBackKey()
	{
		if (RunTop(BackKeyAction.ClosePopup))
			return true;
		return RunTop(BackKeyAction.ShowPopup_EscapeDungeon);
	}

	private static bool RunTop(BackKeyAction action)
	{
		List<Action> list;
		if (!ms_Handlers.TryGetValue(action, out list) || list.Count == 0)
			return false;
		Action handler = list[list.Count - 1];
		handler();
		return true;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			OnBackKey();
	}

	void OnDestroy()
	{
		if (ms_Instance == this)
			ms_Instance = null;
	}
}
