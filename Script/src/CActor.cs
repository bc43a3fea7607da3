/*
 * Drives an on-screen character through coroutine states and plays out battle actions whose
 * results the server has already decided. Setting executeState starts that state's coroutine, and
 * each looping state polls every frame and leaves once another state replaces it. BasicAttack and
 * CastSkill store the attack and its targets, then State_BattleAction plays the clip. Animation
 * event keys reach On_EventKey, whose hit keys share each target's damage over the hits and, on
 * the last hit, apply the hp and death stored by SetRegistHitDamage through HitFinish. HP updates
 * queued in BattleManager are taken by reason through AcceptHPUpdate, and state-effect visuals
 * wait until the causing attacker's hits have finished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Dalsanex.Net.Constants;
using Dalsanex.Net.Protobuf;
using fastJSON;

/// <summary>
/// Base of every character on screen. Holds status, stats, skills and state effects, runs one
/// coroutine state at a time through executeState, and plays battle actions (attack, hit, death)
/// whose results come from the server.
/// </summary>
public class CActor : MonoBehaviour
{
    /// <summary>
    /// Signature of a state: a coroutine that the executeState setter runs, usually looping while
    /// it is still the current state.
    /// </summary>
    public delegate IEnumerator StateDelegator();

    /// <summary>
    /// One hit of an attack: the part of the total damage shown on this hit.
    /// </summary>
    public class _HitDamage
    {
        /// <summary>
        /// This hit's share of the target's total damage, computed by MakeHitDamage.
        /// </summary>
        public int Damage;
        /// <summary>
        /// Makes HitDamage show a critical number, and through On_EventKey_HIT a stronger camera
        /// shake.
        /// </summary>
        public bool IsCRI;
        /// <summary>
        /// A resisted hit with zero or less damage shows a resist mark and leaves hp untouched.
        /// </summary>
        public bool IsResist;
    }

    /// <summary>
    /// Every live actor: Awake adds it after dropping destroyed entries, and OnDestroy removes it.
    /// </summary>
    public static List<CActor> AllActorList = new List<CActor>();

    /// <summary>
    /// Ground height comes from a raycast instead of physics gravity.
    /// </summary>
    public static bool useRaycastOnGround = true;

    /// <summary>
    /// Status holds IsDie, IFF and GRADE as used here; Stats holds hp and mana, which SetHP and
    /// SetMana keep between 0 and their max.
    /// </summary>
    public CStatus Status = new CStatus();
    public CStats Stats = new CStats();
    public CActorSkill Skill = new CActorSkill();
    public CStateEffect StateEffect = new CStateEffect();

    /// <summary>
    /// Id the server uses for this actor; it matches PB_TARGET_RESULT.ObjectId and keys the hp
    /// updates held by BattleManager.
    /// </summary>
    public int BattleObjectId;
    /// <summary>
    /// Group told by State_BattleAction that this actor's turn is done; may be null.
    /// </summary>
    public BattleGroup m_MyGroup;
    /// <summary>
    /// Attack being played; On_EventKey ignores every key while it or its visual info is null.
    /// </summary>
    public CSkill m_CurrentAttack;

    public Collider m_Collider;
    protected Rigidbody m_RigidBody;

    /// <summary>
    /// Raised with (hp, max) after each SetHP or SetMaxHP.
    /// </summary>
    public event Action<int, int> On_HPModified;
    /// <summary>
    /// Raised with (mana, max) after each SetMana or SetMaxMana.
    /// </summary>
    public event Action<int, int> On_ManaModified;
    public event Action On_StateEffectModified;
    /// <summary>
    /// Raised once an attack's clip and all its hits are over, before the group hears the turn is
    /// done.
    /// </summary>
    public event Action<CActor> On_HitEnd;

    protected CActorModel m_ActorModel;

    /// <summary>
    /// m_IsStateRunning stays true while the coroutine of m_ExecuteState runs, so setting the same
    /// state again does not start a second copy.
    /// </summary>
    StateDelegator m_ExecuteState;
    bool m_IsStateRunning;

    /// <summary>
    /// Clip last started by AnimationPlay; empty after a failed request, which makes IsEndAnimation
    /// true at once.
    /// </summary>
    string m_CurAnimation = string.Empty;

    /// <summary>
    /// Spot set by BattleReady, restored by ReturnBattlePosition.
    /// </summary>
    Vector3 m_BattlePosition;
    Quaternion m_BattleRotation = Quaternion.identity;

    // Result the server settled for the attack now playing on this actor.
    int m_RegistHP = -1;
    /// <summary>
    /// OR-ed over all results of the attack, so a single fatal result is enough.
    /// </summary>
    bool m_RegistDied;
    /// <summary>
    /// Attackers whose hits are still playing on this actor; the stored result is cleared only when
    /// the last of them finishes, and state effects they cause wait until then.
    /// </summary>
    List<int> m_HitMeAttackers = new List<int>();

    /// <summary>
    /// Set once the death clip has ended; TurnOnHitDie does not start dying again after that.
    /// </summary>
    bool m_IsDeadReactionEnd;
    /// <summary>
    /// Highest hit number already played for the current attack, so repeated or out-of-order hit
    /// keys are ignored.
    /// </summary>
    int m_LastHitIndex;

    /// <summary>
    /// Effect instances for active state effects, one per effect id.
    /// </summary>
    Dictionary<string, GameObject> m_StateEffectObjects = new Dictionary<string, GameObject>();
    /// <summary>
    /// Colors renderers had before SetColorEffect first tinted them, put back by ResetColorEffect.
    /// </summary>
    Dictionary<Renderer, Color> m_OriginColors = new Dictionary<Renderer, Color>();
    ArrowMark m_BattleArrow;

    /// <summary>
    /// Actors moved to the skill layer, returned to the Character layer when dimming ends.
    /// </summary>
    static List<CActor> ms_SkillLayerActors = new List<CActor>();

    #region Properties

    public CActorModel ActorModel
    {
        get { return m_ActorModel; }
    }

    /// <summary>
    /// Model that clips and dummies come from; subclasses can override it to return another model
    /// than ActorModel.
    /// </summary>
    public virtual CActorModel VisualModel
    {
        get { return m_ActorModel; }
    }

    public GameObject ModelObject
    {
        get { return m_ActorModel != null ? m_ActorModel.gameObject : null; }
    }

    /// <summary>
    /// Null when there is no visual model, so callers check it before playing clips.
    /// </summary>
    protected Animation m_Animation
    {
        get { return VisualModel != null ? VisualModel.Animation : null; }
    }

    public Vector3 Position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    public Quaternion Rotation
    {
        get { return transform.rotation; }
        set { transform.rotation = value; }
    }

    public bool IsActive
    {
        get { return gameObject.activeSelf; }
    }

    public bool IsMaxHP
    {
        get { return Stats.HP >= Stats.MaxHP; }
    }

    /// <summary>
    /// Delegates to the same method on the same object compare equal, so a new delegate made here
    /// matches the stored one.
    /// </summary>
    public bool isIdle
    {
        get { return executeState == State_StandIdle; }
    }

    /// <summary>
    /// The attack now playing on this actor will kill it once its last hit lands.
    /// </summary>
    public bool IsDeadSign
    {
        // m_RegistHP of -1 means no result is stored.
        get { return m_RegistHP >= 0 && m_RegistDied; }
    }

    /// <summary>
    /// Setting a state starts its coroutine; a running state leaves its loop once it sees another.
    /// </summary>
    protected StateDelegator executeState
    {
        get { return m_ExecuteState; }
        set
        {
            // Assigning the state that is already running is ignored, so its loop is not
            // restarted.
            if (value != null && value == m_ExecuteState && m_IsStateRunning)
                return;

            m_ExecuteState = value;
            // The old state's coroutine is not stopped; it sees the change on its next frame and
            // leaves its loop. On an inactive object the state is stored but no coroutine starts.
            if (value != null && gameObject.activeInHierarchy)
                StartCoroutine(RunState(value));
        }
    }

    /// <summary>
    /// Wraps a state so m_IsStateRunning can be cleared when it ends.
    /// </summary>
    IEnumerator RunState(StateDelegator state)
    {
        m_IsStateRunning = true;
        yield return StartCoroutine(state());

        // Only the coroutine of the current state clears the flag; an older state finishing after
        // being replaced does not mark the new one as stopped.
        if (m_ExecuteState == state)
            m_IsStateRunning = false;
    }

    protected bool IsEndAnimation
    {
        get
        {
            // With no animation or no clip, the clip counts as finished so waiting loops do not
            // hang.
            if (m_Animation == null || string.IsNullOrEmpty(m_CurAnimation))
                return true;

            return m_Animation.IsPlaying(m_CurAnimation) == false;
        }
    }

    #endregion

    #region Unity

    virtual protected void Awake()
    {
        // Destroyed Unity objects compare equal to null, so stale entries are dropped before this
        // one is added.
        AllActorList.RemoveAll(actor => actor == null);
        AllActorList.Add(this);
        // Picks up a model child already present when the component wakes.
        InitBaseObject();
    }

    protected virtual void Update()
    {
    }

    protected virtual void OnDestroy()
    {
        AllActorList.Remove(this);
    }

    #endregion

    #region Model

    /// <summary>
    /// Takes the model child made before the component was added.
    /// </summary>
    public virtual void InitBaseObject()
    {
        // Inactive children are searched too.
        CActorModel model = GetComponentInChildren<CActorModel>(true);
        if (model != null)
        {
            m_ActorModel = model;
            InitActorModel();
        }
    }

    public virtual void InitActorModel()
    {
        if (m_ActorModel == null)
            return;

        // The model is re-parented and placed at the actor's origin so its dummies follow the
        // actor.
        m_ActorModel.transform.parent = transform;
        m_ActorModel.transform.localPosition = Vector3.zero;
        m_ActorModel.transform.localRotation = Quaternion.identity;
    }

    public void SetModel(CActorModel model)
    {
        m_ActorModel = model;
        InitActorModel();
    }

    public virtual void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    public void SetAnimationClips(string animType, Action<bool> onLoad = null)
    {
        if (VisualModel != null)
            VisualModel.SetAnimationClips(animType, onLoad);
    }

    public void UpdateWhenOffscreen(bool update)
    {
        // Makes skinned meshes keep updating their bounds while off screen.
        foreach (SkinnedMeshRenderer smr in GetComponentsInChildren<SkinnedMeshRenderer>(true))
            smr.updateWhenOffscreen = update;
    }

    public void PrepareCollider()
    {
        // An existing collider is kept; otherwise a capsule 2 units tall with its center 1 unit up
        // is added, so it stands on the actor's origin.
        if (m_Collider == null)
            m_Collider = GetComponent<Collider>();

        if (m_Collider == null)
        {
            CapsuleCollider capsule = gameObject.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0, 1, 0);
            capsule.height = 2;
            capsule.radius = 0.5f;
            m_Collider = capsule;
        }
    }

    public void PrepareGravity()
    {
        if (m_RigidBody == null)
            m_RigidBody = GetComponent<Rigidbody>();

        if (m_RigidBody == null)
            m_RigidBody = gameObject.AddComponent<Rigidbody>();

        m_RigidBody.useGravity = true;
        // Rotation is frozen so collisions cannot tip the actor over.
        m_RigidBody.constraints = RigidbodyConstraints.FreezeRotation;
    }

    public virtual CStats CalcBaseStats()
    {
        // The base returns Stats.Clone() and no item stats; subclasses can override both.
        return Stats.Clone();
    }

    public virtual CStats CalcItemStats()
    {
        return new CStats();
    }

    /// <summary>
    /// Voice, gender and costume hooks do nothing here; subclasses that have them override.
    /// </summary>
    public virtual void PlayVoice(string type, int index = -1)
    {
    }

    public virtual string GetGenderPostFix()
    {
        return string.Empty;
    }

    public virtual void UnequipCostume()
    {
    }

    public virtual void SetCostume(string id, bool isPreview = false)
    {
    }

    #endregion

    #region Dummy & position

    public Transform GetDummy(string dummyName)
    {
        // Without a visual model the actor's own transform is used; a missing dummy falls back to
        // the model's root.
        if (VisualModel == null)
            return transform;

        Transform dummy = VisualModel.GetDummy(dummyName);
        return dummy != null ? dummy : VisualModel.transform;
    }

    public Vector3 GetDummyPosition(string dummyName)
    {
        return GetDummy(dummyName).position;
    }

    public Vector3 GetHeadPosToScreen(float offset = 0)
    {
        // offset lifts the point above the head in world units before projecting.
        return WorldToUI(GetDummyPosition("head") + Vector3.up * offset);
    }

    public Vector3 GetBodyPosToScreen()
    {
        return WorldToUI(GetDummyPosition("body"));
    }

    /// <summary>
    /// Maps a world point to the UI camera's space through viewport coordinates, so the center of
    /// the main view lands at the center of the UI view. z is zeroed so depth in the 3D view does
    /// not carry into the UI; with either camera missing the origin is returned.
    /// </summary>
    static Vector3 WorldToUI(Vector3 worldPos)
    {
        Camera cam = Camera.main;
        Camera uiCam = NGUIScene.GetCamera();
        if (cam == null || uiCam == null)
            return Vector3.zero;

        Vector3 viewport = cam.WorldToViewportPoint(worldPos);
        viewport.z = 0;
        return uiCam.ViewportToWorldPoint(viewport);
    }

    public bool isVisibleInCamera()
    {
        Camera cam = Camera.main;
        if (cam == null)
            return false;

        Vector3 viewport = cam.WorldToViewportPoint(GetDummyPosition("head"));
        // Visible means the head is in front of the camera (z > 0) and inside the 0..1 viewport
        // square; the body can still show while this is false.
        return viewport.z > 0 && viewport.x >= 0 && viewport.x <= 1 && viewport.y >= 0 && viewport.y <= 1;
    }

    public void LookAtTarget(GameObject target)
    {
        if (target == null)
            return;

        Vector3 dir = target.transform.position - Position;
        // Height is ignored so the actor turns only around the vertical axis; a target at the same
        // spot leaves rotation unchanged.
        dir.y = 0;
        if (dir != Vector3.zero)
            Rotation = Quaternion.LookRotation(dir, Vector3.up);
    }

    /// <summary>
    /// Ground height under pos: the first hit of a downward ray from well above, plus offset.
    /// </summary>
    public static Vector3 GetGroundY(Vector3 pos, float offset = 0)
    {
        RaycastHit hit;
        // The ray starts 10 units above pos and reaches 100, so ground from 10 above down to 90
        // below pos is found; with no hit pos comes back unchanged.
        Vector3 from = pos + Vector3.up * 10.0f;
        if (Physics.Raycast(from, Vector3.down, out hit, 100.0f, LayerMask.GetMask("C_Ground", "Default")))
            pos.y = hit.point.y + offset;

        return pos;
    }

    /// <summary>
    /// Puts the actor on the ground; with checkCam only while it is seen by the camera.
    /// </summary>
    public static void SetGroundY(CActor actor, bool checkCam, float offset = 0)
    {
        if (actor == null)
            return;

        // checkCam skips actors whose head is off screen.
        if (checkCam && actor.isVisibleInCamera() == false)
            return;

        actor.Position = GetGroundY(actor.Position, offset);
    }

    public void ShowNickname(bool isShow)
    {
        Label_Nickname label = Label_Nickname.Find(this);
        if (label != null)
            label.SetActiveUI(isShow);
    }

    #endregion

    #region Animation

    /// <summary>
    /// Plays a clip and queues nextAnim after it; onEnd runs when the clip stops. False when the
    /// clip is missing.
    /// </summary>
    public bool AnimationPlay(string anim, string nextAnim = "", float fade = 0.2f, Action onEnd = null)
    {
        // A missing clip clears m_CurAnimation so IsEndAnimation reports finished.
        Animation animation = m_Animation;
        if (animation == null || animation.GetClip(anim) == null)
        {
            m_CurAnimation = string.Empty;
            return false;
        }

        m_CurAnimation = anim;
        animation.CrossFade(anim, fade);

        if (!string.IsNullOrEmpty(nextAnim))
            animation.CrossFadeQueued(nextAnim, fade);

        // onEnd needs a coroutine, so on an inactive object it never runs.
        if (onEnd != null && gameObject.activeInHierarchy)
            StartCoroutine(WaitAnimationEnd(anim, onEnd));

        return true;
    }

    IEnumerator WaitAnimationEnd(string anim, Action onEnd)
    {
        // Ends when the clip stops, or at once if the model is gone.
        while (m_Animation != null && m_Animation.IsPlaying(anim))
            yield return null;

        onEnd();
    }

    protected bool IsPlayingAnimation(string anim)
    {
        return m_Animation != null && m_Animation.IsPlaying(anim);
    }

    protected virtual string GetBattleStandAnimation()
    {
        // Default battle stand clip; subclasses can choose another.
        return "idle_03";
    }

    public void PlayTeamSkillAnimation()
    {
        // After the team skill clip the actor goes back to its battle stand.
        AnimationPlay("skill_team", GetBattleStandAnimation());
    }

    public virtual void On_EventKey_RUN(string key)
    {
    }

    /// <summary>
    /// Animation event keys of the current attack: attack effects, hits and sounds.
    /// </summary>
    public virtual void On_EventKey(string key)
    {
        if (m_CurrentAttack == null || m_CurrentAttack.VisualInfo == null)
            return;

        // Checks run in order, so a key holding both "hit" and "attack" counts as a hit.
        if (key.Contains("hit"))
        {
            On_EventKey_HIT(key);
        }
        else if (key.Contains("attack"))
        {
            // The visual info maps the key name to an effect and dummy for this attack.
            AttachEffect(m_CurrentAttack.VisualInfo.GetKey(key));
        }
        else if (key.Contains("sound"))
        {
            AudioLive.PlayClip(m_CurrentAttack.VisualInfo.Sound);
        }
    }

    #endregion

    #region States

    public void ResetExecuteState()
    {
        // Stops every coroutine on this actor, including clip waits and death waits, not only the
        // state.
        StopAllCoroutines();
        m_ExecuteState = null;
        m_IsStateRunning = false;
    }

    public virtual void FieldStand()
    {
        executeState = State_StandIdle;
    }

    public void BattleStand()
    {
        executeState = State_BattleStand;
    }

    public bool IsBattleStand()
    {
        return executeState == State_BattleStand;
    }

    public void FieldBattle()
    {
        executeState = State_FieldBattle;
    }

    public virtual void StartSpawn(Vector3 pos)
    {
        Position = pos;
        SetActive(true);
    }

    virtual protected IEnumerator State_StandIdle()
    {
        AnimationPlay("idle_01");
        // Polls each frame and exits once another state is set.
        while (executeState == State_StandIdle)
            yield return null;
    }

    protected virtual IEnumerator State_BattleStand()
    {
        AnimationPlay(GetBattleStandAnimation());
        while (executeState == State_BattleStand)
            yield return null;
    }

    protected IEnumerator State_FieldBattle()
    {
        AnimationPlay(GetBattleStandAnimation());
        while (executeState == State_FieldBattle)
            yield return null;
    }

    /// <summary>
    /// Plays the current attack's clip. Hits whose animation key never came are played when the
    /// clip ends, so the attack always settles.
    /// </summary>
    protected IEnumerator PlayAttackAnimation()
    {
        // Reset first so the new attack's hit keys count from 1.
        m_LastHitIndex = 0;
        SkillVisualInfo visual = m_CurrentAttack != null ? m_CurrentAttack.VisualInfo : null;
        if (visual == null)
            yield break;

        AnimationPlay(visual.AnimClip, GetBattleStandAnimation());
        // One frame passes so the cross-fade has started before IsEndAnimation is checked.
        yield return null;

        while (!IsEndAnimation)
            yield return null;

        // Example: HitCount 3 and only hit_01 arrived, so hit_02 and hit_03 are raised now, and
        // the last of them settles hp and death.
        for (int hit = m_LastHitIndex + 1; hit <= visual.HitCount; hit++)
            On_EventKey(string.Format("hit_{0:00}", hit));
    }

    #endregion

    #region Battle

    /// <summary>
    /// A party member starts a dungeon alive, at full hp and without state effects.
    /// </summary>
    public void DungeonPrepare()
    {
        Status.IsDie = false;
        m_IsDeadReactionEnd = false;
        // Drops the stored state effect data as well as the visuals.
        CleanStateEffectObject();
        RecoveryMaxHP();
    }

    public void DungeonFinish()
    {
        // Drops pending attackers and the stored result so nothing from the dungeon carries over.
        m_HitMeAttackers.Clear();
        m_RegistHP = -1;
        m_RegistDied = false;
        m_CurrentAttack = null;
        CleanStateEffectObject();
    }

    public void BattleEnter()
    {
        // The nickname stays hidden while fighting.
        ShowNickname(false);
        m_IsDeadReactionEnd = false;
        BattleStand();
    }

    public void BattleReady(Vector3 pos, Quaternion rot)
    {
        // Stored so ReturnBattlePosition can restore the spot after the actor moves during an
        // attack.
        m_BattlePosition = pos;
        m_BattleRotation = rot;
        Position = pos;
        Rotation = rot;
    }

    public void MoveCell(BattleCell cell)
    {
        BattleReady(cell.transform.position, cell.transform.rotation);
    }

    public void ReturnBattlePosition()
    {
        Position = m_BattlePosition;
        Rotation = m_BattleRotation;
    }

    /// <summary>
    /// Next fight of a continuous battle: pending hit data is dropped and the actor stands again.
    /// </summary>
    public void NextBattle()
    {
        m_HitMeAttackers.Clear();
        m_RegistHP = -1;
        m_RegistDied = false;
        m_CurrentAttack = null;
        ReturnBattlePosition();
        BattleStand();
    }

    public void RetryBattle(int hp)
    {
        // Clears death and pending hit data, then sets hp through SetHP, which clamps it to max.
        Status.IsDie = false;
        m_IsDeadReactionEnd = false;
        m_HitMeAttackers.Clear();
        m_RegistHP = -1;
        m_RegistDied = false;
        SetHP(hp);
    }

    public void BasicAttack(ZSP_BASIC_ATTACK packet)
    {
        // The actor's own base attack is used; if it has none, a skill is built from the packet's
        // id and level.
        m_CurrentAttack = Skill.BaseAttack;
        if (m_CurrentAttack == null)
            m_CurrentAttack = new CSkill(packet.SkillId, packet.SkillLevel);

        // Targets carry the server's per-target results that the hit keys play out.
        m_CurrentAttack.Targets = packet.Targets;
        executeState = State_BattleAction;
    }

    public void CastSkill(ZSP_CAST_SKILL packet)
    {
        // The skill is looked up among the actor's active skills by id, with the same packet
        // fallback.
        m_CurrentAttack = Skill.GetActiveSkill(packet.SkillId);
        if (m_CurrentAttack == null)
            m_CurrentAttack = new CSkill(packet.SkillId, packet.SkillLevel);

        m_CurrentAttack.Targets = packet.Targets;
        executeState = State_BattleAction;
    }

    /// <summary>
    /// One attack: play it, tell the listeners the hits are over, then tell the group the turn is
    /// done.
    /// </summary>
    protected IEnumerator State_BattleAction()
    {
        // Waits until the clip and every hit, including the fallback hits, are done.
        yield return StartCoroutine(PlayAttackAnimation());

        if (On_HitEnd != null)
            On_HitEnd(this);

        if (m_MyGroup != null)
            m_MyGroup.OnActorTurnComplete(this);

        // Returns to battle stand unless another state was set in the meantime.
        if (executeState == State_BattleAction)
            executeState = State_BattleStand;
    }

    protected void On_EventKey_HIT(string key)
    {
        SkillVisualInfo visual = m_CurrentAttack.VisualInfo;
        // The key's trailing number is the hit index; 0, numbers past HitCount and numbers already
        // played are skipped.
        int hitIndex = GetHitCount(key);
        if (hitIndex <= 0 || hitIndex > visual.HitCount || hitIndex <= m_LastHitIndex)
            return;

        m_LastHitIndex = hitIndex;
        // The last hit, or any key numbered at or past HitCount, settles the results.
        bool isEndKey = IsEndKey(key, visual.HitCount);

        List<PB_TARGET_RESULT> targets = m_CurrentAttack.Targets;
        if (targets == null)
            return;

        bool isCRI = false;
        // Each main target once; then every result for that target, main or not, is applied to it.
        foreach (CActor target in MakeMainTargetList(targets, m_CurrentAttack.LevelEffect))
        {
            bool isDamage = false;
            foreach (PB_TARGET_RESULT result in targets.FindAll(t => t.ObjectId == target.BattleObjectId))
            {
                TargetEffect effect = m_CurrentAttack.LevelEffect.GetEffect(result.EffectIndex);
                SkillEffectInfo effectInfo = SkillEffectData.GetData(effect.EffectId);
                // Damage results show a share of damage on every hit; other effects apply only on
                // the end key.
                if (effectInfo.IsDamageSkill)
                {
                    isDamage = true;
                    _HitDamage hitDamage = MakeHitDamage(result, hitIndex, visual.HitCount);
                    isCRI |= hitDamage.IsCRI;
                    target.HitDamage(hitDamage);
                }
                else if (isEndKey)
                {
                    // Heal and gauge-up effects pull this target's queued heal hp updates.
                    if (effectInfo.eEffectType == SkillEffectTypes.Heal || effectInfo.eEffectType == SkillEffectTypes.GuageUp)
                        target.AcceptHPUpdate("heal", true);

                    // Passes along whether the server reports the effect as actually applied.
                    StateEffectValue.Value(target, effectInfo.Id, result.IsActualApply);
                }
            }

            if (isDamage)
            {
                target.AttachEffect(visual.GetKey(key));
                // Middle hits play a damage reaction; for the end key the choice between reaction
                // and death is made below.
                if (!isEndKey)
                    target.HitReaction();
            }

            if (!isEndKey)
                continue;

            // The last hit settles what the server decided for this target.
            if (target.HitFinish(BattleObjectId, isDamage) && isDamage)
            {
                target.Status.IsDie = true;
                target.TurnOnHitDie();
            }
            else if (isDamage)
            {
                target.HitReaction();
            }

            // State effects this attacker added or removed on the target become visible now.
            target.ApplyPendingStateEffects(BattleObjectId);
        }

        // One critical hit among all targets gives the stronger shake.
        if (isCRI)
            ShakeEffect(true);

        // After the end key the attacker takes its own reflect, counter and absorb hp updates.
        if (isEndKey)
            AcceptHPUpdate("attack", true);
    }

    /// <summary>
    /// Number at the end of a hit key: "hit_02" gives 2, a key without one gives 0.
    /// </summary>
    public static int GetHitCount(string key)
    {
        // Scans back over trailing digits: for "hit_02" start stops at index 4, giving "02" and so
        // 2.
        int end = key.Length;
        int start = end;
        while (start > 0 && char.IsDigit(key[start - 1]))
            start--;

        if (start == end)
            return 0;

        return int.Parse(key.Substring(start, end - start));
    }

    public static bool IsEndKey(string key, int hitCount)
    {
        // True for the last hit or any higher number, so "hit_05" ends a 3-hit attack.
        return GetHitCount(key) >= hitCount;
    }

    /// <summary>
    /// Actors hit by the main effect of the skill, in result order, each once.
    /// </summary>
    public static List<CActor> MakeMainTargetList(List<PB_TARGET_RESULT> targets, SkillLevelEffect levelEffect)
    {
        List<CActor> result = new List<CActor>();
        // Empty when there are no results or no battle manager.
        if (targets == null || BattleManager.instance == null)
            return result;

        foreach (PB_TARGET_RESULT target in targets)
        {
            TargetEffect effect = levelEffect.GetEffect(target.EffectIndex);
            // Results of secondary effects, or with an unknown index, pick no target.
            if (effect == null || effect.IsMain == false)
                continue;

            BattleMember member = BattleManager.instance.GetBattleMember(target.ObjectId);
            // Ids with no battle member or actor are skipped; a repeated actor keeps its first
            // position.
            if (member == null || member.Actor == null || result.Contains(member.Actor))
                continue;

            result.Add(member.Actor);
        }

        return result;
    }

    public static _HitDamage MakeHitDamage(PB_TARGET_RESULT targetResult, TeamSkillVisualInfo visualInfo, int hitIndex)
    {
        // Team skills share damage over their own visual hit count.
        return MakeHitDamage(targetResult, hitIndex, visualInfo.HitCount);
    }

    /// <summary>
    /// The total damage is shared out over the hits; the last hit takes the remainder, so 100 over
    /// 3 hits shows 33, 33, 34.
    /// </summary>
    public static _HitDamage MakeHitDamage(PB_TARGET_RESULT targetResult, int hitIndex, int hitCount)
    {
        // ExtJson carries the damage and flags; a missing damage key counts as 0.
        JsonData ext = JSON.Parse(targetResult.ExtJson);
        int total = ext.ContainsKey("damage") ? ext.GetInt("damage") : 0;
        // A hit count below 1 becomes 1, so the whole damage lands on one hit and the division is
        // never by zero.
        hitCount = Mathf.Max(1, hitCount);

        _HitDamage hit = new _HitDamage();
        // A hitIndex past hitCount also takes the remainder; 10 over 4 hits shows 2, 2, 2, 4.
        hit.Damage = hitIndex >= hitCount ? total - (total / hitCount) * (hitCount - 1) : total / hitCount;
        // Every hit of a critical result reports IsCRI.
        hit.IsCRI = ext.ContainsKey("is_critical") && ext.GetBool("is_critical");
        hit.IsResist = ext.ContainsKey("is_resist") && ext.GetBool("is_resist");
        return hit;
    }

    public void SetHitMeAttacker(int attackerId)
    {
        // Each attacker is listed once, however many results it has.
        if (!m_HitMeAttackers.Contains(attackerId))
            m_HitMeAttackers.Add(attackerId);
    }

    public bool IsContainHitMeAttaker(int attackerId)
    {
        return m_HitMeAttackers.Contains(attackerId);
    }

    /// <summary>
    /// Stores the server's outcome before the hits play; results of 40 then 25 leave 25, and a
    /// negative hp is stored as 0.
    /// </summary>
    public void SetRegistHitDamage(int hp, bool isDied)
    {
        // Several results for one attack keep the lowest hp.
        if (m_RegistHP < 0 || hp < m_RegistHP)
            m_RegistHP = Mathf.Max(0, hp);

        m_RegistDied |= isDied;
    }

    public void HitDamage(_HitDamage hitDamage)
    {
        // A resisted hit with no damage leaves hp alone.
        if (hitDamage.IsResist && hitDamage.Damage <= 0)
        {
            AttackMissValue.Value(this, "resist");
            return;
        }

        // The shown hp never drops below what the server settled.
        int hp = Stats.HP - hitDamage.Damage;
        // With hp 100, stored 70 and a hit of 40, 60 is raised to 70, so the last hit ends exactly
        // on the server's value.
        if (m_RegistHP >= 0)
            hp = Mathf.Max(hp, m_RegistHP);

        SetHP(hp);

        if (hitDamage.IsCRI)
            CriticalValue.Damage(this, hitDamage.Damage);
        else
            DamageValue.Damage(this, hitDamage.Damage);
    }

    /// <summary>
    /// Direct damage with no stored floor, shown as a plain number.
    /// </summary>
    public void HitDamage(int damage)
    {
        SetHP(Stats.HP - damage);
        DamageValue.Damage(this, damage);
    }

    public void HealEffect(int heal)
    {
        HealValue.Heal(this, heal);
    }

    /// <summary>
    /// Last hit of an attacker: the settled hp is applied. True when it kills.
    /// </summary>
    public bool HitFinish(int attackerId, bool isDamage)
    {
        // This attacker's hits are over; the stored result stays while other attackers still play
        // on the actor.
        m_HitMeAttackers.Remove(attackerId);
        if (m_RegistHP < 0)
            return false;

        bool isDied = m_RegistDied;
        // Only a damaging result moves hp, and a killing one sets it to 0.
        if (isDamage)
            SetHP(isDied ? 0 : m_RegistHP);

        // Once no attackers remain the stored result is cleared, which makes IsDeadSign false.
        if (m_HitMeAttackers.Count == 0)
        {
            m_RegistHP = -1;
            m_RegistDied = false;
        }

        return isDied;
    }

    public void HitReaction()
    {
        // A dead actor does not flinch.
        if (Status.IsDie)
            return;

        AnimationPlay("damage_01", GetBattleStandAnimation(), 0.1f);
    }

    public void TurnOnHitDie()
    {
        Status.IsDie = true;
        // Repeated kills are ignored once dying has started or finished.
        if (m_IsDeadReactionEnd || executeState == State_HitDie)
            return;

        m_IsDeadReactionEnd = false;
        m_HitMeAttackers.Clear();
        SetHP(0);
        executeState = State_HitDie;
    }

    protected IEnumerator State_HitDie()
    {
        AnimationPlay("die_01", string.Empty, 0.1f);
        yield return null;

        // Leaves the wait when the clip ends or another state is set, and still completes the
        // death.
        while (!IsEndAnimation && executeState == State_HitDie)
            yield return null;

        m_IsDeadReactionEnd = true;
        ShowBattleHP(false);
        CleanStateEffectObject();
        // Hiding the actor and clearing its marks come only after the clip, so the death is seen.
        SetActive(false);

        // A fallen party member leaves a tomb where it stood.
        if (Status.IFF != IFFType.Enemy)
            Tomb.CreateTomb(this);
    }

    public bool IsDeadReactionEnd()
    {
        return m_IsDeadReactionEnd;
    }

    /// <summary>
    /// Dead already when the battle is joined: no animation.
    /// </summary>
    public void SetDieState()
    {
        Status.IsDie = true;
        m_IsDeadReactionEnd = true;
        // Stops any running state or clip wait before the actor is hidden.
        ResetExecuteState();
        // Stats.HP is set directly, so On_HPModified is not raised.
        Stats.HP = 0;
        ShowBattleHP(false);
        SetActive(false);
    }

    /// <summary>
    /// Waits for the clip already playing to end, then calls back; on an inactive object the
    /// callback runs at once.
    /// </summary>
    public virtual void BattleDie(Action<CActor> On_DieComplete = null)
    {
        Status.IsDie = true;
        ShowBattleHP(false);
        if (gameObject.activeInHierarchy)
            StartCoroutine(WaitDie(On_DieComplete));
        else if (On_DieComplete != null)
            On_DieComplete(this);
    }

    IEnumerator WaitDie(Action<CActor> onDieComplete)
    {
        // One frame first so a clip started this frame counts as playing.
        yield return null;
        while (!IsEndAnimation)
            yield return null;

        m_IsDeadReactionEnd = true;
        if (onDieComplete != null)
            onDieComplete(this);
    }

    public void ShowBattleHP(bool isShow)
    {
        BattleHP hp = BattleHP.Find(this);
        if (hp != null)
            hp.gameObject.SetActive(isShow);
    }

    public void PlaySpawnEffect(bool isShowEffect, bool isStand = false)
    {
        PlaySpawnEffect(Position, isShowEffect, isStand);
    }

    /// <summary>
    /// Places and shows the actor; the spawn effect is destroyed after 3 seconds, and isStand picks
    /// battle or field stand by whether a battle is on.
    /// </summary>
    public void PlaySpawnEffect(Vector3 pos, bool isShowEffect, bool isStand)
    {
        Position = pos;
        SetActive(true);
        if (isShowEffect)
        {
            GameObject effect = ResourceDB.CreateInstance("Spawn_Effect", pos, Quaternion.identity);
            if (effect != null)
                Destroy(effect, 3.0f);
        }

        if (isStand)
        {
            if (BattleManager.IsBattle)
                BattleStand();
            else
                FieldStand();
        }
    }

    #endregion

    #region HP & mana

    public void SetHP(int hp)
    {
        // An hp above max is cut only once the max is known.
        if (Stats.MaxHP > 0)
            hp = Mathf.Min(hp, Stats.MaxHP);

        // With max 500, 620 becomes 500 and -30 becomes 0; with max 0 only the lower bound
        // applies.
        Stats.HP = Mathf.Max(0, hp);
        if (On_HPModified != null)
            On_HPModified(Stats.HP, Stats.MaxHP);
    }

    public void SetMaxHP(int maxHP)
    {
        // HP is not cut to the new max here, unlike mana in SetMaxMana.
        Stats.MaxHP = maxHP;
        if (On_HPModified != null)
            On_HPModified(Stats.HP, Stats.MaxHP);
    }

    public void RecoveryMaxHP()
    {
        SetHP(Stats.MaxHP);
    }

    public void SetMana(int mana)
    {
        if (Stats.MaxMana > 0)
            mana = Mathf.Min(mana, Stats.MaxMana);

        Stats.Mana = Mathf.Max(0, mana);
        if (On_ManaModified != null)
            On_ManaModified(Stats.Mana, Stats.MaxMana);
    }

    public void SetMaxMana(int maxMana)
    {
        Stats.MaxMana = maxMana;
        // Mana above the new max is lowered before listeners hear of it.
        if (Stats.Mana > maxMana)
            Stats.Mana = maxMana;

        if (On_ManaModified != null)
            On_ManaModified(Stats.Mana, Stats.MaxMana);
    }

    public void RecoveryMaxMana()
    {
        SetMana(Stats.MaxMana);
    }

    /// <summary>
    /// Applies the hp updates the battle holds for this actor and that belong to the reason:
    /// "attack" (reflect, counter, absorb), "heal", "revive", "turn_end" (ticks) or
    /// "battle_end" (all).
    /// </summary>
    public void AcceptHPUpdate(string reason, bool isShowValue = false)
    {
        // Each taken update is removed from the battle's list, so it is applied once.
        foreach (JsonData update in TakeHPUpdates(reason))
            ApplyHPUpdate(update, isShowValue);
    }

    /// <summary>
    /// Applies the same updates one at a time, 0.3 seconds apart; an update that drops hp to 0
    /// starts death and the loop stops there.
    /// </summary>
    public IEnumerator AcceptHPUpdateCoroutine(string reason)
    {
        foreach (JsonData update in TakeHPUpdates(reason))
        {
            ApplyHPUpdate(update, true);
            if (Stats.HP <= 0)
            {
                Status.IsDie = true;
                TurnOnHitDie();
                yield break;
            }

            yield return new WaitForSeconds(0.3f);
        }
    }

    List<JsonData> TakeHPUpdates(string reason)
    {
        List<JsonData> taken = new List<JsonData>();
        if (BattleManager.instance == null)
            return taken;

        List<JsonData> updates = BattleManager.instance.GetUpdateHpState(BattleObjectId);
        if (updates == null)
            return taken;

        // Matching updates are collected first and removed afterwards, since a List cannot change
        // while it is enumerated.
        foreach (JsonData update in updates)
        {
            if (IsHPUpdateOf(reason, (AttackLogTypes)update.GetInt("type")))
                taken.Add(update);
        }

        foreach (JsonData update in taken)
            updates.Remove(update);

        // An emptied entry is removed from m_HPUpdateLists for this id.
        if (updates.Count == 0)
            BattleManager.instance.m_HPUpdateLists.Remove(BattleObjectId);

        return taken;
    }

    /// <summary>
    /// Any other reason, such as "battle_end", takes every update.
    /// </summary>
    static bool IsHPUpdateOf(string reason, AttackLogTypes type)
    {
        switch (reason)
        {
            case "attack":
                return type == AttackLogTypes.REFLECTOR || type == AttackLogTypes.COUNTER_EFFECT || type == AttackLogTypes.ABSORB_HEAL;
            case "heal":
                return type == AttackLogTypes.HEAL || type == AttackLogTypes.HEAL_CRITICAL || type == AttackLogTypes.HEAL_MAX;
            case "revive":
                return type == AttackLogTypes.REVIVE_EFFECT;
            case "turn_end":
                return type == AttackLogTypes.POISON_EFFECT || type == AttackLogTypes.BLEED_EFFECT || type == AttackLogTypes.EFFECT_DAMAGE || type == AttackLogTypes.KILL_ONESELF;
            default:
                return true;
        }
    }

    void ApplyHPUpdate(JsonData update, bool isShowValue)
    {
        // effect_hp is the signed change: positive shows a heal number, negative a damage number.
        int effectHp = update.ContainsKey("effect_hp") ? update.GetInt("effect_hp") : 0;
        if (isShowValue && effectHp > 0)
            HealValue.Heal(this, effectHp);
        else if (isShowValue && effectHp < 0)
            DamageValue.Damage(this, -effectHp);

        // An absolute hp wins; without it the change is added, so hp 80 with effect_hp -15 gives
        // 65.
        SetHP(update.ContainsKey("hp") ? update.GetInt("hp") : Stats.HP + effectHp);
    }

    #endregion

    #region State effects

    public void AddStateEffect(string effectId, EffectFlags flags, JsonData effectData)
    {
        StateEffect.AddStateEffect(effectId, flags, effectData);

        // Without an attack on the way the effect shows at once; otherwise its hit shows it.
        if (effectData != null)
        {
            // effect.effector is the id of the actor that caused the effect.
            int effector = effectData.GetObject("effect").GetInt("effector");
            // Once shown, the stored add data is deleted so ApplyPendingStateEffects does not show
            // it again.
            if (!IsContainHitMeAttaker(effector) && StateEffect.GetAddEffectData(effector, effectId) != null)
            {
                AddStateEffectObject(effectId, effectData);
                StateEffect.DeleteAddEffectData(effector, effectId);
            }
        }

        if (On_StateEffectModified != null)
            On_StateEffectModified();
    }

    public void AddStateEffect(JsonData data)
    {
        string effectId = data.GetObject("effect").GetString("id");
        AddStateEffect(effectId, GetEffectFlags(data), data);
    }

    public void RemoveStateEffect(JsonData data)
    {
        JsonData effect = data.GetObject("effect");
        string effectId = effect.GetString("id");
        StateEffect.RemoveStateEffect(effectId, GetEffectFlags(data), data);

        // A missing end_actor counts as 0; the mark goes at once unless that actor's hits are
        // still playing here.
        int remover = effect.ContainsKey("end_actor") ? effect.GetInt("end_actor") : 0;
        if (!IsContainHitMeAttaker(remover))
        {
            RemoveStateEffectObject(effectId, data);
            StateEffect.DeleteRemoveEffectData(remover);
        }

        if (On_StateEffectModified != null)
            On_StateEffectModified();
    }

    static EffectFlags GetEffectFlags(JsonData data)
    {
        // effect_abnormals holds the flag bits; when absent the flags are NONE.
        return data.ContainsKey("effect_abnormals") ? (EffectFlags)data.GetInt("effect_abnormals") : EffectFlags.NONE;
    }

    /// <summary>
    /// Shows the state effects the attacker put on or took off, held back until its hit landed.
    /// </summary>
    public void ApplyPendingStateEffects(int effector)
    {
        // Only effects with add data from this effector are shown; then the marks it removed are
        // taken off.
        foreach (string effectId in new List<string>(StateEffect.StateList))
        {
            JsonData addData = StateEffect.GetAddEffectData(effector, effectId);
            if (addData == null)
                continue;

            AddStateEffectObject(effectId, addData);
            StateEffect.DeleteAddEffectData(effector, effectId);
        }

        RemoveStateEffectObject(effector);
    }

    /// <summary>
    /// The state effect's visual (its SkillEffectVisualData effect) on the body dummy, kept until the
    /// effect ends; an effect without a visual row shows none.
    /// </summary>
    public void AddStateEffectObject(string effectId, JsonData data)
    {
        SkillEffectVisualInfo visual = SkillEffectVisualData.GetData(effectId);
        // One visual per effect id; adding the same id again keeps the first instance.
        if (m_StateEffectObjects.ContainsKey(effectId) || visual == null)
            return;

        Transform body = GetDummy("body");
        m_StateEffectObjects.Add(effectId, ResourceDB.CreateInstance(visual.Effect, body.position, body.rotation, body.gameObject));
    }

    public void RemoveStateEffectObject(string effectId, JsonData data)
    {
        GameObject mark;
        if (m_StateEffectObjects.TryGetValue(effectId, out mark))
        {
            if (mark != null)
                Destroy(mark);
            m_StateEffectObjects.Remove(effectId);
        }

        if (On_StateEffectModified != null)
            On_StateEffectModified();
    }

    /// <summary>
    /// Removes the marks whose effects this attacker ended.
    /// </summary>
    public void RemoveStateEffectObject(int removerId)
    {
        // Each effect this remover ended loses its mark, then its remove data is deleted.
        Dictionary<string, JsonData> removes = StateEffect.GetRemoveEffectDatas(removerId);
        if (removes == null)
            return;

        foreach (KeyValuePair<string, JsonData> pair in new Dictionary<string, JsonData>(removes))
            RemoveStateEffectObject(pair.Key, pair.Value);

        StateEffect.DeleteRemoveEffectData(removerId);
    }

    public void CleanStateEffectObject()
    {
        foreach (GameObject mark in m_StateEffectObjects.Values)
        {
            if (mark != null)
                Destroy(mark);
        }

        // Clears both the visuals and the stored state effect data.
        m_StateEffectObjects.Clear();
        StateEffect.ClearStateEffectDatas();

        if (On_StateEffectModified != null)
            On_StateEffectModified();
    }

    #endregion

    #region Skills

    public bool IsSkillActive(BaseSkillInfo skillInfo)
    {
        // A skill the actor does not hold opens at grade 0, so it counts as active.
        return Status.GRADE >= GetSkillOpenActorGrade(skillInfo);
    }

    /// <summary>
    /// Grade from which the skill can be used: the n-th active skill opens at grade n.
    /// </summary>
    public int GetSkillOpenActorGrade(BaseSkillInfo skillInfo)
    {
        // Returns the key of the entry holding this skill.
        foreach (KeyValuePair<int, CSkill> pair in Skill.ActiveSkills)
        {
            if (pair.Value.SkillInfo == skillInfo)
                return pair.Key;
        }

        return 0;
    }

    /// <summary>
    /// Element rule: water beats fire, fire beats tree, tree beats water. "weak" gives the element
    /// attr beats, "strong" the one that beats it.
    /// </summary>
    public static string CalcAttribute(string attr, string type)
    {
        // CalcAttribute("Water", "weak") gives "Fire" and ("Water", "strong") gives "Tree"; an
        // element outside the three comes back unchanged.
        ElementIds element = StringExtension.ParseEnum<ElementIds>(attr, true);
        ElementIds result = ElementIds.None;
        bool isWeak = type == "weak";

        switch (element)
        {
            case ElementIds.Water: result = isWeak ? ElementIds.Fire : ElementIds.Tree; break;
            case ElementIds.Fire: result = isWeak ? ElementIds.Tree : ElementIds.Water; break;
            case ElementIds.Tree: result = isWeak ? ElementIds.Water : ElementIds.Fire; break;
        }

        return result == ElementIds.None ? attr : result.ToString();
    }

    #endregion

    #region Effects & camera

    public void AttachEffect(KeyInfo keyInfo, int layer = -1)
    {
        if (keyInfo == null || string.IsNullOrEmpty(keyInfo.Effect))
            return;

        // An effect without a dummy name appears at the body; it is destroyed after 5 seconds.
        Transform dummy = GetDummy(string.IsNullOrEmpty(keyInfo.Dummy) ? "body" : keyInfo.Dummy);
        GameObject effect = ResourceDB.CreateInstance(keyInfo.Effect, dummy.position, dummy.rotation);
        if (effect == null)
            return;

        // A layer of -1 keeps the effect's own layers.
        if (layer >= 0)
            UI_Utill.ChangeAllLayerMask(effect, layer);

        Destroy(effect, 5.0f);
    }

    public static void CreateEffect(GameObject parent, Vector3 scale, KeyInfo keyInfo)
    {
        if (parent == null || keyInfo == null || string.IsNullOrEmpty(keyInfo.Effect))
            return;

        GameObject effect = ResourceDB.CreateInstance(keyInfo.Effect, parent.transform.position, parent.transform.rotation);
        if (effect == null)
            return;

        // Scale is set on the new instance before its 5-second life runs out.
        effect.transform.localScale = scale;
        Destroy(effect, 5.0f);
    }

    public void SetColorEffect(Color color)
    {
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
        {
            // Only the first color is stored, so repeated tints still restore the original.
            if (!m_OriginColors.ContainsKey(renderer))
                m_OriginColors.Add(renderer, renderer.material.color);

            // Using material rather than sharedMaterial tints only this actor's renderers.
            renderer.material.color = color;
        }
    }

    public void ResetColorEffect()
    {
        foreach (KeyValuePair<Renderer, Color> pair in m_OriginColors)
        {
            if (pair.Key != null)
                pair.Key.material.color = pair.Value;
        }

        m_OriginColors.Clear();
    }

    public void MakeBattleArrow()
    {
        m_BattleArrow = ArrowMark.SetMark(this);
    }

    public void ShowBattleArrow(bool isShow)
    {
        if (m_BattleArrow != null)
            m_BattleArrow.gameObject.SetActive(isShow);
    }

    public void SetBattleArrowColor(Color32 color)
    {
        if (m_BattleArrow == null)
            return;

        // Setting a color also shows the arrow.
        ShowBattleArrow(true);
        UISprite sprite = m_BattleArrow.GetComponentInChildren<UISprite>();
        if (sprite != null)
            sprite.color = color;
    }

    /// <summary>
    /// Moves the actors to the layer only the skill camera draws; undimming puts them back.
    /// </summary>
    public static void ChangeTargetSkillLayer(List<CActor> actors, string layerName)
    {
        foreach (CActor actor in actors)
        {
            if (actor == null || actor.VisualModel == null)
                continue;

            UI_Utill.ChangeAllLayerMask(actor.VisualModel.gameObject, LayerMask.NameToLayer(layerName));
            // Each actor is recorded once for the restore.
            if (!ms_SkillLayerActors.Contains(actor))
                ms_SkillLayerActors.Add(actor);
        }
    }

    public static IEnumerator DimmedBattleCamrea(bool isDimmed, bool isTeamSkill)
    {
        // The skill camera shows while dimmed; on undim, one frame later the actors return to the
        // Character layer and FinishSkillDimmed is dispatched.
        PlayerControlManager.ShowSkillLayerCamera(isDimmed);
        yield return null;

        if (isDimmed)
            yield break;

        foreach (CActor actor in ms_SkillLayerActors)
        {
            if (actor != null && actor.VisualModel != null)
                UI_Utill.ChangeAllLayerMask(actor.VisualModel.gameObject, LayerMask.NameToLayer("Character"));
        }

        ms_SkillLayerActors.Clear();
        EventManager.dispatchEvent("FinishSkillDimmed");
    }

    public static void MoveCameraToTarget(Vector3 pos, BattleCameraArea.AreaType type)
    {
        GameObject battle = GameObject.Find("Battle");
        BattleCameraArea area = battle != null ? battle.GetComponentInChildren<BattleCameraArea>() : null;
        if (area == null || PlayerControlManager.A_Dummy == null)
            return;

        // Moves the camera anchor within the battle area; nothing happens without a Battle object,
        // an area or an anchor.
        PlayerControlManager.A_Dummy.transform.localPosition = area.CalcCamPosition(pos, type);
    }

    public static void ReturnCameraToCenter()
    {
        if (PlayerControlManager.A_Dummy != null)
            PlayerControlManager.A_Dummy.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Jolts the battle camera for a moment; a critical hit jolts harder.
    /// </summary>
    public static void ShakeEffect(bool isCRI)
    {
        GameObject cam = PlayerControlManager.CamDummy;
        if (cam == null)
            return;

        Vector3 origin = cam.transform.localPosition;
        // The offset is random, up to 0.2 units on a critical and 0.1 otherwise, and is undone
        // after 0.1 seconds.
        cam.transform.localPosition = origin + UnityEngine.Random.insideUnitSphere * (isCRI ? 0.2f : 0.1f);
        DelayedCall.delayCall(0.1f, () =>
        {
            // The position taken before the jolt is restored if the camera still exists.
            if (cam != null)
                cam.transform.localPosition = origin;
        });
    }

    #endregion
}
