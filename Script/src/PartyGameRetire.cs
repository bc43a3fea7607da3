/*
 * Retire popup for a party dungeon, opened as a full-screen UI.
 */
using UnityEngine;

public class PartyGameRetire : PopResultBase
{
    public static void Pop()
    {
        A2X_Full_Popup.AddFullUI<PartyGameRetire>("Prefabs/In_Asset/UI/Party/PopPartyRetire", pop =>
        {
            StatUpdate();
            UI_Utill.SetPanelDepthUp(NGUIScene.guiRoot, pop.gameObject, 1, true);
        });
    }

    protected override void Start()
    {
        base.Start();

        AudioLive.PlayClip("UI_Retire");

        StartCoroutine(eSetData());
    }

    /// <summary>
    /// Closing it may first show a recommended shop offer, then leave the dungeon. The party room
    /// is left only in the callback that runs after leaving the dungeon.
    /// </summary>
    public override void OnClosePopup()
    {
        LobbyScene.m_PrevField = "PartyField";
        if (DungeonScene.Instance != null)
        {            
            // CheckRecommendShop is called with the loss product key; leaving the dungeon waits
            // for its callback whichever value isPop has.
            UI_Utill.Get().CheckRecommendShop(GameVarData.RECOMMEND_PRODUCT_LOSE, isPop =>
            {
                DungeonScene.Instance.LeaveDungeon(() =>
                {                    
                    MonoSingleton<PartyGameManager>.instance.LeavePartyRoom();
                });
            });
        }
        else
        {
            A2X.LogError("PartyGameRetire OnClosePopup");
        }
    }
}
