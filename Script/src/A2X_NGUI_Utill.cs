using System;
using UnityEngine;

/// <summary>
/// Hooks the NGUI helpers use to reach textures: set at start to the asset bundle loader and to
/// Resources.UnloadAsset.
/// </summary>
public class A2X_NGUI_Utill
{
	public static Func<string, Texture2D> GetTextureData;
	public static Action<UnityEngine.Object> UnloadAsset;
}
