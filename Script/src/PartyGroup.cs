/*
 * Holds one party: an index, a name, a team skill id, a viewer id and five member slots that may
 * be empty. Clone copies these fields and the member references into another group, so both groups
 * share the same CAlly objects. Lookups scan the slots in order and skip empty ones where needed.
 */
using UnityEngine;
using fastJSON;
using Dalsanex.Net.Constants;

public class PartyGroup
{
    public int Index = 0;

	public string Name;

    public string team_skill_id;

    /// <summary>
    /// Fixed size of five; SetMember writes by slot index, so an index outside 0 to 4 throws.
    /// </summary>
    public CAlly[] Members = new CAlly[5];

    public string viewer_id;

	public PartyGroup(int index, string name)
    {
        Index = index;

		Name = name;
    }

    public PartyGroup Clone()
    {
        PartyGroup grp = new PartyGroup(Index, Name);

        Clone(grp);

        return grp;
    }

	public void Clone(PartyGroup grp)
	{
		// Copies references slot by slot into the target's own array.
		for (int i = 0; i < Members.Length; i++)
		{
			grp.Members[i] = Members[i];
		}

		grp.Index = Index;
		grp.Name = Name;
        grp.team_skill_id = team_skill_id;
        grp.viewer_id = viewer_id;
	}

    public void SetMember(int index, CAlly ally)
    {
        Members[index] = ally;
    }

    public int GetPartyCount()
    {
        int count = 0;

        for (int i = 0; i < Members.Length; i++)
        {
            if (Members[i] != null)
            {
                count++;
            }
        }

        return count;
    }

    public int GetIndex(CActor actor)
    {
        for (int i = 0; i < Members.Length; i++)
        {
            if (Members[i] == actor)
                return i;
        }
        // Returns -1 when the actor is in no slot.
        return -1;
    }

    public CAlly GetByBattleOID(int OID)
    {
        for (int i = 0; i < Members.Length; i++)
        {
            if (Members[i] != null && Members[i].BattleObjectId == OID)
                return Members[i];
        }
        return null;
    }

    public bool isHaveDie()
    {
        // Scans the members of PlayerHeros.partyGroup. The player counts as dead at zero HP; every
        // other filled slot counts as dead by Status.IsDie.
        for(int i = 0; i < PlayerHeros.partyGroup.Members.Length; i++)
        {
            if(PlayerHeros.partyGroup.Members[i] == PlayerHeros.Player)
            {
                if (PlayerHeros.Player.Stats.HP == 0)
                    return true;
            }
            else if(PlayerHeros.partyGroup.Members[i] != null 
                && PlayerHeros.partyGroup.Members[i].Status.IsDie == true)
                return true;
        }

        return false;
    }
}
