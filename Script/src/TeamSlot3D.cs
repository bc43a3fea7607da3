/*
 * A draggable team slot that shows an ally's 3D model and name. On release it asks the
 * PopMyInfoTeamSetting singleton to empty the slot if the pointer is outside the grid's parent
 * widget, or to treat the slot as moved if it is over it.
 */
using UnityEngine;

public class TeamSlot3D : UIDragDropItem 
{
	public  ModelFrame3D m_modelFrame;
	public  UILabel 	 m_NameLabel;
	
	private UIWidget	 m_gridWidget;
	[HideInInspector]
	public  CAlly		 m_Actor =null;
	
	protected override void Awake()
	{
		base.Awake();			
		A2XGrid parentWidget 	= UI_Utill.GetComponentToParent<A2XGrid>(this.gameObject);
		if(parentWidget != null ){
			// The widget that is the parent of the A2XGrid object serves as the drop area checked
			// on release.
			m_gridWidget = parentWidget.gameObject.transform.parent.GetComponent<UIWidget>();
		}
	}

	public  bool isLeader()
	{
		// A slot counts as the leader only when its actor is a CHero.
		return m_Actor is CHero;
	}

	public void SetActor(CAlly actor,int index=-1)
	{
		m_Actor = actor ;
		if(m_Actor!=null){
			m_NameLabel.gameObject.SetActive(true);
			m_NameLabel.text = m_Actor.Status.NAME ;			
			m_modelFrame.setActor(m_Actor, false, false);
		}else{
			SetEmpty();
		}
	}	
	public void SetEmpty()
	{
		m_Actor = null ;
		m_NameLabel.gameObject.SetActive(false);
		m_modelFrame.setEmpty();
	}	
	protected override void OnDragDropRelease(GameObject surface)
	{		
		// Releasing off the grid empties the slot, but only if it holds an actor.
		if(UI_Utill.IsHoverWidget(m_gridWidget) == false ){
			if(m_Actor!=null && PopMyInfoTeamSetting.m_Instance!=null){
				PopMyInfoTeamSetting.m_Instance.SetSlotEmpty(this);
			}
		}else if(PopMyInfoTeamSetting.m_Instance!=null){
			PopMyInfoTeamSetting.m_Instance.SetSlotMoved(this);
		}
		base.OnDragDropRelease(surface);
	}	
}
