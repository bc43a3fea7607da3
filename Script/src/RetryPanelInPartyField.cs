/*
 * Party-dungeon variant of the retry panel. It greys the screen while open, shows the remaining
 * revivals, and leaves the party when its countdown ends or the player exits.
 */
using UnityEngine;
using Dalsanex.Net.Constants;

public class RetryPanelInPartyField : RetryPanel 
{

    public GameObject m_ReviveButton;
    public UILabel m_RemainCount;

    /// <summary>
    /// Hides the base Create, so the parameterless call builds the field prefab instead of the
    /// plain retry panel.
    /// </summary>
    static new public RetryPanelInPartyField Create()
    {
        return Create(false);
    }

    static public RetryPanelInPartyField Create(bool isBoss)
    {
        string prefabName = string.Empty;
        if (isBoss)
        {
            prefabName = "Prefabs/In_Asset/UI/Dungeon/RetryPanelInPartyBoss";
        }
        else
        {
            prefabName = "Prefabs/In_Asset/UI/Dungeon/RetryPanelInPartyField";
        }

        GameObject prefab = NGUIScene.AddChild(prefabName);
        UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, prefab, 1);
        return prefab.GetComponent<RetryPanelInPartyField>();
    }

	void Start () {
        PostEffectMgr.PostEffectGrayscaleOn();
        A2X_CountDown controller = GetComponentInChildren<A2X_CountDown>();
        if (controller != null)
        {
            // When the countdown ends it calls this class's ExitBattle override.
            controller.On_EndCountDown = ExitBattle;
        }
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Turns off the grayscale that Start turned on.
        PostEffectMgr.PostEffectGrayscaleOff();
    }

    protected override void SetData()
    {
        base.SetData();
        if (PartyGameManager.MyPartyRoomPlayer != null)
        {
            int remainRv = PartyGameManager.MyPartyRoomPlayer.battle_meta.revival_count;
            m_RemainCount.text = LocalizeManager.Translate("KEY_Revive2", new object[] { remainRv });

            // With no revivals left, the count turns red and the revive button is disabled and
            // greyed.
            if (remainRv <= 0)
            {
                m_RemainCount.color = Color.red;
                UIButton btn = m_ReviveButton.GetComponent<UIButton>();
                if (btn != null)
                {
                    btn.enabled = false;
                }
                UI_Utill.SetGrayScale(m_ReviveButton, true);
            }
        }
    }

    public override void ExitBattle()
	{
        // Give-up is sent only while a battle is running and has not ended. Leaving the party, the
        // retire popup and closing the panel happen in every case.
        if (BattleManager.IsBattle && !BattleManager.IsBattleEnd)
        {
            ClientNet.webSocket.REQ_Duel_Leave(BattleLeaveTypes.Giveup);
        }
        ClientNet.webSocket.REQ_LeaveParty(null);
        PartyGameRetire.Pop();
        Object.Destroy(this.gameObject);
  
	}
}
