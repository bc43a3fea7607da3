/*
 * Shows a pooled "miss" marker floating over an actor. Value loads the prefab once, takes an
 * instance from the shared BattleValue pool and binds the actor. SetType then picks the sprite,
 * starts the animation and registers the marker with BattleValuePositioner. When the animation
 * ends, the marker goes back to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AttackMissValue : BattleValue<AttackMissValue>
{
	#region instance

	public UISprite m_TextSprite;

	#endregion instance

	#region static
	public static void Value(CActor actor, string type)
	{	
		if ( ms_Prefab == null )
		{
			string path = "Prefabs/In_Asset/UI/Dungeon/BattleValue/AttackMissValue";
			ms_Prefab = ResourceDB.GetResource(path);
		}
		
		AttackMissValue value = GetValue();
		if(actor != null)
		{
			value.SetTarget(actor);
		}

		value.SetType (type);
	}
#endregion static

	public void SetType(string type)
	{
		// Any other type string keeps the sprite name the reused instance had last time.
		if(type == "Defence")
		{
			m_TextSprite.spriteName = "font_defence";
		}
		else if(type == "Avoid")
		{
			m_TextSprite.spriteName = "font_avoid";
		}
		
		StartCoroutine ( ShowValue () );
		BattleValuePositioner.Add(m_TargetActor, this);
	}

	private IEnumerator ShowValue ()
	{
		//연출.
		yield return StartCoroutine(PlayAnimation());
		//연출이 끝나면 오브젝트 풀에 반납.
		Recycling ();
	}
}
