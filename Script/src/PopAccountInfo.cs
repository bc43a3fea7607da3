/*
 * Popup showing the player's nickname, account rank and progress within that rank. Pop builds it,
 * fills it once and raises it above the GUI root.
 */
using UnityEngine;

/// <summary>
/// The player's account: nickname, rank and experience toward the next rank.
/// </summary>
public class PopAccountInfo : A2X_PopupBase
{
	public UILabel m_lblName;
	public UILabel m_lblRank;
	public UILabel m_lblExp;
	public UIProgressBar m_prgsExp;

	public static PopAccountInfo Pop()
	{
		PopAccountInfo pop = AddUI<PopAccountInfo>("Prefabs/In_Asset/NGUI/Lobby/PopAccountInfo");
		if (pop == null)
			return null;
		pop.SetData();
		UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1);
		return pop;
	}

	public void SetData()
	{
		AccountInfo account = PlayerHeros.Account;
		if (account == null)
			return;
		int level = AccountLevelExpData.GetLvFromExp(PlayerHeros.EXP);
		AccountLevelExpInfo info = AccountLevelExpData.GetData(level);
		if (m_lblName != null)
			m_lblName.text = account.nick_name;
		if (m_lblRank != null)
			m_lblRank.text = level.ToString();
		if (info != null)
		{
			// span is the experience the rank covers, kept at least 1 so the division never
			// divides by zero. For example, MinExp 100, Exp 250 and EXP 160 show 60/150 and a bar
			// at 0.4.
			int span = Mathf.Max(1, info.Exp - info.MinExp);
			if (m_lblExp != null)
				m_lblExp.text = (PlayerHeros.EXP - info.MinExp) + "/" + span;
			if (m_prgsExp != null)
				m_prgsExp.value = Mathf.Clamp01((float)(PlayerHeros.EXP - info.MinExp) / span);
		}
	}
}
