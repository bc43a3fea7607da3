using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Growth tab of the character detail: the experience materials the shown character can eat, one
/// GrowUpSlot each; m_selectedInfo is the slot picked last.
/// </summary>
public class DetailInfo_GrowUp : MonoBehaviour
{
	public static GrowUpSlot m_selectedInfo = null;

	public CUIListView m_ListView;
	public CActor m_Actor;

	private List<MaterialInfo> m_List = new List<MaterialInfo>();

	public void Initialize(CAlly actor)
	{
		m_Actor = actor;
		m_selectedInfo = null;
		m_List.Clear();
		List<MaterialInfo> all = MaterialData.InfoList;
		if (all != null)
		{
			foreach (MaterialInfo m in all)
			{
				if (m.GrowExp > 0)
					m_List.Add(m);
			}
		}
		if (m_ListView == null)
			return;
		m_ListView.OnGetItemCount = () => m_List.Count;
		m_ListView.OnUpdateItem = (index, go) => go.GetComponent<GrowUpSlot>().SetData(m_List[index]);
		if (!m_ListView.IsInit)
			m_ListView.Init(-1);
		m_ListView.Reset();
		m_ListView.RefreshInitPanelPos();
	}
}
