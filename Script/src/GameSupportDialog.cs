/*
 * Shows the player's paid and free crystal counts with thousands separators and closes through the
 * popup base.
 */
using UnityEngine;

public class GameSupportDialog : A2X_PopupBase
{
	public UILabel m_BuyCrystal;
	public UILabel m_FreeCrystal;
	
    void Start ()
    {
		m_BuyCrystal.text		= PlayerHeros.CashCrystal.ToString("#,0");
		m_FreeCrystal.text		= PlayerHeros.FreeCrystal.ToString("#,0");
    }
	
    public void OnBtnClose()
    {
        OnClosePopup();
    }
}
