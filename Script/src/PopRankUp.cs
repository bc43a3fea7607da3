using UnityEngine;

/// <summary>
/// Tells the account rose from one rank to the next; closing dispatches "PopRankUp OnDestroy".
/// </summary>
public class PopRankUp : A2X_PopupBase
{
	public UILabel m_lblPrevRank;
	public UILabel m_lblNextRank;

	public static PopRankUp Pop(int prevRank, int nextRank)
	{
		PopRankUp pop = AddUI<PopRankUp>("Prefabs/In_Asset/NGUI/Lobby/PopRankUp");
		if (pop == null)
		{
			// Without the screen the rank-up ends at the end of this frame, so callers waiting for
			// "PopRankUp OnDestroy" go on.
			pop = new GameObject("PopRankUp").AddComponent<PopRankUp>();
			Destroy(pop.gameObject);
			return pop;
		}
		pop.SetData(prevRank, nextRank);
		UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);
		return pop;
	}

	public void SetData(int prevRank, int nextRank)
	{
		if (m_lblPrevRank != null)
			m_lblPrevRank.text = prevRank.ToString();
		if (m_lblNextRank != null)
			m_lblNextRank.text = nextRank.ToString();
		AudioLive.PlayClip("UI_LvUp_Monster", true);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		EventManager.dispatchEvent("PopRankUp OnDestroy");
	}
}
