using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Players met in battle, offered as friends: Add records each (once per USN), Pop lists them
/// with a follow button per row.
/// </summary>
public class PopNewMeetHero : A2X_PopupBase
{
	public static List<CStatus> m_List = new List<CStatus>();

	/// <summary>
	/// True while someone was met since the list was last opened.
	/// </summary>
	public static bool hasNewFriend = false;

	public CUIListView m_ListView;

	public static void Add(CHero hero)
	{
		if (hero == null || hero.Status == null || string.IsNullOrEmpty(hero.Status.USN))
			return;
		if (hero.Status.USN == UserAccount.USN)
			return;
		if (m_List.Exists(s => s.USN == hero.Status.USN))
			return;
		m_List.Add(hero.Status.Clone());
		hasNewFriend = true;
	}

	public static void Clear()
	{
		m_List.Clear();
		hasNewFriend = false;
	}

	public static PopNewMeetHero Pop(MonoBehaviour under)
	{
		PopNewMeetHero pop = AddUI<PopNewMeetHero>("Prefabs/In_Asset/NGUI/Lobby/PopNewMeetHero");
		if (pop == null)
			return null;
		hasNewFriend = false;
		UI_Utill.SetPanelDepthUp(under != null ? under.gameObject : NGUIScene.guiRoot, pop.gameObject, 1);
		return pop;
	}

	void Start()
	{
		if (m_ListView == null)
			return;
		m_ListView.OnGetItemCount = () => m_List.Count;
		m_ListView.OnUpdateItem = UpdateItem;
		m_ListView.Init(-1);
	}

	private void UpdateItem(int index, GameObject go)
	{
		CStatus status = m_List[index];
		UILabel label = UI_Utill.GetComponentRecursively<UILabel>(go);
		if (label != null)
			label.text = string.Format("Lv {0} {1}", status.RANK, status.NAME);
		go.name = status.USN;
	}

	/// <summary>
	/// Follows the player of the pressed row.
	/// </summary>
	public void OnClickFollow()
	{
		if (UIButton.current == null)
			return;
		CListViewItem row = null;
		foreach (CListViewItem item in m_ListView.CurList)
		{
			if (UIButton.current.transform.IsChildOf(item.m_GameObject.transform))
				row = item;
		}
		if (row == null || row.m_Index >= m_List.Count)
			return;

		CStatus status = m_List[row.m_Index];
		ClientNet.webServer.REQ_FriendFollow(status.USN, (rcode, data) =>
		{
			if (rcode != 0)
			{
				PopTitleMsgBox.Pop(string.Empty, LocalizeManager.GetErrorString(rcode), PopTitleMsgBox.MT_OK);
				return;
			}
			m_List.Remove(status);
			if (m_ListView != null)
				m_ListView.Refresh();
		});
	}
}
