// Stand-in for the UniWebView plugin's UniWebViewHelper (screen size in points), written from the scripts' calls.
using UnityEngine;

public static class UniWebViewHelper
{
	public static int screenWidth { get { return Screen.width; } }
	public static int screenHeight { get { return Screen.height; } }
}
