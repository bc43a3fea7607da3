/*
 * Represents another player's hero: it retags itself as "Others", moves the model's
 * CharacterController onto the root, and can swap the visible body for an ally character with its
 * own costume and weapon. VisualModel returns the ally model while it is active and the hero model
 * otherwise, and WeaponEffect draws weapon effects on whichever is shown. Move snaps to a given
 * position, builds a nav path and runs State_Move, which walks the waypoints and calls an optional
 * callback at the end. GettingFieldItem uses that path to approach an item, teleports when it is
 * far, and then switches to the pickup state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalsanex.Net.Constants;

public class COtherHero : CHero {	

	public Dictionary<string, CAlly> m_AllyList = new Dictionary<string, CAlly>();
	public Dictionary<string, InvenItem> m_ItemList = new Dictionary<string, InvenItem>();

	public const float ROT_SPEED = 10;

	private string m_VisualAllyId;
	private CActorModel m_VisualAllyModel;
	protected CharacterController m_ccontroller;

	protected AccountInfo m_account;
	public AccountInfo Account{
		get{ return m_account; }
		set{m_account = value;}
	}

	private string m_ViewCharacterUID;

	/// <summary>
	/// Falls back to the hero's own character id when no ally view id is set.
	/// </summary>
	public string ViewCharID {
		get {return m_ViewCharacterUID.IsNullOrEmpty() ? Status.CHARID : m_ViewCharacterUID;}
	}
	
	public override CActorModel VisualModel
	{		
		get
		{
			if( m_VisualAllyModel != null && m_VisualAllyModel.gameObject.activeSelf) {
				return m_VisualAllyModel;
			} else {
				return HeroModel;
			}
		}
	}
	protected override void Awake()
	{
		base.Awake();
		
		this.name = "Others";
		this.gameObject.tag = "Others";
		this.ModelObject.tag = this.gameObject.tag;
		
		this.gameObject.layer = LayerMask.NameToLayer("Others");
		this.ModelObject.layer = LayerMask.NameToLayer("Others");

		//characterController 그대로 가져오기 위해 복제후 원본 제거.
		if(m_ccontroller == null) {
			m_ccontroller = this.ModelObject.GetComponent<CharacterController>();
			CharacterController tmpCCon = this.gameObject.AddComponent<CharacterController>();
			tmpCCon.slopeLimit = m_ccontroller.slopeLimit;
			tmpCCon.stepOffset = m_ccontroller.stepOffset;
			tmpCCon.center = m_ccontroller.center;
			tmpCCon.radius = m_ccontroller.radius;
			tmpCCon.height = m_ccontroller.height;

			Destroy(m_ccontroller);
			m_ccontroller = tmpCCon;
		}
	}

	/// <summary>
	/// The ally id is stored before SetAllyCostume and SetAllyWeapon run, because both look up ally
	/// data by it. An empty id reverts to the hero model; a non-empty one replaces any previous
	/// ally model, always attaches a weapon, and hides the hero model.
	/// </summary>
	public void SetAllyModel(string char_id = "", string id = "", string weaponid = "", string costumeid = ""){
		if(char_id.IsNullOrEmpty()) {
			m_ViewCharacterUID = Status.CHARID;
		} else {
			m_ViewCharacterUID = char_id;
		}
		m_VisualAllyId = id;
		if(string.IsNullOrEmpty(id)){
        // With no ally model to remove, this returns before WeaponEffect runs.
        if (m_VisualAllyModel == null)
      return;

        Destroy(m_VisualAllyModel.gameObject);
        m_VisualAllyModel = null;

        this.HeroModel.gameObject.SetActive (true);
      AnimationPlay ("idle_01", string.Empty, 0.0f);
		}else{
      AllyCharacterInfo visualModel = GameData_EX<AllyCharacterData, AllyCharacterInfo> .GetData(id);

      if (m_VisualAllyModel != null) {
        Destroy (m_VisualAllyModel.gameObject);
      }

      m_VisualAllyModel = CViewerModel.CreateActorModel (visualModel.Model, this.gameObject);
			if (!costumeid.IsNullOrEmpty ()) {
				SetAllyCostume (costumeid);
			}
      SetAllyWeapon (weaponid);

      // Idle starts only after the emotion clips finish loading.
      m_VisualAllyModel.AddAnimationClip("Emo_Animation", delegate(bool succ) {
        AnimationPlay("idle_01", string.Empty, 0.0f);
      });


      m_VisualAllyModel.transform.position = this.HeroModel.transform.position;
      this.HeroModel.gameObject.SetActive (false);
		}

    this.WeaponEffect ();
	}

	public void SetAllyCostume(string costumeId = ""){
		if (costumeId.IsNullOrEmpty ()) {
			m_VisualAllyModel.DetachCostume (null);
		} else {
			AllyCharacterInfo data = GameData_EX<AllyCharacterData, AllyCharacterInfo> .GetData(m_VisualAllyId);

			// The costume model is chosen by the ally's gender, and body and hair colours are
			// applied again after attaching it.
			string modelId = CostumeData.CostumeModelId (costumeId, data.Gender);
			m_VisualAllyModel.AttachCostume (modelId);
			m_VisualAllyModel.ChangeBodyColor (data.Body_Color);
			m_VisualAllyModel.ChangeHairColor (data.Hair_Color);
		}
	}

	public void SetAllyWeapon(string weaponId){
		if (weaponId.IsNullOrEmpty ()) {
			// An empty weapon id falls back to the ally's base weapon equipment.
			weaponId = GameData_EX<AllyCharacterData,AllyCharacterInfo>.GetData (m_VisualAllyId).GetBaseEquipment (ItemTypes.Weapon);
		}

		// Stored so WeaponEffect uses the ally's weapon.
		this.WeaponID = weaponId;

		WeaponInfo data = GameData_EX<WeaponData,WeaponInfo>.GetData (weaponId);
		m_VisualAllyModel.AttachWeapon (data);
	}

	public void Move(Vector3 curPos, Vector3 targetPos, System.Action callback = null) {
		// Moves instantly to the given start position before pathing, so the path starts where the
		// caller says the hero is.
		if(curPos != this.Position) this.Position = curPos;

		bool isResult;
		m_NavPath = ActorMoveController.CalcNavMesh(curPos, targetPos, out isResult);
		m_NavPathIndex = 1;
		m_targetPosition = m_NavPath[m_NavPathIndex];
		m_EndMoveCallBack = callback;

		executeState = State_Move;
	}

	
	public override void GettingFieldItem(GameObject itemObj, System.Action<GameObject> onCollectAnimEnd = null)
	{
		if (itemObj == null) {
			A2X.LogError ("itemObj == null");
			return;
		}
		//HERO Class Call
		base.GettingFieldItem(itemObj, onCollectAnimEnd);
		
		// 아이템과 플레이어의 거리 
		float distance = Mathf.Abs(Vector3.Distance(itemObj.transform.position, Position));
		// Within 1 unit it picks up at once; beyond 3.6 it teleports to 1 unit from the item along
		// the line toward the hero, e.g. 5 units away leaves it at item plus a unit vector; in
		// between it walks there first.
		if(distance <= 1.0f) {
			executeState = State_GetFieldItem;
		} else if(distance > 3.6f) {
			Vector3 dir = Position - itemObj.transform.position;
			dir = itemObj.transform.position + dir.normalized;
			
			Position = dir;

			executeState = State_GetFieldItem;
		} else {
			Move(Position, itemObj.transform.position, delegate() {
				executeState = State_GetFieldItem;
			});
		}
	}
	
	public void CollectAnimEnd(GameObject go)
	{
		if(go == null) 
			return;
		
		float fTime = 0.0f;
		// A box plays open_01 and disappears after a 1.09 second delay; any other item disappears
		// through the default call.
		if(go.name == "box")
		{
			//열리는 애니메이션
            if (go.name == "box")
            {
                Animation rAnim = go.GetComponent<Animation>();
                rAnim.Play("open_01");
                fTime = 1.09f;
            }
			RandomTile.ms_Instance.DisapearItem(go, fTime);
		}else{
			RandomTile.ms_Instance.DisapearItem(go);
		}
	}

	public override void WeaponEffect() {
		if(WeaponID.IsNullOrEmpty()) return;
		WeaponInfo pWeapon = GameData_EX<WeaponData, WeaponInfo>.GetData(WeaponID);
		if(pWeapon == null) return;
		
		// Effects go on the shown visual model when active, otherwise on ActorModel.
		if(VisualModel != null && VisualModel.gameObject.activeSelf) {
			VisualModel.WeaponEffect(WeaponLv, pWeapon.Grade);
		} else {
			ActorModel.WeaponEffect(WeaponLv, pWeapon.Grade);
		}
	}

	protected IEnumerator State_Move() {		
		PlayRunAnimation();
		while(true) {
			if(executeState != State_Move) {
				break;
			}
			
			if(m_NavPath.Count > 0) {
				Vector3 pos = m_NavPath[m_NavPathIndex];
				if(MoveTarget(pos)) {
					m_NavPathIndex ++;
					if(m_NavPath.Count == m_NavPathIndex) {
						// State is set to StandIdle before the callback so a callback such as
						// GettingFieldItem's can switch straight to State_GetFieldItem.
						executeState = State_StandIdle;
						//NetMove 중이라 Stand_Idle 로 못가는 경우. 
						if(m_EndMoveCallBack != null) {	
							m_EndMoveCallBack();
						}
						break;
					}
				}
				
				if(useRaycastOnGround) {
					CActor.SetGroundY(this, true);
				}
			} else {
				executeState = State_StandIdle;
				break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Uses unscaledDeltaTime, so remote heroes keep real-time speed whatever Time.timeScale is;
	/// exact equality works because MoveTowards returns the target itself once it is within one
	/// step.
	/// </summary>
	private bool MoveTarget(Vector3 targetPos)
	{
		bool bRet = false;
		
		Vector3 targetDir = targetPos - Position;
		targetDir = targetDir.normalized;		
		targetDir.y = 0;
		
		Quaternion newRot = Quaternion.LookRotation(targetDir, Vector3.up);
		Rotation = Quaternion.Slerp (Rotation, newRot, Time.unscaledDeltaTime * ROT_SPEED);
		Position = Vector3.MoveTowards(Position, targetPos, Time.unscaledDeltaTime * MoveSpeed);
		
		bRet = (Position == targetPos);
		return bRet;
	}
}
