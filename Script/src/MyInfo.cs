using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's info screen over the lobby (the hero and its allies, with the ways into team
/// setting, details, books and growth). Home on any screen opened from it goes back to the lobby.
/// </summary>
public class MyInfo : A2X_Full_Popup
{
    public static MyInfo m_Instance = null;

    private List<ActorInfo> m_ActorInfos = new List<ActorInfo>();
    private CAlly[] m_Members;
    private bool m_IsViewerSet = false;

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

    void Update()
    {
        // The team stands shown (a screen closed over this one may have hidden members), its cards
        // following a team change (new members or another group).
        if (Array.Exists(PlayerHeros.partyGroup.Members, member => member != null && !member.IsActive))
            PlayerHeros.ActivateMember();
        if (m_Members != PlayerHeros.partyGroup.Members)
            SetActorInfos();
    }

    /// <summary>
    /// A card over the head of each member of the team.
    /// </summary>
    void SetActorInfos()
    {
        m_Members = PlayerHeros.partyGroup.Members;
        foreach (ActorInfo info in m_ActorInfos)
            Destroy(info.gameObject);
        m_ActorInfos.Clear();
        foreach (CAlly member in m_Members)
        {
            if (member == null)
                continue;
            ActorInfo info = ActorInfo.Create(transform);
            info.SetActor(member);
            info.CheckViewerSet(m_IsViewerSet);
            m_ActorInfos.Add(info);
        }
    }

    /// <summary>
    /// Goes in or out of choosing the character seen in the lobby (each card's toggle).
    /// </summary>
    public void OnClickViewerSet()
    {
        m_IsViewerSet = !m_IsViewerSet;
        foreach (ActorInfo info in m_ActorInfos)
            info.CheckViewerSet(m_IsViewerSet);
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
