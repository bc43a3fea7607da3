using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Costume tab of the character detail: the costumes of the shown character, one CostumeCard each.
/// </summary>
public class DetailInfo_CostumeList : MonoBehaviour
{
	public CUIListView m_ListView;

	private CAlly m_Actor;
	private List<CostumeInfo> m_List = new List<CostumeInfo>();

	/// <summary>
	/// Lists the character's costumes; onEnd runs once listed, then onLoad.
	/// </summary>
	public void Initialize(CAlly actor, Action onEnd = null, Action onLoad = null)
	{
		m_Actor = actor;
		m_List.Clear();
		if (CostumeData.InfoList != null && actor != null)
		{
			m_List.AddRange(CostumeData.GetList(actor, true));
			m_List.AddRange(CostumeData.GetList(actor, false));
		}
		if (m_ListView == null)
		{
			if (onEnd != null)
				onEnd();
			if (onLoad != null)
				onLoad();
			return;
		}
		m_ListView.OnGetItemCount = () => m_List.Count;
		m_ListView.OnUpdateItem = (index, go) => go.GetComponent<CostumeCard>().SetData(m_List[index], null, m_Actor);
		if (!m_ListView.IsInit)
			m_ListView.Init(-1);
		m_ListView.Reset();
		m_ListView.RefreshInitPanelPos();
		if (onEnd != null)
			onEnd();
		if (onLoad != null)
			onLoad();
	}

	/// <summary>
	/// Scrolls to the costume.
	/// </summary>
	public void SetFocus(CostumeInfo info, bool isImmediate)
	{
		int index = m_List.IndexOf(info);
		if (index >= 0 && m_ListView != null)
			m_ListView.SetFocus(index, isImmediate);
	}
}
