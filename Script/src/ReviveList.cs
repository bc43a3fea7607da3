/*
 * Fills a list view with party members who need reviving. Awake hooks the item-count and
 * item-update callbacks, Start builds the list, and OnDestroy clears it and unhooks both
 * callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReviveList : MonoBehaviour 
{
	public CUIListView		m_ListView;

	protected List<CAlly> m_ReviveList = new List<CAlly>();

	void Awake()
	{
		m_ListView.OnUpdateItem += UpdateList; 
		m_ListView.OnGetItemCount += GetItemCount;

		m_ListView.Init(-1);
	}

	// Use this for initialization
	void Start () 
	{
		SetData ();
	}

	
	void OnDestroy()
	{
		m_ReviveList.Clear();
		m_ListView.OnUpdateItem -= UpdateList;
		m_ListView.OnGetItemCount -= GetItemCount;
	}

	int GetItemCount()
	{
		return m_ReviveList.Count;
	}
	
	virtual protected void UpdateList( int idx, GameObject listObj )
	{
		ReviveInfoSlot slot = listObj.GetComponent<ReviveInfoSlot>();

		CAlly ally = m_ReviveList[idx];
		slot.SetData(ally);
	}

	public void SetData()
	{
		m_ReviveList.Clear();

		// Null slots are skipped. The local player is added when its HP is 0, and other members
		// are added when IsDie is set, matching the rule each slot uses.
		for( int i = 0; i < PlayerHeros.partyGroup.Members.Length; ++i )
		{
			if( PlayerHeros.partyGroup.Members[i] != null )
			{
				if ( PlayerHeros.partyGroup.Members[i] == PlayerHeros.Player )
				{
					if( PlayerHeros.Player.Stats.HP == 0 )
					{
						m_ReviveList.Add( PlayerHeros.partyGroup.Members[i] );
					}	
				}
				else if( PlayerHeros.partyGroup.Members[i].Status.IsDie )
				{
					m_ReviveList.Add( PlayerHeros.partyGroup.Members[i] );
				}
			}
		}
		m_ListView.Reset();
		m_ListView.RefreshInitPanelPos();
	}
}
