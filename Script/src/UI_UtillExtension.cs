/*
 * Exposes UI_Utill's object searches and layer change as extension methods. Each one passes its
 * object straight to the UI_Utill method of the same name and returns that method's result
 * unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI_Utill's object searches as methods of GameObject and Component.
/// </summary>
public static class UI_UtillExtension
{
	public static T GetComponentRecursively<T>(this GameObject go) where T : Component
	{
		return UI_Utill.GetComponentRecursively<T>(go);
	}

	public static T GetComponentRecursively<T>(this Component comp) where T : Component
	{
		// A null or destroyed component gives null here without calling UI_Utill, because reading
		// comp.gameObject would throw.
		return comp != null ? UI_Utill.GetComponentRecursively<T>(comp.gameObject) : null;
	}

	public static List<T> GetComponentsRecursively<T>(this GameObject go) where T : Component
	{
		return UI_Utill.GetComponentsRecursively<T>(go);
	}

	public static T GetComponentToParent<T>(this GameObject go) where T : Component
	{
		return UI_Utill.GetComponentToParent<T>(go);
	}

	public static T GetComponentToParent<T>(this Component comp) where T : Component
	{
		return UI_Utill.GetComponentToParent<T>(comp);
	}

	public static void ChangeAllLayerMask(this GameObject go, int layer)
	{
		UI_Utill.ChangeAllLayerMask(go, layer);
	}
}
