/*
 * An edge arrow for each party member, keyed by BattleObjectId and following the member's body
 * dummy, with the member's name on both name labels.
 */
using UnityEngine;

public class PartyMemberArrow : FieldFollowArrow<PartyMemberArrow>
{
	public GameObject m_LeftNameObject;
	public UILabel m_LeftNameLabel;
	public GameObject m_RightNameObject;
	public UILabel m_RightNameLabel;

	static public void Create( COtherHero follow )
	{
		if( m_Parent == null )
			CreateParent("PartyMemberArrowParent", 41 );

		PartyMemberArrow scp = CreateChild("Prefabs/In_Asset/UI/Dungeon/PartyMemberArrow", follow.BattleObjectId );
		scp.SetData( follow );
	}

	void SetData( COtherHero follow )
	{
		m_LeftNameLabel.text = follow.Status.NAME;
		m_RightNameLabel.text = follow.Status.NAME;
		SetFollow( follow.GetDummy("body").gameObject );
	}

	protected override void UpdateLabelPos( Vector3 screenPos )
	{
		// Only one name label shows, picked by screen half: x 0.2 is in the left half and shows
		// the right-side label, while x 0.7 shows the left-side one.
		if( screenPos.x < 0.5f )
		{
			m_LeftNameObject.SetActive( false );
			m_RightNameObject.SetActive( true );
		}
		else
		{
			m_LeftNameObject.SetActive( true );
			m_RightNameObject.SetActive( false );
		}
	}
}
