/*
 * Popup showing an evolution result. Pop creates it, fills it from the ally and can raise its
 * panel depth above another UI. Awake hides the other A2X UI, except the lobby panel and itself,
 * and hides the goods bar. OnDestroy restores them, switches back to the main music and then runs
 * the onEnd callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PopCharEvolveResult : A2X_PopupBase {
	public static PopCharEvolveResult m_Instance = null;
	public ModelFrame3D m_3dFrame;
	public UITexture m_txtrIllust;
	public ActorSimpleInfo m_SimpleInfo;
	public GameObject[] m_Stars;
	
	CAlly m_ally;
	
	System.Action m_onEnd = null;
	
	List<A2X_UI_Base> m_hideList;
	
	public static PopCharEvolveResult Pop(CAlly actor, System.Action onEnd, UnityEngine.MonoBehaviour goUnder = null)
	{
		PopCharEvolveResult pop = AddUI<PopCharEvolveResult>("Prefabs/In_Asset/NGUI/Gacha/PopCharEvolveResult");
		m_Instance = pop;
		m_Instance.SetData(actor, onEnd);
		
		if(goUnder != null)
			UI_Utill.SetPanelDepthUp(goUnder.gameObject, pop.gameObject, 1, true);
		
		return m_Instance;
	}
	
	void Awake()
	{
		//상단바, 하단바 제거 
		
		A2X_UI_Base [] antis = {
			LobbyUIPanel.instance,
			this
		};
		
		// The hidden list is kept so OnDestroy can restore exactly those panels.
		m_hideList = UI_Utill.HideAll_A2X_UI(antis);
		
		if( UserGoodsInfo.instance != null )
		{
			UserGoodsInfo.instance.gameObject.SetActive(false);
		}
	}
	
	void Start()
	{
		AudioLive.PlayBgMusic("envir_common");
	}
	
	protected override void OnDestroy()
	{
		UI_Utill.Recover_A2X_UI( m_hideList );
		
		base.OnDestroy();
		
		AudioLive.PlayBgMusic("bgm_Main");
		
		if( UserGoodsInfo.instance != null ){
			UserGoodsInfo.instance.gameObject.SetActive(true);
		}
		
		// The callback runs only after the UI and music are restored.
		if( m_onEnd != null )
			m_onEnd();
	}
	
	public void SetData(CAlly actor, System.Action onEnd)
	{
		m_onEnd = onEnd;
		m_ally = actor;
		
		m_SimpleInfo.SetActorInfo(m_ally.Status);
		
		m_txtrIllust.fixedAspect = true;
		UI_Utill.SetJobTexture(m_txtrIllust, m_ally, "illust");
		m_txtrIllust.color = Color.white;
		
		m_3dFrame.setActor(m_ally);
		
		// GRADE counts from 1, e.g. grade 3 activates m_Stars[2], so the grade must lie between 1
		// and the array length.
		m_Stars[m_ally.Status.GRADE-1].SetActive(true);
	}
	
	public void OnClick2D_3D()
	{
		
	}
}
