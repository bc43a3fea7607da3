/*
 * Shows a toggle that starts or stops automatic quest play. It opens only when logging is enabled
 * and no instance already exists. Awake stops any auto quest already running and registers
 * listeners that hide the toggle during battle preparation and the quest-clear UI, then show it
 * again when a battle ends. Destroying the panel stops auto play and removes those listeners.
 * Starting or stopping auto play during a battle also resyncs the battle panel's auto setting.
 */
using UnityEngine;

public class AutoBtnPanel : A2X_PopupBase
{
    public static AutoBtnPanel instance = null;
    public UIToggle autoToggle;

    public static void Pop()
    {
        // Keeps a single panel: instance is set in Awake and cleared in OnDestroy.
        if (instance != null) return;

        if( A2X.isLog() == false) return;

        AddUI<AutoBtnPanel>(
            "Prefabs/In_Asset/NGUI/AutoBtnPanel",
            false);
    }

    void Awake()
    {
        UseBackKey = false;
        instance = this;
        // OnBtnAutoClose returns at once unless auto play is running, so this only stops a quest
        // that was already auto-running when the panel appeared.
        OnBtnAutoClose ();

        EventManager.addEventListener("PrepareBattle", delegate(ZEvent e)
                { autoToggle.gameObject.SetActive(false); }, this);
        EventManager.addEventListener("BattleEnd", delegate(ZEvent e){ autoToggle.gameObject.SetActive(true); }, this);

        EventManager.addEventListener("onPopQuestClearUI", delegate(ZEvent e) { autoToggle.gameObject.SetActive(false); }, this);
    }
    /// <summary>
    /// Overrides the base handler with no action.
    /// </summary>
    public override void OnClickDimmed (GameObject kBtn)
    {
       
    }
    protected override void OnDestroy()
    {
        MonoSingleton<QuestManager>.instance.StopAutoQuest();
        instance = null;
        base.OnDestroy();
        // All three listeners were registered with this panel as the tag, so one call removes them
        // together.
        EventManager.removeEventListenerByTag(this);
    }

    public void OnBtnAuto()
    {
        MonoSingleton<QuestManager>.instance.DoAutoQuest();
        popSmallNotice.Pop("Test 용임.!!", 2.0f, false);
        if (BattlePanel.Instance != null && BattleManager.IsBattle)
        {
            BattlePanel.Instance.SetAutoBattle(GameSetting.Battle_Auto);
        }
    }
    public void OnBtnAutoClose()
    {
        if( !MonoSingleton<QuestManager>.instance.isNowAuto() ) return;

        MonoSingleton<QuestManager>.instance.StopAutoQuest();

        if (BattlePanel.Instance != null && BattleManager.IsBattle)
        {
            BattlePanel.Instance.SetAutoBattle(GameSetting.Battle_Auto);
        }
    }

    public void OnToggleAuto()
    {
        // UIToggle.current is the toggle whose change triggered this callback, so its new value
        // picks start or stop.
        if (UIToggle.current.value)
            OnBtnAuto();
        else
            OnBtnAutoClose();
    }
}
