/*
 * Shows the information popup for one party field: difficulty, entry rune cost, recommended level,
 * boss icon and possible equipment drops, plus the weekdays it can be played when it is closed.
 * SetData loads the field and sets the difficulty control. OnChangeDiffiCulty, which is hooked to
 * that control in Awake, fills m_FieldStep and m_BossId and rebuilds the drop grid. The strategy,
 * create-party and join buttons all read those two values, so they depend on a difficulty having
 * been applied first.
 */
using fastJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class PartyDungeonInfoDialog : A2X_PopupBase
{
    public UILabel m_Title;
    public DungeonDifficultyUI m_DifficultyUI;
    public UILabel m_EnterCost;
    public UILabel m_RecommenderLevel;
    public MonIcon m_BossIcon;
    public UITexture m_DungeonImage;
    public UIScrollView m_DropItemScrollview;
    public UIGrid m_DropItemGrid;

    public GameObject m_DisableObject;
    public UILabel m_EnableDay;

    private PartyFieldInfo m_PartyFieldInfo;
    private PartyFieldInfo.FieldStep m_FieldStep;

    private string m_BossId = string.Empty;
    private int m_HaveRuneCount;
    /// <summary>
    /// Indexed by the weekday numbers in the server's weekly list, with 0 as Sunday through 6 as
    /// Saturday; a value outside 0–6 would throw.
    /// </summary>
    static string[] Weeks = new string[7] { "KEY_Sunday", "KEY_Monday", "KEY_Tuesday", "KEY_Wednesday", "KEY_Thursday", "KEY_Friday", "KEY_Saturday" };

    #region Static Func

    public static void Create(RecvPartyFieldInfo recvPartyFieldInfo)
    {
        const string prefabPath = "Prefabs/In_Asset/UI/Party/PartyDungeonInfoDialog";
        var go = NGUIScene.AddChild(prefabPath, true);
        var dlg = go.GetComponent<PartyDungeonInfoDialog>();
        dlg.SetData(recvPartyFieldInfo);
    }

    #endregion

    #region Unity
    private void Awake()
    {
        m_DifficultyUI.On_ModifiedValue = OnChangeDiffiCulty;

        m_HaveRuneCount = PlayerInventory.GetRuneCount();

        m_DungeonImage.mainTexture = ResourceDB.GetTextureData("Lobby_05");
    }

    #endregion

    public void SetData(RecvPartyFieldInfo recvPartyFieldInfo)
    {
        // The field opens at the last step recorded for the player.
        SetData(recvPartyFieldInfo.party_field_id, recvPartyFieldInfo.last_step);
        // A closed field keeps the dialog usable but shows m_DisableObject with the days it can be
        // played.
        if (recvPartyFieldInfo.is_open == false)
        {
            m_DisableObject.SetActive(true);
            WriteEnableDay(recvPartyFieldInfo.weekly);
        }
    }
    public void SetData(string id, int difficulty = 1)
    {
        m_PartyFieldInfo = PartyFieldData.GetData(id);

        m_Title.text = m_PartyFieldInfo.Name;
        // The number of steps sets the highest selectable difficulty before the current one is
        // applied.
        m_DifficultyUI.SetMaxDifficulty(m_PartyFieldInfo.Steps.Count);

        m_DifficultyUI.SetDifficulty(difficulty);
    }

    #region Events
    public void OnBtnStrategyInfo()
    {
        DungeonStrategyDialog.Create(m_BossId, m_PartyFieldInfo.Id, m_FieldStep.Step);
    }

    public void OnBtnCreateParty()
    {
        // Opens the create dialog with the field and difficulty currently shown here.
        PartyDungeonCreateDialog.Create(m_PartyFieldInfo.Id, m_FieldStep.Step);
    }

    public void OnBtnJoinParty()
    {
        if (m_HaveRuneCount < m_FieldStep.EntryItem.Amount)
        {
            ClientNet.popErrorMsgBox((int)ResultCode.REQUIRE_MORE_QUEST_ITEM, string.Empty);
            return;
        }

        // The search dialog is created before entering the service so it is visible during the
        // wait; it is destroyed when entering fails or the matching request returns an error.
        var dlg = PartyGameSearchDialog.Create();
        PartyGameManager.EnterPartyService(isEnter =>
        {
            // On success nothing closes the search dialog here; it stays open while matching runs.
            if (isEnter)
            {
                ClientNet.webSocket.REQ_PartyRegMatching(m_PartyFieldInfo.Id, m_FieldStep.Step, PlayerHeros.Level, (rcode, data) =>
                {
                    if (rcode != 0)
                    {
                        GameObject.Destroy(dlg.gameObject);
                        ClientNet.popErrorMsgBox(rcode, string.Empty);
                    }
                });
            }
            else
            {
                GameObject.Destroy(dlg.gameObject);
            }
        });
    }

    public void OnBtnClose()
    {
        base.OnClosePopup();
    }

    #endregion

    public void OnChangeDiffiCulty(int difficulty)
    {
        var step = m_PartyFieldInfo.GetStep(difficulty);
        m_FieldStep = step;
        // Shows the cost in red when the rune count read in Awake is below it, and in white
        // otherwise.
        m_EnterCost.text = step.EntryItem.Amount.ToString();
        if (m_HaveRuneCount < step.EntryItem.Amount)
        {
            m_EnterCost.color = new Color(1, 0.1f, 0.1f);
        }
        else
        {
            m_EnterCost.color = Color.white;
        }

        m_RecommenderLevel.text = step.RecommendLevel.ToString();

        var mapInfo = MapData.GetData(step.MapId);
        // The boss shown is the boss-type monster of the map this step uses; its id is kept for
        // the strategy button.
        var bossId = mapInfo.FindBossId(Dalsanex.Net.Constants.MonsterTypes.Boss);
        m_BossIcon.SetMonster(bossId);
        m_BossId = bossId;

        // DestroyImmediate removes the old icons in this frame, so Reposition lays out only the
        // new ones.
        UI_Utill.DestroyImmediateAllChild(m_DropItemGrid.gameObject);
        int equipCount;
        Dalsanex.Net.Constants.ItemQualitys equipMaxQuality;

        // Returns the drop item ids and, through the out parameters, a shared count and the
        // highest quality; every icon is shown with those same two values.
        var dropItems = step.GetDropEquipItems(out equipCount, out equipMaxQuality);

        foreach (var itemId in dropItems)
        {
            var icon = EquipIcon.Create(m_DropItemGrid.transform);
            icon.SetData(itemId, equipCount, equipMaxQuality.ToString());
            var btn = icon.GetComponent<UIButton>();
            // The button is turned off, so the drop icons are display-only.
            btn.enabled = false;
        }
        m_DropItemGrid.Reposition();
    }

    void WriteEnableDay(List<int> days)
    {
        StringBuilder writeDay = new StringBuilder();
        // Builds a comma-separated list of translated day names; for days [1, 3] it joins the
        // Monday and Wednesday names as "Monday,Wednesday", with no comma after the last.
        for (int i = 0; i < days.Count; ++i)
        {
            var day = days[i];
            var dayKey = Weeks[day];
            var dayValue = LocalizeManager.Translate(dayKey);
            writeDay.Append(dayValue);
            if (i < days.Count - 1)
            {
                writeDay.Append(",");
            }
        }
        m_EnableDay.text = LocalizeManager.Translate("KEY_ChallengeableDay", writeDay.ToString());
    }
}
