/*
 * After animation each frame, keeps this object at the bone's x and z and the owner's height.
 * During battle, a dead owner that has dropped below the position saved by BattlePosY is followed
 * directly instead.
 */
using UnityEngine;

public class Footstepfix : MonoBehaviour
{

	private CActor owner = null;
	private Transform bip = null;
	private Transform dummy = null;
	
	public void Init(CActor actor, Transform _bip)
	{
		owner = actor;
		bip = _bip;
	}

	private Vector3 opos = new Vector3(0f,0f,0f);
	private float y = 0f;
	public void BattlePosY(Vector3 pos){
		y = pos.y;
		opos = owner.transform.position;
	}

	void LateUpdate()
	{
		// Init has to run first to set the owner and bone.
		if(bip == null){return;}
		Vector3 pos = owner.transform.position;
		Vector3 bip_pos = bip.position;

		if(BattleManager.IsBattle && owner.Status.IsDie && pos.y < opos.y){
			transform.position = pos;
		} else {
			transform.position = new Vector3(bip_pos.x,pos.y,bip_pos.z);
		}

	}
}
