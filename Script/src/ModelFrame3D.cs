using UnityEngine;

/// <summary>
/// 3D 모델링을 찍어서 Texture로 만든다.
/// 모델링의 Layer를 변경시킨다.
/// </summary>
public class ModelFrame3D : MonoBehaviour {
	/// <summary>
	/// Renders a 3D model through its own camera into a RenderTexture shown by a UITexture,
	/// optionally letting the user rotate it by dragging.
	/// </summary>
	private const int DefaultWidth = 512;
	private const int DefaultHeight = 512;

	public UITexture     m_profileTexture;
	public Transform     m_camRoot;
	public Transform     m_camPosDummy;
	public Camera      m_cam;
	public GameObject   m_testModel;

public static float TextureRate = 1f;
	
	[HideInInspector]
	public GameObject m_model;

	private CActor      m_actor;

	// 모델을 마우스 드래그로 회전시킬지 여부
	private bool m_isActorRotate = false;

	private GameObject m_rotModel;

	// 원래 LayerMask
	private int m_orgLayerMask = -1;

	private RenderTexture m_renderTexture;

	[ContextMenu("Test")]
	public virtual void Test()
	{
	}

	void Awake()
	{
		// 모델 캡처를 하고 있을 때 가끔 이 카메라로 인해 다른 그림이 그려지는 경우가 있어 
		// 일단은 꺼둔 상태로 필요할 때만 켰다가 다시 끄도록 처리한다.
		m_cam.enabled = false;
		// Awake adds a MetaBase to the camera with Add, so running it twice on the same camera
		// would throw on the duplicate key.
		MetaBase meta = m_cam.gameObject.AddComponent<MetaBase>();

		// 모델을 회전시키다보면 카메라도 회전되므로 원래 카메라 부모를 저장해 두고 나중에 다시 원복시킨다.
		meta.meta.Add("cam_root", m_cam.transform.parent);

		// 모델을 만들어 넣다 보니 near/far Plane에 걸려서 누락될 수 있음으로 
		// near 값을 좀 넉넉하게 잡아준다.
		m_cam.nearClipPlane = 1.0f;
	}

	void OnDestroy()
	{
		Restore();
		if (m_renderTexture != null)
		{
			if (m_cam != null)
				m_cam.targetTexture = null;
			m_renderTexture.Release();
			Destroy(m_renderTexture);
			m_renderTexture = null;
		}
		if (m_camRoot == null || m_cam == null)
		{
			A2X.LogError("m_camRoot == null || m_cam == null");
			return;
		}

        // Returns the camera to its root, since it may still be parented under a model that
        // outlives this frame.
        m_cam.transform.parent = m_camRoot.transform;
	}

	public void setEmpty()
	{
		Restore();
        m_profileTexture.gameObject.SetActive(false);
	}
	
	public void Restore()
	{
		// Undoes only what setModel changed: camera parent, actor rotation, and layer when it was
		// changed.
		if (m_model != null)
		{
            m_cam.transform.parent = m_camRoot.transform;

			// 케릭터일 경우 이걸 돌렸다면 바로 돌려 놓아야 한다.
			if (m_actor != null)
			{
				m_actor.ActorModel.transform.localRotation = Quaternion.identity;
			}			
			
			if (m_orgLayerMask != -1)
			{
				UI_Utill.ChangeLayerMask(m_model, m_orgLayerMask);
				m_orgLayerMask = -1;
			}

		m_model = null;
		}

		if (m_rotModel != null)
		{
			m_rotModel.transform.localRotation = Quaternion.identity;
		}
	}
	
	public void MakeRenderTexture()
	{
		// The texture size follows the widget size times the global TextureRate; a 256x256 widget
		// at 0.5 gives a 128x128 texture.
		int width = (int)(m_profileTexture.width * TextureRate);
		int height= (int)(m_profileTexture.height * TextureRate);

		MakeRenderTexture(width, height);
	}

	public void MakeRenderTexture(int w, int h)
	{
		// UITexture의 texture를 자세히 살펴보면 mainTexture 밖에 없다 이것은 즉, mainTexture
		//가 만약 DefaultTexture가 되고 세팅되는 Material이 Diffuse일 경우 mainTexture는 atlas.texture가 된다.
		if (null == m_profileTexture.mainTexture)
		{
			RenderTexture TargetTexture     = new RenderTexture(w, h, 24);
			TargetTexture.name = "ModelFrame3D";
			m_renderTexture = TargetTexture;

			m_profileTexture.mainTexture = TargetTexture;

			//맞은편에 셰이더 파일이 있어야한다. 
			m_profileTexture.shader = Shader.Find("Unlit/Transparent ColoredAlpha");


			m_cam.targetTexture       = m_profileTexture.mainTexture as RenderTexture;
		}
	}

	public void setActor (CActor actor, bool isRotate = false, bool changeLayer = false, bool isBoss = false, bool isStable = false)
	{
		if (actor == null)
		{
			return;
		}
		m_actor = actor;
        m_actor.SetActive(true);
		setModel (m_actor.gameObject, isRotate, changeLayer, isBoss, isStable);
		SetRotRoot (m_actor.ActorModel.gameObject);
		m_actor.ActorModel.transform.localRotation = Quaternion.identity;
	}

	public void setModel (GameObject model, bool isRotate = false, bool changeLayer = false, bool isBoss = false, bool isStable = false)
	{
		// Switching models restores the previous one first; setting the same model again keeps its
		// layer and rotation.
		if (m_model != model)
		{
		    Restore();
		}

		m_isActorRotate = isRotate && !isStable; 
		MakeRenderTexture();
		
		m_model = model;

		// The camera is parented to the model so the dummy offset below is applied relative to
		// that model.
		m_cam.transform.parent   = m_model.transform;

        m_cam.transform.localPosition = m_camPosDummy.localPosition;
		m_cam.transform.localRotation = m_camPosDummy.localRotation;

		// dummy의 localScale이 -1.0, 1.0, 1.0이여서 뒤집힌 상태로 모델링이 그려진다.
		// m_modelFrame3D.transform.localScale의 x값도 -1.0으로 뒤집으면 정상적으로 그려지지만
		// Select Character UI에서 다른 UI들의 localScale x값이 이미 -1.0 이여서 뒤집어 지지 않는다.
		// 그래서 camera dummy의 x scale 값도 동일하게 -1.0 으로 만들어 주었지만 문제가 없음을 확인 했음
		m_cam.transform.localScale  = m_camPosDummy.localScale;
		
		
		m_model.SetActive(true);
		
		m_profileTexture.gameObject.SetActive(true);

		if (changeLayer)
		{
		// 더이상 카메라 클리핑 면에서 벗어나지 않도록 레이어 마스크 변경
		if (m_orgLayerMask == -1)
			m_orgLayerMask = UI_Utill.GetLayerMask(m_model);
		UI_Utill.ChangeLayerMask(m_model, "UI_3D_Obj");
		}
		else
		{
			m_orgLayerMask = -1;
		}

		//영상 캡처 시작
		m_cam.enabled = true;
	}

	// 별도로 RotRoot를 지정할 경우 사용한다.
	public void SetRotRoot(GameObject rotModel)
	{
		m_rotModel = rotModel;
	}
	
	private Vector3 _dragOrigin = Vector3.zero;
	void Update()
	{
		// Rotation runs only in rotate mode and with a rotation root set.
		if (m_rotModel == null || m_isActorRotate == false)
			return;
		if ( Input.GetMouseButtonDown(0) )
		{
			UIWidget uiWidget = base.GetComponent<UIWidget>();
			// A drag starts only when the press lands on this widget; otherwise the origin stays
			// zero and the drag is ignored.
			if (UI_Utill.IsHoverWidget(uiWidget))
			{
				_dragOrigin = Input.mousePosition;
			}
			return;
		}
		
		if( !Input.GetMouseButton(0) )
		{
			_dragOrigin = Vector3.zero;
			return;
		}
		
		// A zero origin marks no active drag, so a press exactly at screen point (0,0) cannot
		// start one.
		if (_dragOrigin == Vector3.zero)
		{
			return;
		}
		
		float speed = 2000f * Time.deltaTime;
		
		// The offset is measured from the press point, not from the last frame, so holding still
		// at an offset keeps turning the model.
		Vector3 pos = m_cam.ScreenToViewportPoint(Input.mousePosition - _dragOrigin);
		Transform targetTransform= null;
		targetTransform = m_rotModel.transform;
		
		if (targetTransform != null)
		{
			// Rotation is about the world up axis; dragging right gives positive x and turns the
			// model with a negative angle.
			targetTransform.Rotate(Vector3.up, -pos.x* speed);
		}
	}
}
