/*
 * Heal numbers through the same pooled path: the prefab is loaded once, an instance is reused, the
 * actor is bound if given and the value is shown.
 */
using UnityEngine;

public class HealValue : BattleValue<HealValue>
{
	public static void Heal(CActor actor, int value)
	{	
		if ( ms_Prefab == null )
		{
			string path = "Prefabs/In_Asset/UI/Dungeon/BattleValue/HealValue";
			ms_Prefab = ResourceDB.GetResource(path);
		}
		
		HealValue healValue = GetValue();
		if(actor != null)
		{
			healValue.SetTarget(actor);
		}
		healValue.SetValue(value);
	}
}
