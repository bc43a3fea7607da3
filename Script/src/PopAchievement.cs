/*
 * Achievement popup. Start wires the list view to m_List and asks AchievementManager for data.
 * That request's callback, Refresh, copies AchievementData.InfoList, orders it and redraws the
 * list. A reward click sends the request, applies the returned account and reloads the list
 * through the same Refresh.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The achievement list (fresh from the server when it opens); completed ones give their reward
/// on the slot's button. Closing dispatches "PopAchievement destroy".
/// </summary>
public class PopAchievement : A2X_PopupBase
{
	public CUIListView m_ListView;

	private List<AchievementInfo> m_List = new List<AchievementInfo>();

	public static PopAchievement Pop(MonoBehaviour under = null)
	{
		PopAchievement pop = AddUI<PopAchievement>("Prefabs/In_Asset/NGUI/Lobby/PopAchievement");
		UI_Utill.SetPanelDepthUp(under != null ? under.gameObject : NGUIScene.guiRoot, pop.gameObject, 1);
		return pop;
	}

	void Start()
	{
		if (m_ListView == null)
			return;
		m_ListView.OnGetItemCount = () => m_List.Count;
		m_ListView.OnUpdateItem = (index, go) => go.GetComponent<AchievementSlot>().SetData(m_List[index]);
		m_ListView.Init(-1);
		AchievementManager.ReqData(false, Refresh);
	}

	private void Refresh()
	{
		// The callback may arrive after the popup is destroyed, and Unity's null check on a
		// destroyed component keeps it from touching a dead list view.
		if (this == null)
			return;
		m_List = AchievementData.InfoList != null ? new List<AchievementInfo>(AchievementData.InfoList) : new List<AchievementInfo>();
		// Rewards waiting come first.
		m_List.Sort((a, b) => (AchievementManager.CurState(b) == AC_CurType.COMPLETED).CompareTo(AchievementManager.CurState(a) == AC_CurType.COMPLETED));
		m_ListView.Reset();
		m_ListView.RefreshInitPanelPos();
	}

	public void OnClickReward()
	{
		// The slot is found by walking up from the pressed button. A press outside a slot, or on a
		// slot without info, does nothing.
		AchievementSlot slot = UIButton.current != null ? UI_Utill.GetComponentToParent<AchievementSlot>(UIButton.current.gameObject) : null;
		if (slot == null || slot.m_info == null)
			return;
		ClientNet.webServer.REQ_AchievementReward(slot.m_info.Id, (rcode, data) =>
		{
			// A nonzero code shows its localized message and leaves the list as it is.
			if (rcode != 0)
			{
				PopTitleMsgBox.Pop(string.Empty, LocalizeManager.GetErrorString(rcode), PopTitleMsgBox.MT_OK);
				return;
			}
			JsonDataAccount(data);
			AchievementManager.ReqData(true, Refresh);
		});
	}

	private static void JsonDataAccount(fastJSON.JsonData data)
	{
		fastJSON.JsonData acc = data != null ? data.GetObject("account") : null;
		if (acc != null)
			PlayerHeros.Account.SetData(acc, true);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		EventManager.dispatchEvent("PopAchievement destroy");
	}
}
