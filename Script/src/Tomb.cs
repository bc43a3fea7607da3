/*
 * Keeps one grave object per actor. CreateTomb refuses an actor that already has one; otherwise it
 * spawns the tomb prefab at the actor's position on the Others layer, registers it in the
 * HasParent registry and, for battle tombs, in m_BattleTombs, and creates its TombTag. Remove,
 * Clear and ClearBattleTomb update both registries together. Revive sends a server request and
 * shows a notice on failure.
 */
using UnityEngine;
using System.Collections.Generic;
using fastJSON;

public class Tomb : HasParent<CActor, Tomb>
{
    public static Dictionary<CActor, Tomb> m_BattleTombs = new Dictionary<CActor, Tomb>();
    public static bool CreateTomb(CActor actor, bool isBattle = true)
    {
        Tomb tomb = Find(actor);
        if (tomb != null)
        {
            A2X.LogWarning("이미 무덤이 있는데 또만들어? - " + actor.Status.NAME);
            return false;
        }

        GameObject prefab = "Funtion_Portal_04".CreateInstance();
        prefab.name = "tomb_" + actor.Status.NAME;
		
		Renderer[] renders = prefab.GetComponentsInChildren<Renderer>();
		for(int i=0;i<renders.Length;++i)
		{
			renders[i].gameObject.layer = LayerMask.NameToLayer("Others");
		}

		prefab.transform.position = actor.Position;
		Tomb tombscript = prefab.AddComponent<Tomb>();
        tombscript.SetActor(actor);
		
		if ( isBattle )
			m_BattleTombs.Add(actor, tombscript);

        TombTag.Create(tombscript, actor);
		
        m_ChildList.Add(actor, tombscript);
		return true;
	}
	
	CActor target;
	public void SetActor(CActor actor)
	{
		target = actor;
        this.SetKey(actor);
	}

    protected override void OnDestroy()
    {
        // Remove from HasParent type TombTag
        TombTag.Remove(this);
        base.OnDestroy();
    }
	
    public void Revive()
    {
        ClientNet.webSocket.REQ_Revive(target.BattleObjectId, OnRevive);
    }

    private void OnRevive(int rcode, JsonData ret)
    {
        // A nonzero code means failure; the server's err_text is shown when present, otherwise the
        // code itself.
        if (rcode != 0)    // 부활 실패
        {
            if (ret.ContainsKey("err_text"))
            {
                var errText = ret.GetString("err_text");
                popSmallNotice.Pop(errText);
            }
            else
            {
                popSmallNotice.Pop("부활실패 - " + rcode);
            }
        }
    }

	static public void Remove(CActor key)
	{
		HasParent<CActor, Tomb>.Remove(key);
		if ( m_BattleTombs.ContainsKey(key))
			m_BattleTombs.Remove(key);
	}

	static public void Clear()
	{
		HasParent<CActor, Tomb>.Clear();
		m_BattleTombs.Clear();
	}
	
	/// <summary>
	/// Removes from the registry only the battle tombs whose object still exists, then empties the
	/// battle list; tombs created with isBattle false stay registered.
	/// </summary>
	static public void ClearBattleTomb()
	{
		foreach(var pair in m_BattleTombs )
		{
			if ( pair.Value != null && pair.Value.gameObject != null )
				HasParent<CActor, Tomb>.Remove( pair.Key );
		}
		
		m_BattleTombs.Clear();
	}
}
