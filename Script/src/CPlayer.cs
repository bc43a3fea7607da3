/*
 * Drives the local player's field movement. A touch target, NPC or point is turned into a NavMesh
 * waypoint list that the State_Move coroutine follows through a CharacterController, and move and
 * stop packets are sent to the server along the way. The move requests share the current touch
 * target, path and index, end callback, arrival distance and point target. Arrival is detected
 * three ways: State_Move running out of waypoints, Update finding the target within
 * m_fArriveMinDist, or a controller collision with the touched object. A SecTimer listener
 * registered in Awake re-plans the route to the touch target periodically. The class also switches
 * the visible model between the hero model and an optional ally model, including around battles.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

// 플레이어 객체.
public class CPlayer : CHero
{
    public System.Action<GameObject> On_ColliderHit;

    /// <summary>
    ///  터치로 이동중일때 활용
    /// </summary>
	protected CharacterController m_ccontroller;

    // 터치 타겟
    private GameObject _TouchTarget;
    /// <summary>
    /// The setter dispatches "TouchTarget changed" only when the value really changes. Clearing a
    /// non-null target dispatches the event with null data.
    /// </summary>
    public GameObject m_TouchTarget
    {
        get { return _TouchTarget; }
        set
        {
            // 같은 타겟 예외처리.
            if (_TouchTarget != value)
            {
                _TouchTarget = value;

                EventManager.dispatchEvent("TouchTarget changed", new ZEvent(_TouchTarget));
            }
        }
    }

    // NPC 대화 중 
    public CNPC m_TalkNPC;

    private GameObject m_lastCollider;
    /// <summary>
    /// Seconds counted by the SecTimer listener since the last re-plan; it is reset when the touch
    /// target changes.
    /// </summary>
    private int m_refreshNavPathSec;

    /// <summary>
    /// 외형 보기 Ally
    /// </summary>
    private CActorModel m_VisualAllyModel;
    public string VisualAllyId { get { return PlayerHeros.partyGroup.viewer_id; } set { PlayerHeros.partyGroup.viewer_id = value; A2X.Log("[visualId] " + PlayerHeros.partyGroup.viewer_id); } }
    public CActorModel VisualAllyModel { get { return m_VisualAllyModel; } }
    /// <summary>
    /// The ally model is returned only when it exists and its own GameObject is active; otherwise
    /// the hero model is returned.
    /// </summary>
    public override CActorModel VisualModel
    {
        get
        {
            if (m_VisualAllyModel != null && m_VisualAllyModel.gameObject.activeSelf)
                return m_VisualAllyModel;

            return HeroModel;
        }
    }
    /// <summary>
    /// Remembers the last requested visibility, so OnBattleEnd can restore the ally model only when
    /// it was meant to be shown.
    /// </summary>
    private bool m_IsToggleVisualModel = true;
	/// <summary>
	/// Without an ally model, the hero model is shown whatever isShow says. Every branch ends by
	/// replaying "idle_01" on the now-visible model.
	/// </summary>
	public void ToggleVisualModel(bool isShow)
	{
        m_IsToggleVisualModel = isShow;

		if (m_VisualAllyModel == null) {
			HeroModel.gameObject.SetActive (true);
            AnimationPlay("idle_01");
			return;
		}

		if (isShow) {
			HeroModel.gameObject.SetActive (false);

			if (!m_VisualAllyModel.gameObject.activeSelf) {
				m_VisualAllyModel.gameObject.SetActive (true);
			}
            AnimationPlay("idle_01");
		} else {
			m_VisualAllyModel.gameObject.SetActive (false);

			if (!HeroModel.gameObject.activeSelf) {
				HeroModel.gameObject.SetActive (true);
			}
            AnimationPlay("idle_01");
		}
    }

    /// <summary>
    /// 히트 필요
    /// </summary>
    private List<string> m_hitColliderTags = new List<string>();

    protected override void Awake()
    {
        base.Awake();

        // Moves the CharacterController from the model child onto this object by copying
        // slopeLimit, stepOffset, center, radius and height, then destroys the original. This
        // assumes ModelObject carries one.
        if (m_ccontroller == null)
        {
            // CharacterController Move로 이동처리 합니다.
            m_ccontroller = ModelObject.GetComponent<CharacterController>();

            CharacterController cc = gameObject.AddComponent<CharacterController>();

            cc.slopeLimit = m_ccontroller.slopeLimit;
            cc.stepOffset = m_ccontroller.stepOffset;

            cc.center = m_ccontroller.center;
            cc.radius = m_ccontroller.radius;
            cc.height = m_ccontroller.height;

            GameObject.Destroy(m_ccontroller);

            m_ccontroller = cc;
        }

        m_hitColliderTags.Add("Monster");
        m_hitColliderTags.Add("Item");

        // Registers the "refresh_navpath" SecTimer listener, which OnDestroy removes by that tag.
        RefreshNavPath();
    }

    private void OnDestroy()
    {
        EventManager.removeEventListenerByTag("SecTimer", "refresh_navpath");
    }

    /// <summary>
    /// CharacterController 가 doSimpleMove에서 움직일때 충돌에 대해 콜백
    /// </summary>
    /// <param name="hit"></param>
    public void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Only the local player reacts; other CPlayer instances ignore collisions.
        if (PlayerHeros.Player != this)
            return;

        bool isHitWhiteTag = false;

        // 히트한 놈의 TAG 가 히트 필요한 목록에 있는지 검사
        int index = 0;
        for (index = 0; index < m_hitColliderTags.Count; index++)
        {
            if (hit.collider.tag.Contains(m_hitColliderTags[index]))
            {
                break;
            }
        }

        // When the loop ran to the end without a match, the index equals Count and the tag is not
        // on the list.
        if (index < m_hitColliderTags.Count)
            isHitWhiteTag = true;

        if (m_TouchTarget != null)
        {
            if (isHitWhiteTag)
            {
                // 클릭한 오브젝트인지 확인 방식
                bool isManual = false;

                // The hit counts as reaching the target if it is the target itself or the first
                // collider found recursively under it.
                if (m_TouchTarget == hit.collider.gameObject)
                {
                    isManual = true;
                }
                else
                {
                    Collider childCollider = m_TouchTarget.GetComponentRecursively<Collider>();
                    if (childCollider != null && childCollider.gameObject == hit.collider.gameObject)
                        isManual = true;
                }

                if (isManual)
                {
                    // 터치로 이동한 최종 목표.
                    m_TouchTarget = null;

                    // 네비메쉬 장애물 비활성화
                    AutoMoveManager.EnableNavMeshObstacleField(false);

                    // Sends the stop packet, runs and clears the end callback, fires "move arrive"
                    // and switches to StandIdle, which ends the State_Move loop.
                    ArriveDestniation();

                    if (On_ColliderHit != null)
                    {
                        EventManager.dispatchEvent("On_ColliderHit", new ZEvent(hit.collider.gameObject));
                        On_ColliderHit(hit.collider.gameObject);
                    }
                }
                // 해당 게임오브젝트가 아니라 이동중에 다른놈을 쳤으면
                else if (m_lastCollider != hit.collider.gameObject)
                {
                    // A new obstacle re-plans the route from the current position. Comparing with
                    // m_lastCollider stops repeated contact with the same object from re-planning
                    // every frame.
                    A2X.Log("NavMesh 재설정..!!");

                    // 타겟오브젝트로 이동중.. ( 타겟 탭으로 선택한경우 )
                    AutoMoveManager.EnableNavMeshObstacleField(true, m_TouchTarget);
                    bool isResonable;
                    m_NavPath = ActorMoveController.CalcNavMesh(Position, m_TouchTarget.transform.position, out isResonable);
                    m_NavPathIndex = 1;

                    // Index 1 always exists, because CalcNavMesh returns at least two points.
                    m_targetPosition = m_NavPath[m_NavPathIndex];
                }
            }
        }
        else if (m_fArriveMinDist > 0.0f)
        {
            Vector3 diff = m_vTargetPos - Position;
            float disMagnitude = diff.sqrMagnitude;

            // This compares the squared distance with m_fArriveMinDist directly. With 2, a
            // distance of 1.4 (1.96) arrives but 1.5 (2.25) does not, whereas Update compares the
            // plain distance.
            if (disMagnitude <= m_fArriveMinDist)
            {
                if (m_EndMoveCallBack != null)
                    m_EndMoveCallBack();

                m_EndMoveCallBack = null;

                // The callback is cleared, but m_fArriveMinDist and m_vTargetPos are left as they
                // are.
                PlayerHeros.SendStopPacket();
            }
        }
        else if (isHitWhiteTag)
        {
            if (On_ColliderHit != null)
            {
                EventManager.dispatchEvent("On_ColliderHit", new ZEvent(hit.collider.gameObject));
                On_ColliderHit(hit.collider.gameObject);
            }

            // With no touch target and no arrival distance, bumping into a listed tag simply stops
            // the player.
            PlayerHeros.SendStopPacket();
        }

        // Recorded after every handled hit, so the next collision can tell whether it is the same
        // object.
        m_lastCollider = hit.collider.gameObject;
    }

    /// <summary>
    /// npc 찾기
    /// </summary>
    /// <param name="npcName"></param>
    /// <param name="onArrive"></param>
    /// <param name="fArriveMinDist"></param>
    public void MoveToNpc(string npcName, System.Action onArrive, float fArriveMinDist = -1)
    {
        CNPC npc = LobbyScene.GetNpc(npcName);

        // If no NPC has that name, the CNPC overload does nothing.
        MoveToNpc(npc, onArrive, fArriveMinDist);
    }
    
    /// <summary>
    /// 이동이동중인 npc 찾기
    /// </summary>
    /// <param name="npcName"></param>
    /// <param name="onArrive"></param>
    /// <param name="fArriveMinDist"></param>
    public void MoveToMoveNpc(string npcName, System.Action<bool> onArrive, float fArriveMinDist = -1)
    { 
        StartCoroutine( eMoveToMoveNpc(npcName, onArrive, fArriveMinDist));
    }

    /// <summary>
    /// Reissues the NPC move every 0.3 seconds, so the route follows an NPC that keeps moving. It
    /// ends with false when the user starts a touch move and with true on arrival. User control is
    /// checked first, so it wins when both happen in the same wait. If the NPC is missing, it logs
    /// the name and ends without calling onArrive.
    /// </summary>
    private IEnumerator eMoveToMoveNpc(string npcName, System.Action<bool> onArrive, float fArriveMinDist = -1)
    {
        CNPC npc = LobbyScene.GetNpc(npcName);

        if (npc == null)
        {
            A2X.LogError(npcName);
            yield break;
        }

        bool isUserControl = false;

        // The listener removes itself on the first "MoveToTouch_Start". The later removal by tag
        // covers the case where that event never fired.
        EventManager.addEventListener("MoveToTouch_Start", (e) =>
        {
            EventManager.removeEventListener(e);

            isUserControl = true;

        }, "eMoveToMoveNpc" );

        bool isMeet = false;
        
        while (true)
        {
            // Each pass replaces the end callback and re-plans toward the NPC's current position.
            // Only the last pass's callback can set isMeet.
            MoveToNpc(npc, () => {

                isMeet = true;

            }, fArriveMinDist);

            yield return new WaitForSeconds(0.3f);
             
            if (isUserControl)
            {
                if (onArrive != null)
                    onArrive(false);

                break;
            }

            if (isMeet)
            {
                if (onArrive != null)
                    onArrive(true);

                break;
            }
        }

        EventManager.removeEventListenerByTag("MoveToTouch_Start", "eMoveToMoveNpc" );

        yield return null;
    }

    public void MoveToNpc(CNPC npc, System.Action onArrive, float fArriveMinDist = -1)
    {
        if (npc != null)
        {
            // Goes through PlayerHeros.Player rather than this instance. On arrival it drops the
            // "NPC" tag, stands the player and then runs onArrive.
            PlayerHeros.Player.MoveToTouch(npc.gameObject, () => {

                // NPC 제외
                if (m_hitColliderTags.Contains("NPC"))
                {
                    m_hitColliderTags.Remove("NPC");
                }

                FieldStand();

                if (onArrive != null)
                    onArrive();

            }, fArriveMinDist );
            
            // A one-shot listener also drops the "NPC" tag when the next touch move starts, so the
            // tag does not outlive this request.
            EventManager.addEventListener("MoveToTouch_Start", (e) =>
            {
                EventManager.removeEventListener(e);

                // NPC 제외
                if (m_hitColliderTags.Contains("NPC"))
                {
                    m_hitColliderTags.Remove("NPC");
                }

            }, "MoveToNpc" );

            // NPC 충돌제외 NPC 와 박아서 이상하게 됨
            if (!m_hitColliderTags.Contains("NPC"))
                m_hitColliderTags.Add("NPC");
        }
    }

    /// <summary>
    /// 진행중엯는 포탈이 사라지거나 할때 네비매쉬를 다시체크하기 위해 ( 자동이동 중일때에만 )
    /// </summary>
    public void RefreshNavPath()
    {
        // In battle, the touch target is cleared, so nothing is re-planned. Event data adds whole
        // seconds, and the route is re-planned once the sum exceeds 1. With 1 per tick, that is
        // every second tick.
        EventManager.addEventListener("SecTimer", (e) =>
        {
            if (BattleManager.IsBattle)
            {
                m_TouchTarget = null;
            }

            if (m_TouchTarget == null)
                return;

            int sendSec = (int)e._data;

            m_refreshNavPathSec += sendSec;

            if (m_refreshNavPathSec > 1)
            {
                m_refreshNavPathSec = 0;

                AutoMoveManager.EnableNavMeshObstacleField(true, m_TouchTarget);

                // Re-plans with the same target, callback and distance. Because the target is
                // unchanged, MoveToTouch does not reset the counter or toggle the obstacle field.
                MoveToTouch(m_TouchTarget, m_EndMoveCallBack, m_fArriveMinDist);
            }

        }, "refresh_navpath" );
    }

    public virtual void MoveToTouch(GameObject targetObject, System.Action callBack = null, float fArriveMinDist = -1)
    {
		// A null targetObject keeps the current position as the path target.
		Vector3 target = targetObject != null ? targetObject.transform.position : Position;

        // This is stored before the early-arrival return, so it applies even when no path is
        // planned.
        m_fArriveMinDist = fArriveMinDist;

		if (targetObject != null)
        {
            float disMagnitude = (targetObject.transform.position - Position).sqrMagnitude;

            // Within one unit (squared 3D distance at most 1), it arrives at once. It clears the
            // target, fires the hit events and runs the callback, without planning a path, sending
            // a packet or storing the callback.
            if (disMagnitude <= 1.0f)
            {
                m_TouchTarget = null;

                if (On_ColliderHit != null)
                {
                    EventManager.dispatchEvent("On_ColliderHit", new ZEvent(targetObject));
                    On_ColliderHit(targetObject);
                }

                // 자동이동이 끝났으니 도착 콜백을 해준다
                if (callBack != null)
                    callBack();

                return;
            }
        }

        m_EndMoveCallBack = callBack;

        // 같은 타겟 예외처리.
        if (m_TouchTarget != targetObject)
        {
            m_TouchTarget = targetObject;
            if (m_TouchTarget == null)
            {
                AutoMoveManager.EnableNavMeshObstacleField(false);
            }
            else
            {
                m_refreshNavPathSec = 0;
                AutoMoveManager.EnableNavMeshObstacleField(true, m_TouchTarget);
            }
        }

        bool isReasonable;
        m_NavPath = ActorMoveController.CalcNavMesh(Position, target, out isReasonable);
        m_NavPathIndex = 1;

        m_targetPosition = m_NavPath[m_NavPathIndex];

		// Sends only the first waypoint; State_Move sends each following waypoint as it is
		// reached.
		ClientNet.webSocket.REQ_MoveToTarget (Position, m_targetPosition);


        executeState = State_Move;
    }

    /// <summary>
    /// The point target of the Vector3 overload. Vector3.zero means none, so Update ignores a real
    /// target at the origin.
    /// </summary>
    Vector3 m_vTargetPos = Vector3.zero;
    /// <summary>
    /// A value of -1 or any non-positive value disables distance-based arrival; a positive value
    /// enables it in Update and OnControllerColliderHit.
    /// </summary>
    private float m_fArriveMinDist = -1;

    void Update()
	{
        // Checks the plain 3D distance each frame, preferring the live touch target's position
        // over the stored point. On arrival, it runs the callback, resets all move targets and
        // sends a stop packet.
        if (m_fArriveMinDist > 0.0f)
        {
            Vector3 targetPos = m_vTargetPos;

            if (m_TouchTarget != null)
            {
                targetPos = m_TouchTarget.transform.position;
            }

            if (targetPos != Vector3.zero)
            {
                Vector3 diff = targetPos - Position;
                float disMagnitude = diff.magnitude;

                if (disMagnitude <= m_fArriveMinDist)
                {
                    if (m_EndMoveCallBack != null)
                        m_EndMoveCallBack();

                    m_EndMoveCallBack = null;
                    m_TouchTarget = null;
                    m_vTargetPos = Vector3.zero;
                    m_fArriveMinDist = -1.0f;

                    PlayerHeros.SendStopPacket();
                }
            }
        }
    }

    /// <summary>
    /// Unlike the GameObject overload, this has no early-arrival check, always clears the touch
    /// target and obstacle field, and sends the final target instead of the first waypoint.
    /// </summary>
    public virtual void MoveToTouch( Vector3 targetPos, float fArriveMinDist = -1, System.Action callBack = null)
    {
        m_vTargetPos = targetPos;

        m_fArriveMinDist = fArriveMinDist;
        m_TouchTarget = null;

        AutoMoveManager.EnableNavMeshObstacleField(false);

        bool isReasonable;
        m_NavPath = ActorMoveController.CalcNavMesh(Position, m_vTargetPos, out isReasonable);

        m_EndMoveCallBack = callBack;
        m_NavPathIndex = 1;

        m_targetPosition = m_NavPath[m_NavPathIndex];

        ClientNet.webSocket.REQ_MoveToTarget(Position, m_vTargetPos);

        executeState = State_Move;
    }

    void ArriveDestniation ()
	{
		// Only the local player sends the stop packet; the callback and event run for any
		// instance.
		if (this == PlayerHeros.Player) {
			PlayerHeros.SendStopPacket ();
		}

		if (m_EndMoveCallBack != null)
        {
			m_EndMoveCallBack ();
			m_EndMoveCallBack = null;
		}

        EventManager.dispatchEvent("move arrive", null);
        
		executeState = State_StandIdle;
	}

    public void SetMyInfoPose()
    {
        // Turns the player to face the camera horizontally, because the camera's height is
        // replaced with the player's own.
        Vector3 targetPos = PlayerControlManager.MainCamera.transform.position;
        targetPos.y = Position.y;

        Vector3 diffPos = targetPos - Position;
        diffPos = diffPos.normalized;
 
        Quaternion rot = Quaternion.LookRotation(diffPos, Vector3.up);
        Rotation = rot;
    }

    // 전투 진입전 이벤트.
    public void OnBattleStart()
    {
        // Before battle, an active ally model is hidden and the hero model shown, whatever
        // ToggleVisualModel last chose.
        if (m_VisualAllyModel != null && m_VisualAllyModel.gameObject.activeSelf)
        {
            m_VisualAllyModel.gameObject.SetActive(false);
            HeroModel.gameObject.SetActive(true);
        }
    }
    
	// 전투 끝 ( StandIdle ) 보여주기 용도
	public void OnBattleEnd()
	{
        // 보이기 

        if (ModelObject != null)
        {
            if (!ModelObject.activeSelf)
            {
                ModelObject.SetActive(true);
            }
        }

		// The ally model is shown again only if it exists and the last ToggleVisualModel call
		// asked for it.
		if (m_VisualAllyModel != null && m_IsToggleVisualModel)
        {
			m_VisualAllyModel.gameObject.SetActive(true);
			HeroModel.gameObject.SetActive(false);
		}
	}

	//a등록된 캐릭터 장착용
	public void SetAllyModel(string charID, bool isShow = true)
	{
		// An empty ID or the player's own ID removes any ally model and returns to the hero model.
		// VisualAllyId is stored as the player's own ID.
		if( string.IsNullOrEmpty(charID) || charID == PlayerHeros.Player.Status.CHARID )
		{
			VisualAllyId = PlayerHeros.Player.Status.CHARID;

			if (m_VisualAllyModel == null) {
				return;
			}
			GameObject.Destroy (m_VisualAllyModel.gameObject);
			m_VisualAllyModel = null;
			HeroModel.gameObject.SetActive(true);

            AnimationPlay("idle_01");

            return;
		}
        
        // The ID is stored before the lookup, so a missing ally leaves the new ID paired with the
        // previous model.
        VisualAllyId = charID;

        CAlly ally = PlayerAllyCharacterList.Find(charID);

        if (ally == null)
        {
            A2X.LogError("SetAllyModel ally == null : " + charID);
            return;
        }

        if (m_VisualAllyModel != null)
        {
            // NetUpdate_SC_EQUIP_ITEM_Wear 이 여러번 호출되면서 잘못된 모델을 파기 하는것에 수정함.
            GameObject.Destroy(m_VisualAllyModel.gameObject);
        }

        AllyCharacterInfo info = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(ally.Status.ID);

        m_VisualAllyModel = CViewerModel.CreateActorModel(info.Model, gameObject);
        m_VisualAllyModel.transform.localRotation = Quaternion.identity;

        // 액터의 어느 순간인가 성별데이타를 미리읽지 않으면 무기생성에서 이상이있으므로 한번 읽어준다.
        bool activeState = PlayerHeros.Player.gameObject.activeSelf;
        // A quick activate and deactivate when the player object is inactive, so that the gender
        // data the comment mentions is read before weapons are attached.
        if (!activeState)
        {
            PlayerHeros.Player.gameObject.SetActive(true);
            PlayerHeros.Player.gameObject.SetActive(false);
        }

        // Costume and colours are applied only when a costume ID is set; otherwise the model keeps
        // its default look.
        if (!ally.Feature.CostumeID.IsNullOrEmpty())
        {
            string modelId = CostumeData.CostumeModelId( ally.Feature.CostumeID, ally);
            m_VisualAllyModel.AttachCostume(modelId);
            m_VisualAllyModel.ChangeBodyColor(ally.Feature.BodyColor);
            m_VisualAllyModel.ChangeHairColor(ally.Feature.HairColor);
        }

        string weaponId = ally.Feature.WeaponId;
        if (weaponId.IsNullOrEmpty())
        {
            // 무기 미장착 케릭터
            AllyCharacterInfo allyInfo = GameData_EX<AllyCharacterData, AllyCharacterInfo>.GetData(ally.Status.ID);
            // Without an equipped weapon, the ally's base weapon from its data is attached.
            weaponId = allyInfo.GetBaseEquipment(Dalsanex.Net.Constants.ItemTypes.Weapon);
        }

        WeaponInfo weaponInfo = GameData_EX<WeaponData, WeaponInfo>.GetData(weaponId);
        m_VisualAllyModel.AttachWeapon(weaponInfo);

		m_VisualAllyModel.AddAnimationClip ("Emo_Animation", null);

        // Placed at the hero model's position; ToggleVisualModel then decides which of the two is
        // visible.
        m_VisualAllyModel.transform.position = HeroModel.transform.position;

		ToggleVisualModel(isShow);
	}

    /// <summary>
    /// 필드아이템 획득시 카메라 제어
    /// </summary>
    /// <param name="itemObj"></param>
    /// <param name="onCollectAnimEnd"></param>
    public override void GettingFieldItem(GameObject itemObj, System.Action<GameObject> onCollectAnimEnd = null)
    {
        base.GettingFieldItem(itemObj, onCollectAnimEnd);

        PlayerControlManager.Pause();
        // Pauses player control and enters the item pickup state after the base handling.
        executeState = State_GetFieldItem;

        A2X.Log("WaitHitObject A = " + itemObj.name);
    }

    /// <summary>
    /// A UI popping up during movement stops all auto-movement, except in idle, in battle, for the
    /// listed popups, or when the player is inactive.
    /// </summary>
    public void OnUI_Pop(A2X_UI_Base ui)
    {
        if (executeState == State_StandIdle)
            return;

        if (BattleManager.IsBattle)
            return;

        // 회신함 열기
        if (UI_Utill.GetA2XComponent<PopOpenField>() != null)
            return;
        
        // 파티관리에서는 작동하면 안됨.
        if (ui is PopPartyField)
            return;

        if (ui is PopExchangeShop)
            return;

        if (ui is DungeonPanel)
            return;

        if (ui is PopDebug)
            return;

        if (ui is popSmallNotice)
            return;

        if (ui is PopDungeonTitle)
            return;

        if (PlayerHeros.Player.IsActive == false)
            return; 

        AutoMoveManager.StopAll(true);
    }

    public override void FieldStand()
    {
        FieldStand(true);
    }

    public void FieldStand(bool sendPacket)
	{
		// While MyInfo exists or a "ui3D_Camera" child is present, no packet is sent. Otherwise a
		// stop packet goes out only when the player is not already idle and sendPacket is true. In
		// battle it returns before base.FieldStand, so the player is not stood.
		if (MyInfo.m_Instance != null || transform.FindChild("ui3D_Camera") != null) {
			A2X.Log ("UI에서 작업중 이동패킷 안보냄");
        } else
        {
            bool isAlreadyState = executeState == State_StandIdle;

            if (isAlreadyState == false)
            {
                if (sendPacket)
                {
                    if (BattleManager.IsBattle)
                    {
                        A2X.LogError("[귀신탐색] 이 사람은 왜 전투중인데 이동패킷을 보내나?");
                        return;
                    }

                    A2X.Log("Send stop packet!!");
                    PlayerHeros.SendStopPacket();
                }
            }
        }

        base.FieldStand();
	}

    public override void WeaponEffect()
    {
        // With the ally model showing, the effect uses the ally's equipped weapon on VisualModel;
        // otherwise it uses the player's own weapon on ActorModel.
        if (m_VisualAllyModel != null && m_VisualAllyModel.gameObject.activeSelf)
        {
            CAlly ally = PlayerAllyCharacterList.Find(VisualAllyId);

            if (ally == null)
            {
                A2X.LogError("SetAllyModel ally == null : " + VisualAllyId);
                return;
            }

            WeaponItem weapon = ally.GetEquipedItem(EquipSlot.Weapon) as WeaponItem;

            if (weapon != null)
            {
                VisualModel.WeaponEffect(weapon);
            }
        }
        else
        {
            WeaponItem weapon = GetEquipedItem(EquipSlot.Weapon) as WeaponItem;

            if (weapon != null)
            {
                ActorModel.WeaponEffect(weapon);
            }
        }
    }

    private Vector3 CalcMoveDir(Vector3 targetPos)
    {
        // The target is flattened to the player's height, so the direction is horizontal and is
        // zero when standing right over the target.
        targetPos = new Vector3(targetPos.x, Position.y, targetPos.z);

        Vector3 diffDir = targetPos - this.Position;

        if (diffDir == Vector3.zero)
        {
            return Vector3.zero;
        }

        Vector3 dir = (targetPos - this.Position).normalized;

        return dir;
    }

    private void MoveDirection(Vector3 targetDir)
    {
        // 캐릭터 방향 변경
        RotateCharacter(targetDir);

        // 이동방향에 따른 이동 처리
        ControlMove(targetDir);
    }

    /// <summary>
    /// Takes one step, then compares the step direction with the direction still to go. A negative
    /// dot product means the step passed the waypoint. For example, at x=0 with the target at x=0.1
    /// and a step of 0.3, the direction after the step points back along -x, so the dot product is
    /// -1 and the waypoint counts as reached.
    /// </summary>
    protected bool MoveTarget(Vector3 targetPos)
    {
        Vector3 dir = CalcMoveDir(targetPos);
        MoveDirection(dir);

        Vector3 afterDir = CalcMoveDir(targetPos);

        dir.y = 0;
        afterDir.y = 0;

        bool isEnd = false;

        // 움직인 방향과 남은 방향의 내적.
        float dot = Vector3.Dot(dir, afterDir);

        // 가려는 목적지의 방향과 반대가 되면 도착.
        if (dot < 0.0f)

        {
            isEnd = true;
        }

        return isEnd;
    }

	private void ControlMove( Vector3 targetDir)
	{
        if (m_ccontroller.enabled)
		{
			// The per-frame displacement is speed times frame time. The actor is then snapped to
			// ground height with a 0.01 offset.
			Vector3 dir = targetDir * MoveSpeed * Time.deltaTime;

			m_ccontroller.Move(dir);

			CActor.SetGroundY(this, true, 0.01f);
		}
	}

	private void RotateCharacter(Vector3 dir)
	{
		if (dir != Vector3.zero)
		{
			Quaternion newRot = Quaternion.LookRotation(dir, Vector3.up);
			 
			// Slerps a fraction of deltaTime times 12 toward the new facing, about 0.2 per frame
			// at 60 fps, so turns ease in over a few frames.
			Rotation = Quaternion.Slerp(Rotation, newRot, Time.deltaTime * 12.0f);
		}
	}

	protected IEnumerator State_Move()
	{
		PlayRunAnimation();
 
		while (true)
        {
            // 진입시 설정 / 현재 이동을 멈출때 다른상태를 설정해주도록
            if (executeState != State_Move)
            {
                break;
            }

            if (MoveTarget(m_targetPosition))
			{
				m_NavPathIndex++;

				// Past the last waypoint it arrives; otherwise it aims for the next one and, for
				// the local player, sends that segment to the server.
				if (m_NavPathIndex >= m_NavPath.Count )
				{
					ArriveDestniation();
					break;
				}
				else
                {
                    m_targetPosition = m_NavPath[m_NavPathIndex];

                    // 이동 움직임 동기화
                    if (this == PlayerHeros.Player)
                    {
                        ClientNet.webSocket.REQ_MoveToTarget( Position, m_targetPosition);
                    }
				}
			}

			yield return null;
		}
	}

    /// <summary>
    /// 네비메쉬 그린다
    /// </summary>
    void OnDrawGizmos()
    {
        // Draws a 0.3-radius sphere at each waypoint and joins consecutive waypoints with lines
        // drawn at height 1.
        if (m_NavPath.Count > 0)
        {
            Color color = Color.yellow;
            color.a = 0.5f;

            GUI.color = color;
            for (int i = 0; i < m_NavPath.Count; i++)
            {
                Gizmos.DrawSphere(m_NavPath[i], 0.3f);

                if (i > 0)
                {
                    Vector3 pos = m_NavPath[i];
                    Vector3 before = m_NavPath[i - 1];
                    pos.y = 1.0f;
                    before.y = 1.0f;

                    Gizmos.DrawLine(pos, before);
                }
            }

            GUI.color = Color.white;
        }
    }
}
