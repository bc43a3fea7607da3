using UnityEngine;

/// <summary>
/// The scenes of a quest chapter, one SceneSlot each.
/// </summary>
public class SceneList : MonoBehaviour
{
	public A2X_CUIListView m_ListView;

	private QuestChapterInfo m_Chapter;

	/// <summary>
	/// The slots are made as the list comes up, before any chapter: its Update needs them.
	/// </summary>
	void Awake()
	{
		m_ListView.OnGetItemCount = () => m_Chapter != null ? m_Chapter.Scenes.Count : 0;
		m_ListView.OnUpdateItem = (index, go) => go.GetComponent<SceneSlot>().setData(m_Chapter, m_Chapter.Scenes[index]);
		m_ListView.Init();
	}

	public void setData(QuestChapterInfo chapter)
	{
		m_Chapter = chapter;
		m_ListView.Reset();
		m_ListView.RefreshInitPanelPos();
	}

	/// <summary>
	/// Index of the last open scene; -1 when none is open.
	/// </summary>
	public int GetCurrentIndex()
	{
		if (m_Chapter == null)
			return -1;
		int current = -1;
		for (int i = 0; i < m_Chapter.Scenes.Count; i++)
		{
			RecvSceneOpenInfo open = QuestManager.GetSceneOpenInfo(m_Chapter.Id, m_Chapter.Scenes[i].Id);
			if (open != null && open.is_active)
				current = i;
		}
		return current;
	}
}
