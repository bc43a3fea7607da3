/*
 * Shows one battle-state icon per monster, cached in the inherited child table by the monster's
 * battle object id, so a repeated Create returns the existing icon. The icon sits above the
 * monster's head or, when an attacker is given, midway between both heads at the higher head's
 * height.
 */
using UnityEngine;

public class FieldBattleIcon : HasParent<int,FieldBattleIcon>
{
	static public FieldBattleIcon Create(CActor attacker = null, CActor monster = null , int battleStatus = 0)
	{
		FieldBattleIcon ret = Find(monster.BattleObjectId);

		if(ret != null) return ret;		

		GameObject icon = ResourceDB.CreateInstance("Battle_State" , null);
		
		ret = icon.AddComponent<FieldBattleIcon>();
		
		if(attacker == null)
		{
			Vector3 pos_a = monster.GetDummyPosition("head");
			
			icon.transform.position = pos_a;			
		}
		else
		{
			Vector3 pos_a = attacker.GetDummyPosition("head");
			Vector3 pos_b = monster.GetDummyPosition("head");

			// Both heights are raised to the taller head before averaging, so only x and z are
			// midpoints; heads at y 1 and 3 give y 3.
			pos_a.y = pos_b.y = Mathf.Max(pos_a.y,pos_b.y);

			Vector3 expos = (pos_a + pos_b) /2.0f;
			
			icon.transform.position = expos;
		}

		// A battleStatus of 0 shows the "battle_on" child, and any other value shows the
		// "battle_off" child.
		ret.SetStateChange( battleStatus == 0 );

		m_ChildList.Add(monster.BattleObjectId , ret);

		return ret;
	}
	
	public void SetStateChange( bool isIntrudeEnable )
	{
		bool btrue = true;
		
		GameObject ons = UI_Utill.findGameObjectRecursively(gameObject, "battle_on");
		GameObject off = UI_Utill.findGameObjectRecursively(gameObject, "battle_off");
		ons.SetActive(isIntrudeEnable == btrue);
		off.SetActive(!isIntrudeEnable);
	}	
}
