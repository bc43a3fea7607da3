/*
 * Orbits a camera around a child point named "cameraTo" of a target, placing it at a distance
 * along a rotation built from a vertical and a horizontal angle. Callers change the ideal values
 * through zoom, drag rotation or preset views, and ApplyTransform eases the current values toward
 * them in LateUpdate. ResetCamera must run first to set both transforms. It starts LookAtPose,
 * which sets isPose so that LateUpdate begins following; LateUpdate does nothing during battle.
 */
using UnityEngine;
using System.Collections;

public class FollowCamera : MonoBehaviour 
{
	Transform cameraTransform;
	Transform targetTransform;
	
	/// <summary>
	/// Target X and Z seen by the previous ApplyFollowMove call; both start at 0.
	/// </summary>
	float prev_x, prev_z;
	float dx, dz;
	
	/// <summary>
	/// The ideal* values are the goals; distance, vertical and horizontal are the values currently
	/// applied.
	/// </summary>
	public float idealDistance = 0.0f;
	public float idealVertical = 0.0f;
	public float idealHorizontal = 0.0f;
	
	float distance = 0.0f;
	float vertical = 0.0f;
	float horizontal = 0.0f;
	
	float wheel = 0f;
	
    /// <summary>
    /// Vertical angle bounds in degrees; dMin and dMax below bound the distance.
    /// </summary>
    float yMin = 15f;
    float yMax = 25f;
	
	float dMin = 10f;
	float dMax = 65f;
	
	float xSpeed = 19.0f;
	float ySpeed = 19.0f;
	
	float dSpeed = 4.0f;
	
	bool isSmooth = true;
	
	float damping   = 4.0f;
	[HideInInspector]
	public bool isPose = false;
	[HideInInspector]
	public bool isPause = false;
	
	[HideInInspector]
	public bool verticalLimit = true;

	SceneSetting settingBackup = null;


	public Transform CameraTransform
	{
		get { return cameraTransform; }
	}
	

	void Start () 
	{
	}
	
	void OnEnable()
	{
		A2X.Log("FollowCamera OnEnable");
	}

	void OnDisable()
	{
		A2X.Log("FollowCamera OnDisable");
	}
	
	public void SetActive(bool active)
	{
		this.enabled = active;
	}
	
	
	// Reset Camera
	public void ResetCamera(Camera camera, Transform target)
	{
		if(camera == null || target == null)
			return;
		
		cameraTransform = camera.transform;
		// The target must have a child named "cameraTo"; the camera orbits that child, not the
		// target itself.
		targetTransform = target.FindChild ("cameraTo").transform;
		StartCoroutine(LookAtPose());
	}
	
	IEnumerator LookAtPose()
	{
		A2X.Log("@@@@@ follow camera : LookAtPose()");
		
		isPause = true;
		isPose = false;
		
		cameraTransform.LookAt(targetTransform);
		
		idealDistance = 25.0f;
		idealVertical = 25.0f;
		idealHorizontal = 210.0f;
		
		distance = idealDistance;
		vertical = idealVertical;
		horizontal = idealHorizontal;
		

		while(true)
		{
			// ApplyTransform returns true, so the loop ends on its first pass and isPose is set in
			// the same frame.
			bool ideal = ApplyTransform();
			
			if(ideal)
				break;
			
			yield return null;
		}
		 isPose = true;
	}
	
	void LateUpdate()
	{
		if(BattleManager.IsBattle)
			return;
			
		if(!cameraTransform || !targetTransform || !isPose)
			return;
		
		ApplyFollowMove();
		ApplyTransform();
	}
	

	
	float ClampAngle(float angle, float min, float max)
	{
		// Wraps only once, then clamps: 370 becomes 10, which [15,25] raises to 15. When min
		// equals max the angle is left unclamped.
		if (angle < -360f) angle += 360f;
		if (angle > 360f) angle -= 360f;
		if (min != max)
			return Mathf.Clamp(angle, min, max);
		return angle;
	}
	
	float ClampDistance(float dist, float min, float max)
	{
		if(min != max)
			return Mathf.Clamp(dist, min, max);
		return dist;
		
	}
	
	bool ApplyTransform()
	{
		if(isSmooth)
		{
			// The factor is deltaTime*damping. At 60 fps that is about 0.0167*4 ≈ 0.067, so each
			// frame closes about 6.7% of the remaining gap and the motion eases in.
			distance = Mathf.Lerp(distance, idealDistance, Time.deltaTime*damping);
			vertical = Mathf.Lerp(vertical, idealVertical, Time.deltaTime * damping);
			horizontal = Mathf.Lerp(horizontal, idealHorizontal, Time.deltaTime * damping);
		}
		else
		{
			distance = idealDistance;
			vertical = idealVertical;
			horizontal = idealHorizontal;
		
		}
		
		// Rotating (0,0,-distance) puts the camera that far behind the target along its own
		// forward axis, so it always faces the target.
		cameraTransform.rotation = Quaternion.Euler(vertical, horizontal, 0.0f) ;
		
		//0223 캐릭터가 추가생성 되면서 계속 타겟.position 이 바뀌어 선택된 캐릭터를 바라보고있지안았음.
		cameraTransform.position = cameraTransform.rotation * new Vector3(0.0f,0.0f,-distance) + targetTransform.position;
		
		return true;
		
	}

	
	void ApplyFollowMove()
	{
		// Moves the camera by the target's X/Z change since the last call and leaves its height
		// alone.
		dx = targetTransform.position.x - prev_x;
		dz = targetTransform.position.z - prev_z;
		
		cameraTransform.position = new Vector3 (cameraTransform.position.x + dx, cameraTransform.position.y, cameraTransform.position.z + dz);

		prev_x = targetTransform.position.x;
		prev_z = targetTransform.position.z;
	}

	public void ApplyImmediate()
	{
		distance = idealDistance;
		vertical = idealVertical;
		horizontal = idealHorizontal;
	}
	
	public void ZoomInOut(float dd)
	{
		if(dd != 0)
		{
			wheel = dd;
						
			// For dd=1 from distance 25 and vertical 20, distance becomes 29 (limit 10..65) and
			// vertical 39, clamped to 25. A negative dd moves closer and lower.
			idealDistance += wheel * dSpeed;
			idealDistance = ClampDistance(idealDistance, dMin, dMax);
			
			idealVertical += wheel * ySpeed ;
			idealVertical = ClampAngle(idealVertical, yMin, yMax);
		}
		
		
	}
	
	public void RotationMoving(Vector2 deltaPosition)
	{
		if(isPause)
			return;
			
		// Horizontal rotation is unbounded. Vertical changes only when verticalLimit is false, and
		// it defaults to true.
		idealHorizontal += deltaPosition.x * Time.deltaTime * xSpeed ;	
		
		if(!verticalLimit)
		{
			idealVertical -= deltaPosition.y * Time.deltaTime * ySpeed ;
			idealVertical = ClampAngle(idealVertical, yMin, yMax);
		}
		
	}
	
	public void SetTargetview(SceneSetting setting)
	{
		// Snaps to the preset at once and keeps it for ReturnInitView. Needs ResetCamera first, so
		// that both transforms exist.
		settingBackup = setting;

		idealDistance = setting.distance;
		idealVertical = setting.vertical;
		idealHorizontal = setting.horizontal;
		
		distance = idealDistance;
		vertical = idealVertical;
		horizontal = idealHorizontal;
		
		cameraTransform.rotation = Quaternion.Euler(vertical, horizontal, 0.0f) ;
		cameraTransform.position = cameraTransform.rotation * new Vector3(0.0f,0.0f,-distance) + targetTransform.position;
	}

	public void ReturnInitView()
	{
		// Sets only the ideal values, so LateUpdate eases back; SetTargetview must have run before
		// this.
		idealDistance = settingBackup.distance;
		idealVertical = settingBackup.vertical;
		idealHorizontal = settingBackup.horizontal;
	}
}
