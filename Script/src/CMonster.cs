/*
 * A monster actor whose Awake tags it and its model "Monster", places it on the Character layer
 * and loads animation clips named by the object-name prefix. Two turn estimators read this
 * monster's MonsterEnemyData. GetFastestSkillTurnCount returns the turns until any non-basic
 * skill, taken either from the live active-skill counters or from the frame-skill cycle plus
 * BattleTurn term skills. GetCurrentSkillTurn returns the turns until one named skill. SetBossCam
 * makes the boss-intro coroutine the current state; it hides the UI and the player, plays a camera
 * animation from the head, plays an attack, fades back, restores control and dispatches "boss cam
 * end".
 */
using UnityEngine;
using System.Collections;
using Dalsanex.Net.Constants;
using System.Collections.Generic;

public class CMonster : CActor
{
	#region Serialized Field

	public MonsterTypes Type;

	#endregion

	#region Virtual Method

	protected override void Awake()
	{
		base.Awake();

		gameObject.tag = "Monster";
		ModelObject.tag = gameObject.tag;
		gameObject.layer = LayerMask.NameToLayer("Character");

		// Takes the text before the first underscore, so "A_2" gives "A"; a name without an
		// underscore is used whole.
		string mid = gameObject.name.Split('_')[0];
		SetAnimationClips(mid);
	}

	#endregion

    /// <summary>
    /// int.MaxValue as the result means no upcoming skill was found.
    /// </summary>
    public int GetFastestSkillTurnCount(int currentTurn)
    {
        int min = int.MaxValue;

        MonsterEnemyInfo monsterInfo = MonsterEnemyData.GetData(Status.ID);

        // When the data lists active skills, the smallest CurrentTurn among the live skills in
        // Skill.ActiveSkills is the answer.
        if (monsterInfo.ActiveSkills.Count > 0)
        {
            Dictionary<int, CSkill>.Enumerator e = Skill.ActiveSkills.GetEnumerator();
            while (e.MoveNext())
            {
                CMonActiveSkill skill = e.Current.Value as CMonActiveSkill;
                int currentSkillTurn = skill.CurrentTurn;
                min = Mathf.Min(min, currentSkillTurn);
            }
        }
        else
        {
            int frameSkillCount = monsterInfo.FrameSkills.Count;
            // Starting at 0 means a non-basic frame at the current position is cast this turn.
            min = frameSkillCount > 0 ? 0 : int.MaxValue;
            // Maps a 1-based turn onto the frame cycle; with 3 frames, turn 5 gives frameTurn 2
            // and index 1.
            int frameTurn = frameSkillCount > 0 ? (currentTurn - 1) % frameSkillCount + 1 : 0;
            int frameIndex = Mathf.Max(0, frameTurn - 1);

            // Counts the BasicAttack frames from the current position. If every frame is
            // BasicAttack, min becomes int.MaxValue after one full cycle.
            while (frameSkillCount > 0)
            {
                EnemyFrameSkillInfo frame = monsterInfo.FrameSkills[frameIndex];
                if (frame.SkillId == "BasicAttack")
                {
                    // Each BasicAttack frame pushes the next skill one turn later; with frames
                    // [BasicAttack, Skill, BasicAttack] at turn 3, index 2 gives 1, the wrap to
                    // index 0 gives 2, and index 1 then stops the loop at 2.
                    min++;
                    if (min >= frameSkillCount)
                    {
                        min = int.MaxValue;
                        break;
                    }
                    frameIndex++;
                    if (frameIndex >= frameSkillCount)
                    {
                        frameIndex = 0;
                    }
                }
                else
                {
                    break;
                }
            }

            // Term skills can still lower min when the frames gave int.MaxValue or when there are
            // no frames.
            foreach (EnemyTermSkillInfo info in monsterInfo.TermsSkills)
            {
                if (info.Type == MonsterSkillCastTypes.BattleTurn.ToString())
                {
                    // Only BattleTurn-triggered term skills whose turn is still ahead count; past turns
                    // give negative values and are skipped.
                    int nearestTurn = info.ValueInt1 - currentTurn;
                    if (nearestTurn >= 0)
                    {
                        min = Mathf.Min(min, nearestTurn);
                    }
                }
            }
        }

        return min;
    }

    /// <summary>
    /// Returns turns until skillId; 0 means this turn, and a term skill whose turn has passed gives
    /// a negative value.
    /// </summary>
    public int GetCurrentSkillTurn(string skillId, int currentTurn)
    {
        CSkill skill = Skill.GetActiveSkill(skillId);
        if (skill != null)
        {
            CMonActiveSkill monSkill = skill as CMonActiveSkill;
            // Shifts the live counter by how far currentTurn is ahead of the battle's turn:
            // CurrentTurn 4, TurnCount 5 and currentTurn 7 give 4 - 2 = 2.
            int turnCount = currentTurn - BattleManager.instance.TurnCount;
            return monSkill.CurrentTurn - turnCount;
        }

        MonsterEnemyInfo monsterInfo = MonsterEnemyData.GetData(Status.ID);

        int proc = 0;

        int frameSkillCount = monsterInfo.FrameSkills.Count;
        // Uses the same 1-based cycle mapping as GetFastestSkillTurnCount; the modulo needs at
        // least one frame skill.
        int frameTurn = (currentTurn - 1) % frameSkillCount + 1;
        int frameIndex = Mathf.Max(0, frameTurn - 1);

        // The loop below runs only after this confirms the skill is in the cycle, so it is sure to
        // stop.
        EnemyFrameSkillInfo f = monsterInfo.FrameSkills.Find(frame => frame.SkillId == skillId);

        if (f != null)
        {
            while (true)
            {
                EnemyFrameSkillInfo frame = monsterInfo.FrameSkills[frameIndex];
                if (frame.SkillId == skillId)
                {
                    break;
                }
                // Counts the frames passed, wrapping at the end, until the frame with the skill is
                // reached.
                proc++;
                frameIndex++;
                if (frameIndex >= frameSkillCount)
                {
                    frameIndex = 0;
                }
            }
        }
        else
        {
            // Without a matching frame skill, a BattleTurn term skill gives its turn minus
            // currentTurn; if neither is found the result stays 0.
            EnemyTermSkillInfo t
                = monsterInfo.TermsSkills.Find(term => term.SkillId == skillId && term.Type == MonsterSkillCastTypes.BattleTurn.ToString());

            if (t != null)
            {
                proc = t.ValueInt1 - currentTurn;
            }
        }
            
        return proc;
    }

    /// <summary>
    /// Lets the boss intro be started from the component's Inspector menu.
    /// </summary>
    [ContextMenu("Test")]
    public virtual void Test()
    {
        SetBossCam();
    }

    public void SetBossCam()
    {
        // The intro coroutine keeps running until executeState is set to something else, which the
        // fade callback does.
        executeState = Stat_Boss_Camera;
    }

    protected IEnumerator Stat_Boss_Camera()
    {
        // Tries "Bip01 Head" first, then "head_dummy"; if neither exists the end event is still
        // dispatched so listeners are not left waiting.
        Transform headTransform = Utils.FindChildByName("Bip01 Head", transform);

        if (headTransform == null)
        {
            headTransform = Utils.FindChildByName("head_dummy", transform);
            
        }
            
        if (headTransform == null)
        {
            A2X.LogError("headTransform == null");
            
            EventManager.dispatchEvent("boss cam end");
            yield break;
        }

        WaitPrgs.show(false);

        if (DungeonPanel.Instance != null)
        {
            DungeonPanel.Instance.gameObject.SetActive(false);

            if (DungeonPanel.Instance.m_ChatDialog != null)
            {
                DungeonPanel.Instance.m_ChatDialog.OnBtnClose();
            }
        }

        Label_Nickname.Show(false);

        PlayerHeros.Player.FieldStand();
        PlayerControlManager.Pause();

        // Resets the monster's rotation before the camera copies it.
        transform.rotation = Quaternion.identity;
     
        PlayerControlManager.MainCamera.SetActive(false);
        PlayerHeros.Player.SetActive(false);

        UI_Utill.CloseAllPopUp();
        PopBossTitle.Pop(Status.NAME);

        GameObject bossCameraObj = null;
        Camera bossCamera = null;

        if (headTransform != null)
        {
            bossCameraObj = Instantiate(ResourceDB.GetResource("Prefabs/In_Asset/_Camera/BossAppear_Camera"));
            bossCameraObj.transform.position = headTransform.position;
            bossCameraObj.transform.localRotation = transform.rotation;

            bossCamera = bossCameraObj.GetComponentInChildren<Camera>();
        }

        // Moves the model to SnapShot so the boss camera, whose mask covers only SnapShot,
        // Default, Water and C_Ground, shows it; the fade callback moves it back to Character.
        UI_Utill.ChangeLayerMask(ActorModel.gameObject, "SnapShot");

        bossCamera.enabled = true;
        bossCamera.cullingMask = 1 << LayerMask.NameToLayer("SnapShot") | 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Water") |
        1 << LayerMask.NameToLayer("C_Ground");

        bossCameraObj.transform.localScale = transform.localScale;

        AutoResolution.SetResolution(bossCamera);
        AudioLive.PlayFxMusic("bgm_BossPlay", false);

        Animation camAnim = bossCameraObj.GetComponentInChildren<Animation>();
        float len = 0.0f;

        // Only the first animation state is played, and its clip length sets the wait.
        foreach (AnimationState state in camAnim)
        {
            AnimationClip aClip = camAnim.GetClip(state.name);
            camAnim.Play(state.name);
            len = aClip.length;
            break;
        }
        
        yield return new WaitForSeconds(len);
        camAnim.Stop();

        bool isEnd = false;
        string animName = "attack_01";

        // AnimationPlay returns false when the clip cannot play, and then the wait for isEnd is
        // skipped; otherwise its callback queues idle_01 and sets isEnd.
        bool r = AnimationPlay(animName, string.Empty, 0.2f, () =>
        {
            AnimationPlay("idle_01", string.Empty, 0.2f);
            isEnd = true;
        });

        if (r == true)
        {
            while (isEnd == false)
            {
                yield return null;
            }
        }
        else
        {
            A2X.LogError("may be have not ani : " + animName);
        }

        yield return new WaitForSeconds(1.0f);

        WaitPrgs.hide();

        // After the fade, the callback restores the layer, removes the title, destroys the boss
        // camera, brings back the player and the main camera, then sets the idle state and
        // dispatches the end event.
        AutoFade.StartFade(0, .7f, .7f, Color.black, () =>
        {
            UI_Utill.ChangeLayerMask(ActorModel.gameObject, "Character");
            UI_Utill.Destroy<PopBossTitle>();

            bossCamera.enabled = false;
            Destroy(bossCameraObj);
            bossCameraObj = null;
            PlayerHeros.Player.SetActive(true);
            PlayerControlManager.Resume();
            PlayerControlManager.MainCamera.SetActive(true);

            executeState = State_StandIdle;

            EventManager.dispatchEvent("boss cam end");
        });

        // Delegates compare equal when they have the same target and method, so this waits until
        // the fade callback replaces the state.
        while (executeState == new StateDelegator(Stat_Boss_Camera))
        {
            yield return null;
        }
    }
}
