using UnityEngine;

/// <summary>
/// Kept object that receives the platform's low-memory message and frees unused assets.
/// </summary>
public class MemoryWarningReciever : MonoBehaviour
{
	private static MemoryWarningReciever ms_Instance;

	public static void initialize()
	{
		if (ms_Instance != null)
			return;
		GameObject go = new GameObject("MemoryWarningReciever");
		DontDestroyOnLoad(go);
		ms_Instance = go.AddComponent<MemoryWarningReciever>();
	}

	/// <summary>
	/// Sent by the platform (by object name) when memory runs low.
	/// </summary>
	void OnReceiveMemoryWarning(string message)
	{
		A2X.LogWarning("memory warning : " + message);
		UI_Utill.UnloadUnusedAssetsGC();
	}
}
