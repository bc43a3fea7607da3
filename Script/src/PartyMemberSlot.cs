/*
 * One party member card showing hero and ally icons, a name, a leader mark and at most one status
 * overlay: disconnected, dead, asking for help, waiting or loading. Each status setter first
 * reverts a different active status, then applies its own. When a status is turned on, its setter
 * is recorded in m_PrevStateFunc, so Revert can turn it off by calling it with false. SetData
 * reapplies the status implied by the player's server status, and SetEmpty clears the player and
 * the waiting fade.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PartyMemberSlot : MonoBehaviour
{
    public GameObject m_AddButton;
    public GameObject m_PlayerPart;

    public GameObject m_UIIconDummy1;
    public GameObject m_UIIconDummy2;

    /// <summary>
    /// Each icon is created on first use and reused across SetData calls; both are kept in
    /// m_CharIcons so the status effects reach them.
    /// </summary>
    CharIcon m_HeroIcon;
    CharIcon m_AllyIcon;

    public UILabel m_CharName;
    
    public GameObject m_Leader;
    public GameObject m_Help;
    public GameObject[] m_DisconnectIcons;
    public GameObject m_Die;
    public GameObject m_Loading;

    List<CharIcon> m_CharIcons = new List<CharIcon>();

    PartyGamePlayer m_Player;
    public PartyGamePlayer Player { get { return m_Player; } }

    /// <summary>
    /// The status setter that is currently on, or null when none is; it is the only record of which
    /// overlay is showing.
    /// </summary>
    Action<bool> m_PrevStateFunc;
    

    public static PartyMemberSlot Create(Transform parent)
    {
        string path = "Prefabs/In_Asset/UI/Party/PartyMemberSlot";
        GameObject go = NGUIScene.AddChild(path, parent);

        return go.GetComponent<PartyMemberSlot>();
    }

    public void SetData(PartyGamePlayer player)
    {
        m_Player = player;

        m_AddButton.SetActive(false);
        m_PlayerPart.SetActive(true);

        CreateHeroIcon(player.meta.hero, m_UIIconDummy1);
        CreateAllyIcon(player.meta.ally, m_UIIconDummy2);

        m_Leader.SetActive(player.is_leader);
        bool isMe = player.usn == UserAccount.USN;
        // The local player's card is drawn 10 percent larger with a yellow name; SetEmpty resets
        // the scale to 1.
        transform.localScale = Vector3.one * (isMe ? 1.1f : 1f);

        m_CharName.text = player.nick_name;
        m_CharName.color = isMe ? Color.yellow : Color.white;

        // Priority is disconnect first, then waiting, but only while the lobby scene exists and
        // the player is in a dungeon; otherwise any previous status is switched off.
        if (player.status == (int)Dalsanex.Net.Constants.PartyPlayerStatus.DISCONNECTING)
        {
            SetDisconnect(true);
        }
        else if (LobbyScene.Instance && player.status == (int)Dalsanex.Net.Constants.PartyPlayerStatus.IN_DUNGEON)
        {
            SetWaiting(true);
        }
        else if(m_PrevStateFunc != null)
        {
            m_PrevStateFunc(false);
        }
    }
    public void SetEmpty(bool isShowAddButton = false)
    {
        m_Player = null;
        transform.localScale = Vector3.one;

        ShowAddButton(isShowAddButton);
        m_PlayerPart.SetActive(false);

        SetWaiting(false);
    }
    public void ShowAddButton(bool isShow)
    {
        m_AddButton.SetActive(isShow);
    }
    CharIcon CreateIcon(GameObject dummy)
    {
        var icon = CharIcon.Create(dummy.transform);
        m_CharIcons.Add(icon);
        icon.gameObject.SetActive(true);
        // The added widget gives SetDisconnect an alpha to fade, and the disabled collider keeps
        // the icon from catching input.
        icon.gameObject.AddComponent<UIWidget>();

        var col = icon.gameObject.GetComponent<BoxCollider>();
        col.enabled = false;

        return icon;
    }
    void CreateHeroIcon(PartyGamePlayer.Hero hero, GameObject dummy)
    {
        if (m_HeroIcon == null)
        {
            m_HeroIcon = CreateIcon(dummy);
        }

        CStatus status = new CStatus();

        status.JOB = hero.id;
        status.LV = hero.level;
        status.GRADE = hero.grade;
        m_HeroIcon.SetByHeroStatus(status, hero.gender);
    }
    void CreateAllyIcon(PartyGamePlayer.Ally allyInfo, GameObject dummy)
    {
        // Without an ally id the ally dummy is hidden, though an ally icon made earlier stays in
        // m_CharIcons.
        if (allyInfo.id.IsNullOrEmpty() == false)
        {
            if (m_AllyIcon == null)
            {
                m_AllyIcon = CreateIcon(dummy);
            }

            m_AllyIcon.SetAlly(allyInfo.id);
            m_AllyIcon.SetLevel(allyInfo.level);
            m_AllyIcon.SetGradeStar(allyInfo.grade);

            
            dummy.SetActive(true);
        }
        else
        {
            dummy.SetActive(false);
        }
    }

    public void SetDisconnect(bool isDisConnected)
    {
        RevertPrevStateFunc(SetDisconnect);

        foreach (var go in m_DisconnectIcons)
        {
            go.SetActive(isDisConnected);
        }

        foreach (var icon in m_CharIcons)
        {
            var w = icon.GetComponent<UIWidget>();
            if (isDisConnected == true)
            {
                // Example: a disconnected member's icons drop to 35 percent alpha, and
                // reconnecting restores full alpha.
                w.alpha = .35f;
            }
            else
            {
                w.alpha = 1f;
            }
        }

        SetStateFunc(SetDisconnect, isDisConnected);
    }

    public void SetDie(bool isDie)
    {
        RevertPrevStateFunc(SetDie);

        m_Die.SetActive(isDie);
        
        foreach (var icon in m_CharIcons)
        {
            UI_Utill.SetGrayScale(icon.gameObject, isDie);
        }

        SetStateFunc(SetDie, isDie);
    }
    public void SetHelp(bool isHelp)
    {
        RevertPrevStateFunc(SetHelp);

        m_Help.SetActive(isHelp);

        SetStateFunc(SetHelp, isHelp);
    }
    public void SetWaiting(bool isWait)
    {
        RevertPrevStateFunc(SetWaiting);

        // The widget on the slot itself is added on demand, so waiting fades the whole card to
        // half alpha.
        var w = GetComponent<UIWidget>();
        if (w == null)
            w = gameObject.AddComponent<UIWidget>();

        w.alpha = isWait ? .5f : 1f;

        SetStateFunc(SetWaiting, isWait);
    }

    public void SetLoading(bool isLoading)
    {
        RevertPrevStateFunc(SetLoading);

        m_Loading.SetActive(isLoading);
    
        SetStateFunc(SetLoading, isLoading);
    }


    void RevertPrevStateFunc(Action<bool> currentFunc)
    {
        // Delegates compare equal by target and method, so when Revert calls a setter with false,
        // that setter finds itself recorded and does not revert again.
        if(m_PrevStateFunc!=null && m_PrevStateFunc != currentFunc)
        {
            Revert();
        }
    }
    void SetStateFunc(Action<bool> func, bool isTrue)
    {
        // Any setter called with false first reverts a different active status, then leaves none
        // recorded, so turning off one status clears all of them.
        if (isTrue)
            m_PrevStateFunc = func;
        else
            m_PrevStateFunc = null;
    }
    public void Revert()
    {
        if(m_PrevStateFunc != null)
        {
            m_PrevStateFunc(false);
            m_PrevStateFunc = null;
        }
    }

    #region Event
    public void OnBtnAdd()
    {
        // Opens the friend invite dialog with no callback.
        PartyInviteFriendDialog.pop(null);
    }
    #endregion
    

}
