/*
 * Puts a screen-edge arrow on a field monster, one per BattleObjectId under a shared parent that
 * is created on first use. Normal monsters show their name and a sword icon; other types show the
 * boss image and a skull icon at 0.8 scale. Clicking the arrow auto-moves the player to the
 * monster.
 */
using UnityEngine;
using Dalsanex.Net.Constants;

public class FieldBossArrow : FieldFollowArrow<FieldBossArrow>
{
	public GameObject m_BossImage;
	private CFieldMonster followMon;

	public static void Create(CFieldMonster follow)
	{
		if(HasParent<int, FieldBossArrow>.m_Parent == null)
		{
			HasParent<int, FieldBossArrow>.CreateParent("FieldBossArrowParent", 41);
		}

		FieldBossArrow arrow = HasParent<int, FieldBossArrow>.CreateChild("Prefabs/In_Asset/UI/Dungeon/FieldBossArrow", follow.BattleObjectId);
		arrow.SetData(follow);
	}

	void SetData(CFieldMonster follow)
	{
		followMon = follow;

		m_IsCheckScreenInside = true;
		if(follow.Type == MonsterTypes.Normal)
		{
			m_BossImage.SetActive(false);
			m_NameLabel.gameObject.SetActive(true);
			m_NameLabel.text = follow.Status.NAME;
            m_Icon.spriteName = "arrow_icon_sword";
        }
		else
		{
			m_BossImage.SetActive(true);
			m_NameLabel.gameObject.SetActive(false);
            m_Icon.spriteName = "arrow_icon_skull";
            // m_Size is shrunk along with the transform, so the edge clamping in FieldFollowArrow
            // matches the smaller arrow.
            this.transform.localScale *= 0.8f;
			m_Size.width = (int)(m_Size.width * 0.8f);
			m_Size.height = (int)(m_Size.height * 0.8f);
		}

		// The arrow tracks the monster's "body" dummy, not its root.
		SetFollow(follow.GetDummy("body").gameObject);

	}

	public void OnClickGoThere()
	{
		MonoSingleton<AutoMoveManager>.instance.MoveToActor(followMon);
	}
}
