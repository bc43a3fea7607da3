/*
 * Keeps an actor's status effects as two id lists and one flag value. Timed effect ids go to one
 * list and Forever passive ids to another, and the EffectFlags value is overwritten by every add
 * or remove call. Payloads of timed effects are filed in two two-level tables, keyed first by an
 * actor id read from the payload and then by effect id. One table is keyed by the "effector" of
 * applied effects, the other by the "end_actor" of ended ones. RemoveStateEffect checks the
 * applied table first, so an effect still filed there is dropped from it instead of being recorded
 * as removed. ClearStateEffectDatas empties everything except the passive list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Dalsanex.Net.Constants;
using fastJSON;

public class CStateEffect 
{
	/// <summary>
	/// Replaced rather than combined, so after each add or remove it holds exactly the flags the
	/// caller passed.
	/// </summary>
	private EffectFlags m_EffectsFlags = EffectFlags.NONE;
	private List<string> m_StateEffectList = new List<string>();
	private List<string> m_PassiveEffectList = new List<string>();

	private Dictionary<int,Dictionary<string,JsonData>> m_AddEffectDatas = new Dictionary<int, Dictionary<string, JsonData>>();	
	private Dictionary<int,Dictionary<string,JsonData>> m_RemoveEffectDatas = new Dictionary<int, Dictionary<string, JsonData>>();	
	
	public List<string> StateList { get { return m_StateEffectList; } }
	public List<string>	PassiveList	{ get { return m_PassiveEffectList; } }

	public void AddStateEffect(string effectID, EffectFlags newFlags, JsonData effectData = null)
	{
		m_EffectsFlags = newFlags;
		
		SkillEffectInfo info = GameData_EX<SkillEffectData,SkillEffectInfo>.GetData(effectID);
		// Forever effects only join the passive list and never store payload data.
		if (info.eEndCondition == EndConditions.Forever)
		{
			if(m_PassiveEffectList.Contains(effectID) == false)
				m_PassiveEffectList.Add(effectID);
		}
		else
		{
			if(m_StateEffectList.Contains(effectID) == false)
				m_StateEffectList.Add(effectID);
			
			// 효과 데이터 데이터여기에 있음
			if(effectData != null)
			{
				JsonData effect = effectData.GetObject("effect");
				int effector = effect.GetInt("effector");
				Dictionary<string,JsonData> effectDataList = null;
				
				if(m_AddEffectDatas.ContainsKey(effector) == false)
				{
					effectDataList = new Dictionary<string, JsonData>();
					m_AddEffectDatas.Add(effector,effectDataList);
				}
				else
				{
					effectDataList = m_AddEffectDatas[effector];
				}
				
				// If this effector already filed the same effect id, the first payload is kept and
				// the new one is ignored.
				if(effectDataList.ContainsKey(effectID) == false)
				{
					effectDataList.Add(effectID,effectData);
				}
						
			}	
		}

	}
	
	public JsonData GetAddEffectData(int effector, string effectID)
	{
		if(m_AddEffectDatas.ContainsKey(effector) == false)	return null;
		
		Dictionary<string , JsonData> buff = m_AddEffectDatas[effector];
		
		if(buff.ContainsKey(effectID) == false)		return null;
		
		JsonData data = buff[effectID];
		
		return data;
	}		
	
	public void DeleteAddEffectData(int effector, string effectID)
	{
		if(m_AddEffectDatas.ContainsKey(effector) == false)	return;
		
		Dictionary<string , JsonData> buff = m_AddEffectDatas[effector];
		
		if(buff.ContainsKey(effectID) == false)		return;
		
		buff.Remove(effectID);
		
		// Dropping the empty inner table keeps ContainsKey(effector) false once all of that
		// effector's effects are gone.
		if(buff.Count == 0)
		{
			m_AddEffectDatas.Remove(effector);
		}
	}	
	
	public void DeleteAddEffectDatas(int effector)
	{
		if(m_AddEffectDatas.ContainsKey(effector) == false)	return;
		
		m_AddEffectDatas.Remove(effector);
	}	

	public void RemoveStateEffect(string effectID, EffectFlags newFlags, JsonData effectData = null)
	{
		// Only the timed list is touched; a passive id stays listed.
		m_StateEffectList.Remove(effectID);

		m_EffectsFlags = newFlags;
		
		// 효과 데이터 데이터여기에 있음
		if(effectData != null)
		{
			JsonData effect = effectData.GetObject("effect");
			int effector = effect.GetInt("effector");
			JsonData add = GetAddEffectData(effector, effectID);
			
			// 추가중에 내가 쓴 지속 널이 생기면 추가지속에서 제거
			if(add !=null)
			{
				// Returning here means the payload is not also filed under its end_actor.
				DeleteAddEffectData(effector, effectID);
				return;
			}
				
			int remover = effect.GetInt("end_actor");
			
			// An end_actor of 0 is not recorded in the removal table.
			if (remover != 0)
			{
				Dictionary<string, JsonData> removeDatas = null;
				
				if(m_RemoveEffectDatas.ContainsKey(remover) == false)
				{
					removeDatas = new Dictionary<string, JsonData>();
					m_RemoveEffectDatas.Add(remover,removeDatas);					
				}
				else
				{
					removeDatas = m_RemoveEffectDatas[remover];
				}
				removeDatas.Add(effectID,effectData);	
			}
			
			
		}
	}
	
	public Dictionary<string, JsonData> GetRemoveEffectDatas(int remover)
	{
		if(m_RemoveEffectDatas.ContainsKey(remover) == false)	return null;
		
		return m_RemoveEffectDatas[remover];
	}	
	
	public JsonData GetRemoveEffectData(int remover, string effectID)
	{
		if(m_RemoveEffectDatas.ContainsKey(remover) == false)	return null;
		
		Dictionary<string, JsonData> datas = m_RemoveEffectDatas[remover];
		
		if(datas.ContainsKey(effectID) == false)	return null;
		
		JsonData data = datas[effectID];
		
		return data;
	}	
	
	public void DeleteRemoveEffectData(int remover)
	{
		if(m_RemoveEffectDatas.ContainsKey(remover) == false)	return;
		
		m_RemoveEffectDatas.Remove(remover);
	}
	
	public bool IsUsedEffect(string id)
	{
		return m_StateEffectList.Contains(id);
	}
	
	public bool IsUsedPassive(string id)
	{
		return m_PassiveEffectList.Contains(id);
	}
	
	public bool IsUsedEffectFlag(EffectFlags flag)
	{
		// Every bit of flag must be set; for a combined flag A|B, having only A returns false.
		return (m_EffectsFlags & flag) == flag;
	}
	
	/// <summary>
	/// True if any given id is in the timed list; passive ids are not checked, and an empty
	/// argument list gives false.
	/// </summary>
	public bool IsUsedAniEffect(params string[] ids)
	{
		for (int index = 0; index < ids.Length; index++)
			if (IsUsedEffect(ids[index]))
				return true;

		return false;
	}

	public bool IsUsedAniEffect(EffectFlags flag)
	{
		// Unlike IsUsedEffectFlag, a single matching bit is enough here.
		return (m_EffectsFlags & flag) > 0;
	}

	public override string ToString()
	{
		// The output lists timed ids, then passive ids, each followed by ", ", and ends with the
		// flag value's name.
		StringBuilder log = new StringBuilder();

		for (int index = 0; index < m_StateEffectList.Count; index++)
		{
			string id = m_StateEffectList[index];
			log.Append(id + ", ");
		}

		for (int index = 0; index < m_PassiveEffectList.Count; index++)
		{
			string id = m_PassiveEffectList[index];
			log.Append(id + ", ");
		}

		log.Append(m_EffectsFlags.ToString());

		return log.ToString();
	}

	public void ClearStateEffectDatas()
	{
		// The passive list is left as it is.
		m_StateEffectList.Clear();
		m_EffectsFlags = EffectFlags.NONE;
		m_AddEffectDatas.Clear();
		m_RemoveEffectDatas.Clear();
	}
}
