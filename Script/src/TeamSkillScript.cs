/*
 * Plays one team skill cast from a ZSP_CAST_TEAM_SKILL packet. Load instantiates the animation
 * prefab, SetData resolves the skill data, the target cell and the per-target results, and
 * StartTeamSkill pre-registers merged damage on targets before running the State_BattleAction
 * coroutine. Animation event keys arrive through On_EventKey and drive caster effects, target-cell
 * effects and hits. Each hit applies damage or state effects to the main targets, and the end key
 * tells BattleManager to splash cells. Local casts wrap the clip in a camera sequence, and when
 * the clip ends the remaining hits are played, the end callback runs, casters stand and the object
 * destroys itself.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dalsanex.Net.Constants;
using Dalsanex.Net.Protobuf;
using fastJSON;
using System;
using System.Text;

public class TeamSkillScript : MonoBehaviour
{
    /// <summary>
    /// Attacker id written onto each damaged target in SetMyObjectIdToTarget and passed again to
    /// HitFinish in HitEvent and HitEvent_ETC, so every use carries the same value.
    /// </summary>
    public const int BattleObjectId = -200;

    protected string m_TeamSkillID;
    protected TeamSkillInfo m_TSkillInfo;
    protected TeamSkillVisualInfo m_TSkillVisualInfo;
    protected SkillLevelEffect m_TSkillLevelEffect;

    protected BattleCell m_TargetCell;
    /// <summary>
    /// Filled from CollectCasters when State_BattleAction starts; attack keys and the hit
    /// bookkeeping iterate it, and before that it is an empty list rather than null.
    /// </summary>
    protected List<CActor> m_Casters = new List<CActor>();
    protected List<PB_TARGET_RESULT> m_Targets;
    protected Action On_EndTeamSkill;

    protected ZSP_CAST_TEAM_SKILL m_Packet;

    protected int m_SkillLevel;
    /// <summary>
    /// Index of the last hit key accepted by On_EventKey_HIT; it starts at 0, so if no hit key ever
    /// arrives the end-of-clip loop plays every hit from 1 to HitCount.
    /// </summary>
    protected int m_LastHitIndex;

    /// <summary>
    /// Set by Load before SetData. It switches State_BattleAction between the full camera sequence
    /// and the short wait-and-play path, and moves target-cell effects onto the Character2 layer.
    /// </summary>
    protected bool m_IsLocalTeamSkill = false;

    /// <summary>
    /// Instantiates the prefab and starts it at once; the local flag is set before SetData and
    /// StartTeamSkill because the coroutine reads it on its very first step.
    /// </summary>
    static public void Load(string skillID, ZSP_CAST_TEAM_SKILL skillPacket, bool isLocalTeamSkill, Action endTeamSkill = null)
    {
        GameObject prefab = "TeamSkill_Animation".CreateInstance();
        TeamSkillScript teamSkillScript = prefab.GetComponent<TeamSkillScript>();
        teamSkillScript.m_IsLocalTeamSkill = isLocalTeamSkill;
        teamSkillScript.SetData(skillID, skillPacket, endTeamSkill);
        teamSkillScript.StartTeamSkill();
    }

    void Awake()
    {
        // Moves the prefab onto the object named Battle; when none exists, the instance keeps the
        // position it was created at.
        GameObject battleObject = GameObject.Find("Battle");
        if (battleObject != null)
        {
            transform.position = battleObject.transform.position;
        }
    }

    public void SetID(string id, int level)
    {
        m_TeamSkillID = id;
        m_SkillLevel = level;
        // Skill data, level effect and visual info are all looked up by the same id; the level
        // effect is what later resolves each result's EffectIndex into an effect.
        m_TSkillInfo = TeamSkillData.GetData(id);
        m_TSkillLevelEffect = m_TSkillInfo.GetLevelEffect(level);
        m_TSkillVisualInfo = TeamSkillVisualData.GetData(id);
    }

    public void SetData(string skillID, ZSP_CAST_TEAM_SKILL skillPacket, Action endTeamSkill = null)
    {
        SetID(skillID, skillPacket.TeamSkillLevel);

        int targetCellIndex = skillPacket.Target;
        // The packet's Target is an enemy-side cell index; that cell anchors target effects, the
        // hit-range display and HitEnd's splash.
        BattleCell targetCell = BattleManager.instance.GetCell(BattleCell.TeamTypes.Enemy, targetCellIndex);
        m_TargetCell = targetCell;

        m_Targets = skillPacket.Targets;
        On_EndTeamSkill = endTeamSkill;

        m_Packet = skillPacket;
    }

    /// <summary>
    /// Merges damage results per object before any hit plays, keeping the lowest hp and OR-ing
    /// is_died; results whose effect is not a damage skill are skipped. Example: object 7 has two
    /// results, hp 300 then 120 and is_died false then true, which merge into one entry with hp 120
    /// and is_died true.
    /// </summary>
    void SetMyObjectIdToTargets(List<PB_TARGET_RESULT> targets)
    {
        Dictionary<int, JsonData> calcDamages = new Dictionary<int, JsonData>();

        for (int i = 0; i < targets.Count; ++i)
        {
            PB_TARGET_RESULT targetResult = targets[i];

            TargetEffect targetEffect = m_TSkillLevelEffect.GetEffect(targetResult.EffectIndex);

            SkillEffectInfo effectInfo = SkillEffectData.GetData(targetEffect.EffectId);

            if (effectInfo.IsDamageSkill == false)
                continue;

            var damage = targetResult.ExtJson.ParseJson();

            if (calcDamages.ContainsKey(targetResult.ObjectId))
            {
                JsonData existDamage = calcDamages[targetResult.ObjectId];
                if (existDamage.GetInt("hp") > damage.GetInt("hp"))
                {
                    existDamage["hp"] = damage.GetInt("hp");
                }

                if (damage.GetBool("is_died"))
                {
                    existDamage["is_died"] = true;
                }
            }
            else
            {
                JsonData newDamage = new JsonData();
                // The first result for an object seeds its entry; a missing hp or is_died falls
                // back to 0 or false.
                newDamage.Add("hp", damage.TryValue("hp", 0));
                newDamage.Add("is_died", damage.TryValue("is_died", false));
                calcDamages.Add(targetResult.ObjectId, newDamage);
            }
        }

        foreach (var damage in calcDamages)
        {
            int objectId = damage.Key;
            int hp = damage.Value.GetInt("hp");
            bool isDied = damage.Value.GetBool("is_died");

            // Each distinct object is registered exactly once, in dictionary order.
            SetMyObjectIdToTarget(objectId, hp, isDied);
        }
    }

    void SetMyObjectIdToTarget(int targetObjectId, int hp, bool isDied)
    {
        // Ids with no battle member are ignored.
        BattleMember target = BattleManager.instance.GetBattleMember(targetObjectId);
        if (target != null)
        {
            // Tags the target with this script's attacker id and stores the merged hp and death
            // flag on the actor.
            target.Actor.SetHitMeAttacker(BattleObjectId);
            target.Actor.SetRegistHitDamage(hp, isDied);
        }
    }

    public virtual void StartTeamSkill()
    {
        // Damage is registered on targets first, then the coroutine starts. StartCoroutine runs it
        // synchronously up to its first yield, which already collects casters and, for local
        // casts, changes layers before the hit range is shown.
        SetMyObjectIdToTargets(m_Targets);
        StartCoroutine(State_BattleAction());

        BattleManager.instance.ShowHitRangeCell(BattleCell.TeamTypes.Enemy, m_TargetCell.m_CellIndex, m_TSkillLevelEffect);
    }

    /// <summary>
    /// Resolves caster ids from the packet. Ids without a battle member are logged and dropped, so
    /// the list can be shorter than the packet's and is empty if none resolve.
    /// </summary>
    protected virtual List<CActor> CollectCasters()
    {
        List<CActor> casters = new List<CActor>();
        foreach (var caster in m_Packet.Casters)
        {
            BattleMember member = BattleManager.instance.GetBattleMember(caster);
            if (member == null)
            {
                A2X.LogError("member == null");
                continue;
            }

            casters.Add(member.Actor);
        }

        return casters;
    }

    #region IS_PLAYER_TEAM
    /// <summary>
    /// Returns true as soon as one caster id belongs to a player member; unknown ids are skipped,
    /// and an empty list gives false.
    /// </summary>
    static public bool IsMyTeamSkill(List<int> casters)
    {
        foreach (var caster in casters)
        {
            BattleMember member = BattleManager.instance.GetBattleMember(caster);
            if (member == null)
                continue;

            if (member.IsPlayerMember)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Gives the same answer as IsMyTeamSkill but works on actors, scanning every caster instead of
    /// returning early.
    /// </summary>
    protected virtual bool IsLocalTeamSkill(List<CActor> casters)
    {
        bool isLocalTeamSkill = false;
        foreach (var caster in casters)
        {
            BattleMember member = BattleManager.instance.GetBattleMember(caster.BattleObjectId);
            if (member == null)
                continue;

            if (member.IsPlayerMember)
            {
                isLocalTeamSkill = true;
            }
        }

        return isLocalTeamSkill;
    }
    #endregion

    protected IEnumerator State_BattleAction()
    {
        // Main targets come from the packet results and the current level effect; they are rebuilt
        // here and again on each hit key rather than stored.
        List<CActor> layerTargets = MakeMainTargetList(m_Targets);

        List<CActor> casters = CollectCasters();
        m_Casters = casters;

        // Local casts lift casters and main targets to the Character2 layer, hide tomb tags and HP
        // bars, and switch value labels to shadow style; tags, bars and label style are restored
        // after the clip.
        if(m_IsLocalTeamSkill)
        {
            CActor.ChangeTargetSkillLayer(casters, "Character2");
            CActor.ChangeTargetSkillLayer(layerTargets, "Character2");

            TombTag.Show(false);
            BattleHP.Show(false);
            BattleValueParent.ChangeAllValueToShadowStyle(true);

            TeamSkillActiveAnimation teamSkillAnim = TeamSkillActiveAnimation.ActiveSkill(m_TSkillInfo.ElementId, casters);
            // Yields each frame until teamSkillAnim compares equal to null; a null return from
            // ActiveSkill skips the wait.
            while (teamSkillAnim != null)
            {
                yield return null;
            }

            SkillCameraSrcipt.PlaySkillCameraAnimation(gameObject, m_TSkillInfo);
            // Battle speed is slowed to 0.8 while the camera animation and dimming run, and set
            // back to 1.0 only after the camera is undimmed.
            BattleManager.BattleSpeedRate = 0.8f;
            StartCoroutine(CActor.DimmedBattleCamrea(true, true));

            PlayCasterAnimation(casters);

            Animation ani = GetComponent<Animation>();
            ani.Play(m_TSkillVisualInfo.AnimClip);
            // The clip's event keys fire while it plays; this loop and the 0.8 second wait after
            // it hold the sequence until the clip has finished.
            while (ani.isPlaying)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.8f);

            // Waiting on the undim coroutine keeps the speed reset and the camera teardown from
            // running before the dimming is reversed.
            yield return StartCoroutine(CActor.DimmedBattleCamrea(false, true));

            BattleManager.BattleSpeedRate = 1.0f;
            if (SkillCameraSrcipt.Instance != null)
            {
                SkillCameraSrcipt.Instance.Destroy();
                SkillCameraSrcipt.Instance = null;
            }

            TombTag.Show(true);
            BattleHP.Show(true);
            BattleValueParent.ChangeAllValueToShadowStyle(false);
        }
        else
        {
            // Casts that are not local get no camera sequence: a one second pause, then the same
            // caster animation and clip.
            yield return new WaitForSeconds(1.0f);

            PlayCasterAnimation(casters);

            Animation ani = GetComponent<Animation>();
            ani.Play(m_TSkillVisualInfo.AnimClip);

            while (ani.isPlaying)
            {
                yield return null;
            }
        }

        // Hits whose animation key never came are played when the clip ends, as an actor's attack settles.
        for (int hit = m_LastHitIndex + 1; hit <= m_TSkillVisualInfo.HitCount; hit++)
            On_EventKey_HIT(string.Format("hit_{0:00}", hit));

        // The end callback runs after every hit has been played and before casters stand and this
        // object is destroyed.
        if (On_EndTeamSkill != null)
            On_EndTeamSkill();


        foreach (var caster in casters)
        {
            caster.BattleStand();
        }
        // The instance removes itself; each Load creates a fresh one.
        Destroy(gameObject);
    }

    /// <summary>
    /// Only living casters play the team skill animation.
    /// </summary>
    private void PlayCasterAnimation(List<CActor> casters)
    {
        foreach (var caster in casters)
        {
            if (caster.Status.IsDie)
                continue;

            caster.PlayTeamSkillAnimation();
        }
    }

    /// <summary>
    /// Routes animation event keys by substring in this order, so a key containing both "attack"
    /// and "hit" goes only to On_EventKey_ATK; "stop" and "end" keys are accepted and do nothing.
    /// </summary>
    public virtual void On_EventKey(string key)
    {
        if (key.Contains("attack"))
        {
            On_EventKey_ATK(key);
        }
        else if (key.Contains("target"))
        {
            On_EventKey_Target(key);
        }
        else if (key.Contains("hit"))
        {
            On_EventKey_HIT(key);
        }
        else if (key.Contains("sound"))
        {
            string sound = m_TSkillVisualInfo.Sound;
            AudioLive.PlayClip(sound);
        }
        else if (key.Contains("stop"))
        {

        }
        else if (key.Contains("end"))
        {

        }
    }

    public virtual void On_EventKey_ATK(string key)
    {
        // Attaches the key's effect to every living caster in m_Casters.
        KeyEffectInfo keyInfo = m_TSkillVisualInfo.GetKey(key);

        foreach (var caster in m_Casters)
        {
            if (caster.Status.IsDie)
                continue;

            caster.AttachEffect(keyInfo);
        }
    }

    public virtual void On_EventKey_Target(string key)
    {
        List<CActor> casters = CollectCasters();

        KeyInfo keyInfo = m_TSkillVisualInfo.GetKey(key);
        // Spawns the key's effect at the target cell with its rotation; local casts move it to the
        // Character2 layer used for casters and targets, and it is destroyed after 5 seconds.
        GameObject prefab = keyInfo.Effect.CreateInstance(m_TargetCell.transform.position, m_TargetCell.transform.rotation);
        if (m_IsLocalTeamSkill)
        {
            prefab.ChangeAllLayerMask(LayerMask.NameToLayer("Character2"));
        }

        prefab.AddComponent<SkillVisualLayerController>();

        Destroy(prefab, 5f);
    }

    protected virtual List<CActor> MakeMainTargetList(List<PB_TARGET_RESULT> targets)
    {
        List<CActor> result = CActor.MakeMainTargetList(targets, m_TSkillLevelEffect);
        return result;
    }

    public virtual void On_EventKey_HIT(string key)
    {
        // Hit keys carry a 1-based index. Indexes outside 1..HitCount are logged with the skill's
        // ids and ignored, which leaves m_LastHitIndex unchanged.
        int hitIndex = CActor.GetHitCount(key);

        if (hitIndex <= 0 || hitIndex > m_TSkillVisualInfo.HitCount)
        {
            StringBuilder msg = new StringBuilder();
            msg.AppendLine("[ EventKey_HIT ] hitCount out of range");
            msg.AppendLine("Name : " + name);
            msg.AppendLine("Skill.ID : " + m_TeamSkillID);
            msg.AppendLine("Visual ID : " + m_TSkillVisualInfo.Id);
            msg.AppendLine("AniClip : " + m_TSkillVisualInfo.AnimClip);
            msg.AppendLine("HitCount : " + m_TSkillVisualInfo.HitCount);
            msg.AppendLine("key : " + key);
            A2X.LogError(msg.ToString());

            return;
        }
        // Recording the index lets the end-of-clip loop replay only the hits after this one.
        // Example: with HitCount 4, if the clip fires hit_01 and hit_02, the loop then plays
        // hit_03 and hit_04.
        m_LastHitIndex = hitIndex;
        bool isEndKey_forTimelime = CActor.IsEndKey(key, m_TSkillVisualInfo.HitCount);

        List<CActor> targets = MakeMainTargetList(m_Targets);
        for (int j = 0; j < targets.Count; j++)
        {
            CActor target = targets[j];
            HitEvent(target, key);
        }

        // On the end key, the splash around the target cell is triggered once, after every main
        // target has taken the hit.
        if (isEndKey_forTimelime)
        {
            HitEnd();
        }
    }

    protected void HitEnd()
    {
        //배틀매니저에게 다음 진행을 알려준다
        BattleManager.instance.HitSplashCells(BattleCell.TeamTypes.Enemy, m_TargetCell.m_CellIndex, m_TSkillLevelEffect);
    }

    /// <summary>
    /// Applies one hit key to one target by walking all of that target's results. Each damage
    /// result applies a hit damage for this hit index, and the hit counts as critical if any of
    /// them is. Non-damage results go to HitEvent_ETC only on the end key. Shake, effect and the
    /// finish or reaction follow only when at least one damage result exists.
    /// </summary>
    void HitEvent(CActor target, string key)
    {
        List<PB_TARGET_RESULT> targetResultList = m_Targets.FindAll(t => t.ObjectId == target.BattleObjectId);

        bool isEndKey = CActor.IsEndKey(key, m_TSkillVisualInfo.HitCount);

        bool ignoreDamage = true; //true면 데미지를 들지 않는다.
        bool isCRI = false;

        KeyInfo keyInfo = m_TSkillVisualInfo.GetKey(key);
        int hitIndex = CActor.GetHitCount(key);
        for (int i = 0; i < targetResultList.Count; i++)
        {
            PB_TARGET_RESULT targetResult = targetResultList[i];

            TargetEffect targetEffect = m_TSkillLevelEffect.GetEffect(targetResult.EffectIndex);
            SkillEffectInfo effectInfo = SkillEffectData.GetData(targetEffect.EffectId);

            if (effectInfo.IsDamageSkill)
            {
                ignoreDamage = false;
                CActor._HitDamage hitDamage = MakeHitDamage(targetResult, hitIndex);
                if (!isCRI && hitDamage.IsCRI)
                {
                    isCRI = true;
                }

                target.HitDamage(hitDamage);
            }
            else if (isEndKey)
            {
                HitEvent_ETC(target, targetResult, key);
            }
        }

        if (ignoreDamage == false)
        {
            CActor.ShakeEffect(isCRI);
            if (isCRI)
            {
                AudioLive.PlayClip("Hit_Critical");
            }

            target.AttachEffect(keyInfo);

            if (isEndKey)
            {
                // On the end key, HitFinish decides death: true marks the status dead and plays
                // the death, otherwise the target reacts. Casters then get their HP update, and
                // their state effect objects on the target are removed.
                if (target.HitFinish(BattleObjectId, true))
                {
                    target.Status.IsDie = true;
                    target.TurnOnHitDie();
                }
                else
                {
                    target.HitReaction();
                }

                foreach (var caster in m_Casters)
                {
                    caster.AcceptHPUpdate("attack", true);
                    target.RemoveStateEffectObject(caster.BattleObjectId);
                }
            }
            else
            {
                target.HitReaction();
            }
        }
    }

    CActor._HitDamage MakeHitDamage(PB_TARGET_RESULT targetResult, int hitIndex)
    {
        return CActor.MakeHitDamage(targetResult, m_TSkillVisualInfo, hitIndex);
    }
    
    /// <summary>
    /// Resolves a non-damage result. Main effects show the key's effect on the target, or on its
    /// tomb when the target is dead, and apply each caster's pending state-effect removals.
    /// Actually applied results then run their type-specific handling and report state-effect
    /// values.
    /// </summary>
    public void HitEvent_ETC(CActor target, PB_TARGET_RESULT targetResult, string key)
    {
        if (targetResult == null)
            return;

        TargetEffect targetEffect = m_TSkillLevelEffect.GetEffect(targetResult.EffectIndex);
        SkillEffectInfo effectInfo = SkillEffectData.GetData(targetEffect.EffectId);

        bool isMainEffect = targetEffect.IsMain;
        if (isMainEffect)
        {
            KeyInfo keyInfo = m_TSkillVisualInfo.GetKey(key);

            if (target.Status.IsDie)
            {
                Tomb tomb = Tomb.Find(target);
                if (tomb != null)
                {
                    CActor.CreateEffect(tomb.gameObject, Vector3.one, (KeyEffectInfo)keyInfo);
                }
            }
            else
            {
                target.AttachEffect(keyInfo, target.ModelObject.layer);

                // Effects not aimed at allies make the target react and call HitFinish with false
                // rather than the true used for damage.
                if (targetEffect.IsAllyTarget == false)
                {
                    target.HitReaction();
                    target.HitFinish(BattleObjectId, false);
                }
            }
            
            foreach (var caster in m_Casters)
            {
                // Pending removals are keyed by caster id; each is applied and then deleted, so a
                // later call finds none for that caster.
                Dictionary<string, JsonData> removeList = target.StateEffect.GetRemoveEffectDatas(caster.BattleObjectId);
                if (removeList == null)
                    continue;

                foreach(var dicPair in removeList)
                { 
                    string stateKey = dicPair.Key;
                    JsonData removeData = dicPair.Value;

                    target.RemoveStateEffectObject(stateKey, removeData);
                }

                target.StateEffect.DeleteRemoveEffectData(caster.BattleObjectId);
            }
        }

        if (targetResult.IsActualApply)
        {
            // Heal and gauge-up only refresh the HP display and create no state effect object.
            bool makeEffectObject = true;
            if (effectInfo.eEffectType == SkillEffectTypes.Heal ||
                effectInfo.eEffectType == SkillEffectTypes.GuageUp) // 다중회복으로 체크
            {
                target.AcceptHPUpdate("heal", true);
                makeEffectObject = false;
            }
            else if (effectInfo.eEffectType == SkillEffectTypes.Revive)
            {
                BattleMember teamMember = BattleManager.instance.GetBattleMember(target.BattleObjectId);
                if (teamMember != null)
                {
                    // Revive resets the member to its MaxHP and hides the actor and HP bar; after
                    // 0.5 seconds it shows them again and pops a localized notice with the name. A
                    // missing member skips both parts.
                    teamMember.RetryBattle(teamMember.Actor.Stats.MaxHP);
                    teamMember.Actor.AcceptHPUpdate("revive", false);

                    teamMember.Actor.SetActive(false);
                    teamMember.Actor.ShowBattleHP(false);
                }

                DelayedCall.delayCall(0.5f, delegate
                {
                    if (teamMember != null)
                    {
                        teamMember.Actor.SetActive(true);
                        teamMember.Actor.ShowBattleHP(true);

                        popSmallNotice.Pop(LocalizeManager.Translate("KEY_ReviveMember", teamMember.Actor.Status.NAME));
                    }
                });
            }
            else if (effectInfo.eEffectType == SkillEffectTypes.DrawCard)
            {
                BattleMember teamMember = BattleManager.instance.GetBattleMember(target.BattleObjectId);
                BattleCell cell = teamMember.GetBattleCell();
                // DrawCard shows the target's cell as selectable at the usable alpha, but only for
                // a player member that has not started its turn and whose cell is hidden.
                if (teamMember.IsPlayerMember == true
                    && teamMember.StartTurn == false
                    && cell.IsShow == false)
                {
                    cell.Show(BattleCell.ShowTypes.Select);
                    cell.SetAlpha(BattleCell.UsableAlpha);
                }
            }

            // isPostFlags is true only when post_flags is present and equals EffectPostFlags.None.
            // Example: if post_flags is absent, the result is false and the flags stay 0; if it
            // equals None, true; any other value gives false, but the flags are still passed on.
            bool isPostFlags = false;
            var ext = JSON.Parse(targetResult.ExtJson);
            EffectPostFlags eEffectPostFlags = 0;
            if (ext.ContainsKey("post_flags"))
            {
                int postFlag = ext.GetInt("post_flags");
                eEffectPostFlags = (EffectPostFlags)postFlag;
                if (eEffectPostFlags == EffectPostFlags.None)
                {
                    isPostFlags = true;
                }
            }

            // Stored add data for this effect becomes a state effect object, and is then deleted,
            // only when isPostFlags is true.
            foreach (var caster in m_Casters)
            {
                //Add
                JsonData addData = target.StateEffect.GetAddEffectData(caster.BattleObjectId, effectInfo.Id);
                if (addData != null && isPostFlags)
                {
                    target.AddStateEffectObject(effectInfo.Id, addData);
                    target.StateEffect.DeleteAddEffectData(caster.BattleObjectId, effectInfo.Id);
                }
            }

            if (makeEffectObject)
            {
                StateEffectValue.Value(target, effectInfo.Id, isPostFlags, eEffectPostFlags);
            }
        }
        else
        {
            // Results that were not actually applied still report the effect value, with post
            // flags off.
            StateEffectValue.Value(target, effectInfo.Id, false);
        }
    }
}
