/*
 * Opens a popup with two tabs, the boss's details and the most-used allies for a party field and
 * step. Create instantiates the dialog prefab under the UI root and passes the ids to SetData,
 * which fills both tabs at once. The two toggle handlers then only switch which tab is visible.
 */
using UnityEngine;

public class DungeonStrategyDialog : A2X_PopupBase
{
    public DungeonStrategyBossInfoPart m_BossInfoPart;
    public DungeonStrategyPopularAllyPart m_PopularAllyPart;

    public UIToggle m_BossInfoToggle;
    public UIToggle m_PopularAllyToggle;

    public static void Create(string bossId, string partyFieldId, int stepId)
    {
        string prefabPath = "Prefabs/In_Asset/UI/Party/DungeonStrategyDialog";
        // Passing true places the dialog under the UI root with a reset transform.
        var obj = NGUIScene.AddChild(prefabPath, true);
        var dialog = obj.GetComponent<DungeonStrategyDialog>();

        dialog.SetData(bossId, partyFieldId, stepId);
    }

   void Awake()
    {

    }

    public void SetData(string bossId, string partyFieldId, int stepId)
    {
        // The boss id is looked up here, and the resulting record goes to the boss tab.
        MonsterEnemyInfo info = MonsterEnemyData.GetData(bossId);
        m_BossInfoPart.SetData(info);
        m_PopularAllyPart.SetData(partyFieldId, stepId);
    }

    public void OnToggleBossInfo()
    {
        // Only the toggle that turns on changes which tab is visible; the call for a toggle
        // turning off does nothing.
        if (m_BossInfoToggle.value)
        {
            m_BossInfoPart.gameObject.SetActive(true);
            m_PopularAllyPart.gameObject.SetActive(false);
        }
    }

    public void OnTogglePopularAllyInfo()
    {
        if (m_PopularAllyToggle.value)
        {
            m_BossInfoPart.gameObject.SetActive(false);
            m_PopularAllyPart.gameObject.SetActive(true);
        }
    }

    public void OnBtnClose()
    {
        // Closing destroys the dialog object, so it has to be created again with Create.
        GameObject.Destroy(gameObject);
    }
}
