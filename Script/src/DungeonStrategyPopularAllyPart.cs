/*
 * Shows which allies were used most to clear a party field at the chosen difficulty. SetData sets
 * the difficulty control's range to the number of steps and selects the given step. That fires
 * OnChangeDifficulty, which takes the ranking for that step from a per-difficulty cache or
 * requests it from the server. SetRankData then rebuilds the list: the top ally fills a fixed
 * unit, the others are cloned into a grid, and a divider is added after certain rows. Awake must
 * run before SetData, because it connects the difficulty control to OnChangeDifficulty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

using fastJSON;


public class DungeonStrategyPopularAllyPart : MonoBehaviour
{
    public DungeonDifficultyUI m_DifficultyUI;
    public PopularAllyRankUnit m_TopRank;
    public GameObject m_OtherRankObject;
    public PopularAllyRankUnit m_OtherRankUnitTemplate;
    public UIGrid m_UnitGrid;

    public GameObject m_LineTemplate;
    public UIGrid m_LineGrid;

    public UILabel m_NoClear;

    private JsonData m_RankData;
    private string m_PartyFieldId;

    /// <summary>
    /// Server responses by difficulty; only successful responses are stored, so a failed request is
    /// made again the next time that difficulty is chosen.
    /// </summary>
    private Dictionary<int, JsonData> m_RankDatas = new Dictionary<int, JsonData>();

    void Awake()
    {
        m_OtherRankUnitTemplate.gameObject.SetActive(false);
        m_LineTemplate.gameObject.SetActive(false);

        // This hookup has to exist before SetData, or the first SetDifficulty call would load no
        // ranking.
        m_DifficultyUI.On_ModifiedValue = OnChangeDifficulty;
    }

    public void SetData(string partyFieldId, int stepId)
    {
        m_PartyFieldId = partyFieldId;

        PartyFieldInfo partyFieldInfo = PartyFieldData.GetData(partyFieldId);

        // Steps are counted from 1 here, so a field with 4 steps allows 1 to 4, and a stepId
        // outside that range is clamped by SetDifficulty.
        m_DifficultyUI.SetMaxDifficulty(partyFieldInfo.Steps.Count);
        m_DifficultyUI.SetDifficulty(stepId);
    }

    private void SetRankData(JsonData data)
    {
        m_RankData = data;

        // Clones from the previous difficulty are removed before any early return, so a null
        // payload leaves both grids empty.
        UI_Utill.DestroyImmediateAllChild(m_UnitGrid.gameObject);
        UI_Utill.DestroyImmediateAllChild(m_LineGrid.gameObject);

        float topPer = 0;
        int otherRankCount = 0;

        if (data == null)
            return;

        int totalCount = data.GetInt("total_count");
        JsonData ranks = data.GetArray("ranks");

        if (ranks.Count == 0)
        {
            SetNoClearMode();
            return;
        }
        m_TopRank.gameObject.SetActive(true);
        m_OtherRankObject.SetActive(true);
        m_NoClear.gameObject.SetActive(false);

        for (int i = 0; i < ranks.Count; i++)
        {
            JsonData rankData = ranks[i] as JsonData;
            string allyId = rankData.GetString("ally_id");

            AllyCharacterInfo info = AllyCharacterData.GetData(allyId);
            int rank = i + 1;
            int count = rankData.GetInt("count");
            float per = 0.1f;

            // With a zero total, every rank falls back to 0.1 rather than dividing by zero.
            if (totalCount != 0)
            { 
                per = (float)count / (float)totalCount;
            }

            PopularAllyRankUnit rankUnit = null;

            if (rank == 1)
            {
                // Each unit receives the top share, so later units can be drawn relative to it;
                // with a total of 200 and counts 80 and 40, the shares are 0.4 and 0.2 and both
                // get a top share of 0.4.
                topPer = per;
                rankUnit = m_TopRank;
            }
            else
            {
                rankUnit = CreateRankUnit();
                ++otherRankCount;
            }

            rankUnit.SetData(info, rank, per, topPer);

            // This is true when the non-top count reaches 3, 5, 7 and so on, so a divider is added
            // after the third non-top unit and after every second one after that.
            if (otherRankCount > 2 && (otherRankCount - 1) % 2 == 0)
            {
                AddLine();
            }
        }
        // The grids are laid out once after all children exist, not once per added unit.
        m_UnitGrid.Reposition();
        m_LineGrid.Reposition();
    }

    private void SetNoClearMode()
    {
        m_NoClear.gameObject.SetActive(true);
        m_TopRank.gameObject.SetActive(false);
        m_OtherRankObject.SetActive(false);
    }

    private PopularAllyRankUnit CreateRankUnit()
    {
        var gameObj = NGUITools.AddChild(m_UnitGrid.gameObject, m_OtherRankUnitTemplate.gameObject);
        gameObj.SetActive(true);

        return gameObj.GetComponent<PopularAllyRankUnit>();
    }

    private void AddLine()
    {
        var gameObj = NGUITools.AddChild(m_LineGrid.gameObject, m_LineTemplate);
        gameObj.SetActive(true);
    }

    public void OnChangeDifficulty(int difficulty)
    {
        if (!m_RankDatas.ContainsKey(difficulty))
        {
            // The no-clear view is shown while the request is pending, so the previous
            // difficulty's ranking is not left on screen.
            SetNoClearMode();
            ClientNet.webServer.REQ_PartyRanks(m_PartyFieldId, difficulty, (rcode, data) =>
            {
                if (rcode == 0 )
                {
                    // A null payload with a success code is also cached, and SetRankData then
                    // leaves the no-clear view showing.
                    m_RankDatas[difficulty] = data;

                    // The response is displayed only if the user has not moved to another
                    // difficulty in the meantime; otherwise it is just cached.
                    if (difficulty == m_DifficultyUI.Difficulty)
                        SetRankData(data);
                }
            });
        }
        else
        {
            SetRankData(m_RankDatas[difficulty]);
        }   
    }
}
