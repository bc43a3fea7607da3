using UnityEngine;

/// <summary>
/// One scene of a quest chapter: its name, dimmed while not open; a click opens its quests.
/// </summary>
public class SceneSlot : MonoBehaviour
{
	public UILabel m_lblName;
	public GameObject m_goDimmed;

	private QuestChapterInfo m_Chapter;
	private SceneInfo m_Scene;

	public void setData(QuestChapterInfo chapter, SceneInfo scene)
	{
		m_Chapter = chapter;
		m_Scene = scene;
		if (m_lblName != null)
			m_lblName.text = LocalizeManager.Translate(scene.Name);
		RecvSceneOpenInfo open = chapter != null ? QuestManager.GetSceneOpenInfo(chapter.Id, scene.Id) : null;
		setDimmed(open == null || !open.is_active);
	}

	public void setDimmed(bool isDimmed)
	{
		if (m_goDimmed != null)
			m_goDimmed.SetActive(isDimmed);
		Collider col = GetComponent<Collider>();
		if (col != null)
			col.enabled = !isDimmed;
	}

	public void OnClick()
	{
		PopQuest pop = UI_Utill.GetComponentToParent<PopQuest>(gameObject);
		if (pop != null && m_Scene != null)
			pop.SetQuestList(m_Chapter, m_Scene);
	}
}
