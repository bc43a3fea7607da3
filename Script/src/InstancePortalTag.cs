/*
 * Marks an instance dungeon portal with a tag showing its name, its finder and a player count.
 * Create makes one tag per FieldId under a shared parent, and SetData fills the labels from map
 * data. Each frame, Update places the tag over the portal while it is in view, swaps to an edge
 * arrow when it is not, and refreshes the lit player icons.
 */
using UnityEngine;
using System.Collections.Generic;

public class InstancePortalTag : HasParent<int, InstancePortalTag>
{
	public UILabel m_DungeonName;
	public UILabel m_DungeonFinder;
	public List<GameObject> m_Icons;

	public GameObject m_Tag;
	public FieldPortalArrow m_FieldPortalArrow;

	GameObject m_FollowObject;
	RandomTile.FieldPortalData m_Data;

	int m_PlayerCount;

	static public void Create( RandomTile.FieldPortalData data )
	{
		if( m_Parent == null )
			CreateParent("InstancePortalTagParent", 500 );

		InstancePortalTag scp = CreateChild("Prefabs/In_Asset/UI/Dungeon/InstancePortalTag", data.FieldId );
		scp.SetData( data );
	}

	public void SetData( RandomTile.FieldPortalData data )
	{
		m_Data = data;

		SetPlayerCount( m_Data.PlayerCount );

		MapInfo map_info = GameData_EX<MapData, MapInfo>.GetData(m_Data.MapId );
		m_DungeonName.text = map_info.Name;
		m_DungeonFinder.text = LocalizeManager.Translate("KEY_InstanceDungeonFinder", m_Data.FinderName );
	
		// The tag and the arrow both follow the portal's head_dummy child, not its root.
		m_FollowObject = data.PortalObject.transform.Find("head_dummy").gameObject;
		m_FieldPortalArrow.SetFieldName( map_info.Name );
		m_FieldPortalArrow.SetFollow( m_FollowObject );
	}

	void Update()
	{
		if( m_Data != null && m_Data.PortalObject != null )
		{
			UpdatePosition();
			SetPlayerCount( m_Data.PlayerCount );
		}
	}

	void UpdatePosition()
	{
		Camera cam = Camera.main;
		if( cam )
		{
			Vector3 vScreenPos = cam.WorldToViewportPoint( m_FollowObject.transform.position );
			vScreenPos.z = 0f;

			// 카메라가 그리는 화면내부에 있는지 체크하여 태그 표시
			if( 0f < vScreenPos.x && vScreenPos.x < 1f &&
			    0f < vScreenPos.y && vScreenPos.y < 1f )
			{
				// The viewport point from the world camera is turned into a world point of the
				// NGUI camera, so the tag lands over the portal on the UI layer.
				vScreenPos = NGUIScene.GetCamera().ViewportToWorldPoint( vScreenPos );
				m_Tag.transform.position = vScreenPos;
				
				m_Tag.SetActive(true);
				m_FieldPortalArrow.gameObject.SetActive(false);
			}
			else
			{
				m_Tag.SetActive(false);
				m_FieldPortalArrow.gameObject.SetActive(true);
			}
		}
	}

	void SetPlayerCount( int count )
	{
		// Skipping unchanged counts avoids walking the icon list every frame.
		if( count == m_PlayerCount )
			return;

		m_PlayerCount = count;
		for( int i = 0; i < m_Icons.Count; ++i )
		{
			GameObject go = m_Icons[i];
			Transform On = go.transform.Find("On");

			// The first count icons light up: a count of 2 with four icons turns on icons 0 and 1
			// and turns off icons 2 and 3.
			if( i+1 <= count )
			{
				On.gameObject.SetActive(true);
			}
			else
			{
				On.gameObject.SetActive(false);
			}
		}
	}

	public void OnClickGoThere()
	{
		PlayerHeros.Player.MoveToTouch( m_FollowObject, ()=>{ A2X.Log( "automove arrive"); }, -1f );
	}
}
