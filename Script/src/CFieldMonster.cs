/*
 * Drives a field monster's movement on the map through coroutine states, with the state picked by
 * assigning executeState. Spawn blinks the model until an invincibility time passes, then hands
 * off to idle; idle and stroll can probe for the player and send a duel request. SetStroll turns a
 * navmesh path into timed WayPoint segments that State_StrollMove2 samples against unscaled time.
 * AttackToPlayer dashes next to a target and fires a callback on arrival. Each state loop ends on
 * its own once executeState no longer points to it.
 */
using System;
using System.Collections;
using UnityEngine;
using Dalsanex.Net.Client;
using Dalsanex.Net.Constants;
using System.Collections.Generic;

public class CFieldMonster : CMonster
{
    public const float STROLL_SPEED = 0.8f;
    public const float RUN_SPEED = 5.0f;
    public const float DASH_SPEED = 10.0f;
    public const float ROT_SPEED = 10.0f;

    /// <summary>
    /// Index into m_NavPath of the point currently being walked toward by State_StrollMove.
    /// </summary>
    protected int m_NavPathIndex = 0;
    private Action On_BattleStart;

    public MovingTypes m_MovingType;

    public bool IsPreemptiveAttack { get; set; } // 선공몹
    public bool IsBattle { get; set; }// 필드 배틀 모드 상태.

    /// <summary>
    /// Unscaled time at which the current stroll began; waypoint StartTime and EndTime are offsets
    /// from it.
    /// </summary>
    private float m_StorllStartTime = 0;

    protected List<Vector3> m_NavPath = new List<Vector3>();

    /// <summary>
    /// Segments of the current stroll, consumed from the front as their end time passes.
    /// </summary>
    private List<WayPoint> m_WayPoints = new List<WayPoint>();

    protected Vector3 m_moveTargetPos = Vector3.zero;
    protected CActor m_battleFollowTarget = null;

    /// <summary>
    /// Units per second used by MoveTarget and by SetStroll's waypoint timing.
    /// </summary>
    protected float m_moveSpeed = 0;

    protected float findHeight = 1.2f;
    /// <summary>
    /// Compared against squared distance, so the detection radius is 4.2 units (4.2 × 4.2 = 17.64).
    /// </summary>
    protected float findRange = 17.64f;

    protected MoveTowardTypes m_MoveType = MoveTowardTypes.Run;

    protected override void Awake()
    {
        base.Awake();
        gameObject.tag = "Monster";
        ModelObject.tag = gameObject.tag;
        // The whole hierarchy moves to the FieldMonster layer, not just the root object.
        UI_Utill.ChangeAllLayerMask(gameObject, LayerMask.NameToLayer("FieldMonster"));

        if (CActor.useRaycastOnGround) {
            // 지형 raycast를 사용할 때,
            PrepareCollider();
        } else {
            // 몬스터는 중력에 영향받도록 한다.
            PrepareGravity();
            PrepareCollider();
        }

        // animation setting
        string roleId = gameObject.name.Split('_')[0];
        // The animation set is keyed by the name's text before the first underscore, e.g. "m101_3"
        // gives "m101".
        SetAnimationClips(roleId);

        // 몬스터는 전투상태가 아님으로 시작.
        IsBattle = false;
    }

    public void SetStroll(Vector3 dest, MoveTowardTypes moveType)
    {
        bool success = false;
        // On failure the path is cleared and the current state is left unchanged.
        m_NavPath = ActorMoveController.CalcNavMesh(Position, dest, out success);
        if (!success) {
            m_NavPath.Clear();
            return;
        }

        // Index 0 is the starting point, so walking begins toward the second point.
        m_NavPathIndex = 1;
        m_MoveType = moveType;

        if (m_MoveType == MoveTowardTypes.Walk)
        {
            AnimationPlay("walk_01", string.Empty, 0.2f);
            m_moveSpeed = STROLL_SPEED;
        }
        else
        {
            AnimationPlay("run_01", string.Empty, 0.2f);
            m_moveSpeed = RUN_SPEED;
        }

        m_WayPoints.Clear();
        float allTime = 0;
        // Builds a timeline along the path. With segments of 4 and 2 units at walk speed 0.8, the
        // first spans 0 to 5 s and the second 5 to 7.5 s.
        for (int i = 1; i < m_NavPath.Count; i++)
        {
            Vector3 start = m_NavPath[i - 1];
            Vector3 end = m_NavPath[i];
            WayPoint wayPoint = new WayPoint();
            wayPoint.Start = start;
            wayPoint.End = end;
            wayPoint.Distance = Vector3.Distance(start, end);
            wayPoint.StartTime = allTime;
            wayPoint.EndTime = allTime + wayPoint.Distance / m_moveSpeed;
            m_WayPoints.Add(wayPoint);
            allTime = wayPoint.EndTime;
        }
        m_StorllStartTime = Time.unscaledTime;

        // Enabling the collider also requests gravity; in raycast ground mode that request is
        // ignored, so the next call freezes the body instead.
        SetEnableCollider(true);
        if (CActor.useRaycastOnGround) {
            UseGravity(false);
        }
        executeState = State_StrollMove2;
        m_MovingType = MovingTypes.MOVING_TARGET;
    }

    public void AttackToPlayer(CActor other, Action onFight = null)
    {
        // The other actor turns toward this monster and stops before the dash begins.
        other.LookAtTarget(gameObject);
        other.FieldStand();

        m_battleFollowTarget = other;
        // Invoked by State_MoveAndFight once the monster reaches the target.
        On_BattleStart = onFight;
        IsBattle = true;

        executeState = State_MoveAndFight;
    }

    public void Fight(CActor other)
    {
        IsBattle = true;
        LookAtTarget(other.gameObject);
        executeState = State_FieldBattle;
    }

    public void SetStrollIdle()
    {
        executeState = State_StrollIdle;
    }

    public override void StartSpawn(Vector3 pos)
    {
        base.StartSpawn(pos);
        executeState = State_Spawn;
    }

    public override void BattleDie(Action<CActor> On_DieComplete = null)
    {
        AnimationPlay("die_01", string.Empty, 0.2f);
        ShowNickname(false);
        base.BattleDie(On_DieComplete);
        // Disabling the collider also freezes the rigidbody's position through UseGravity(false).
        SetEnableCollider(false);
        IsBattle = false;
    }

    public void UseGravity(bool useGravity)
    {
        // In raycast ground mode gravity is never switched on; only the frozen setting can be
        // applied.
        if (useGravity && CActor.useRaycastOnGround)
            return;

        if (m_RigidBody == null)
            return;

        if (!useGravity)
        {
            // 중력을 미사용 할때는 고정 시킨다.
            m_RigidBody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
        }
        else
        {
            // Only vertical movement stays free, so gravity can pull the monster down without it
            // drifting or tipping.
            m_RigidBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        }

        m_RigidBody.useGravity = useGravity;
    }

    public void SetEnableCollider(bool isEnable)
    {
        if (m_Collider == null)
        {
            return;
        }

        m_Collider.enabled = isEnable;
        // Collider and gravity are switched together, so a disabled collider always leaves the
        // body frozen in place.
        UseGravity(isEnable);

    }

    public void SetDelayOnOffCollider(float time = 2.0f)
    {
        // The collider (and gravity with it) comes back after the given delay, 2 seconds by
        // default.
        SetEnableCollider(false);
        DelayedCall.delayCall(time, () => { SetEnableCollider(true); });
    }

    public MoveTowardTypes MoveType
    {
        get { return m_MoveType; }
    }

    public bool IsSpawnState
    {
        get
        {
            // Compares against the coroutine delegate, so this holds only while the spawn state is
            // the active one.
            return (executeState == State_Spawn);
        }
    }

    private bool FindAndAttack()
    {
        // No probe while the player lacks control or a duel request has already been sent.
        if (!PlayerControlManager.IsControl || WebSocket.IsSendedPacket(PacketIds.ZP_DUEL_REQUEST) == true)
        {
            return false;
        }

        // 높이와 거리 계산.
        if (Mathf.Abs(PlayerHeros.Player.Position.y - transform.position.y) < findHeight)
        {
            // Both the height gap (under 1.2) and the squared distance must pass.
            float distPow = (PlayerHeros.Player.Position - transform.position).sqrMagnitude;
            if (distPow < findRange)
            {
                FieldStand();
                // On success the monster stops and asks the server for a duel with its own battle
                // id and the player's position.
                ClientNet.webSocket.REQ_DuelRequest(BattleObjectId, PlayerHeros.Player.Position);
                return true;
            }
        }

        return false;
    }

    protected IEnumerator State_Spawn()
    {
        A2X.Log("Monster - State_Spawn");
        ActorAlphaController actorAlpha = gameObject.AddComponent<ActorAlphaController>();
        AnimationPlay("idle_01", string.Empty, 0.2f);
        SetEnableCollider(false);


        bool isFadeOut = true;
        // Blinking uses scaled time, unlike the stroll movement.
        actorAlpha.PlayFadeOut(0.5f, value: 0.1f);
        var stime = Time.time;

        float retainSec = 0;
        while (true)
        {
            retainSec += Time.deltaTime;

            //경과시간이 끝날때까지 만약 상태가 변경되었다면 바로 블리팅을 종료시킨다.
            if (executeState != State_Spawn || retainSec > GameVarData.MONSTER_SPAWN_INVINCIBLE_TIME)
            {
                actorAlpha.SetAlpha(1f);
                SetEnableCollider(true);
                UnityEngine.Object.Destroy(actorAlpha);

                //무적 시간이 지났다면, 
                if (retainSec > GameVarData.MONSTER_SPAWN_INVINCIBLE_TIME)
                {
                    // Switches to idle only when the invincible time ran out, so a state set by
                    // someone else is kept.
                    executeState = State_StrollIdle;
                }

                break;
            }

            var diff = Time.time - stime;
            // Every 0.6 s the fade direction flips between fading out to 0.1 and back in to 1.
            if (diff > 0.6f)
            {
                isFadeOut = !isFadeOut;
                if (isFadeOut)
                {
                    actorAlpha.PlayFadeOut(0.5f, value: 0.1f);
                }
                else
                {
                    actorAlpha.PlayFadeIn(0.5f, 1f, false);
                }

                stime = Time.time;
            }

            yield return null;
        }
    }

    protected IEnumerator State_StrollIdle()
    {
        AnimationPlay("idle_01", string.Empty, 0.2f);

        while (true)
        {
            if (executeState != State_StrollIdle)
            {
                break;
            }

            if (IsPreemptiveAttack)
            {
                // A successful probe ends this loop; the duel request then drives what follows.
                if (FindAndAttack()) break;
            }

            yield return null;
        }
    }

    private bool MoveTarget(Vector3 targetPos)
    {
        bool isContinue = false;

        // The direction is normalized before y is cleared, so only the horizontal part steers the
        // facing.
        var dir = targetPos - Position;
        dir = dir.normalized;
        dir.y = 0;
        var lookTargetRotation = Quaternion.LookRotation(dir, Vector3.up);
        Rotation = Quaternion.Slerp(Rotation, lookTargetRotation, Time.unscaledDeltaTime * ROT_SPEED);
        // MoveTowards never overshoots, which lets the result below turn true exactly on arrival.
        Position = Vector3.MoveTowards(Position, targetPos, Time.unscaledDeltaTime * m_moveSpeed);
        // True when the target has been reached, not when movement should go on.
        isContinue = Position == targetPos;

        return isContinue;
    }

    protected IEnumerator State_StrollMove()
    {
        while (true)
        {
            if (executeState != State_StrollMove)
            {
                break;
            }
            if (IsPreemptiveAttack)
            {
                if (FindAndAttack()) break;
            }

            // Follows m_NavPath point by point with MoveTarget and switches to idle after the last
            // point or when the path is empty.
            if (m_NavPath.Count > 0)
            {
                //이동하기 전 좌표 (다음 웨이포인트와 이동 되는 거리와 비교하기 위한 좌표)
                var beforePos = Position;
                // Read before moving, so the distance check below measures from the pre-move
                // position.
                var pos = m_NavPath[m_NavPathIndex];
                
                if (MoveTarget(pos))
                {
                    m_NavPathIndex++;
                    
                    if (m_NavPath.Count == m_NavPathIndex)
                    {
                        executeState = State_StrollIdle;
                        break;
                    }

                    //webpplayer에서 좌표계산도 포울이 되게 좌표 계산을 해줘야 한다. 
                    var dist = Vector3.Distance(beforePos, pos);
                    var moveDist = Time.unscaledDeltaTime * m_moveSpeed;
                    
                    //남은 이동 수 = 이동가능 거리 - 현재 다음 웨이포인트와 거리
                    var remainDist = moveDist - dist;

                    //남은 이동수가 0보다 크고, 웨이포인트카운트가 웨이포인트 카운트 다음이라면,
                    while (remainDist > 0 && m_NavPath.Count < m_NavPathIndex)
                    {
                        var nextPos = m_NavPath[m_NavPathIndex];
                       
                        // 다음 웨이포인트 거리
                        var nextDist = Vector3.Distance(pos, nextPos);

                        // 현재 웨이포인트에서 다음 웨이포인트까지의 방향
                        var dir = (nextPos - pos).normalized;

                        // 움직여야 할 벡터. 현재 위치에서 얼만큼 움직일지 계산한 값
                        Vector3 addPos;
                        //남은 이동 수가 현재 웨이포인트 거리보다 크면
                        if (remainDist > dist)
                        {
                            //다음 웨이포인트로 이동처리 완료
                            addPos = dir * dist;

                            //남은이동 수 계산
                            remainDist -= dist;

                            m_NavPathIndex++;
                            
                            //다음 웨이포인트 위치로 변경
                            pos = nextPos;
                        }
                        else
                        {
                            //다음 웨이포인트로 이동할 거리가 안되면, 예) 남은 이동 수가 10m이상을 이동해야 하는데 다음 웨이포인트 나머지 거리 4m,
                            addPos = dir * remainDist;
                            remainDist = 0;
                        }
                        //움직이면 됨
                        transform.position = pos + addPos;
                    }
                    // Reaching the final point hands control back to idle.
                    if (m_NavPath.Count == m_NavPathIndex)
                    {
                        executeState = State_StrollIdle;
                        break;
                    }
                }
            }
            else
            {
                executeState = State_StrollIdle;
                break;
            }

            yield return null;
        }
    }

    protected IEnumerator State_StrollMove2()
    {
        while (true)
        {
            if (executeState != State_StrollMove2)
            {
                break;
            }

            // 이동할 정보가 없다.
            if (m_WayPoints.Count == 0)
            {
                SetStrollIdle();
                break;
            }

            WayPoint wayPoint = m_WayPoints[0];
            float currentTime = Time.unscaledTime - m_StorllStartTime;
            // Drops every segment whose end time has passed, so a long frame can skip several
            // segments; when none remain the monster snaps to the last end point.
            while (currentTime >= wayPoint.EndTime)
            {
                m_WayPoints.Remove(wayPoint);

                if (m_WayPoints.Count == 0)
                {
                    Position = wayPoint.End;
                    m_MovingType = MovingTypes.MOVING_STOPPED;
                    SetStrollIdle();
                    break;
                }

                wayPoint = m_WayPoints[0];
            }
            if (m_WayPoints.Count == 0)
            {
                break;
            }

            // Fraction of the current segment covered. At 6 s in the example above the second
            // segment gives (6 − 5) / 2.5 = 0.4, so the position is 0.8 units past its start.
            float rate = (currentTime - wayPoint.StartTime) / (wayPoint.EndTime - wayPoint.StartTime);

            Vector3 dir = wayPoint.Dir;
            // Segments that run mostly vertical are logged and not applied; the loop waits a
            // frame, and the segment is dropped once its end time passes.
            if (Mathf.Abs(dir.y) > 0.7f)
            {
                A2X.LogError(string.Format("State_StrollMove2 이동 방향 이상 : {0} {1} {2}", dir.x, dir.y, dir.z));
                yield return null;
                continue;
            }

            Vector3 pos = wayPoint.Start + dir * (wayPoint.Distance * rate);
            Position = pos;

            if (CActor.useRaycastOnGround) { // raycast를 이용한 지형 처리하는 Actor라면,
                // In raycast mode the interpolated height is replaced by the ground height under
                // the monster.
                CActor.SetGroundY(this, true);
            }

            // Facing ignores slope and turns smoothly toward the segment's horizontal direction.
            dir.y = 0;
            var targetRotation = Quaternion.LookRotation(dir, Vector3.up);
            Rotation = Quaternion.Slerp(Rotation, targetRotation, Time.unscaledDeltaTime * ROT_SPEED);

            yield return null;
        }
    }

    protected IEnumerator State_MoveAndFight()
    {
        AnimationPlay("run_01", string.Empty, 0.2f);
        // The dash uses 10 units per second, overwriting any stroll speed.
        m_moveSpeed = DASH_SPEED;

        while (true)
        {
            if (executeState != State_MoveAndFight)
            {
                break;
            }

            if (m_battleFollowTarget == null)
            {
                executeState = State_StrollIdle;
                break;
            }

            var dir = this.transform.position - m_battleFollowTarget.transform.position;
            dir = dir.normalized;
            // Goal is 1 unit from the target on the monster's side, recomputed every frame so it
            // follows a moving target.
            var pos = m_battleFollowTarget.transform.position + dir * 1.0f;

            if (MoveTarget(pos))
            {
                // The callback fires once on arrival and the target is cleared, ending this loop
                // without choosing a new state.
                if (On_BattleStart != null) { On_BattleStart(); }
                m_battleFollowTarget = null;
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// One straight stroll segment with its length and its start and end times on the stroll
    /// timeline, measured in seconds from the stroll's start.
    /// </summary>
    public class WayPoint
    {
        public Vector3 Start;
        public Vector3 End;
        public float Distance;
        public float StartTime;
        public float EndTime;

        /// <summary>
        /// Unit vector from Start to End; the stroll state uses it for both position and facing.
        /// </summary>
        public Vector3 Dir
        {
            get { return (End - Start).normalized; }
        }
    }
}
