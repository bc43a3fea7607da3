/*
 * Shows the player's name, account level and in-level progress, redrawing level and fill whenever
 * PlayerHeros raises ExpModifier; Initialize draws once and subscribes, and OnDestroy
 * unsubscribes.
 */
using UnityEngine;

public class LobbyUserInfo : MonoBehaviour
{
    public UISprite m_sprPrgs;
    public UILabel m_IDLabel;
    public UILabel m_LevelLabel;


    public void Initialize()
    {
        m_IDLabel.text = PlayerHeros.Player.Status.NAME.ToString();

        ExpModifier(PlayerHeros.EXP);
        // Removing before adding keeps repeated Initialize calls from registering the handler
        // twice.
        PlayerHeros.ExpModifier -= ExpModifier;
        PlayerHeros.ExpModifier += ExpModifier;
    }

    private void OnDestroy()
    {
        // Without this, the static event would keep calling into a destroyed object.
        PlayerHeros.ExpModifier -= ExpModifier;
    }

    public void ExpModifier(int exp)
    {
        int curLv = AccountLevelExpData.GetLvFromExp(exp);
        m_LevelLabel.text = curLv.ToString();

        AccountLevelExpInfo curLvMeta = AccountLevelExpData.GetData(curLv);

        // Progress within the level. For example, with MinExp 100, Exp 300 and exp 150, the fill
        // is 50 / 200 = 0.25.
        float val = (float)(exp - curLvMeta.MinExp) / (float)(curLvMeta.Exp - curLvMeta.MinExp);
        m_sprPrgs.fillAmount = val;
    }

    public void OnClick()
    {
        PopAccountInfo accountInfo = PopAccountInfo.Pop();
    }
}
