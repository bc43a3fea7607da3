/*
 * Adds a field-name banner under DungeonPanel.Instance, so the panel must exist first; the banner
 * destroys itself when its UITweener finishes.
 */
using UnityEngine;

public class FieldNameUI : MonoBehaviour
{
	public UILabel m_FieldName;

	public static void Show(string fieldName)
	{
		string path = "Prefabs/In_Asset/UI/Dungeon/FieldNameUI";
		GameObject obj = NGUIScene.AddChild(path, DungeonPanel.Instance.transform);
		FieldNameUI fieldUI = obj.GetComponent<FieldNameUI>();
		fieldUI.m_FieldName.text = fieldName;
	}

	void Start()
	{
		UITweener tweener = this.GetComponent<UITweener>();
		tweener.SetOnFinished(OnEnd);
	}

	void OnEnd()
	{
		Destroy(gameObject);
	}
}
