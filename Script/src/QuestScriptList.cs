using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A mission's story: the lines of all its scenario dialogues, one label each in a grid.
/// </summary>
public class QuestScriptList : MonoBehaviour
{
	public UIGrid m_Grid;
	public UILabel m_Template;

	public void SetData(QuestInfo info)
	{
		if (m_Grid == null || m_Template == null || info == null)
			return;
		UI_Utill.DestroyAllChild(m_Grid.gameObject);
		m_Template.gameObject.SetActive(false);

		List<QuestDialogueInfo> dialogues = QuestDialogueData.InfoList;
		if (dialogues == null)
			return;
		foreach (QuestDialogueInfo d in dialogues)
		{
			if (d.QuestId != info.Id)
				continue;
			foreach (string line in d.Scripts)
			{
				GameObject go = NGUITools.AddChild(m_Grid.gameObject, m_Template.gameObject);
				go.SetActive(true);
				go.GetComponent<UILabel>().text = LocalizeManager.Translate(line);
			}
		}
		m_Grid.Reposition();
	}
}
