using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quests of one scene; each row shows the quest name and opens its detail when clicked.
/// </summary>
public class QuestList : MonoBehaviour
{
	public A2X_CUIListView m_ListView;

	private List<QuestInfo> m_List = new List<QuestInfo>();
	private SceneInfo m_Scene;

	/// <summary>
	/// The slots are made as the list comes up, before any scene: its Update needs them.
	/// </summary>
	void Awake()
	{
		m_ListView.OnGetItemCount = () => m_List.Count;
		m_ListView.OnUpdateItem = UpdateItem;
		m_ListView.Init();
	}

	/// <summary>
	/// Lists the scene's quests the server has opened (event quests with isEvent).
	/// </summary>
	public void ShowData(bool reset, SceneInfo scene, bool isEvent)
	{
		m_Scene = scene;
		m_List.Clear();
		List<QuestInfo> all = QuestData.InfoList;
		if (all != null && scene != null)
		{
			foreach (QuestInfo q in all)
			{
				if (q.SceneId != scene.Id || (q.Type == "Event") != isEvent)
					continue;
				if (QuestManager.GetRecvQuestInfo(scene.Id, q.Id) != null)
					m_List.Add(q);
			}
		}

		if (reset)
		{
			m_ListView.Reset();
			m_ListView.RefreshInitPanelPos();
		}
		else
			m_ListView.Refresh(false);
	}

	private void UpdateItem(int index, GameObject go)
	{
		QuestInfo q = m_List[index];
		UILabel label = UI_Utill.GetComponentRecursively<UILabel>(go);
		if (label != null)
			label.text = LocalizeManager.Translate(q.OriginalName);
		UIEventListener.Get(go).onClick = (obj) =>
		{
			PopQuestDetail.Pop(q, QuestManager.GetRecvQuestInfo(m_Scene.Id, q.Id));
		};
	}

	public GameObject GetItem(int index)
	{
		return m_ListView != null ? m_ListView.GetItem(index) : null;
	}

	/// <summary>
	/// Index of the first quest not yet completed (the last one when all are); -1 when empty.
	/// </summary>
	public int GetCurrentIndex()
	{
		if (m_List.Count == 0)
			return -1;
		for (int i = 0; i < m_List.Count; i++)
		{
			RecvQuestInfo recv = QuestManager.GetRecvQuestInfo(m_Scene.Id, m_List[i].Id);
			if (recv != null && !recv.is_completed)
				return i;
		}
		return m_List.Count - 1;
	}
}
