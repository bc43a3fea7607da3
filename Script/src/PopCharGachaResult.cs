/*
 * Shows the result popup for one drawn character. Pop loads the prefab UI, stores it in m_Instance
 * and calls SetData, which chooses the grade badges, positions the text row, spawns a 3D ally
 * under a temporary root, and fills in the illustration, info panel and star. Awake and Start hide
 * the player's ally characters and the other-player manager and change the music. OnDestroy undoes
 * this, destroys the spawned objects and then invokes the end callback.
 */
using UnityEngine;

public class PopCharGachaResult : A2X_PopupBase 
{
	public ModelFrame3D m_3dFrame;
	public UITexture m_txtrIllust;
	public ActorSimpleInfo m_SimpleInfo;		// 간략정보

	public UIWidget m_txtRoot;

	public GameObject m_txtrSuper;
	public GameObject m_txtrRare;
	public GameObject m_txtrGet;
	public GameObject m_txtrNew;
	
	public GameObject[] m_Stars;

	CAlly m_ally;
	GameObject m_tempCharRoot;

	System.Action m_onEnd;

	public static PopCharGachaResult m_Instance = null;

	[ContextMenu("Test")]
	public virtual void Test()
	{
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(m_txtRoot.transform, false);
		
		Vector3 pos = m_txtRoot.transform.localPosition;
		pos.x = -bounds.center.x;
		m_txtRoot.transform.localPosition = pos;
	}

	public static PopCharGachaResult Pop(string allyID, System.Action onEnd, GameObject goUnder = null)
	{			
		PopCharGachaResult result = A2X_UI_Base.AddUI<PopCharGachaResult>("Prefabs/In_Asset/NGUI/Gacha/PopCharGachaResult");
		m_Instance = result;
		m_Instance.SetData(allyID, onEnd);
		
		if(goUnder != null)
		{	
			UI_Utill.SetPanelDepthUp(goUnder, result.gameObject);
		}
		
		return m_Instance;
	}

	/// <summary>
	/// In this overload the caller's isNew decides the new badge instead of the ownership check in
	/// SetData.
	/// </summary>
	public static PopCharGachaResult Pop(string allyID, bool isNew, System.Action onEnd, GameObject goUnder = null)
	{			
		PopCharGachaResult result = A2X_UI_Base.AddUI<PopCharGachaResult>("Prefabs/In_Asset/NGUI/Gacha/PopCharGachaResult");
		m_Instance = result;
		m_Instance.SetData(allyID, onEnd, isNew);
		
		if(goUnder != null)
		{	
			UI_Utill.SetPanelDepthUp(goUnder, result.gameObject);
		}
		
		return m_Instance;
	}


	void Awake()
	{
		OtherPlayerManager.instance.gameObject.SetActive(false);
		PlayerAllyCharacterList.HideAll(true);
	}

	void Start()
	{		
		PlayerAllyCharacterList.HideAll(true);

		// Music changes only when no gacha popup is open; OnDestroy uses the same check before
		// restoring the main music.
		if( PopGacha.m_Instance == null )
			AudioLive.PlayBgMusic("envir_common", 1f, 1f);

		// The summon sound plays 0.7 seconds after Start, not right away.
		DelayedCall.delayCall(0.7f, delegate()
		{
			AudioLive.PlayFxMusic("UI_Summon_Monster");
		}, null);
	}

	protected override void OnDestroy()
	{	
		base.OnDestroy();
		
		OtherPlayerManager.instance.gameObject.SetActive(true);

		if( PopGacha.m_Instance == null )
			AudioLive.PlayBgMusic("bgm_Main", 1f, 1f);

		// This popup owns the temporary root and the spawned ally and destroys both, and m_onEnd
		// runs last, after the player's characters are shown again.
		if(m_tempCharRoot != null)
		{
			Destroy(m_tempCharRoot);
		}

		if(m_ally != null)
		{
			Destroy(m_ally.gameObject);
		}

		PlayerAllyCharacterList.HideAll(false);
		
		if(m_onEnd != null)
		{
			m_onEnd();
		}
	}

	public void SetData(string allyID, System.Action onEnd, bool isNew)
	{
		SetData (allyID, onEnd);
		// This runs after the two-argument SetData, so it overrides the ownership-based badge set
		// there.
		if(isNew)
		{
			m_txtrNew.SetActive(true);
		}
		else
		{
			m_txtrNew.SetActive(false);
		}

	}

	public void SetData(string allyID, System.Action onEnd)
	{
		m_onEnd = onEnd;

		AllyCharacterInfo info = AllyCharacterData.GetData(allyID);
		// For an unknown allyID only m_onEnd is stored, so the badges, star and position keep
		// their prefab state.
		if(info == null)
		{
			return;
		}

		Vector3 pos = m_txtRoot.transform.localPosition;
		
		// Grades 1–2 show only Get, grade 3 adds Rare, and grade 4 and up add Super; x moves right
		// as more badges show, e.g. grade 3 puts the row at 122. New shows while the player
		// doesn't own the ally.
		if(info.Grade == 1 || info.Grade == 2)
		{
			m_txtrSuper.SetActive(false);
			m_txtrRare.SetActive(false);
			m_txtrGet.SetActive(true);
			if(PlayerAllyCharacterList.FindByID(allyID)==null)
				m_txtrNew.SetActive(true);
			else
				m_txtrNew.SetActive(false);				
			pos.x = -20.0f;
		}
		else if(info.Grade == 3)
		{
			m_txtrSuper.SetActive(false);
			m_txtrRare.SetActive(true);
			m_txtrGet.SetActive(true);
			if(PlayerAllyCharacterList.FindByID(allyID)==null)
				m_txtrNew.SetActive(true);
			else
				m_txtrNew.SetActive(false);
			pos.x = 122.0f;
		}
		else if(info.Grade >= 4)
		{
			m_txtrSuper.SetActive(true);
			m_txtrRare.SetActive(true);
			m_txtrGet.SetActive(true);
			if(PlayerAllyCharacterList.FindByID(allyID)==null)
				m_txtrNew.SetActive(true);
			else
				m_txtrNew.SetActive(false);
			pos.x = 317.0f;
		}

		m_txtRoot.transform.localPosition = pos;
		
		if(m_tempCharRoot == null)
		{
			m_tempCharRoot = new GameObject("tempFriendsRoot");
		}
		
		m_ally = ActorManager.CreateAllyCharacter(info.Id, true);	
		m_ally.transform.parent = m_tempCharRoot.transform;
		
		m_SimpleInfo.SetActorInfo(info);
		// Stars are indexed by grade minus one, so grade 3 activates m_Stars[2].
		m_Stars[(info.Grade - 1)].SetActive(true);

		m_txtrIllust.fixedAspect = true;
		UI_Utill.SetJobTexture(m_txtrIllust, info, "illust");
		m_txtrIllust.color = Color.white;

		m_ally.PlayVoice("Summon");

		m_3dFrame.setActor(m_ally);
		
		OnClick2D_3D();
	}


	public void OnClick2D_3D()
	{
	}

	public void OnClickSound()
	{
		if(m_ally != null)
		{
			m_ally.PlayVoice("VoiceButton");
		}
	}

	public void OnClickScript()
	{
		PopStory.Pop(this, m_ally);
	}

	public void SetShowIllust(bool set)
	{
		// false shows the 3D model frame and hides the illustration, and true does the reverse.
		if(!set)
		{
			m_txtrIllust.gameObject.SetActive(false);
			m_3dFrame.gameObject.SetActive(true);
		}
		else
		{
			m_txtrIllust.gameObject.SetActive(true);
			m_3dFrame.gameObject.SetActive(false);
		}
	}
}
