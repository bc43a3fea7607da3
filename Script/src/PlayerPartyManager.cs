/*
 * Keeps the player's numbered party groups in a static dictionary keyed 1..N, plus one separate
 * group under PARTY_INDEX (100) that lives outside the dictionary. CurParty selects the group that
 * GetPartyGroup returns, and SetPartyGroup moves the selection while keeping it within 1..N.
 * Members are filled from lists of character ids, and lookups and removals match actors by
 * Status.CHARID across the numbered groups. The loops walk keys 1 through Count, so they rely on
 * the keys staying contiguous from 1, as InitDefaultParty and AddPartyGroup create them.
 */
using UnityEngine;

public class PlayerPartyManager : MonoSingleton<PlayerPartyManager>
{
	private static System.Collections.Generic.Dictionary<int, PartyGroup> partyGroupList = new System.Collections.Generic.Dictionary<int, PartyGroup>();

	public const int PARTY_INDEX = 100;

	/// <summary>
	/// Kept out of partyGroupList, so MaxPartyGroup, SetPlayer and the search loops never include
	/// it.
	/// </summary>
	private static PartyGroup m_PartyGameGroup = new PartyGroup(PARTY_INDEX, "PartyGame");

	private static int PrevParty = 0;
	private static int m_CurParty = 0;
	
	public static PartyGroup PartyGameGroup
	{
		get
		{
			return m_PartyGameGroup;
		}
	}
	
	public static int CurParty
	{
		get
		{
			return m_CurParty;
		}

		set
		{
			// The value is stored even when it equals PARTY_INDEX; the error is only logged, and
			// GetPartyGroup still handles that case.
			m_CurParty = value;
			if (value == PARTY_INDEX)
			{
				A2X.LogError("CurParty에 PARTY_INDEX가 들어오면 안된다.");
			}
		}
	}

	public static int MaxPartyGroup
	{
		get
		{
			return partyGroupList.Count;
		}
	}

	/// <summary>
	/// Replaces every group with groupNum empty groups keyed 1..groupNum; 0 leaves the list empty.
	/// </summary>
	public static void InitDefaultParty(int groupNum)
	{
		partyGroupList.Clear();
		for(int i = 1; i <= groupNum; ++i)
		{			
			partyGroupList.Add(i, new PartyGroup(i, string.Empty));
		}
	}

	// 클린
	public static void Clear()
	{
		partyGroupList.Clear();
	}

	public static void SetPlayer(CAlly player)
	{
		// Puts the player into slot 0 of every numbered group, overwriting whoever was there.
		for(int count=1; count < partyGroupList.Count+1; ++count)
		{
			partyGroupList[count ].Members[0] = player;
		}
	}

	public static System.Collections.Generic.Dictionary<int, PartyGroup> GetPartyGroupList()
	{
		return partyGroupList;
	}

	/// <summary>
	/// CurParty must be PARTY_INDEX or an existing key; any other value makes the dictionary
	/// indexer throw.
	/// </summary>
	public static PartyGroup GetPartyGroup()
	{
		if (CurParty == PARTY_INDEX)
		{
			return m_PartyGameGroup;
		}
		return partyGroupList[CurParty];
	}

	// 파티 그룹 갯수 범위 안으로 변경해서 리턴
	public static PartyGroup SetPartyGroup(int index, bool loop = false)
	{		
		int min = 1;
		int max = partyGroupList.Count;

		PrevParty = CurParty;
		CurParty = index;

		// With 3 groups, looping wraps: index 0 becomes 3 and index 4 becomes 1. Without looping
		// it clamps: 0 becomes 1 and 5 becomes 3. With an empty list the non-loop path ends at 0
		// and returns null.
		if (loop)
		{
			if (index < min)
				CurParty = max;
			if (index > max)
				CurParty = min;
		}
		else
		{
			if(index <= min)
				CurParty = min;
			if(index >= max)
				CurParty = max;
		}
		
		if ( partyGroupList.ContainsKey(CurParty))
			return partyGroupList[CurParty];
		else
			A2X.Log("partygroup not found!!!");
		
		return null;
	}

	public static void AddMember(int groupNum, int partySlot, CAlly allyMon)
	{
		if (partyGroupList.ContainsKey(groupNum))
		{
			// Rejects slot numbers outside the group's Members array, leaving the group unchanged.
			if (partySlot < 0 || partySlot >= partyGroupList[groupNum].Members.Length)
			{
				A2X.Log("addMember failed!!! : partySlot (" + partySlot + ")");
				return;
			}
		
			partyGroupList[groupNum].Members[partySlot] = allyMon;
		}
		else
		{
			A2X.Log("addMember failed!!! : groupNum ("+groupNum+")");
		}
	}

	public static void AddGroupMember(int groupNum, string[] slots, string team_skill, string viewerID)
	{
		if (groupNum == PARTY_INDEX)
		{
			AddGroupMember(m_PartyGameGroup, slots, team_skill, viewerID);
		}
		else if (partyGroupList.ContainsKey(groupNum))
		{
			AddGroupMember(partyGroupList[groupNum], slots, team_skill, viewerID);
		}
		else
		{
			A2X.Log("addMember failed!!! : groupNum (" + groupNum + ")");
		}
	}
	

	/// <summary>
	/// Writes exactly slots 0 to 4: positions past the end of slots become null, and entries after
	/// the fifth are ignored. The player's own CHARID resolves to PlayerHeros.Player and other ids
	/// go through PlayerAllyCharacterList.Find. The team skill and viewer id are replaced as well.
	/// </summary>
	public static void AddGroupMember(PartyGroup group, string[] slots, string team_skill, string viewerID)
	{
		for(int i=0; i<5; ++i)
		{
			if (slots.Length <= i)
			{
				group.Members[i] = null;
			}
			else
			{
				string cid = slots[i];
		
				if(!string.IsNullOrEmpty(cid))
				{
					if(cid == PlayerHeros.Player.Status.CHARID)
					{
						group.Members[i] = PlayerHeros.Player;
					}
					else
					{						
						CAlly member = PlayerAllyCharacterList.Find(cid);						
						group.Members[i] = member;
					}
				}
				else
				{
					group.Members[i] = null;	// 몬스터로 씬이동을 했을때 null이 들어간다.
				}
			}
		}
		group.team_skill_id = team_skill;
		group.viewer_id = viewerID;
	}

	// 파티갯수가 늘어났을 때
	public static void AddPartyGroup(int max_group, CPlayer player)
	{	
		// Adds max_group minus Count groups. With 3 existing groups and max_group 5 it creates
		// keys 4 and 5, each with the player in slot 0 and the player's CHARID as viewer. It adds
		// nothing when max_group is no greater than Count.
		for(int i=max_group - partyGroupList.Count , count=1; count <= i; ++count)
		{
			int index = partyGroupList.Count + 1;
			partyGroupList.Add(index, new PartyGroup(index, string.Empty));
			partyGroupList[ index ].Members[0] = player;
			partyGroupList[ index ].viewer_id = player.Status.CHARID;
		}
	}

	public static bool IsExist(CActor actor)
	{
		if (GetPartyIndex(actor) == null)
			return false;
		else
			return true;
	}

	/// <summary>
	/// Returns null rather than an empty list when nothing matches, and IsExist relies on that. A
	/// group index appears once for each slot in that group that the actor occupies.
	/// </summary>
	public static System.Collections.Generic.List<int> GetPartyIndex(CActor actor)
	{
		System.Collections.Generic.List<int> indexList = null;

		for(int group_index = 1; group_index < partyGroupList.Count + 1; ++group_index)
		{
			for(int i=0; i<partyGroupList[group_index].Members.Length; ++i)
			{
				if (partyGroupList[group_index].Members[i] != null)
				{
					if (partyGroupList[group_index].Members[i].Status.CHARID == actor.Status.CHARID)
					{
						if (indexList == null)
							indexList = new System.Collections.Generic.List<int>();

						indexList.Add(partyGroupList[group_index].Index);
					}
				}
			}			
		}

		return indexList;
	}

	// 필요한 몹이 등장하는 파티의 인덱스 번호를 배열로 리턴
	public static int[] GetExistTeams_Monster(CActor actor)
	{
		System.Collections.Generic.List<int> ret = new System.Collections.Generic.List<int>();
		for(int group_index = 1; group_index < partyGroupList.Count + 1; ++group_index)
		{
			for(int i=0; i<partyGroupList[group_index].Members.Length; ++i)
			{
				if (partyGroupList[group_index].Members[i] != null)
				{
					if (partyGroupList[group_index].Members[i].Status.CHARID == actor.Status.CHARID)
					{
						ret.Add(group_index);
					}
				}
			}			
		}
		return ret.ToArray();
	}

	// 파티 인덱스 번호를 배열로 리턴
	public static int[] GetExistTeams_TeamSkill( string id)
	{
		System.Collections.Generic.List<int> ret = new System.Collections.Generic.List<int>();
		for (int group_index = 1; group_index < partyGroupList.Count + 1; ++group_index)
		{
			if (partyGroupList[group_index].team_skill_id == id)
			{
				ret.Add(group_index);
			}
		}
		return ret.ToArray();
	}

	// Monster 전용(같은 몬스터 다른 그룹에도 있을수 있다.) : 팀스킬 배울때
	public static void RemoveParty(CActor actor, int groupId = -1)
	{
		if (groupId != -1 && !partyGroupList.ContainsKey(groupId))
		{
			return;
		}

		for(int group_index=1; group_index < partyGroupList.Count + 1; ++group_index)
		{
			// 제거하려는 몬스터의 그룹이 아니면 건너뜀
			if (groupId != -1 && group_index != groupId)
			{
				continue;
			}

			for(int i=0; i<partyGroupList[group_index].Members.Length; ++i)
			{
				if (partyGroupList[group_index].Members[i] == null)
				{
					continue;
				}
				if(partyGroupList[group_index].Members[i].Status.CHARID == actor.Status.CHARID)
				{
					partyGroupList[group_index].Members[i] = null;
				}
			}			
		}
	}
}
