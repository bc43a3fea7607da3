/*
 * Fury numbers through the same pooled path: the prefab is loaded once, an instance is reused, the
 * actor is bound if given and the value is shown.
 */
using UnityEngine;

public class FuryValue : BattleValue<FuryValue>
{
	public static void Heal(CActor actor, int value)
	{	
		if ( ms_Prefab == null )
		{
			string path = "Prefabs/In_Asset/UI/Dungeon/BattleValue/FuryValue";
			ms_Prefab = ResourceDB.GetResource(path);
		}
		
		FuryValue healValue = GetValue();
		if(actor != null)
		{
			healValue.SetTarget(actor);
		}
		healValue.SetValue(value);
	}
}
