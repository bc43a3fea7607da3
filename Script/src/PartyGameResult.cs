/*
 * Result popup shown when a party dungeon ends. The countdown closes it automatically, and closing
 * it leaves the dungeon. The friend button is greyed out when there is no new friend to show.
 */
using UnityEngine;

public class PartyGameResult : PopResultBase
{
    public A2X_CountDown m_CountDown;
    public GameObject m_FriendButton;

    public static void Pop()
    {
        var dlg = A2X_UI_Base.AddUI<PartyGameResult>("Prefabs/In_Asset/UI/Party/PopPartyResult", true);
        StatUpdate();
        // Raises the popup's panel depth so it draws above the GUI root.
        UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, dlg.gameObject, 1, true);
    }

    protected override void Start()
    {
        // When the countdown ends, the popup closes and leaves the dungeon just as a manual close
        // does.
        m_CountDown.On_EndCountDown = OnClosePopup;
        base.Start();

        AudioLive.PlayClip("UI_StageClear");

        if (PopNewMeetHero.hasNewFriend == false)
        {
            UI_Utill.SetGrayScale(m_FriendButton, true);
        }

        StartCoroutine(eSetData());
    }

    public override void OnClosePopup()
    {
        // Sets the field to return to before leaving the dungeon.
        LobbyScene.m_PrevField = "PartyField";

        if (DungeonScene.Instance != null)
        {
            DungeonScene.Instance.LeaveDungeon();
        }
        else
        {
            A2X.LogError("PartyGameRetire OnClosePopup");
        }
    }
    

    #region events
    public void OnBtnNewFriend()
    {
        PopNewMeetHero.Pop(this);
    }
    #endregion
}
