/*
 * Manages one shared speech-bubble popup. Pop creates it from a prefab on first use, sets its
 * label text, and raises its panel depth above the given component. Close destroys it and clears
 * the static, so the next Pop creates it again.
 */
using UnityEngine;

/// <summary>
/// NPC대화 출력을 위한 NPC말풍선 팝업 클래스
/// </summary>
public class StatusMsg : MonoBehaviour
{
	private static StatusMsg instance = null;

	/// <summary>
	/// 대사창을 팝
	/// </summary>
	public static StatusMsg Pop(string msg, MonoBehaviour under)
	{
		if (instance == null)
		{
			GameObject go = NGUIScene.AddChild("Prefabs/In_Asset/NGUI/_BaseObj/StatusMsg", true);
			instance = go.GetComponent<StatusMsg>();
		}

		var label = instance.gameObject.GetComponentInChildren<UILabel>();
		label.text = msg;

		UI_Utill.SetPanelDepthUp(under.gameObject, instance.gameObject, 1, true);

		return instance;
	}

	public static void Close()
	{
		if (instance != null)
		{
			GameObject.Destroy(instance.gameObject);
		}
		instance = null;
	}
}
