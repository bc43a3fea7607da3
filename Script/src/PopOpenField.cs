/*
 * Runs the full-screen world map for open fields. Pop first loads the field list, then creates the
 * popup, binds each world button to its field data and raises the popup's depth. Awake hides the
 * lobby UI, nickname labels and main camera, and Close restores them after a fade. Dragging the
 * scroll bar moves the map, and tapping a button centres a copy of it over a dimmed map and opens
 * the field detail popup, whose close undoes that.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopOpenField : A2X_Full_Popup
{
	public UIScrollView m_scrollView = null;
	public GameObject m_Dimmed = null;
	public UIWidget m_ScrollArea = null;
	public GameObject m_WorldMap = null;
	public Transform m_SelectWorldButtonDummy = null;
	public UITexture m_WorldMapBG1 = null;
	public UITexture m_WorldMapBG2 = null;
	public UITexture m_WorldMapBG3 = null;

	public List<WorldButton> m_WorldButtons = new List<WorldButton>();

	private bool m_IsDrag = false;
	private int  m_ScrollMoveableX = 0;

	public static void Pop(MonoBehaviour under = null, bool isFade = true, System.Action onRecv = null, Action OnOpen = null)
	{
		FreeFieldinfoMgr.Load(() =>
		{
			string strPath = "Prefabs/In_Asset/NGUI/OpenField/PopOpenField";
			// Runs on the created popup, right away without a fade or through AddFullUI with one;
			// the popup is raised above under, or above the GUI root when under is null.
			Action<PopOpenField> action = pop =>
			{
				pop.SetData();

				GameObject underObject = under != null ? under.gameObject : NGUIScene.guiRoot;
				UI_Utill.SetPanelDepthUp(underObject, pop.gameObject, 1, true);
				if(OnOpen != null) OnOpen();
			};
			
			if(isFade)
				A2X_Full_Popup.AddFullUI<PopOpenField>(strPath, action);
			else
				action(A2X_Full_Popup.AddUI<PopOpenField>(strPath));
			
			if(onRecv != null)
				onRecv();
		});
	}

	void Awake()
	{
		PlayerControlManager.SetMainCameraEnable(false);
		
		HasParent<CActor, Label_Nickname>.Show(false);
		LobbyUIPanel.SetVisible(false);
		
		m_WorldMapBG1.mainTexture = ResourceDB.GetTextureData("map_bg01");
		m_WorldMapBG2.mainTexture = ResourceDB.GetTextureData("map_bg02");
		m_WorldMapBG3.mainTexture = ResourceDB.GetTextureData("map_bg03");

		// 버튼 상태에 대한 초기 셋
		for(int i = 0; i < m_WorldButtons.Count; i++)
		{
			// Textures are named by button order starting at 1, e.g. index 2 loads "map_land03"
			// and "map_select03".
			m_WorldButtons[i].m_Texture.mainTexture = ResourceDB.GetTextureData("map_land0" + (i + 1).ToString());
			m_WorldButtons[i].m_Grow.mainTexture = ResourceDB.GetTextureData("map_select0" + (i + 1).ToString());
			m_WorldButtons[i].On_Click  = OnClickWorldBtn;
		}
		// 스크롤 관련 이벤트 걸기
		m_scrollView.onDragStarted			= StartDrag;
		m_scrollView.onStoppedMoving		= EndDrag;
		
		// How far the map can move sideways; e.g. a scroll area 3000 wide gives 1720.
		m_ScrollMoveableX					= m_ScrollArea.width - 1280;
	}

	void Start()
	{
		EventManager.dispatchEvent("PopOpenField start");
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		PlayerHeros.Player.m_TouchTarget = null;
		PlayerHeros.Player.FieldStand ();
	}

	// 뒤로 가는 버튼
	public override void OnClosePopup()
	{
		Close (true);
	}
	
	public void OnClickTown()
	{
		Close (false);
	}

	/// <summary>
	/// The back button reopens the field menu after closing; the town button does not.
	/// </summary>
	void Close(bool isShowFieldMenu)
	{
		A2X_Full_Popup.Fade_Close(
			()=>
			{
				HasParent<CActor, Label_Nickname>.Show(PopGameOptionLobby.showNickName);
				
				LobbyUIPanel.SetVisible(true);
				
				PlayerControlManager.SetMainCameraEnable(true);
				
				Destroy(gameObject);
				
				if(isShowFieldMenu)
					PopFieldMenu.Pop();
			});
	}

	public void OnClickWorldBtn(WorldButton button)
	{
		RecvFreeFieldinfo recvFInfo = FreeFieldinfoMgr.Get(button.FieldId);
		if(recvFInfo == null) return;

		
		// 화면에 표시되는 버튼의 위치를 옮긴다.
		int gabByButton = 410 + (int)button.transform.localPosition.x;
		float dragValue = (float)gabByButton / (float)(m_ScrollArea.width);

		// 버튼 갭에 대한 월드맵 이동
		TweenPosition tPos = TweenPosition.Begin(m_WorldMap, 0.15f, Vector3.left * gabByButton);
		tPos.method = UITweener.Method.EaseOut;	

		// 초기 표시 위치 지정
		float scrollBarValue = (float)gabByButton / (float)m_ScrollMoveableX;
		m_scrollView.horizontalScrollBar.value = scrollBarValue;

		// 월드 버튼에 대한 움직이는 필드객체
		GameObject cloneButton = (GameObject)Instantiate(button.gameObject);
		cloneButton.AddComponent<UIPanel>();
		button.gameObject.SetActive(false);

		cloneButton.transform.parent = m_SelectWorldButtonDummy;
		cloneButton.transform.localScale = Vector3.one;
		cloneButton.transform.position = button.transform.position;

		UI_Utill.SetPanelDepthUp(gameObject, cloneButton, 2, true);

		BoxCollider bCol = cloneButton.GetComponent<BoxCollider>();
		Destroy(bCol);

		// 화면 중앙으로 정렬된다.
		TweenPosition tPos1 = TweenPosition.Begin(cloneButton, 0.15f, Vector3.zero);
		tPos1.method = UITweener.Method.EaseOut;	

		// 배경 보강 > 어두워집니다.
		m_Dimmed.SetActive(true);
		UIWidget wd1 = m_Dimmed.GetComponent<UIWidget>();

		// 화살표가 켜진다.		
		WorldButton wButton = cloneButton.GetComponent<WorldButton>();
		wButton.m_Grow.GetComponent<UIWidget>().depth -= 2;
		wButton.ShowGrow(true);

		tPos.SetOnFinished(() => {
			Destroy(tPos);
		});

		Action closeCallback = () => 
		{
			Destroy(cloneButton);
			button.gameObject.SetActive(true);
			m_Dimmed.SetActive(false);

			// When the button's offset went past the scroll range, the map is moved back to the
			// farthest reachable position.
			if(scrollBarValue > 1f)
			{
				TweenPosition tPosReset = TweenPosition.Begin(m_WorldMap, 0.15f, Vector3.left * m_ScrollMoveableX);
				tPosReset.method = UITweener.Method.EaseOut;	
			}
		};

		PopOpenFieldDetail open = PopOpenFieldDetail.Pop(this, recvFInfo);
		open.On_Close = closeCallback;
	}

	public void SelectField(string fieldId)
	{
		WorldButton wButton = m_WorldButtons.Find(w => w.FieldId == fieldId);
		OnClickWorldBtn(wButton);
	}

	public void SetData()
	{
		// A count mismatch is only logged; each button still gets whatever Get returns for its
		// FieldId.
		if(FreeFieldinfoMgr.data.Count != m_WorldButtons.Count)
		{
			A2X.LogError("FreeFieldinfoMgr.infos.Count != m_btnList.Count");
		}

		foreach(WorldButton b in m_WorldButtons)
		{
			RecvFreeFieldinfo info = FreeFieldinfoMgr.Get(b.FieldId);
			b.SetData(info);

			b.On_Click = OnClickWorldBtn;
		}
	}

	void Update()
	{
		if(m_IsDrag)
		{
			UpdateDrag();
		}
	}

	void StartDrag()
	{
		m_IsDrag = true;
	}

	void EndDrag()
	{
		m_IsDrag = false;
	}

	void UpdateDrag()
	{
		// A scroll bar value from 0 to 1 maps to a leftward offset from 0 to m_ScrollMoveableX,
		// e.g. 0.5 with 1720 gives 860.
		float moveValue = m_scrollView.horizontalScrollBar.value;
		float dv = m_ScrollMoveableX * moveValue;
		m_WorldMap.transform.localPosition = Vector3.left * dv;
	}
}
