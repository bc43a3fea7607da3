/*
 * Shows an edge arrow for an elite monster. Create makes one tag per monster ObjectId under a
 * shared parent, and SetData binds the arrow to the monster's object and name. Update hides the
 * arrow while the monster sits inside the inset screen area, and a click auto-moves the player to
 * the monster.
 */
using UnityEngine;

public class InstanceEliteTag : HasParent<int, InstanceEliteTag>
{
	public FieldPortalArrow m_FieldPortalArrow;

	GameObject m_FollowObject;
	RandomTile.FieldMonsterData m_Data;

	static public void Create( RandomTile.FieldMonsterData kData )
	{
		if( m_Parent == null )
			CreateParent("InstanceEliteTagParent", 500 );

		InstanceEliteTag scp = CreateChild("Prefabs/In_Asset/UI/Dungeon/InstanceEliteTag", kData.ObjectId );
		scp.SetData( kData );
	}

	public void SetData( RandomTile.FieldMonsterData kData )
	{
		m_Data = kData;
		m_FollowObject = kData.Monster.gameObject;
		m_FieldPortalArrow.SetFieldName( kData.Monster.Status.NAME );
		m_FieldPortalArrow.SetFollow( m_FollowObject );
	}

	void Update()
	{
		// Tracking pauses whenever the data or its monster is null.
		if( m_Data != null && m_Data.Monster != null )
		{
			UpdatePosition();
		}
	}

	void UpdatePosition()
	{
		Camera cam = Camera.main;
		if( cam )
		{
			Vector3 vScreenPos = cam.WorldToViewportPoint( m_FollowObject.transform.position );
			vScreenPos.z = 0f;

			// The gap shrinks the visible rectangle on all sides: with a gap of 0.1, a monster at
			// viewport x 0.05 counts as outside, so the arrow shows.
			float OutGap = m_FieldPortalArrow.m_fInsideGap;
			// 글로벌카메라가 그리는 화면내부에 있는지 체크하여 화살표 표시
			if( 0f+OutGap < vScreenPos.x && vScreenPos.x < 1f-OutGap &&
			    0f+OutGap < vScreenPos.y && vScreenPos.y < 1f-OutGap )
			{
				m_FieldPortalArrow.gameObject.SetActive(false);
			}
			else
			{
				m_FieldPortalArrow.gameObject.SetActive(true);
			}
		}
	}

	public void OnClickGoThere()
	{
		MonoSingleton<AutoMoveManager>.instance.MoveToActor( m_Data.Monster, null );	
	}
}
