/*
 * Offers a crystal-paid revival after defeat. Awake stores the live instance and fills the cost
 * label. It subscribes to crystal changes so the label turns red or white as the balance moves,
 * and it hides the auto-battle panel. OnRetry revives through the battle manager or a server
 * request, and the auto panel is shown again once this panel closes.
 */
using UnityEngine;
using Dalsanex.Net.Constants;

public class RetryPanel : MonoBehaviour 
{
	static public RetryPanel ms_Instace = null;

	static public RetryPanel Create()
	{
		GameObject prefab = NGUIScene.AddChild("Prefabs/In_Asset/UI/Dungeon/RetryPanel");
        UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, prefab, 1);
		return prefab.GetComponent<RetryPanel>();
	}

	public UILabel m_CrystalLabel;

	public int m_CrystalValue;

	// Use this for initialization
	void Awake () 
	{
		ms_Instace = this;

		SetData ();

		// Subscribed here and removed in OnDestroy. The handler reads m_CrystalValue, which
		// SetData sets just before.
		PlayerHeros.CrystalModifier += SetCrystalValueColor;

        // Under the tutorial test script flag, a player who can pay retries automatically after
        // 0.4 seconds.
        if (PlayerHeros.Crystal >= m_CrystalValue && TutorialManager._isTestScript)
        {
            DelayedCall.delayCall(0.4f, () =>
            {
                OnRetry();
            });
        }
        if (AutoBtnPanel.instance != null)
        {
            AutoBtnPanel.instance.OnBtnAutoClose();
            AutoBtnPanel.instance.gameObject.SetActive(false);
        }
	}

	protected virtual void SetData()
	{
		m_CrystalValue = GameVarData.ALL_REVIVE_CRYSTAL_CHARGE;

		m_CrystalLabel.text = m_CrystalValue.ToString ();

		SetCrystalValueColor (PlayerHeros.Crystal);
	}

	protected virtual void OnDestroy()
	{
		PlayerHeros.CrystalModifier -= SetCrystalValueColor;
	}

	void SetCrystalValueColor( int crystal )
	{
		// With a cost of 50, a balance of 49 shows red and a balance of 50 shows white.
		if (crystal < m_CrystalValue) {
			m_CrystalLabel.color = Color.red;
		} else {
			m_CrystalLabel.color = Color.white;
		}
	}

	public virtual void OnRetry()
	{
		if (PlayerHeros.Crystal < m_CrystalValue)
		{
			ShowCrystalShop();
		}
		else
		{
            if (BattleManager.IsBattleMode)
            {
                // In battle mode the panel closes as soon as the revive is sent. Outside battle
                // mode it closes only after the server answers with code 0, and it stays open on
                // an error code.
                BattleManager.instance.SendRevive();
                Object.Destroy(this.gameObject);
                if (AutoBtnPanel.instance != null)
                {
                    AutoBtnPanel.instance.gameObject.SetActive(true);
                }
            }
            else
            {
                ClientNet.webSocket.REQ_Revive_All(delegate(int rcode, fastJSON.JsonData data)
                {
                    if (rcode != 0)
                    {
                        ClientNet.popErrorMsgBox(rcode);
                        return;
                    }
                    AnalyticsTJ.TrackEvent("CyrtalUse", "Revival", null, GameVarData.ALL_REVIVE_CRYSTAL_CHARGE);
                    Object.Destroy(this.gameObject);
                    if (AutoBtnPanel.instance != null)
                    {
                        AutoBtnPanel.instance.gameObject.SetActive(true);
                    }
                });
            }
		}
	}

	protected void ShowCrystalShop()
	{
		string title = LocalizeManager.Translate ("KEY_NotEnoughRevivePriceTitle");
		string msg = LocalizeManager.Translate ("KEY_NotEnoughRevivePriceMsg");

		PopTitleMsgBox.Pop (title, msg, PopTitleMsgBox.MT_OK_CANCEL, delegate(object obj) {
			PopSimpleCrystalShop.Create(this.gameObject);
		});
	}

    public virtual void ExitBattle()
    {
        ClientNet.webSocket.REQ_Duel_Leave(BattleLeaveTypes.Giveup);
        // Uses Unity's overloaded null check, which also catches a panel that has already been
        // destroyed.
        if (this == null || this.gameObject == null)
        {
            return;
        }
        Object.Destroy(this.gameObject);
    }
}
