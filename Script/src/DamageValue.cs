/*
 * Damage numbers: loads the prefab once, takes a pooled instance, binds the actor when given and
 * shows the value.
 */
using UnityEngine;

public class DamageValue : BattleValue<DamageValue>
{
	public static void Damage(CActor actor, int value)
	{	
		if ( ms_Prefab == null )
		{
			string path = "Prefabs/In_Asset/UI/Dungeon/BattleValue/DamageValue";
			ms_Prefab = ResourceDB.GetResource(path);
		}
		
		DamageValue damageValue = GetValue();
		if(actor != null)
		{
			damageValue.SetTarget(actor);
		}
		damageValue.SetValue(value);
	}
}
