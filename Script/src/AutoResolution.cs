using UnityEngine;

/// <summary>
/// Keeps the 3D views at the game's 16:9 design aspect: the screen is measured once by
/// ResolutionView, and each camera handed to SetResolution gets the letterboxed viewport.
/// </summary>
public class AutoResolution
{
	public const float DesignWidth = 1280f;
	public const float DesignHeight = 720f;

	private static Rect ms_ViewRect = new Rect(0f, 0f, 1f, 1f);

	/// <summary>
	/// Works out the viewport for the current screen: bars top and bottom on a taller screen,
	/// left and right on a wider one.
	/// </summary>
	public static void ResolutionView()
	{
		float screenW = Screen.width;
		float screenH = Screen.height;
		if (screenW <= 0f || screenH <= 0f)
		{
			ms_ViewRect = new Rect(0f, 0f, 1f, 1f);
			return;
		}

		float target = DesignWidth / DesignHeight;
		float scale = (screenW / screenH) / target;
		if (scale < 1f)
			ms_ViewRect = new Rect(0f, (1f - scale) * 0.5f, 1f, scale);
		else
		{
			float w = 1f / scale;
			ms_ViewRect = new Rect((1f - w) * 0.5f, 0f, w, 1f);
		}
	}

	public static void SetResolution(Camera cam)
	{
		if (cam == null)
			return;
		cam.rect = ms_ViewRect;
	}

	/// <summary>
	/// Fits the camera on the object, and with includeChildren every camera below it too.
	/// </summary>
	public static void SetResolution(GameObject go, bool includeChildren = true)
	{
		if (go == null)
			return;
		if (includeChildren)
		{
			foreach (Camera cam in go.GetComponentsInChildren<Camera>(true))
				SetResolution(cam);
		}
		else
			SetResolution(go.GetComponent<Camera>());
	}
}
