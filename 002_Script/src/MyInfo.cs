using System;
using UnityEngine;

/// <summary>
/// The player's info screen over the lobby (the hero and its allies, with the ways into team
/// setting, details, books and growth). Home on any screen opened from it goes back to the lobby.
/// </summary>
public class MyInfo : A2X_Full_Popup
{
    public static MyInfo m_Instance = null;

    public static void Pop(Action onLoad = null)
    {
        AddFullUI<MyInfo>("Prefabs/In_Asset/NGUI/PartyManager/MyInfo", (pop) =>
        {
            m_Instance = pop;
            LobbyUIPanel.SetVisible(false);
            if (onLoad != null)
                onLoad();
        });
    }

    /// <summary>
    /// Closes every full screen over the lobby and shows the lobby again; onEnd runs after.
    /// </summary>
    public static void ToLobby(bool isFade = true, Action onEnd = null)
    {
        Action close = () =>
        {
            if (NGUIScene.guiRoot != null)
            {
                foreach (A2X_Full_Popup pop in NGUIScene.guiRoot.GetComponentsInChildren<A2X_Full_Popup>(true))
                    Destroy(pop.gameObject);
            }
            m_Instance = null;
            SetReturnLobbyMode();
            if (onEnd != null)
                onEnd();
        };

        if (isFade)
            Fade_Close(close);
        else
            close();
    }

    /// <summary>
    /// Shows the character chosen to be seen (the hero or an ally) after the team changed it.
    /// </summary>
    public void SetCurrViewChar()
    {
        PlayerHeros.Player.SetAllyModel(PlayerHeros.Player.VisualAllyId, true);
        PlayerHeros.Player.SetMyInfoPose();
    }

    public override void OnClosePopup()
    {
        FadeClose(SetReturnLobbyMode);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_Instance == this)
            m_Instance = null;
    }
}
