/*
 * Fills a compact panel for one ally: level, experience bar and label, soulstone progress toward
 * the next grade, and an evolve button. SetActor stores the ally, writes the shared actor info and
 * ends by calling UpdatePrgs, which reads that stored ally. UpdatePrgs can also preview extra
 * experience, and when asked to update the level it plays a level-up effect if the shown level
 * changes. UpdateData redraws the stored ally.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class DetailInfo_Simple : ActorSimpleInfo
{
    public UILabel m_lblLevel;
    public UILabel m_lblExp;
    public UIProgressBar m_progressBar;
    public MaterialIconPiece m_pieceIcon;
    public UIButton m_btnEvolve;

    private CAlly m_actor;
    private UI_Tweener m_tween;

    public override void SetAttributeBg(string attr)
    {
    }
    public void UpdateData()
    {
        if (m_actor != null)
        {
            SetActor(m_actor);
        }
    }
    public void SetActor(CAlly actor)
    {
        m_actor = actor;
        this.SetActorInfo(actor.Status.ATTR, actor.Status.JOB, actor.Status.LV, actor.Status.CLASS, actor.Status.NAME, actor.Status.GRADE);

        // This placeholder value is replaced when UpdatePrgs runs at the end of this method.
        m_progressBar.value = 0.7f;
        m_lblLevel.text = actor.Status.LV.ToString();

        if (m_pieceIcon != null)
        {
            m_pieceIcon.SetActor(actor);
        }

        // An evolvable actor shows the button; otherwise, when a piece icon exists, the button is
        // hidden and the soulstone count is shown instead.
        if(RedDotMgr.isEvolutionableActor(actor, false,false))
        {
            m_btnEvolve.gameObject.SetActive(true);
        }
        else if(m_pieceIcon != null)
        {
            m_btnEvolve.gameObject.SetActive(false);
            SoulStoneInfo data = SoulStoneData.GetData(actor.Status.GRADE + 1);
            // No soulstone data for the next grade means the actor is at the top grade, so the
            // count reads "Max".
            if(data == null)
            {
                m_pieceIcon.m_lblCount.text = "Max";
            }
            else
            {
                MaterialItem item = SoulStoneData.GetMaterial(actor);
                if (item == null)
                {
                    // Holding no material counts as zero, so with 10 needed the label reads
                    // "0/10"; holding 3 reads "3/10".
                    m_pieceIcon.m_lblCount.text = "0/" + data.EvolveSoulstone.ToString();
                }
                else
                {
                    m_pieceIcon.m_lblCount.text = item.Count.ToString() + "/" + data.EvolveSoulstone.ToString();
                }
            }
        }

        UpdatePrgs();
    }

    protected override void SetJobIcon(string job)
    {
        if(m_sprJob != null)
            UI_Utill.SetJobIcon(m_sprJob, job);
    }

    public void OnClickEvolve()
    {
        UI_Utill.Destroy<PopEquipItemInfo>();
        PopEvolutionConfirm.Pop(m_actor);
    }


    public void UpdatePrgs(int addExp = 0, bool updateLv = false)
    {
        float value = 0f;
        int diffNext = 0; int max = 0;
        // The added experience previews a gain without changing the actor's stored experience.
        int curExp = m_actor.Status.EXP + addExp;
        int curLv = UI_Utill.CalcCharacterExp(curExp, out value, out diffNext, out max);

        AudioLive.PlayFxMusic("UI_EXPbar");

        if (LevelExpData.isMaxLv(curLv))
        {
            m_progressBar.value = 1f;
            m_lblExp.text = string.Empty;
            return;
        }
        // A full bar is shown when isFullEXP holds for one point past the current experience;
        // otherwise a ratio of exactly 1 is shown as empty.
        if (LevelExpData.isFullEXP(m_actor, curExp + 1))
        {
            m_progressBar.value = 1f;
        }
        else if (value == 1f)
        {
            m_progressBar.value = 0f;
        }
        else
            m_progressBar.value = value;

        if (m_lblExp != null)
            m_lblExp.text = curExp.ToString() + "/" + (max - 1).ToString();
        if (updateLv)
        {
            string newLv = curLv.ToString();
            // Compares against the label text so the effect fires only when the displayed level
            // changes.
            if (newLv != m_lblLevel.text)
                OnLevelUp();
            m_lblLevel.text = newLv;
        }
    }

    private void OnLevelUp()
    {
        // Destroys any running tween so two scale animations never act on the label at once.
        if (m_tween != null)
        {
            GameObject.DestroyImmediate(m_tween);
        }
        float tweenTime = 0.2f;
        Vector3 scale = new Vector3(3, 3, 1);
        // Scales the label from 1 to 3 over 0.2 seconds, then back to 1 in the completion
        // callback, clearing m_tween at the end.
        m_tween = UI_Tweener.TweenScale(m_lblLevel.gameObject, tweenTime, Vector3.one, scale,
                                        () =>
                                        {
                                            m_tween = UI_Tweener.TweenScale(m_lblLevel.gameObject, tweenTime, scale, Vector3.one,
                                                                            () => { m_tween = null; },
                                                                            UITweener.Method.EaseIn);
                                        },
                                        UITweener.Method.EaseIn);

        AudioLive.PlayClip("UI_LvUp_Monster", true);

        List<string> aniArray = null;
        // Falls back to this animation when no scene animation list is found or the list is empty.
        string s = "idle_02";
        if (m_actor is CHero)
        {
            HeroInfo heroInfo = HeroData.GetDataByJob(m_actor.Status.JOB);
            aniArray = heroInfo.SceneAni;
        }
        else if (m_actor is CAlly)
        {
            AllyCharacterInfo ally = AllyCharacterData.GetData(m_actor.Status.ID);
            aniArray = ally.SceneAni;
        }
        if (aniArray != null && aniArray.Count > 0)
        {
            s = aniArray.Random() as string;
        }
        m_actor.InstantAnimation(s, null, 0.15f);
        m_actor.PlayVoice("Growth");

    }
}
