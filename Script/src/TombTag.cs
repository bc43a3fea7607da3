/*
 * Keeps one name tag per Tomb in a shared parent group and makes the tag follow the tomb's screen
 * position each frame. Create reuses an existing tag for the same tomb; otherwise it builds a new
 * one from a prefab and fills it from the actor.
 */
using UnityEngine;

public class TombTag : HasParent<Tomb, TombTag>
{
	public UISprite m_Icon;
	public UISprite m_BG;
	public UILabel	m_UserName;

	Tomb m_Target;

	public static TombTag Create(Tomb target, CActor actor)
	{
		TombTag go = HasParent<Tomb, TombTag>.Find(target);
		if (go != null)
		{
			go.gameObject.SetActive(true);
			return go;
		}
		// The parent group is created lazily on the first tag.
		if (HasParent<Tomb, TombTag>.m_Parent == null) HasParent<Tomb, TombTag>.CreateParent("TombTags", 30);

		string prefab = "Prefabs/In_Asset/UI/Dungeon/TombTag";
		go = HasParent<Tomb, TombTag>.CreateChild(prefab, target);
		go.SetData(actor);
		// m_Target is set only for new tags; Update does nothing while it is null.
		go.m_Target = target;

		return go;
	}

	public void SetData(CActor actor)
	{
		m_Icon.spriteName = UI_Utill.GetJobIcon(actor);
		m_BG.spriteName = CharIcon.GetElementBgSprite(actor.Status.ATTR);

		BattleMember member = BattleManager.instance.GetBattleMember( actor.BattleObjectId );
		if( member != null )
		{
			// Uses the battle member's user name when there is one; otherwise uses the actor's
			// status name.
			m_UserName.text = member.UserName;
		}
		else
		{
			m_UserName.text = actor.Status.NAME;
		}
			
		// The player's own and party tags get a highlight color; all others are shrunk to 80%.
		if (PlayerHeros.Player == actor || PlayerHeros.IsMyMember(actor))
		{
			m_UserName.color = new Color(0.95f, 1, 0.59f);
		}
		else
		{
			transform.localScale = Vector3.one * 0.8f;
		}
	}

	void Update()
	{
		if (m_Target == null) return;
		if (m_Target.transform == null) return;

		Vector3 pos = UI_Utill.WorldToLocalPoint(m_Target.transform.position, null);
		// Depth is zeroed so the tag stays on the UI plane.
		pos.z = 0;
		transform.position = pos;
	}


}
