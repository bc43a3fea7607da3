using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the quest and party result screens: shows the experience gained by the party
/// (m_charResult), then the gold, elite points and rewards of the run.
/// </summary>
public class PopResultBase : A2X_Full_Popup
{
	public CharResult m_charResult;
	public UILabel m_lblGold;
	public UILabel m_lblElitePoint;
	public UIGrid m_gridReward;
	public MaterialIcon m_rewardTemplate;

	/// <summary>
	/// Brings the party members' levels up to their experience after a run.
	/// </summary>
	public static void StatUpdate()
	{
		CAlly[] members = PlayerHeros.PlayMember;
		if (members == null)
			return;
		foreach (CAlly member in members)
		{
			if (member == null)
				continue;
			member.Status.LV = LevelExpData.GetLvFromExp(member.Status.EXP);
		}
	}

	protected virtual void Awake()
	{
		if (m_lblGold != null)
			m_lblGold.text = "0";
		if (m_lblElitePoint != null)
			m_lblElitePoint.text = "0";
		if (m_rewardTemplate != null)
			m_rewardTemplate.gameObject.SetActive(false);
	}

	protected virtual void Start()
	{
	}

	protected virtual int GetGold()
	{
		return Mathf.Max(0, PlayerHeros.Gold - QuestManager.SaveGold);
	}

	protected virtual int GetElitePoint()
	{
		return Mathf.Max(0, PlayerHeros.ElitePoint - QuestManager.SaveElitePoint);
	}

	/// <summary>
	/// Plays the reveal: party experience first, then the rewards.
	/// </summary>
	protected virtual IEnumerator eSetData(List<RewardInfo> lst = null, string qid = "")
	{
		if (m_charResult != null)
			yield return StartCoroutine(m_charResult.eShowCharExp());
		yield return StartCoroutine(SetReward(lst, qid));
	}

	/// <summary>
	/// Shows gold and elite points gained and one icon per material reward, then per material the
	/// run found (PlayerInventory.CacheDropItems).
	/// </summary>
	protected virtual IEnumerator SetReward(List<RewardInfo> lst, string qid = "")
	{
		if (m_lblGold != null)
			m_lblGold.text = GetGold().ToString();
		if (m_lblElitePoint != null)
			m_lblElitePoint.text = GetElitePoint().ToString();

		if (m_gridReward == null || m_rewardTemplate == null)
			yield break;

		List<RewardInfo> shown = lst != null ? new List<RewardInfo>(lst) : new List<RewardInfo>();
		foreach (KeyValuePair<string, int> drop in PlayerInventory.CacheDropItems)
		{
			InvenItem found = PlayerInventory.GetItemByUID(drop.Key);
			if (found != null)
				shown.Add(new RewardInfo { Id = found.GetStaticInfo().Id, Count = drop.Value });
		}
		foreach (RewardInfo reward in shown)
		{
			MaterialInfo info = MaterialData.GetData(reward.Id);
			if (info == null)
				continue;
			GameObject go = NGUITools.AddChild(m_gridReward.gameObject, m_rewardTemplate.gameObject);
			go.SetActive(true);
			go.GetComponent<MaterialIcon>().SetData(info, reward.Count);
			m_gridReward.Reposition();
			yield return new WaitForSeconds(0.1f);
		}
	}
}
