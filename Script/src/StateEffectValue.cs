/*
 * Shows a stack of status-effect texts above an actor. Value keeps one instance per actor battle
 * id, so effects on the same actor share one list. AddType turns an effect record and its result
 * into coloured text, AddText queues a label, and AddProcess reveals queued labels one every 0.5
 * s. Update recycles the instance once its grid has no children, which also removes its id from
 * the map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dalsanex.Net.Constants;

public class StateEffectValue : BattleValue<StateEffectValue>
{
	/// <summary>
	/// Live instance per actor BattleObjectId; Recycling removes the entry, so the next effect on
	/// that actor gets a fresh instance.
	/// </summary>
	private static Dictionary<int, StateEffectValue> m_StateEffectValues = new Dictionary<int, StateEffectValue>();

	public GameObject m_LabelPrefab;
	
	public UIGrid m_Grid;

	/// <summary>
	/// Labels created but not yet revealed, in arrival order.
	/// </summary>
	public Queue<GameObject> m_StateValues = new Queue<GameObject>();

	/// <summary>
	/// Non-null while AddProcess runs, and AddText starts it only when null, so one reveal loop
	/// runs at a time. OnDisable clears it because deactivating the object stops its coroutines.
	/// </summary>
	private Coroutine m_CoroutineAddProcess;

	private ActorFollowUI m_ActorFollow = new ActorFollowUI();

	public static void Value(CActor actor, string effectId, bool isSuccess = true, EffectPostFlags effectFlag = EffectPostFlags.None)
	{
		if ( ms_Prefab == null )
		{
			string path = "Prefabs/In_Asset/UI/Dungeon/BattleValue/StateEffectValue";
			ms_Prefab = ResourceDB.GetResource(path);
		}

		StateEffectValue stateEffectValue = null;
		if(actor != null)
		{
			if(m_StateEffectValues.ContainsKey(actor.BattleObjectId))
			{
				stateEffectValue = m_StateEffectValues[actor.BattleObjectId];
			}
			else
			{
				stateEffectValue = GetValue();
				stateEffectValue.SetTarget(actor);
				m_StateEffectValues.Add(actor.BattleObjectId, stateEffectValue);
				// Follow
				stateEffectValue.m_ActorFollow.SetTarget(actor, stateEffectValue);
			}
		}
		else
		{
			// Without an actor, each call takes a new instance that is not tracked in the map.
			stateEffectValue = GetValue();
			stateEffectValue.SetTarget(null);

		}

		stateEffectValue.AddType(effectId, isSuccess, effectFlag);
	}

	public void OnEnable()
	{
		if(m_TargetActor != null)
		{
			// Following resumes on activation only when a target was set before it.
			m_ActorFollow.StartFollow();
		}
	}

	public void OnDisable()
	{
		m_CoroutineAddProcess = null;
	}

	public void AddType(string effectId, bool isSuccess = true, EffectPostFlags effectFlag = EffectPostFlags.None)
	{
		SkillEffectInfo effectInfo = GameData_EX<SkillEffectData,SkillEffectInfo>.GetData(effectId);

		Color color;
		string text ;

		// On success the text is green for buffs and red otherwise, showing the view name or, if
		// that is empty, the name. On failure it is grey, with an immune, resistance or generic
		// message.
		if(isSuccess)
		{
			if(effectInfo.eSubType == SkillEffectBuffTypes.Buff)
			{
				color = Color.green;
			}
			else
			{
				color = Color.red;
			}
			text = effectInfo.ViewName;
			if ( text.IsNullOrEmpty() )
			{
				text = effectInfo.Name;
			}
		}
		else
		{
			color = Color.gray;
			if ( effectFlag == EffectPostFlags.Immune )
			{
				text = LocalizeManager.Translate("KEY_StateEffectFailed_Immune", effectInfo.Name);
			}
			else if ( effectFlag == EffectPostFlags.Resistance )
			{
				text = LocalizeManager.Translate("KEY_StateEffectFailed_Resistance", effectInfo.Name);
			}
			else
			{
				text = LocalizeManager.Translate("KEY_StateEffectFailed", effectInfo.Name);
			}

		}
		
		
		AddText(text, color);
		

	}
	
	public void AddText(string text, Color clr = default(Color))
	{
		GameObject obj = NGUITools.AddChild(m_Grid.gameObject, m_LabelPrefab);

        // When the object or its label is missing, the text is dropped and nothing is queued.
        if (obj == null)
        {
            A2X.LogError("AddText go == null");
            return;
        }

		UILabel lb = obj.GetComponentInChildren<UILabel>();
        if ( lb == null )
        {
            A2X.LogError("AddText label == null");
            return;
        }

		lb.text = text;
		lb.color = clr;
		
		m_StateValues.Enqueue(obj);
		
		if(m_CoroutineAddProcess == null)
		{
			m_CoroutineAddProcess = StartCoroutine(AddProcess());
		}
	}
	
	private void Update()
	{
		if(!gameObject.activeSelf)
		{
			return;
		}
		
		// While any label remains under the grid, the instance stays up; when none remain, it
		// returns to the pool.
		if(m_Grid.transform.childCount > 0)
		{
			return;
		}
		
		Recycling();
	}

	protected override void Recycling()
	{
		base.Recycling();

		if(m_TargetActor != null && m_StateEffectValues.ContainsKey(m_TargetActor.BattleObjectId))
		{
			m_StateEffectValues.Remove(m_TargetActor.BattleObjectId);
		}

		// Pending labels are dropped, so a reused instance starts with an empty queue.
		m_StateValues.Clear();
	}
	
	private IEnumerator AddProcess()
	{
		while(m_StateValues.Count > 0)
		{
			GameObject stateValue = m_StateValues.Dequeue();
			stateValue.SetActive(true);
			// The position is reset before Reposition so the grid lays out the new label with the
			// others.
			stateValue.transform.localPosition = Vector3.zero;
			m_Grid.Reposition();

			yield return new WaitForSeconds(0.5f);
		}

		m_CoroutineAddProcess = null;
	}
}
