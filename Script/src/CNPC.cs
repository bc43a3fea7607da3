/*
 * Drives a non-player character: it retags itself, loads animation clips keyed by its object name,
 * and finds an optional child camera used for scripted camera shots. Each frame it checks distance
 * to the player; entering 2 units sends a quest greeting request in dungeons. Behaviour runs as
 * coroutine states assigned to executeState: alternating idles, strolling between lobby points, or
 * following the hero. SetStroll fills m_NavPath and m_NavPathIndex, which the move states consume,
 * and reaching the last waypoint dispatches the object's "_arriveStroll" event that chains the
 * next leg. Static CameraSequence plays camera animations on whichever NPC is stored in
 * SequenceNPC.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CNPC : CActor {
	/// <summary>
	/// Units per second, applied through m_moveSpeed; SetStroll picks this for Walk and RUN_SPEED
	/// for every other move type.
	/// </summary>
	public const float STROLL_SPEED = 1f;

	public const float RUN_SPEED = 5f;

	public const float DASH_SPEED = 10f;

	/// <summary>
	/// Multiplied by deltaTime as the Slerp fraction in MoveTarget, so at 60 fps each frame turns
	/// about a sixth of the remaining angle.
	/// </summary>
	public const float ROT_SPEED = 10f;

	/// <summary>
	/// Remembers whether the player was within 2 units last frame, so OnNearNPC runs once per
	/// approach rather than every frame.
	/// </summary>
	private bool IsNearNPC;

	/// <summary>
	/// Index of the waypoint currently being walked to; SetStroll starts it at 1, skipping the
	/// path's first point.
	/// </summary>
	protected int m_NavPathIndex;

	private System.Action m_EndMoveCallBack;

	protected List<Vector3> m_NavPath = new List<Vector3>();

	protected float findHeight = 1.2f;

	protected float findRange = 17.64f;

	protected Dalsanex.Net.Constants.MoveTowardTypes m_MoveType = Dalsanex.Net.Constants.MoveTowardTypes.Run;

	/// <summary>
	/// Null when InitPCamera found no "pcamera" child.
	/// </summary>
	public Camera PCamera {
		get {
			if (this.pcamera == null) {
				return null;
			} else {
				return this.pcamera.GetComponent<Camera>();
			}
		}
	}

	protected override void Awake() {
		base.Awake();

		//기본 상속되는 HERO의 Tag,Layer를 덮어씌운다.
		this.gameObject.tag = "NPC";
		ModelObject.tag = this.gameObject.tag;
		this.gameObject.layer = LayerMask.NameToLayer("Character");
		UI_Utill.ChangeLayerMask(this.gameObject, "Character");

		// The model key is the second underscore-separated part of the name, e.g.
		// "npc_leata(Clone)" gives "leata(Clone)" and then "leata"; a name without an underscore
		// makes index 1 throw.
		string strModel = this.gameObject.name.Split ('_') [1];
		if (strModel.Contains ("(Clone)")) {
			strModel = strModel.Replace("(Clone)",string.Empty);
		}

		this.SetAnimationClips(strModel);
		// Runs after base.Awake because it searches ModelObject's children.
		this.InitPCamera();
	}

	void OnDestroy() {
		// Drops listeners that StartFollowHero and StartRandomStroll registered with this object
		// as owner, so no timer or arrival callback reaches a destroyed NPC.
		EventManager.removeEventListenerByTag(gameObject.name + "_arriveStroll", this);
		EventManager.removeEventListenerByTag("SecTimer", this);
	}

	private void InitPCamera() {
		// The camera starts disabled, and its starting pose is saved so State_PCamera_Reset can
		// restore it.
		Transform child = ModelObject.transform.FindChild("pcamera");
		if (child != null) {
			pcamera = child.gameObject;
			Camera pCamera = pcamera.GetComponent<Camera>();
			pCamera.enabled = false;
            AutoResolution.SetResolution(pcamera, false);
			pposition = pcamera.transform.position;
			protation = pcamera.transform.rotation;
		}
	}

	void Start() {
		m_Collider = base.GetComponent<BoxCollider>();
	}

	protected override void Update() {
		if (PlayerHeros.Player == null)
			return;

		float dist = Vector3.Distance(this.Position, PlayerHeros.Player.Position);
		// Both crossings use the same 2-unit threshold: moving inside calls OnNearNPC, moving
		// beyond calls OnFarNPC.
		if (this.IsNearNPC) {
			if (dist > 2.0f)
				this.OnFarNPC();
		} else if (dist <= 2.0f)
			this.OnNearNPC();

		if (m_RigidBody != null) {
			// Gravity, non-kinematic physics and base.Update run only while strolling or
			// following; every other state leaves the body kinematic so it stays where it is
			// placed.
			if (executeState == this.State_StrollMove || executeState == this.State_FollowMove) {
				m_RigidBody.useGravity = true;
				m_RigidBody.isKinematic = false;

				base.Update();
			} else if (m_RigidBody != null) {
				m_RigidBody.useGravity = false;
				m_RigidBody.isKinematic = true;
			}
		}
	}

	void OnNearNPC() {
		IsNearNPC = true;

		if (DungeonScene.Instance != null) {
			// One-shot handler for the server reply to the request sent below: kind 1 stops the
			// player, clears its touch target and opens the scenario popup when a quest is in
			// progress; kinds 0 and 2 do nothing.
			EventManager.addEventListener("RECV_QuestNPC_Hello", delegate(ZEvent e) {
				// Removing the listener first means only one reply is handled per approach.
				EventManager.removeEventListener(e);

				int kind = (int)e._data;
				if (kind == 0) {
				} else if (kind == 1) {
					//성공
					PlayerHeros.Player.FieldStand();
					PlayerHeros.Player.m_TouchTarget = null;

					if (QuestManager.m_progressQuestInfo != null) {
						PopScenarioScript.Pop(QuestManager.m_curQuestInfo, "NPC", this.Status.ID);
					}
				} else if (kind == 2) {
				}
			}, null);

			ClientNet.webSocket.REQ_QuestNPC_Hello(Status.ID);

		}


	}

	void OnFarNPC() {
		IsNearNPC = false;
	}

	public void WaitForPlayer() {
		executeState = State_Idle01;
	}

	IEnumerator State_Idle01() {
		AnimationPlay("idle_01", string.Empty, 0.2f);

		// Idle lasts a random time between 6 and 18 seconds, then idle_02 plays once and hands
		// back to Idle01, giving an endless alternating idle.
		float tt = Utils.RandomRange(6, 18);
		float dt = 0;

		// The loop ends as soon as any other state replaces this one.
		while (executeState == this.State_Idle01) {
			dt += Time.deltaTime;
			if (tt <= dt) {
				executeState = this.State_Idle02;
				break;
			}

			yield return null;
		}
	}

	IEnumerator State_Idle02() {
		AnimationPlay("idle_02", string.Empty, 0.2f);

		while (true) {
			if (IsEndAnimation == true) {
				//idle01로 돌아감
				executeState = this.State_Idle01;
				break;
			}

			yield return null;
		}
	}
	
	/// <summary>
	/// 시퀀스타입 파라미타 static 
	/// </summary>
	public static CNPC SequenceNPC { set; get; }
	/// <summary>
	/// SequenceStep is the last step requested; IsSequence stays true while a step's camera
	/// animation runs, and CameraSequence ignores requests during that time.
	/// </summary>
	static PCameraStep SequenceStep { set; get; }
	static bool IsSequence { set; get;}
	
	public enum PCameraStep {
		None,
		Reset,
		Step1,
		Step2,
		Step2_r
	}
	
	public static void PauseTalk(bool bPause)
	{
		if(SequenceNPC == null) return ;
		
		Camera pCamera = SequenceNPC.pcamera.GetComponent<Camera>();
		pCamera.enabled = !bPause;
	}
	
	/// <summary>
	/// Requesting the current step invokes the callback at once; Reset runs synchronously and then
	/// calls back; the other steps run as coroutines on SequenceNPC and call back when their
	/// animation ends. Requests made while IsSequence is set are dropped without calling back.
	/// </summary>
	public static void CameraSequence(PCameraStep sequence, System.Action On_StepCompleted = null, bool isAnim = true) {
		if (SequenceNPC == null) {
			A2X.Log("SequenceNPC is null!!!! = " + sequence);
			return;
		}
		
		if(IsSequence)
			return;
		
		if(SequenceStep == sequence) {
			if (On_StepCompleted != null)
				On_StepCompleted();
			
			On_StepCompleted = null;
			return;
		}
		
		switch (sequence) {
		case PCameraStep.Reset:
			SequenceNPC.State_PCamera_Reset();
			if (On_StepCompleted != null)
				On_StepCompleted();
			break;
		case PCameraStep.Step1:
			SequenceNPC.StartCoroutine(SequenceNPC.State_PCamera_Step1(On_StepCompleted, isAnim));
			break;
		case PCameraStep.Step2:
			SequenceNPC.StartCoroutine(SequenceNPC.State_PCamera_Step2(On_StepCompleted, isAnim));
			break;
		case PCameraStep.Step2_r:
			SequenceNPC.StartCoroutine(SequenceNPC.State_PCamera_Step2_r(On_StepCompleted, isAnim));
			break;
		}
	}
	
	/// <summary>
	/// Restores the pose saved by InitPCamera or by the most recent Step1.
	/// </summary>
	void State_PCamera_Reset() {
		SequenceStep = PCameraStep.Reset;
		
		pcamera.transform.position = pposition;
		pcamera.transform.rotation = protation;
	}
	
	IEnumerator State_PCamera_Step1(System.Action On_StepCompleted, bool isAnim = true) {
		SequenceStep = PCameraStep.Step1;
		IsSequence = true;
		
		// Step1 saves the pose before animating so a later Reset returns the camera here.
		pposition = pcamera.transform.position;
		protation = pcamera.transform.rotation;

		Animation pAnimation = pcamera.GetComponent<Animation>();
		pAnimation.Play("camera_01");
		
		float t = 0;
		// Waits by adding deltaTime until the clip length in seconds is reached, rather than
		// polling the animation itself.
		float l = pAnimation["camera_01"].length;
		while (true) {
			t += Time.deltaTime;
			if (t >= l) {
				IsSequence = false;

                if (On_StepCompleted != null) {
                    On_StepCompleted();
                    On_StepCompleted = null;
                }
				break;
			}
			
			yield return null;
		}
	}
	
	IEnumerator State_PCamera_Step2(System.Action On_StepCompleted, bool isAnim = true) {
		SequenceStep = PCameraStep.Step2;
		IsSequence = true;
		
		Animation pAnimation = pcamera.GetComponent<Animation>();
		// Speed is set back to 1 because Step2_r leaves the clip playing at -1.
		pAnimation["camera_02"].speed = 1;
		pAnimation.Play("camera_02");
		
		float t = 0;
		float l = pAnimation["camera_02"].length;
		while (true) {
			t += Time.deltaTime;
			if (t >= l) {
				IsSequence = false;
                if (On_StepCompleted != null) {
                    On_StepCompleted();
                    On_StepCompleted = null;
                }
				break;
			}
			
			yield return null;
		}
	}
	
	IEnumerator State_PCamera_Step2_r(System.Action On_StepCompleted, bool isAnim = true) {
		SequenceStep = PCameraStep.Step2_r;
		IsSequence = true;
		
		Animation pAnimation = pcamera.GetComponent<Animation>();
		// Plays camera_02 backwards from its end; completion is detected when the clip time falls
		// to 0 instead of by elapsed time.
		pAnimation["camera_02"].speed = -1;
		pAnimation["camera_02"].time = pAnimation["camera_02"].length;
		pAnimation.Play("camera_02");
		
		float t = 0;
		while (true) {
			t = pAnimation["camera_02"].time ;
			if (t <= 0) {
				IsSequence = false;

                if (On_StepCompleted != null) {
                    On_StepCompleted();
                    On_StepCompleted = null;
                }
				break;
			}
			
			yield return null;
		}
	}
	private Vector3 pposition;
	private Quaternion protation;
	protected Vector3 m_moveTargetPos;
	protected GameObject pcamera;
	protected CActor m_battleFollowTarget;

	protected float m_moveSpeed;

	/// <summary>
	/// Only the object named "npc_leata" reacts, and only in the lobby: it opens the exchange shop
	/// and sends the player toward it with a random value between 2 and 3.
	/// </summary>
	public void OnMouseTouch() {
		if (this.name == "npc_leata") {
			if (LobbyScene.Instance != null) {
				PopExchangeShop.Pop(null, true);

				float fRadian = UnityEngine.Random.RandomRange (2.0f, 3.0f);
				PlayerHeros.Player.MoveToNpc ("npc_leata", null, fRadian);
			}
		}
	}

	/// <summary>
	/// Each call clears the old listeners, paths to the player's current position at walk speed and
	/// registers fresh listeners, so the nested calls below replace rather than stack handlers.
	/// </summary>
	public void StartFollowHero() {
		EventManager.removeEventListenerByTag(gameObject.name + "_arriveStroll", this);
		EventManager.removeEventListenerByTag("SecTimer", this);

		SetStroll(PlayerHeros.Player.Position, "follow", Dalsanex.Net.Constants.MoveTowardTypes.Walk);

		EventManager.addEventListener(gameObject.name + "_arriveStroll", delegate(ZEvent e) {
			EventManager.removeEventListener(e);
			// On arrival it re-paths only if the player has moved more than 3 units away.
			if((this.Position - PlayerHeros.Player.Position).magnitude > 3.0f) {
				StartFollowHero();
			}
		}, this);

		int nSec = 0;
		// nSec is captured per call and adds each tick's data; with ticks of 1 the distance check
		// runs every second tick.
		EventManager.addEventListener("SecTimer", delegate(ZEvent e) {
			int TShour = (int)e._data;
			nSec+=TShour;
			if(nSec == 2) {
				nSec = 0;
				if((this.Position - PlayerHeros.Player.Position).magnitude > 3.0f) {
					StartFollowHero();
				}
			}
		}, this);
	}

	/// <summary>
	/// Picks a random lobby move point; the arrival handler calls this again, so strolling loops
	/// until StopRandomStroll, StartFollowHero or destruction removes the listener.
	/// </summary>
	public void StartRandomStroll() {
		EventManager.removeEventListenerByTag(gameObject.name + "_arriveStroll", this);
		EventManager.removeEventListenerByTag("SecTimer", this);

		NPCSpawnArea area = LobbyScene.LobbyMovePoint[Random.Range(0, LobbyScene.LobbyMovePoint.Count)];
		SetStroll(area.transform.position, "stroll", Dalsanex.Net.Constants.MoveTowardTypes.Walk);

		EventManager.addEventListener(gameObject.name + "_arriveStroll", delegate(ZEvent e) {
			EventManager.removeEventListener(e);
			StartRandomStroll();
		}, this);
	}

	public void StopRandomStroll() {
		EventManager.removeEventListenerByTag(gameObject.name + "_arriveStroll", this);
		EventManager.removeEventListenerByTag("SecTimer", this);

		executeState = State_Idle01;
	}

	/// <summary>
	/// When the nav mesh query fails, the path is cleared and the method returns without changing
	/// the state or animation.
	/// </summary>
	public void SetStroll(Vector3 dest, string type, Dalsanex.Net.Constants.MoveTowardTypes moveType) {
		bool isResult;
		m_NavPath = ActorMoveController.CalcNavMesh(Position, dest, out isResult);
		if(isResult == false) {
			m_NavPath.Clear();
			return;
		}
		m_NavPathIndex = 1;

		m_MoveType = moveType;

		if (m_MoveType == Dalsanex.Net.Constants.MoveTowardTypes.Walk) {
			AnimationPlay("walk_01", string.Empty, 0.2f);
			m_moveSpeed = STROLL_SPEED;
		} else {
			AnimationPlay("run_01", string.Empty, 0.2f);
			m_moveSpeed = RUN_SPEED;
		}

		// "follow" selects State_FollowMove, which stops 2 units from waypoints and skips ground
		// snapping; any other type selects State_StrollMove.
		if(type == "follow") {
			executeState = State_FollowMove;			
		} else {
			executeState = State_StrollMove;
		}
	}

	public Dalsanex.Net.Constants.MoveTowardTypes MoveType {
		get { return m_MoveType; }
	}

	protected IEnumerator State_StrollIdle() {
		AnimationPlay("idle_01", string.Empty, 0.2f);

		while(true) {
			if(executeState != State_StrollIdle) {
				break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Turns toward the target horizontally, advances m_moveSpeed times deltaTime, and reports
	/// arrival once within nArriveDist. Example: at speed 1 and 60 fps it moves about 0.017 per
	/// frame and switches waypoint 0.5 units short.
	/// </summary>
	private bool MoveTarget(Vector3 targetPos, float nArriveDist = 0.5f) {
		bool bRet = false;

		Vector3 targetDir = targetPos - Position;
		targetDir = targetDir.normalized;		
		targetDir.y = 0;

		Quaternion newRot = Quaternion.LookRotation(targetDir, Vector3.up);
		Rotation = Quaternion.Slerp (Rotation, newRot, Time.deltaTime * ROT_SPEED);
		Position = Vector3.MoveTowards(Position, targetPos, Time.deltaTime * m_moveSpeed);

		bRet = (Position - targetPos).magnitude < nArriveDist;
		return bRet;
	}

	protected IEnumerator State_StrollMove() {		
		while(true) {
			if(executeState != State_StrollMove) {
				break;
			}

			if(m_NavPath.Count > 0) {
				Vector3 pos = m_NavPath[m_NavPathIndex];
				if(MoveTarget(pos)) {
					m_NavPathIndex ++;
					if(m_NavPath.Count == m_NavPathIndex) {
						// The idle state is set before the arrival event so a listener that calls
						// SetStroll can replace it with a new move state.
						executeState = State_StrollIdle;

						EventManager.dispatchEvent(gameObject.name + "_arriveStroll");
						break;
					}
				}

				// Ground snapping applies only while strolling.
				if(useRaycastOnGround) {
					SetGroundY(this, true);
				}
			} else {
				executeState = State_StrollIdle;
				break;
			}

			yield return null;
		}
	}

	protected IEnumerator State_FollowMove() {		
		while(true) {
			if(executeState != State_FollowMove) {
				break;
			}
			
			if(m_NavPath.Count > 0) {
				Vector3 pos = m_NavPath[m_NavPathIndex];
				// The 2-unit radius keeps the follower from walking into the player at the final
				// waypoint.
				if(MoveTarget(pos, 2.0f)) {
					m_NavPathIndex ++;
					if(m_NavPath.Count == m_NavPathIndex) {
						executeState = State_StrollIdle;
						
						EventManager.dispatchEvent(gameObject.name + "_arriveStroll");
						break;
					}
				}
			} else {
				executeState = State_StrollIdle;
				break;
			}
			
			yield return null;
		}
	}
}
