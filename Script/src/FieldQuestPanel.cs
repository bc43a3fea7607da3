using UnityEngine;

/// <summary>
/// Panel of the current quest objective in the field (the objective to go for is m_targetObj),
/// with a glow while auto quest runs.
/// </summary>
public class FieldQuestPanel : MonoBehaviour
{
	public static FieldQuestPanel Inst = null;

	// Half size of the 1280x720 UI screen.
	private const float HalfW = 640f;
	private const float HalfH = 360f;

	public UILabel m_lblTitle;
	public UILabel m_lblObjective;
	public GameObject m_AutoEffect;
	public ObjectiveInfo m_targetObj;

	public static FieldQuestPanel Create()
	{
		GameObject go = NGUIScene.AddChild("Prefabs/In_Asset/UI/Dungeon/FieldQuestPanel", true);
		return go != null ? go.GetComponent<FieldQuestPanel>() : null;
	}

	/// <summary>
	/// Where the line from the screen centre to pos leaves the screen (pos itself when inside).
	/// </summary>
	public static bool UIScreenIntersection(out Vector3 v, Vector3 pos)
	{
		v = pos;
		float ax = Mathf.Abs(pos.x), ay = Mathf.Abs(pos.y);
		if (ax <= HalfW && ay <= HalfH)
			return false;
		float scale = Mathf.Min(ax > 0f ? HalfW / ax : float.MaxValue, ay > 0f ? HalfH / ay : float.MaxValue);
		v = new Vector3(pos.x * scale, pos.y * scale, pos.z);
		return true;
	}

	void Awake()
	{
		Inst = this;
	}

	void OnDestroy()
	{
		if (Inst == this)
			Inst = null;
	}

	/// <summary>
	/// Shows the current quest and its first objective.
	/// </summary>
	public void SetData()
	{
		QuestInfo info = QuestManager.m_curQuestInfo;
		gameObject.SetActive(info != null);
		if (info == null)
		{
			m_targetObj = null;
			return;
		}
		m_targetObj = info.Objectives.Count > 0 ? info.Objectives[0] : null;
		if (m_lblTitle != null)
			m_lblTitle.text = LocalizeManager.Translate(info.OriginalName);
		if (m_lblObjective != null)
			m_lblObjective.text = m_targetObj != null ? LocalizeManager.Translate(m_targetObj.Desc) : string.Empty;
	}

	public void AutoQuestEffect(bool isOn)
	{
		if (m_AutoEffect != null)
			m_AutoEffect.SetActive(isOn);
	}
}
