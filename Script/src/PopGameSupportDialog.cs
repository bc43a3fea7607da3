/*
 * Shows the player's crystal balance: the purchased and free counts and their sum, each formatted
 * with thousands separators (for example, 12345 becomes "12,345"), filled in once when the popup
 * starts.
 */
using UnityEngine;
using fastJSON;

public class PopGameSupportDialog : A2X_PopupBase
{
	public UILabel m_TotalCrystal;
	public UILabel m_BuyCrystal;
	public UILabel m_FreeCrystal;

	public static void Pop(MonoBehaviour under = null)
	{
        PopGameSupportDialog pop = AddUI<PopGameSupportDialog>("Prefabs/In_Asset/NGUI/Lobby/PopGameSupportDialog", false);
		if (under != null)
		{
			UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject, 1, true);
		}
	}
	
	// Use this for initialization
	void Start()
	{
		// The total is computed from the two balances at display time and is passed into a
		// localized format string.
		m_TotalCrystal.text = LM.Tr("KEY_TotalCrystalCount", (PlayerHeros.CashCrystal + PlayerHeros.FreeCrystal).ToString("#,0"));
		m_BuyCrystal.text = PlayerHeros.CashCrystal.ToString("#,0");
		m_FreeCrystal.text = PlayerHeros.FreeCrystal.ToString("#,0");
	}

	override protected void OnDestroy()
	{
		base.OnDestroy();
	}

	public void OnBtnClose()
	{
		this.OnClosePopup();
	}
}
