using UnityEngine;

/// <summary>
/// Base class for arrows that point from the player toward m_Follow, keyed by int under a HasParent
/// parent. Each Update projects the target into viewport space and flips it when it is behind the
/// camera. If m_IsCheckScreenInside is set and the target is inside the inset area, the arrow
/// hides; otherwise it is rotated along the player-to-target screen direction, placed through the
/// NGUI camera, clamped to borders, and given side-flipped name and distance labels.
/// </summary>
public class FieldFollowArrow<T> : HasParent<int, T> where T:FieldFollowArrow<T>
{
	public GameObject m_ArrowDummy;
	public GameObject m_ArrowRotDummy;
	public UILabel m_DistanceLabel;
	public GameObject m_NameObject;
	public UILabel m_NameLabel;
	public UISprite m_Icon;

	public UIWidget m_Size;

	public GameObject m_Follow;

	/// <summary>
	/// Inset margin in viewport units; for example, 0.1 counts a target as inside only within 0.1
	/// to 0.9 on both axes.
	/// </summary>
	public float m_fInsideGap;
	//예: 텔포 화살표는 위치값 관계없이 스크린밖,,, 보스, 소서작은 화면안에서 월드좌표로 찍힘,,
	public bool m_IsCheckScreenInside = true;

	/// <summary>
	/// Extra margin subtracted from the clamp borders in UpdatePosition.
	/// </summary>
	[SerializeField] public float ScreenGan = 100;

	public void SetFollow(GameObject obj)
	{
		m_Follow = obj;
	}

	private void OnEnable()
	{
		//페이드 끝나고 hide가 풀리는 순간 Lateupdate가 호출된다!!!!
		//OnEnable은 Hide가 풀렸을때 즉시 호출된다.
		Update();
	}

	protected virtual void Update()
	{
		// With no target set, the arrow keeps its last state.
		if (m_Follow == null)
			return;

		Vector3 pos = Vector3.zero;
		bool isInside = false;

		Camera camera = Camera.main;
		bool isBack = false;

		if( camera)
		{
			//월드좌표에 있는 UI가 0~1사이의 viewport좌표로 나온다. 예: 스크린 가운데는 (0.5,0.5,0) /?? z값을 왜꺼내는거지? ㅡㅡ;
			pos = camera.WorldToViewportPoint(m_Follow.transform.position);
			isBack = pos.z < 0;
			pos.z = 0;
			// A point behind the camera projects with negative z and mirrored x and y, so it is
			// flipped back to make the arrow point the right way.
			if(isBack)
				pos = new Vector3(1f - pos.x, 1f - pos.y, 0);

			//카메라가 원근으로 하면 z값 있으나, viewport look-at 면에 평행이동된다.
			//뷰포트 0.5,0.5,0이므로 화면에 보이는경우는 아래처럼 체크할 수 있다.
			if( 0+m_fInsideGap < pos.x && pos.x < 1-m_fInsideGap && 0+m_fInsideGap < pos.y && pos.y < 1-m_fInsideGap )
			{
				if(m_IsCheckScreenInside)
				{
					m_ArrowDummy.gameObject.SetActive(false);
					return;
				}
				else
				{
					isInside = true;
				}
			}
		}
		
		m_ArrowDummy.gameObject.SetActive(true);

		Vector3 playerPos = Vector3.zero;
		if(PlayerHeros.Player != null)
		{
			playerPos = PlayerHeros.Player.Position;
		}

		Vector3 playerScreenPos = Vector3.zero;
		if(camera)
		{
			playerScreenPos = camera.WorldToViewportPoint(playerPos);
			playerScreenPos.z = 0;
		}

		
		// The world-space offset is used only for the distance label; the rotation uses the
		// screen-space offset.
		Vector3 dir = m_Follow.transform.position - playerPos;
		Vector3 screenDir = pos - playerScreenPos;
		UpdateRotate(screenDir);
		// The same viewport point is mapped through the NGUI camera to get a UI-space position.
		Vector3 fieldPos =  NGUIScene.GetCamera().ViewportToWorldPoint(pos);
		fieldPos.z = 0;
		UpdatePosition(fieldPos, isInside);
		
		UpdateLabelPos(pos);
		UpdateDistance(dir, pos);
	}

	/// <summary>
	/// Inside the screen, the arrow is pulled toward the centre by the half-diagonal of m_Size;
	/// otherwise it takes the point from FieldQuestPanel.UIScreenIntersection. Both cases are then
	/// clamped. For example, halfW 50 and ScreenGan 100 give rightBorder 640 - 50 - 100 = 490, so x
	/// is limited to -490..490.
	/// </summary>
	void UpdatePosition(Vector3 pos, bool isInside)
	{
		this.transform.position = pos;

		float halfW = m_Size.width / 2;
		float halfH = m_Size.height / 2;
		
		float x = 0;
		float y = 0;
		if(m_IsCheckScreenInside == false && isInside)
		{
			//방향 구함
			Vector3 h = new Vector3(halfW, halfH, 0);
			Vector3 dir = (-(this.transform.localPosition)).normalized * h.magnitude;
			Vector3 p = this.transform.localPosition + dir;
			
			x = p.x;
			y = p.y;
		}
		else
		{
			Vector3 v;
			FieldQuestPanel.UIScreenIntersection(out v, this.transform.localPosition);
			x = v.x;
			y = v.y;
		}

		//화살표 UI 표시이므로
		float rightBorder = 640 - halfW - ScreenGan;
		float topBorder = 360 - halfH - ScreenGan;

		if(x > rightBorder)
		{
			x = rightBorder;
		}
		else if(x < -rightBorder)
		{
			x = -rightBorder;
		}
			
		if(y > topBorder)
		{
			y = topBorder;
		}
		else if(y < -topBorder)
		{
			y = -topBorder;
		}

		this.transform.localPosition = new Vector3(x, y, 0);
	}

	void UpdateRotate(Vector3 dir)
	{
		// Vector3.Angle gives only 0..180, so left-pointing directions are mirrored. For example,
		// (-1,0) gives 90, which becomes 270.
		float angle = Vector3.Angle(Vector3.up, dir);
		if(dir.x < 0)
		{
			angle = 360f - angle;
		}
		m_ArrowRotDummy.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.back);
	}

	protected virtual void UpdateLabelPos(Vector3 screenPos)
	{
		Vector3 labelPos = m_NameObject.transform.localPosition;
		// A target in the lower half puts the name label above the arrow, and one in the upper
		// half puts it below.
		if(screenPos.y < 0.5f)
		{
			labelPos.y = Mathf.Abs(labelPos.y);
		}
		else
		{
			labelPos.y = Mathf.Abs(labelPos.y) * -1;
		}

		m_NameObject.transform.localPosition = labelPos;
	}
	
	void UpdateDistance(Vector3 dir, Vector3 screenPos)
	{
		Vector3 labelPos = m_DistanceLabel.transform.localPosition;
		if(screenPos.x < 0.5f)
		{
			labelPos.x = Mathf.Abs(labelPos.x);
		}
		else
		{
			labelPos.x = Mathf.Abs(labelPos.x) * -1;
		}
		m_DistanceLabel.transform.localPosition = labelPos;

		// Distance is truncated to whole units, so 12.7 shows "12m".
		m_DistanceLabel.text = (int)dir.magnitude + "m";
	}
}
