/*
 * Keeps floating values on one actor from overlapping. One positioner per actor is created from a
 * prefab on the first Add and set to follow the actor. It owns dummy anchor transforms, and each
 * added value is parented to the anchor holding the fewest values. Recycle removes a value, moves
 * it back under the shared BattleValue parent and removes the positioner once every anchor is
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 겹치지 않고 더미에 보여지게 해주는 스크립트.
/// </summary>
public class BattleValuePositioner : HasParent<CActor, BattleValuePositioner>
{
    public List<Transform> m_Dummys;

	private CActor m_TargetActor;
	private ActorFollowUI m_ActorFollow;
	/// <summary>
	/// Maps each dummy to the values currently placed on it; the keys are fixed in Awake.
	/// </summary>
	private Dictionary<Transform, List<BattleValueParent>> m_BattleValuePositions = new Dictionary<Transform, List<BattleValueParent>>();

	public static BattleValuePositioner Add(CActor actor, BattleValueParent battleValue)
	{
		BattleValuePositioner battleValuePositioner = Find(actor);
		
		if(battleValuePositioner == null)
		{
			if(m_Parent == null)
			{
				CreateParent("BattleValuePositioner", 40);
			}
			battleValuePositioner = CreateChild("Prefabs/In_Asset/UI/Dungeon/BattleValue/BattleValuePositioner", actor);
			battleValuePositioner.SetTarget(actor);
		}

		battleValuePositioner.AddBattleValue(battleValue);
		
		return battleValuePositioner;
	}

	public static void Recycle(CActor actor, BattleValueParent battleValue)
	{
		BattleValuePositioner battleValuePositioner = Find(actor);
		
		if(battleValuePositioner == null)
		{
			return;
		}
		
		battleValuePositioner.Recycle(battleValue);
	}


	private void Awake()
	{
        foreach (var item in m_Dummys)
        {
            m_BattleValuePositions.Add(item, new List<BattleValueParent>());
        }
	}

	public void SetTarget(CActor actor)
	{
		m_TargetActor = actor;
		m_ActorFollow = new ActorFollowUI();
		m_ActorFollow.SetTarget(actor, this);
	}

	public void AddBattleValue(BattleValueParent battleValue)
	{
		//여러개에서 하나의 좌표를 받아오는 함수를 만듬.
		Transform targetTrans = null;
		List<BattleValueParent> parents = null;
		// Tracks the smallest count seen so far, and an empty anchor ends the search at once. For
		// example, with counts 2, 1 and 3 the second anchor is chosen.
		int childCount = int.MaxValue;
		foreach(KeyValuePair<Transform, List<BattleValueParent>> pair in m_BattleValuePositions)
		{
			Transform key = pair.Key;
			List<BattleValueParent> value = pair.Value;
			if(value.Count == 0)
			{
				targetTrans = key;
				parents = value;
				break;
			}
			else if(childCount > value.Count)
			{
				childCount = value.Count;
				parents = value;
				targetTrans = key;
			}
		}

		battleValue.transform.parent = targetTrans;
        battleValue.transform.localPosition = Vector3.zero;
        parents.Add(battleValue);
	}

	public void Recycle(BattleValueParent battleValue)
	{
		bool isAllZero = true;
		foreach(KeyValuePair<Transform, List<BattleValueParent>> pair in m_BattleValuePositions)
		{
			if(pair.Value.Contains(battleValue))
			{
				pair.Value.Remove(battleValue);
			}

			if(pair.Value.Count != 0)
			{
				isAllZero = false;
			}
		}

		// The value is reparented even if it was on no anchor.
		battleValue.transform.parent = BattleValueParent.Parent.transform;

		if(isAllZero)
		{
			HasParent<CActor, BattleValuePositioner>.Remove(m_TargetActor);
		}
	}
}
