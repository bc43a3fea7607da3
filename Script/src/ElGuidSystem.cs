/*
 * Shows a guide popup that suggests a next action for the current scene, driven by a "SecTimer"
 * event that carries elapsed time. Init registers the singleton and its tagged listeners. On each
 * tick isShowState is checked, and the popup is then hidden, shown after more than five seconds
 * without a touch, or counted down from 10 and hidden. All showing and hiding runs through _Show,
 * which fades alpha and toggles buttons; Stop blocks it until it is cleared.
 */
using UnityEngine;
using System;

public class ElGuidSystem : MonoBehaviour
{

    public static ElGuidSystem instance;
    public UILabel m_lblMsg;
    GuideInfo m_gInfo = null;
    bool m_isStop = false;
    /// <summary>
    /// -1 when idle and 10 right after a show, counting down while the popup is visible; -2 marks a
    /// hide that has already started.
    /// </summary>
    int nCounter = -1;

    public bool isShowState()
    {
        if (m_isStop) return false;
        if (TutorialManager.isMainTutorialInprogress()) return false;
        if (PlayerHeros.Player.m_TouchTarget != null) return false;
        if (UI_Utill.GetA2XComponent<A2X_Full_Popup>() != null) return false;
        if (A2X_PopupBase.isDimmed()) return false;
        if (BattleManager.IsBattle) return false;
        // Outside the lobby, a quest in progress that is already complete also keeps the guide
        // hidden.
        if ( LobbyScene.Instance == null
            && QuestManager.m_progressQuestInfo != null
            && QuestManager.m_progressQuestInfoFromG != null
            && QuestManager.m_progressQuestInfoFromG.isComplete() ) return false;

        return true;
    }
    public void Init()
    {
        // Only the first Init takes effect; later calls keep the existing instance and listeners.
        if (instance != null) return;
        
        instance = this;
        TouchMgr.instance.init();
        // The player preference defaults to enabled; when it is off, the guide starts stopped.
        if (!ExtendPlayerPrefs.GetBool("el_guide", true))
            Stop(true);
        // Clearing the tag first keeps a repeated registration from adding duplicate handlers.
        EventManager.removeEventListenerByTag("ElGuidSystem");
        EventManager.addEventListener("DungeonPanel_OnEnable", (e) =>
        {
            if (instance == null) return;
            // Waits one second after the dungeon panel opens, then shows the guide if it is
            // hidden.
            DelayedCall.delayCall(1.0f, () =>
            {
                if (instance == null) return;
                if (!gameObject.activeSelf)
                    Show();
            });
        }, "ElGuidSystem");

        A2X.Log("ElGuidSystem init !!");
        EventManager.addEventListener("SecTimer", (e) =>
        {
            if (instance == null) return;

            if (isShowState() == false)
            {
                if (UI_Utill.IsDestroyed(instance.gameObject)) return;

                if (instance.gameObject.activeSelf)
                {
                    _Show(false, () => { });
                }
            }
            else
            {
                if (LobbyUIPanel.instance != null)
                    LobbyUIPanel.instance.UpdateToDoCount();

                if (DungeonPanel.Instance != null)
                    DungeonPanel.Instance.UpdateToDoCount();

                // While a scenario popup or tutorial image is open, the counts still refresh, but
                // the guide neither appears nor counts down.
                if (PopScenarioScript.instance != null || TutorialImage._inst != null)
                    return;

                if (instance.gameObject.activeSelf == false)
                {
                    // Both show and hide reset LastTouchTime, so the five-second idle wait
                    // restarts after every show or hide as well as after each touch.
                    TimeSpan s = DateTime.Now - TouchMgr.instance.LastTouchTime;
                    if (s.TotalSeconds > 5)
                    {
                        _Show(true, () => { });
                    }
                }
                else
                {
                    if (nCounter == -2) return;

                    // With ticks of 1, the counter set to 10 by a show drops below zero on the
                    // eleventh tick, and then the guide hides.
                    int elapseTime = (int)e._data;
                    nCounter -= elapseTime;
                    if (nCounter < 0)
                    {
                        nCounter = -2;
                        _Show(false, () => { nCounter = -1; });
                    }
                }
            }
        }, "ElGuidSystem");

        // Shows the guide at once unless a scenario popup or tutorial image is open.
        if (PopScenarioScript.instance == null && TutorialImage._inst == null)
        {
            _Show(true);
        }
    }

    void OnEnable()
    {
    }

    void OnDestroy()
    {
        A2X.Log("ElGuidSystem destroy !!");
        EventManager.removeEventListenerByTag("ElGuidSystem");
        instance = null;
    }

    public bool IsStop()
    {
        return m_isStop;
    }
    /// <summary>
    /// Passing true fades out a visible guide, and the m_isStop check in _Show then blocks later
    /// shows. Passing false only lifts the block; it shows nothing by itself.
    /// </summary>
    public void Stop(bool isStop)
    {
        m_isStop = isStop;
        A2X.Log("ElGuidSystem is stoped : " + m_isStop);
        if (this.gameObject.activeSelf)
        {
            // Buttons are disabled before the fade so the guide cannot be clicked while it
            // disappears.
            UI_Utill.SetMonoBehaviourEnable<UIButton>(this.gameObject, false);
            UI_Tweener.TweenAlpha(this.gameObject, 0.4f, 1.0f, 0.0f, () =>
            {
                this.gameObject.SetActive (false);
            }, UITweener.Method.EaseIn);
        }
    }

    public void Show( Action onComplete = null)
    {
        A2X.Log("El guide Show!!");
        _Show(true, onComplete);
    }

    public void Hide()
    {
        _Show(false);
    }

    void _Show(bool isShow, Action onComplete = null)
    {
        if (instance == null) return;

        if (UI_Utill.IsDestroyed(instance.gameObject) )
        {
            A2X.LogError("ElGuidSystem IsDestroyed !!");
            return;
        }

        if (m_isStop)
        {
            A2X.Log("El guide is stoped!!");
            return;
        }

        if (isShow == false)
        {
            if (gameObject.activeSelf)
            {
                TouchMgr.instance.LastTouchTime = DateTime.Now;
                UI_Utill.SetMonoBehaviourEnable<UIButton>(this.gameObject, false);
                UI_Tweener.TweenAlpha(this.gameObject, 0.4f, 1.0f, 0.0f, () =>
                {
                    this.gameObject.SetActive (false);
                    if( onComplete != null)
                        onComplete();
                }, UITweener.Method.EaseIn);
            }
        }
        else
        {
			if (isShowState() == false)
				return;
            
			A2X.Log("El guide Show2!!");

            TouchMgr.instance.LastTouchTime = DateTime.Now;
            m_gInfo = null;

            // Priority is the quest result popup, then the lobby, then the dungeon; when none
            // applies, the guide is only deactivated.
            if (UI_Utill.GetA2XComponent<PopQuestResult>() != null)
                m_gInfo = GuideData.Get("Result");
            else if (LobbyScene.Instance != null)
                m_gInfo = GuideData.Get("Town");
            else if (DungeonScene.Instance != null)
                m_gInfo = GuideData.Get("Field");

            if (m_gInfo == null)
            {
                if (this.gameObject.activeSelf)
                    this.gameObject.SetActive(false);
                return;
            }

            UI_Utill.SetMonoBehaviourEnable<UIButton>(this.gameObject, true);
            this.gameObject.SetActive(true);
			// The guide's sound plays only after the 0.4-second fade-in completes.
			UI_Tweener.TweenAlpha(gameObject, 0.4f, 0f, 1f, () => 
			{
                AudioLive.PlayFxMusic(m_gInfo.Sound, false);
                if (onComplete != null)
                    onComplete();
            }, UITweener.Method.EaseIn);

            nCounter = 10;
            m_lblMsg.text = m_gInfo.Desc;
            if (A2X.isLog())
                m_lblMsg.text += "\n" + m_gInfo.Id;
        }
    }

    public void OnClickGo()
    {
        // Resets the guide's timer to its action time before running the action, then hides the
        // popup.
        m_gInfo.TimeCounter = m_gInfo.ActionTime;
        GuideData.DoAction(m_gInfo);
        _Show(false);
    }

    public void OnClosePopup()
    {
        _Show(false);
    }
}
