/*
 * While alive, it borrows the party member list found from the UI root by reparenting the list
 * under itself, and on destroy it puts the list back under its saved original parent.
 */
using UnityEngine;

public class PlayerEnterWaiting : MonoBehaviour
{
	Transform m_SaveParet;
	PartyMemberList m_PartyMemberList;
	void Awake()
	{
		m_PartyMemberList = UI_Utill.GetComponentFromRoot<PartyMemberList>();
		if( m_PartyMemberList != null )
		{
			m_SaveParet = m_PartyMemberList.transform.parent;
			m_PartyMemberList.transform.parent = this.transform;
		}
	}

	void OnDestroy()
	{
		if( m_PartyMemberList != null )
		{
			m_PartyMemberList.transform.parent = m_SaveParet;
		}
	}
}
