/*
 * Groups one user's battle members. Setting IsBattleReady copies the value to every member
 * currently in Members. GetMember returns the first member whose actor has the given battle object
 * id, or null if none matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleUser
{
	public int LeaderObjectId;
	public List<BattleMember> Members = new List<BattleMember>();

	public bool IsAttackEnd;
	public bool IsBattleOut;
	
	public bool IsReviveWait;
	
	// Tomb Ui
	public bool IsWipeOut;
	public string UserName = string.Empty;
	public string USN = string.Empty;
	
	private bool m_IsBattleReady;
	public bool IsBattleReady
	{
		set
		{
			m_IsBattleReady = value;

			for (int index = 0; index < Members.Count; index++)
				Members[index].BattleReady = value;
		}
		get{return m_IsBattleReady;}
	}

	public BattleMember GetMember(int objectId)
	{
		return Members.Find(t => t.BattleObjectId == objectId);
	}
}
